using UnityEngine;
using TALDAREN;

/// <summary>
/// One item of the shop's lineup page; a tap selects the item, which starts its purchase.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class BrisanixShop_ItemButton : BrisanixShop_ItemButtonBase
{
	/// <summary>
	/// Returns null for an unknown item, an item not to be shown, or a missing prefab.
	/// </summary>
	public static GameObject Create(int itemID, GameObject parent)
	{
		ShopItemInfo info = ShopDataHelper.FindItem(itemID);
		if (info == null)
		{
			return null;
		}
		BrisanixShop_ItemButtonBase button = BrisanixShop_ItemButtonBase.Create<BrisanixShop_ItemButton>(info, parent.GetComponent<UIGrid>());
		return (button == null) ? null : button.gameObject;
	}

	private void OnClick()
	{
		if (BrisanixShopManager.instance.isClosing || BrisanixShopManager.instance.semaphore || isDisable)
		{
			return;
		}
		BrisanixShopManager.instance.OnSelectItem(itemID);
	}
}
