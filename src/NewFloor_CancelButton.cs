/*
 * Forwards a click to the new floor controller's cancel handler.
 */
using UnityEngine;
using TALDAREN;

[RequireComponent(typeof(UIButton))]
public class NewFloor_CancelButton : MonoBehaviour {
	
	private void OnClick() {
		NewFloorController.instance.OnNewFloorCancelButtonClicked();
	}
}
