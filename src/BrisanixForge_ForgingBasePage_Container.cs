/*
 * On Awake, gives the forging base page its container and sets goForgeRoot to the container's
 * parent, the object that the base page's Close broadcasts start from.
 */
using UnityEngine;

using TALDAREN;

public class BrisanixForge_ForgingBasePage_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance.pageContainer      = this.gameObject;
        SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance.goForgeRoot        = this.gameObject.transform.parent.gameObject;
    }

    private void Close()
    {
        SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance.Close();
    }
}
