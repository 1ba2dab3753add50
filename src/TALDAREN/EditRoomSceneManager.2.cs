using System.Collections;
using TALDAREN.Logic;

namespace TALDAREN
{
	public partial class EditRoomSceneManager
	{
		/// <summary>
		/// Builds the room from what the logic database holds: the player's state, then the floors
		/// and units, then the room UI. The forge and portal tutorials (individual tutorials 6 and 7)
		/// run while not yet cleared, and the level cap notice comes last.
		/// </summary>
		IEnumerator InitializeEditRoomScene()
		{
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
