/*
 * Click handler that closes the shop through the shop manager.
 */
using UnityEngine;

using TALDAREN;

// インベントリ終了button
[RequireComponent(typeof(UIButton))]
public class BrisanixShop_CloseButton : MonoBehaviour
{

	private void OnClick()
	{
		BrisanixShopManager.instance.Close();
	}
}
