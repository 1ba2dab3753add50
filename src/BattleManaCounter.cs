/*
 * Keeps the first mana counter as instance; any later copy destroys its own GameObject.
 */
using UnityEngine;

public class BattleManaCounter : BattleResourceCounter
{
    public static BattleManaCounter instance { get; private set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
