/*
 * Shows an obsolete confirmation dialog with a gem price, a title and a message. The base
 * DialogBase receives the container name and the close and OK button names. The constructor then
 * fills the labels found inside dialogGameObject.
 */
using TALDAREN;

/// <summary>
/// Obsolete dialog that shows a gem cost with a title and a message; marked for replacement by
/// BrisanixCostDialog.
/// </summary>
[System.Obsolete("廃止予定です。BrisanixCostDialogへ統一されます")]
public class BrisanixShop_PurchaseDialog : DialogManager.DialogBase
{
    private UILabel compResourceCostLabel;
    private UISprite compResourceIconSprite;

    public BrisanixShop_PurchaseDialog(string title, string message, int shopID, ExchangeInfo exchangeInfo) : base("BrisanixShop_PurchaseDialogContainer", 
        new string[] { "CloseButton", "OKButton" })
    {
        string param;

        // 各ラベルの設定
        compResourceCostLabel = Utility.GetComponentDeep<UILabel>(dialogGameObject, "ResourceCostLabel");
        compResourceIconSprite = Utility.GetComponentDeep<UISprite>(dialogGameObject, "ResourceIconSprite");

        // The price text comes from exchangeInfo.payGem, and the icon is fixed to the gem sprite.
        compResourceCostLabel.text = exchangeInfo.payGem.ToString();
        compResourceIconSprite.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName((int)ResourceType.Gem);

        // TitleLabel
        param = title;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", param);

        // MessageLabel
        param = message;
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "MessageLabel", param);
    }
}
