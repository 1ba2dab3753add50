/*
 * Registers its game object as the battle-chat page container when it wakes.
 */
using TALDAREN;
using UnityEngine;

public class EditBattleChat_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<EditBattleChatController>.instance.pageContainer = base.gameObject;
    }
}
