/*
 * Keeps the first dark mana counter in the static instance; any later copy destroys its own
 * GameObject.
 */
using UnityEngine;

public class BattleDarkManaCounter : BattleResourceCounter
{
    public static BattleDarkManaCounter instance { get; private set; }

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
