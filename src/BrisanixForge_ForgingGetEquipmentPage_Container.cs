/*
 * On Awake, hands this game object to the equipment-ability page as its container and sets the
 * forging base page as its base controller; a broadcast Close reaching it closes that page.
 */
using UnityEngine;
using GameServer.Protocol;

using TALDAREN;

public class BrisanixForge_ForgingGetEquipmentPage_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour< BrisanixForge_ForgingGetEquipmentPage >.instance.pageContainer   	= this.gameObject;
		SingletonMonoBehaviour< BrisanixForge_ForgingGetEquipmentPage >.instance.basePageController		= SingletonMonoBehaviour< BrisanixForge_ForgingBasePage >.instance;
    }

    private void Close()
    {
        SingletonMonoBehaviour< BrisanixForge_ForgingGetEquipmentPage >.instance.Close();
    }
}
