/*
 * Opens the battle menu through the shared controller when clicked.
 */
using UnityEngine;

using TALDAREN;

public class BattleMenu_OpenButton : MonoBehaviour {

	private void OnClick() {
		// Needs BattleMenuController.instance to be assigned before this runs.
		BattleMenuController.instance.Open();
	}

}
