/*
 * Forwards a click to the shop manager's carpenter plus handler.
 */
using UnityEngine;
using TALDAREN;

public class EditRoom_CarpenterPlusButton : MonoBehaviour {
	private void OnClick() {
		BrisanixShopManager.instance.OnCarpenterPlusButtonClicked();
	}
}
