/*
 * On Awake, registers this GameObject as the battle menu's page container and sets that menu as
 * the lobby and challenge pages' previous page.
 */
using UnityEngine;
using TALDAREN;

public class BattleMenu_Container : PageContainerBehaviour 
{
	private void Awake()
	{
		BattleMenuController.instance.pageContainer = this.gameObject;
        BattleMenuLobbyController.instance.beforePageController = BattleMenuController.instance;
        BattleMenuChallengeController.instance.beforePageController = BattleMenuController.instance;
    }
}
