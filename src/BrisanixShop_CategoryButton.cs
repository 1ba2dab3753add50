using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// One category on the shop's category page: its name and icon, a badge with the number of unseen
/// items, and on a tap the category's lineup.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class BrisanixShop_CategoryButton : MonoBehaviour
{
	private int categoryID;
	private BadgeContainer badge;

	/// <summary>
	/// Returns null when the button prefab can't be loaded.
	/// </summary>
	public static GameObject Create(int categoryID, GameObject parent)
	{
		var prefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/Shop/BrisanixShop_CategoryButtonContainer") as GameObject;
		if (prefab == null)
		{
			return null;
		}
		var go = (GameObject)Object.Instantiate(prefab);
		NGUIBridge.ChangeParent(parent, go);
		var button = go.GetOrAddComponent<BrisanixShop_CategoryButton>();
		button.categoryID = categoryID;
		ShopCategoryInfo info;
		if (LogicDataBase.instance.GetShopCategoryTabel().TryGetValue(categoryID.ToString(), out info))
		{
			NGUIBridge.ChangeLabel(go, "CategoryLabel", info.name);
			UISprite icon = Utility.GetComponentDeep<UISprite>(go, "CategoryIconSprite");
			if (icon != null)
			{
				icon.spriteName = info.sprite;
			}
		}
		button.badge = new BadgeContainer(go);
		button.RefreshBadge();
		return go;
	}

	public void RefreshBadge()
	{
		int num = BrisanixShopManager.instance.GetCategoryUnshownItemNum(categoryID);
		badge.SetActive(num > 0);
		badge.ChangeLabel(num.ToString());
	}

	private void OnClick()
	{
		if (BrisanixShopManager.instance.isClosing || BrisanixShopManager.instance.semaphore)
		{
			return;
		}
		BrisanixShopManager.instance.OnCategoryButtonClicked(categoryID);
	}
}
