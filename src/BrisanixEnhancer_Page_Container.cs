/*
 * Registers this object as the enhancer page controller's page container when it wakes.
 */
using TALDAREN;
using UnityEngine;

public class BrisanixEnhancer_Page_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<BrisanixEnhancer_PageController>.instance.pageContainer = base.gameObject;
    }
}
