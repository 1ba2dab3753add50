/*
 * Registers this GameObject as the raid matching page's container and sets the raid page as its
 * previous page.
 */
using UnityEngine;
using TALDAREN;

public class BattleMenuRaidMatching_Container : PageContainerBehaviour
{

    void Awake()
    {
        BattleMenuRaidMatchingController.instance.pageContainer = this.gameObject;
        BattleMenuRaidMatchingController.instance.beforePageController = BattleMenuRaidController.instance;
    }
}
