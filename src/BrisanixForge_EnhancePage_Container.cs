/*
 * On Awake, hands its game object to the enhance page as its container and the forging base page
 * as its base controller; a broadcast Close reaching it closes the enhance page.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixForge_EnhancePage_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.pageContainer       = this.gameObject;
		SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.basePageController  = SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance;
    }
    
    private void Close()
    {
        SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.Close();
    }
}
