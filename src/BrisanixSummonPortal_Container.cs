/*
 * On Awake, hands this GameObject to both the portal page controller and the info page controller,
 * so both pages share one container.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
/// 召喚ポータルのコンテナ
/// </summary>
public class BrisanixSummonPortal_Container : PageContainerBehaviour
{
    private void Awake()
    {
        SingletonMonoBehaviour<BrisanixSummonPortal_PageController>.instance.pageContainer = gameObject;
        SingletonMonoBehaviour<BrisanixSummonPortal_InfoPageController>.instance.pageContainer = gameObject;       
    }
}
