/*
 * Trigger that forwards a click to the shop manager's launch handler.
 */
using UnityEngine;
using TALDAREN;

// インベントリ起動button。ただのトリガー。
[RequireComponent(typeof(UIButton))]
public class BrisanixShop_LaunchButton : MonoBehaviour
{
	private void OnClick()
	{
        BrisanixShopManager.instance.OnLaunchButtonClicked();
	}
}
