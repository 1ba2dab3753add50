/*
 * Registers this GameObject as the raid list view page's container.
 */
using UnityEngine;
using TALDAREN;

public class BattleRaidListView_Container : PageContainerBehaviour
{
    void Awake()
    {
        BattleRaidListViewController.instance.pageContainer = this.gameObject;
    }
}
