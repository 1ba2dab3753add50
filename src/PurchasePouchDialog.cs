using TALDAREN;

/// <summary>
/// Asks whether to buy a pouch item: the title and message, the count owned now and after the
/// purchase, and the price with the item's cost icon. OKButton buys, CloseButton cancels.
/// </summary>
public class PurchasePouchDialog : DialogManager.DialogBase
{
	public PurchasePouchDialog(string title, string message, int beforeNum, int afterNum, int price, ShopItemInfo itemInfo) : base("PurchasePouchDialogContainer",
		new string[] { "CloseButton", "OKButton" })
	{
		if (dialogGameObject == null)
		{
			return;
		}
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", title);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", message);
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "BeforeNumLabel", beforeNum.ToString());
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "AfterNumLabel", afterNum.ToString());
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "ResourceCostLabel", price.ToString());
		UISprite icon = Utility.GetComponentDeep<UISprite>(dialogGameObject, "ResourceIconSprite");
		if (icon != null && itemInfo != null)
		{
			icon.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName((int)itemInfo.costType);
		}
	}
}
