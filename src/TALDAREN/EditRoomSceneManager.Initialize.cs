using System.Collections;
using TALDAREN.Logic;

namespace TALDAREN
{
	public partial class EditRoomSceneManager
	{
		/// <summary>
		/// Loads the user unit list and the player status through the scene's game loader (unless
		/// isSkipGameLoader says to skip it), then builds the room from the logic database: the
		/// player's state, then the floors and units, then the room UI. The forge and portal tutorials
		/// (individual tutorials 6 and 7) run while not yet cleared, and the level cap notice comes last.
		/// </summary>
		IEnumerator InitializeEditRoomScene()
		{
			if (!isSkipGameLoader) {
				yield return StartCoroutine(GameInfoBrisanix.instance.gameLoadInstance.LoadAtSceneLoaded());
			}
			// The room is loaded: the keep-alive pings start (each scene load turns them off).
			KeepAliveManager.instance.Run();
			SetPlayerData();
			SetRoom();
			ShowRoomEditUI(true);
			this.isInitialized = true;
			// One frame for the units' Start before any tutorial points at them.
			yield return null;

			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			if (!player.IsClearedIndividualTurorial(6)) {
				yield return StartCoroutine(StartTutorial_First());
			}
			if (!player.IsClearedIndividualTurorial(7)) {
				yield return StartCoroutine(StartTutorial_Portal());
			}
			yield return StartCoroutine(ShowLvCapDialog());
		}
	}
}
