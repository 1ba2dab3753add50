/*
 * Awake registers this game object as the forging animation page's container; a broadcast Close
 * reaching it closes that page.
 */
using UnityEngine;

using TALDAREN;
using GameServer.Protocol;

public class BrisanixForge_ForgingAnimationPage_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<BrisanixForge_ForgingAnimationPage>.instance.pageContainer         = this.gameObject;
    }
    
    private void Close()
    {
        SingletonMonoBehaviour<BrisanixForge_ForgingAnimationPage>.instance.Close();
    }
}
