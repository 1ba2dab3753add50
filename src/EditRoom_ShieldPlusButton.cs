/*
 * Forwards a click to the shop manager's shield plus handler.
 */
using UnityEngine;
using TALDAREN;

public class EditRoom_ShieldPlusButton : MonoBehaviour {
	private void OnClick() {
		
		BrisanixShopManager.instance.OnShiledPlusButtonClicked();
	}
}
