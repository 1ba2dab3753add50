/*
 * On Awake, gives this GameObject to the lobby controller as its page container and sets the lobby
 * controller as beforePageController on the room and invite controllers.
 */
using TALDAREN;
using UnityEngine;

///<summary>
/// BattleMenuLobby画面コンテナ
///</summary>
public class BattleMenuLobby_Container : PageContainerBehaviour
{
	private void Awake()
	{
		BattleMenuLobbyController.instance.pageContainer = gameObject;
		BattleMenuRoomController.instance.beforePageController = BattleMenuLobbyController.instance;
		BattleMenuLobbyInviteController.instance.beforePageController = BattleMenuLobbyController.instance;
	}
}
