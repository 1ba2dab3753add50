/*
 * Forwards a click to the shop manager's gem plus handler.
 */
using UnityEngine;
using TALDAREN;

public class EditRoom_GemPlusButton : MonoBehaviour {
	private void OnClick() {

		BrisanixShopManager.instance.OnGemPlusButtonClicked();
	}
}
