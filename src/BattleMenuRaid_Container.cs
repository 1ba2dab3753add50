/*
 * Registers this GameObject as the raid page's container and makes the raid page the previous page
 * of the list, replay, ranking and quest view pages.
 */
using UnityEngine;
using TALDAREN;

public class BattleMenuRaid_Container : PageContainerBehaviour
{
    void Awake()
    {
        BattleMenuRaidController.instance.pageContainer = this.gameObject;

        BattleRaidListViewController.instance.beforePageController = BattleMenuRaidController.instance;
        BattleRaidReplayViewController.instance.beforePageController = BattleMenuRaidController.instance;
        BattleRaidRankingViewController.instance.beforePageController = BattleMenuRaidController.instance;
        BattleRaidQuestViewController.instance.beforePageController = BattleMenuRaidController.instance;
    }
}
