/*
 * Builds one row of the pixie shop for material items. GetReference finds the row's labels and
 * sprites by child name, RefreshView fills them from the inherited item, and OnClick handles a
 * tap. SetMaterialItemView sets two flags that OnClick reads: isDisable for sold-out items, and
 * isMaterialCapacityOver when buying would push the owned material count past the forge capacity.
 * The capacity flag is set only during the refresh.
 */
using System.Collections;
using TALDAREN;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class BrisanixShop_PixieShopItemButton : BrisanixShop_ItemButtonBase
{
    protected UILabel compThanksMessageLabel;
    /// <summary>
    /// Set when the owned count plus the quantity bought would exceed the forge capacity; OnClick
    /// then shows a warning dialog instead of buying.
    /// </summary>
    private bool isMaterialCapacityOver;

    /// <summary>
    /// Slots filled in GetReference. The value array has two entries: index 0 is the owned count
    /// and index 1 is the required count.
    /// </summary>
    private UIWidget[] compInfoLineTopWidget = new UIWidget[1];
    private UILabel[] compInfoTitleLine = new UILabel[1];
    private UILabel[] compInfoValueLine = new UILabel[2];

    protected override void Initialize(ShopItemInfo itemInfo)
    {
        base.Initialize(itemInfo);
    }

    protected override void GetReference()
    {
        thisButton = base.GetComponent<UIButton>();

        compItemNameLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "ItemLabel");
        compItemInfoLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "InfoLabel");
        compItemIconSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "ItemIcon");

        compCostTypeSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "CostTypeIcon");
        compCostValueLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "CostValueLabel");
        compThanksMessageLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "ThanksMessageLabel");
        compDisableSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "DisableBuildSprite");

        compInfoLineTopWidget[0] = Utility.GetComponentDeep<UIWidget>(this.gameObject, "BuildNumContainer");
        compInfoTitleLine[0] = Utility.GetComponentDeep<UILabel>(this.gameObject, "BuildNumTitleLabel");
        // The two paths tell apart two labels that share the name BuildNumValueLabel under
        // different containers.
        compInfoValueLine[0] = Utility.GetComponentDeep<UILabel>(this.gameObject, "BuildNumContainer/BuildNumValueLabel");
        compInfoValueLine[1] = Utility.GetComponentDeep<UILabel>(this.gameObject, "BuildNumContainer2/BuildNumValueLabel");
    }

    public override void RefreshView()
    {
        switch (item.category)
        {
            // Category 8 is the only one handled; any other category leaves the labels unchanged.
            case 8:
                SetMaterialItemView();
                break;
        }
    }

    private void SetMaterialItemView()
    {
        // 品切れによる表記切り替え
        if (item.pixieDesc.soldout)
        {
            // Setting this flag makes the block at the end of this method grey out the row and
            // makes OnClick ignore taps.
            isDisable = true;
            compThanksMessageLabel.text = LocalizeManager.Get("Pixie_Shop_001_007");
        }

        ForgingMaterialDesc forgeDesc = SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials[item.materialID];
        // For example, with 95 owned, 10 per purchase and a capacity of 100, 105 exceeds it and
        // the flag is set. Landing exactly on the capacity does not set it.
        if (forgeDesc.num + item.materialNum > BrisanixForgeManager.MaterialCapacity)
        {
            isMaterialCapacityOver = true;
        }

        // アイテム名の表記
        compItemNameLabel.text = item.name;

        // アイテム情報
        compItemInfoLabel.text = item.description;

        // 購入するための値段とアイコン

        compCostTypeSprite.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName((int)item.costType);

        long cost_value = item.cost[0].value;
        // Only the first cost entry is shown, and a zero cost is shown as a dash.
        compCostValueLabel.text = cost_value == 0 ? "-" : cost_value.ToString();

        // 所持リソースが、妖精ショップアイテムの値段に足りない場合は赤くする
        if (item.costType != ResourceType.Gem && cost_value > 0 &&
            !Singleton<TALDAREN.Logic.LogicResource>.instance.HasResource(item.costType, cost_value))
        {
            compCostValueLabel.color = Color.red;
        }

        // アイテムアイコンの設定
        compItemIconSprite.atlas = SingletonMonoBehaviour<BrisanixShopController>.instance.atlasCache.Search(item.master.atlas);
        compItemIconSprite.spriteName = item.sprite;

        // 所持素材数
        compInfoTitleLine[0].text = LocalizeManager.Get("Pixie_Shop_001_004");
        compInfoValueLine[0].text = LocalizeManager.Get("Pixie_Shop_001_005", new System.Collections.ArrayList() { forgeDesc.num });
        // Red signals that buying would overflow the capacity.
        compInfoValueLine[0].color = isMaterialCapacityOver ? Color.red : Color.white;

        // 必要素材数
        compInfoValueLine[1].text = "" + forgeDesc.training_required_num;

        // 無効化したときの見た目
        if (isDisable)
        {
            // アイテムを無効化した際のPanelを表示し、ボタンを押せないようにする
            var disableContainer = Utility.FindChild(gameObject, "DisableContainer");
            disableContainer.SetActive(true);
            compDisableSprite.gameObject.SetActive(true);

            // Turning off the UIButton stops it from taking input, on top of the isDisable check
            // in OnClick.
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Called through NGUI's click message to this object. If the capacity would overflow, a dialog
    /// is shown and nothing is bought; otherwise the item goes to the shop manager.
    /// </summary>
    private void OnClick()
    {
        // 閉じている途中、購入処理中、または無効化されている場合は押下反応しない
        if (SingletonMonoBehaviour<BrisanixShopManager>.instance.isClosing ||
            SingletonMonoBehaviour<BrisanixShopManager>.instance.semaphore || isDisable)
        {
            return;
        }

        if (isMaterialCapacityOver)
        {
            string title = LocalizeManager.Get("Pixie_Shop_Dialog_003_001");
            string message = LocalizeManager.Get("Pixie_Shop_Dialog_003_002");
            BrisanixConfirmDialog dialog = new BrisanixConfirmDialog(title, message);
            StartCoroutine(DialogManager.instance.Exec(dialog, false, btn =>
            {
                // 閉じるだけ
            }));
        }
        else
        {
            switch (item.category)
            {
                case 8:
                    BrisanixShopManager.instance.OnMaterialItemSelected(item);
                    break;
            }
        }
    }
}
