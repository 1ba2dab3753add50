/*
 * Builds and fills one purchasable entry in the shop grid, choosing the layout by item type and
 * category and deciding whether the entry can be bought. Create is the only entry point: it
 * instantiates a container prefab, attaches the component, then calls Initialize, GetReference and
 * RefreshView in that order, because reference lookup reads the item type and every view method
 * writes through the cached references. RefreshView runs the common mark setup, then exactly one
 * type-specific view method, which compares player data and master data with the price to fill
 * labels and set isDisable. Each view method ends by graying out the entry and disabling its
 * button when isDisable is set. The fixed three-row information area is filled through SetInfoLine
 * with LineText rows.
 */
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using System.Collections;


/// <summary>
/// 個別アイテム用コンテナ
/// </summary>
[RequireComponent(typeof(UIButton))]
public class BrisanixShop_ItemButtonBase : MonoBehaviour {
    #region Property
    /// <summary>
    /// カテゴリの種類
    /// </summary>
    public CategoryType category { get; private set; }

    /// <summary>
    /// アイテム情報
    /// </summary>
    public ShopItemInfo item { get; private set; }

    /// <summary>
    /// アイテムID
    /// </summary>
    public int itemID { get; private set; }

    #endregion Property
    // コンポーネント参照
    protected UIButton thisButton;
    protected UILabel compItemNameLabel;
    protected UILabel compDisableMessageLabel;
    protected UILabel compCostValueLabel;
    protected UISprite compNewMark;
    protected UISprite compSaleMark;
    protected UISprite compHotMark;
    protected UILabel compItemInfoLabel;
    protected UISprite compCostTypeSprite;
    protected UISprite compItemIconSprite;
    protected UISprite compDisableSprite;
    protected UILabel compExchangeValueLabel;
    protected UILabel compTreasurePassNumValueLabel;
    protected UIButton compHelpSprite;
    protected UILabel compCostValueLabelPurchased;

    /// <summary>
    /// Container for owned-count rows; it is shown by the pouch, energy drink and orb-pouch views,
    /// which write its two labels.
    /// </summary>
    protected GameObject goPouchContainer;

    protected UILabel compPouchNumLabel;
    protected UILabel compPouchNumValueLabel;

    protected GameObject goCurrentMark;

    /// <summary>
    /// Raised by the view methods or SetDisableView and read at the end of each view method to show
    /// the gray overlay and disable the button; nothing in this class sets it back to false, so a
    /// second RefreshView keeps an earlier disabled state.
    /// </summary>
    protected bool isDisable = false;

    // 情報欄のコンポーネント
    private UIWidget[] compInfoLineTopWidget = new UIWidget[3];
    /// <summary>
    /// The three information rows, indexed in parallel with compInfoLineTopWidget: 0 is the count
    /// row, 1 the floor cost row and 2 the time row, as wired up in GetReference; SetInfoLine
    /// always loops over exactly these three slots.
    /// </summary>
    private UILabel[] compInfoTitleLine = new UILabel[3];
    private UILabel[] compInfoValueLine = new UILabel[3];
	
    /// <summary>
    /// Returns null, not an entry, when the manager reports the item as full or the prefab cannot
    /// be loaded, so callers must check for null before using the result.
    /// </summary>
    public static BrisanixShop_ItemButtonBase Create<T>(ShopItemInfo itemInfo, UIGrid parent)
    where T : BrisanixShop_ItemButtonBase{
        // 表示不要設定
        if (SingletonMonoBehaviour<BrisanixShopManager>.instance.IsFullTank(itemInfo)){
            return null;
        }

        var loadPath = "Prefabs/UI/Shop/";
        // Items with pixie data use the pixie prefab variant; every other item uses the regular
        // container, and both are expected to hold the same child names that GetReference looks
        // up.
        loadPath += (itemInfo.pixieDesc != null) ? "BrisanixPixieShop_ItemButtonContainer" : "BrisanixShop_ItemButtonContainer";
        var go = AssetsManager.instance.LoadResourceFromCache(loadPath) as GameObject;
        if(go == null){
            return null;
        }

        var container = (GameObject)Object.Instantiate(go);
        // 初期化
        var result = container.GetOrAddComponent<T>();
        result.Initialize(itemInfo);

        // 親が設定されていれば追加する
        NGUIBridge.ChangeParent(parent.gameObject, container);
        // 参照取得
        result.GetReference();
        // 表示更新
        result.RefreshView();

        return result;
    }
	
    /// <summary>
    /// 初期化関数
    /// </summary>
    protected virtual void Initialize(ShopItemInfo itemInfo){
        // Stores the item and copies its id; the category property is not assigned here.
        itemID = itemInfo.id;
        item = itemInfo;
    }

    /// <summary>
    /// 使用するコンポーネントの参照を取得する
    /// </summary>
    protected virtual void GetReference() {
        // ButtonやSpriteなどのゲームオブジェクト自身を参照しているコンポーネント
        thisButton = GetComponent<UIButton>();
        // Children are found by name anywhere under this object, so renaming a child in the prefab
        // leaves the matching field without a value.
        compNewMark = Utility.GetComponentDeep<UISprite>(gameObject, "NewMark");
        compSaleMark = Utility.GetComponentDeep<UISprite>(gameObject, "SaleMark");
        compHotMark = Utility.GetComponentDeep<UISprite>(gameObject, "HotMark");
        compCostValueLabel = Utility.GetComponentDeep<UILabel>(gameObject, "CostValueLabel");
        compCostTypeSprite = Utility.GetComponentDeep<UISprite>(gameObject, "CostTypeIcon");
        compCostValueLabelPurchased = Utility.GetComponentDeep<UILabel>(gameObject, "CostValueLabelPurchased");
        compDisableSprite = Utility.GetComponentDeep<UISprite>(gameObject, "DisableSprite");
        compDisableMessageLabel = Utility.GetComponentDeep<UILabel>(gameObject, "DisableMessageLabel");

        // それ以外
        bool isInfoKindOfCommon = (item.type != ShopItemType.Material); // 材料以外の商品であるかどうか(includeFormatがあるかどうか)

        // Non-material items use the Common info block and material items use the Material block;
        // the other block is hidden so only one set of name, description and icon widgets is
        // visible, and those are the ones cached below.
        var infoContainer = Utility.FindChild(gameObject, "InfoContainer");
        var commonInfoObj = Utility.FindChild(infoContainer, "Common");
        var materialInfoObj = Utility.FindChild(infoContainer, "Material");

        commonInfoObj.SetActive(isInfoKindOfCommon);
        materialInfoObj.SetActive(!isInfoKindOfCommon);

        GameObject targetInfoObj = (isInfoKindOfCommon) ? commonInfoObj : materialInfoObj; // 表示対象のInfo大外枠
        compItemNameLabel = Utility.GetComponentDeep<UILabel>(targetInfoObj, "ItemLabel");
        compItemInfoLabel = Utility.GetComponentDeep<UILabel>(targetInfoObj, "InfoLabel");
        compItemIconSprite = Utility.GetComponentDeep<UISprite>(targetInfoObj, "ItemIcon");
        compExchangeValueLabel = Utility.GetComponentDeep<UILabel>(gameObject, "ExchangeValueLabel");
        compHelpSprite = Utility.GetComponentDeep<UIButton>(gameObject, "HelpSprite");

        // 袋アイテム用
        goPouchContainer = Utility.FindChild(gameObject, "_PouchContainer");
        compPouchNumLabel = Utility.GetComponentDeep<UILabel>(gameObject, "PouchNumLabel");
        compPouchNumValueLabel = Utility.GetComponentDeep<UILabel>(gameObject, "PouchNumValueLabel");

        // 特別待遇券用
        compTreasurePassNumValueLabel = Utility.GetComponentDeep<UILabel>(gameObject, "TreasurePassNumValueLabel");

        // 情報欄
        compInfoLineTopWidget[0] = Utility.GetComponentDeep<UIWidget>(gameObject, "BuildNumContainer");
        compInfoLineTopWidget[1] = Utility.GetComponentDeep<UIWidget>(gameObject, "FloorCostContainer");
        compInfoLineTopWidget[2] = Utility.GetComponentDeep<UIWidget>(gameObject, "TimeContainer");
        compInfoTitleLine[0] = Utility.GetComponentDeep<UILabel>(gameObject, "BuildNumTitleLabel");
        compInfoTitleLine[1] = Utility.GetComponentDeep<UILabel>(gameObject, "FloorCostLabel");
        compInfoTitleLine[2] = Utility.GetComponentDeep<UILabel>(gameObject, "TimeLabel");
        compInfoValueLine[0] = Utility.GetComponentDeep<UILabel>(gameObject, "BuildNumValueLabel");
        compInfoValueLine[1] = Utility.GetComponentDeep<UILabel>(gameObject, "FloorCostValueLabel");
        compInfoValueLine[2] = Utility.GetComponentDeep<UILabel>(gameObject, "TimeValueLabel");
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    public virtual void RefreshView(){
        // 共通の表示を設定
        SetCommonView();

        // アイテムによって表記方法が異なる
        switch (item.type){
        // Item type decides the layout first; only types not handled here fall through to the
        // category switch, and any category not listed there is treated as a building.
        case ShopItemType.Pouch:
            SetPouchView();
            break;
        case ShopItemType.BonusPass:
            SetBonusPassiView();
            break;
        case ShopItemType.Item:
            SetEnergyDrinkView();
            break;
        case ShopItemType.Material:
            SetMaterialItemView();
            break;
        default:
            // The item's integer category is cast to CategoryType, so a value with no matching
            // case ends in SetBuildingItemView.
            switch ((CategoryType)item.category)
            {
            case CategoryType.Treasure:
                SetTreasureItemView();
                break;
            case CategoryType.Floor:
                SetFloorItemView();
                break;
            case CategoryType.Shield:
                SetShieldItemView();
                break;
            case CategoryType.FloorSkin:
                SetFloorSkinItemView();
                break;
            default:
                SetBuildingItemView();
                break;
            }
            break;
        }
    }

    /// <summary>
    /// アトラスを読み込む
    /// </summary>
    protected virtual UIAtlas GetAtlas(string atlasName)
    {
        // Loads the atlas prefab from the cache under the "Atlas/" folder; when it is missing this
        // returns null, and SetBaseInfo assigns that null straight to the icon sprite.
        GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + atlasName);
        if (prefab != null)
        {
            return prefab.GetComponent<UIAtlas>();
        }
        return null;
    }
    
    /// <summary>
    /// 建物の設置設定
    /// </summary>
    private void SetBuildingItemView() {
        // Fills a building entry: it checks the ownership limit, or the max level for the pixie
        // bench, then town hall level and storage through CanCreateUnit, then shows cost, counts,
        // floor cost and build time.
        string setStr = string.Empty;
        BuildingMaster master = Worker.WorkerMasterData.instance.buildingMaster[item.buildingID];

        // The pixie bench is handled as a levelled building: its rows and counts use level and max
        // level instead of built count and limit.
        bool isPixie = (master.building_id == (int)BrisanixUnitTypes.PixiesBench);
        Utility.FindChild(gameObject, "_BuildingContainer").gameObject.SetActive(true);

        // 情報行表示
        LineText[] infoLines;
        // The pixie array has one row and the normal array three; later code writes rows 1 and 2
        // only for non-pixie buildings, so this length difference must be kept in step with those
        // guards.
        if (isPixie)
        {
            // ピクシー用
            infoLines = new LineText[]{
                new LineText(LocalizeManager.Get("Shop_002_022"), string.Empty) // ピクシーレベル
            };
        }
        else
        {
            infoLines = new LineText[]{
                new LineText(LocalizeManager.Get("Shop_002_023"), string.Empty), // 現在棟数/所持可能最大数
                new LineText(LocalizeManager.Get("Shop_002_025"), string.Empty), // 必要フロア
                new LineText(LocalizeManager.Get("Shop_002_024"), string.Empty), // 必要時間
            };
        }

        // 現在設置数
        int maxNum = Singleton<LogicUnitUtility>.instance.GetBuildingMaxNum(item.buildingID);
        // A negative max count means no limit: the limit check below is skipped and the count row
        // shows "-"; for example max 3 with 3 built disables the entry, while max -1 with 3 built
        // does not.
        int num = Singleton<LogicUnitUtility>.instance.GetTotalBuiltNum(item.buildingID);
        // 最大設置数判定
        if (isPixie)
        {
            // ピクシー用
            BrisanixLogicUPixiesBench pixiesBench = UnitManager.instance.FindPixiesBench();
            if (pixiesBench.isMaxLv)
            {
                // 最大レベル
                isDisable = true;
                SetDisableText(LocalizeManager.Get("Shop_002_020"));
            }
            // レベル
            num = pixiesBench.level;
            // For the pixie bench, num and maxNum are replaced with level values, so the count row
            // shows level over max level instead of built count.
            maxNum = pixiesBench.maxLv;
        }
        else if (maxNum >= 0 && num >= maxNum)
        {
            // 通常建物
            // 所持数上限に達している
            isDisable = true;
            SetDisableText(LocalizeManager.Get("Shop_002_018"));
        }
        // タウンホールレベル
        switch (UnitManager.instance.CanCreateUnit(master.building_id))
        {
        // Unlike the limit checks above, these two results disable the button at once, in addition
        // to setting the flag that the overlay at the end reads.
        case CostActionCheckResult.NotEnoughTownhallLv:
            string setstring = "Shop_002_015";
            // The message is formatted with the localized town hall name and the level the item
            // requires.
            setStr = LocalizeManager.Get(setstring, new System.Collections.ArrayList(){LocalizeManager.Get("Building_Name_100001"), item.townhallLv.ToString()});
            SetDisableText(setStr);
            isDisable = true;
            thisButton.isEnabled = false;
            break;
        case CostActionCheckResult.NotEnoughStorage:
            isDisable = true;
            thisButton.isEnabled = false;
            setStr = LocalizeManager.Get("Shop_002_017",
                                         Singleton<LogicResource>.instance.GetLocalizeName((int)item.costType));
            SetDisableText(setStr);
            break;
        }

        // 詳細更新
        SetBaseInfo();

        // コスト種類
        setStr = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        // The cost icon follows item.costType, while the amount below comes from the pixie bench
        // or from the building master, not from the item price.
        compCostTypeSprite.spriteName = setStr;

        // コスト
        long cost = 0;
        if (isPixie)
        {
            // ピクシー用
            BrisanixLogicUPixiesBench pixiesBench = UnitManager.instance.FindPixiesBench();
            cost = pixiesBench.GetShopValue();
        }
        else
        {
            // 通常建物
            cost = master.buildingCost.value;
        }

        // 資源足りない
        if(item.costType != ResourceType.Gem &&
           cost > 0 && !Singleton<LogicResource>.instance.HasResource(item.costType, cost))
        {
            // Red marks a shortfall only for non-gem costs above zero; gem prices and free entries
            // never turn red here.
            compCostValueLabel.color = Color.red;
        }
        // A zero cost is shown as "-" instead of 0.
        compCostValueLabel.text = (cost == 0)? "-": cost.ToString();

        // 共通情報
        if (isPixie)
        {
            // ピクシー用
            infoLines[0].valueText = LocalizeManager.Get("Shop_002_019",
                new System.Collections.ArrayList(){num,maxNum});
        }
        else
        {
            // Only a building with a limit shows "current/max"; unlimited buildings show a dash in
            // the count row.
            if(maxNum >= 0)
            {
                // 通常建物
                infoLines[0].valueText = LocalizeManager.Get("Shop_002_012",
                    new System.Collections.ArrayList(){num,maxNum});
            }
            else
            {
                infoLines[0].valueText = "-";
            }
        }

        // 基本情報
        if (!isPixie)
        {
            // ピクシー以外
            infoLines[1].valueText = LocalizeManager.Get("Shop_002_016", master.floor_cost);
            // Build time is formatted with the same clock helper used for shield times, then
            // wrapped in the time message.
            var t = Clock.instance.ConvertShieldFormatText(master.buildingTime);
            infoLines[2].valueText = LocalizeManager.Get("Shop_002_009", t);
        }

        // 情報表示
        SetInfoLine(infoLines);

        // 表示不要
        if (isDisable)
        {
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// フロアの設置設定
    /// </summary>
    private void SetFloorItemView()
    {
        // Fills a floor entry; in replace mode the block applies only when the chosen design
        // matches the floor being replaced, otherwise when no new floor can be built.
        string setStr = string.Empty;

        Utility.FindChild(gameObject, "_BuildingContainer").gameObject.SetActive(true);

        // 情報行表示
        LineText[] infoLines = new LineText[] {
            new LineText(LocalizeManager.Get("Shop_002_026"), string.Empty) // 設置中フロアの数/所持できるフロア数
        };

        // 現在設置数
        if (SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Replace)
        {
            // 置き換え
            var changeFloorDesc = FloorDataHelper.GetFloorDesc(SingletonMonoBehaviour<EditFloorProcess>.instance.changeFloorID);
            // Buying the same pattern that is already in the target floor is blocked, so the check
            // compares the item's floor id with the pattern id of the floor being changed.
            if (item.floorID == changeFloorDesc.patternID)
            {
                // 置き換え対象と同じデザイン
                isDisable = true;
                SetDisableText(LocalizeManager.Get("Shop_002_028"));
            }
        }
        else if (!FloorChecker.canBuildNewFloor)
        {
            // 新規フロアを設置できない
            isDisable = true;
            SetDisableText(LocalizeManager.Get("Shop_002_018"));
        }

        // 詳細更新
        SetBaseInfo();

        // コスト
        Cost cost = item.price;
        // Prices of zero or below are shown as a dash; the resource check below still runs for
        // every value.
        if (cost.value > 0)
        {
            compCostValueLabel.text = cost.value.ToString();
        }
        else
        {
            compCostValueLabel.text = "-";
        }
        if (!Singleton<LogicResource>.instance.HasResource(item.costType, cost.value))
        {
            compCostValueLabel.color = Color.red;
        }

        // The icon uses the price's own resource type, while the shortfall check above uses
        // item.costType.
        setStr = Singleton<LogicResource>.instance.GetResourceSpriteName((int)cost.type);
        compCostTypeSprite.spriteName = setStr;

        // 共通情報
        infoLines[0].valueText = LocalizeManager.Get("Shop_002_013",
            new System.Collections.ArrayList(){FloorChecker.currentFloorNum,FloorChecker.currentBuildableMaxNum});

        // 情報表示
        SetInfoLine(infoLines);

        // 表示不要
        if (isDisable)
        {
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Fills a floor skin entry with one of three price states: set-only skins show no price and
    /// are blocked, purchased skins show the purchased label, and others show price and currency
    /// icon.
    /// </summary>
    private void SetFloorSkinItemView()
    {
        string setStr = string.Empty;

        // SetDisableView raises isDisable itself, so a set-only skin ends with the overlay and a
        // disabled button.
        var floorSkinMaster = FloorDataHelper.GetFloorSkinInfo(item.master.skin_id);

        // 限定壁紙処理
        if (floorSkinMaster.isSet)
        {
            // セット限定
            SetDisableView(LocalizeManager.Get("Castle_011_004"));
        }

        SetBaseInfo();

        string priceLabel = string.Empty;
        string priceSpriteName = string.Empty;
        if (floorSkinMaster.isSet)
        {
            priceLabel = string.Empty;
            priceSpriteName = string.Empty;
            compCostValueLabelPurchased.gameObject.SetActive(false);
        }
        else if (floorSkinMaster.isPurchased)
        {
            // 購入済み
            priceLabel = string.Empty;
            priceSpriteName = string.Empty;
            compCostValueLabelPurchased.gameObject.SetActive(true);
        }
        else
        {
            // 価格
            priceLabel = item.price.value.ToString();
            priceSpriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.price.type);
            compCostValueLabelPurchased.gameObject.SetActive(false);
        }
        compCostValueLabel.text = priceLabel;
        compCostTypeSprite.spriteName = priceSpriteName;

        // Passing null hides all three information rows for this layout.
        SetInfoLine(null);

        // 表示不可
        if (isDisable)
        {
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// シールドの設定
    /// </summary>
    private void SetShieldItemView()
    {
        // Fills a shield entry; it can be blocked for lack of resources, for an active repurchase
        // wait, or for league class 6, and each sets isDisable.
        string label = string.Empty;

        // 基本情報
        SetBaseInfo();

        // アイコン
        label = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        compCostTypeSprite.spriteName = label;

        // 金額表記
        int cost = (int)item.cost[0].value;
        // The price is read from the first cost entry and truncated to int for both the label and
        // the resource check.
        label = cost.ToString();
        // 資源
        if(!isDisable &&
           item.costType != ResourceType.Gem &&
           !Singleton<LogicResource>.instance.HasResource(item.costType, cost))
        {
            // Insufficient non-gem resources turn the price red and block the entry with an empty
            // message; the check is skipped when an earlier step already blocked it.
            compCostValueLabel.color = Color.red;
            isDisable = true;
            compDisableMessageLabel.text = "";
        }
        compCostValueLabel.text = label;

        // シールド購入可否
        if (!item.canShieldPurchase)
        {
            isDisable = true;
            // Remaining wait is the repurchase time minus the clock's current time; for example
            // 1000 and 400 give 600, which is formatted into the wait message, while zero or a
            // negative value leaves the message empty.
            int disableTime = (int)(item.shieldRepurchaseTime -  Clock.instance.GetTime());
            if(disableTime <= 0)
            {
                label = string.Empty;
                disableTime = 0;
            }
            else{
                label = LocalizeManager.Get("Shop_002_010",  Clock.instance.ConvertShieldFormatText(disableTime));
            }
            compDisableMessageLabel.text = label;
            compDisableMessageLabel.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }

        // 新シールド開始リーグ
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // This check runs after the repurchase block, so for league class 6 its message replaces
        // any wait text written above.
        if (playerData.currentLeagueClass == 6)
        {
            // 購入不可
            compDisableMessageLabel.text = LocalizeManager.Get("Shop_002_021");
            compDisableMessageLabel.gameObject.SetActive(true);
            isDisable = true;
        }

        SetInfoLine(null);

        // 表示不要
        if (isDisable)
        {
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// おいしいアイテム用の設定
    /// </summary>
    private void SetTreasureItemView()
    {
        // Fills a treasure entry; the event type picks the purchase check, the currency display
        // and how the price is worked out.
        string label = string.Empty;
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // ガチャ
        switch (item.eventType)
        {
            // Gem gacha and orb pouches are blocked when the player-data check refuses the
            // amounts; exchange items only prepare exchangeInfo, which the cost and gain steps
            // below read.
            case (int)LegacyShopItemEventType.GemGacha:
                // 購入条件
                if (!playerData.canGetGem(item.gem, item.freeGem))
                {
                    isDisable = true;
                    compDisableMessageLabel.text = LocalizeManager.Get("Shop_002_027");
                    compDisableMessageLabel.gameObject.SetActive(true);
                }
                break;
            case (int)LegacyShopItemEventType.ExchangeResource:
                item.SetExchangeInfo();
                break;
            case (int)LegacyShopItemEventType.Pouch:
                // 購入条件
                if (!playerData.CanPurchaseOrb(item.orb))
                {
                    isDisable = true;
                    compDisableMessageLabel.text = LocalizeManager.Get("Shop_002_027");
                    compDisableMessageLabel.gameObject.SetActive(true);
                }
                // 所持数
                goPouchContainer.SetActive(true);
                // The owned-count row shows the player's current orb count.
                compPouchNumLabel.text = LocalizeManager.Get("Shop_002_032");
                compPouchNumValueLabel.text = LocalizeManager.Get("Shop_002_033",playerData.orb_num);
                break;
        }
        // The treasure container is turned on for every treasure entry, whatever the event type.
        Utility.FindChild(gameObject, "_TreasureContainer").gameObject.SetActive(true);

        SetBaseInfo();

        // 通貨
        if (item.eventType == (int)LegacyShopItemEventType.GemGacha)
        {
            // アイコンを非表示
            compCostTypeSprite.gameObject.SetActive(false);
        }
        else
        {
            compCostTypeSprite.gameObject.SetActive(true);
            label = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
            compCostTypeSprite.spriteName = label;
        }

        // コスト計算
        int cost = 0;
        switch (item.eventType)
        {
            case (int)LegacyShopItemEventType.GemGacha:
                // Gem gacha shows the ready-formatted price text, so cost stays 0; exchange uses
                // the gem payment and other kinds use the first cost entry.
                label = item.formattedPrice;
                break;
            case (int)LegacyShopItemEventType.ExchangeResource:
                cost = (int)item.exchangeInfo.payGem;
                label = cost.ToString();
                break;
            default:
                // コスト
                cost = (int)item.cost[0].value;
                label = cost.ToString();
                break;
        }

        // コスト表記
        if(!isDisable)
        {
            // Gem and None currencies are never marked red, and an entry already blocked keeps its
            // normal price color.
            if(item.costType != ResourceType.Gem &&
               item.costType != ResourceType.None &&
               !Singleton<LogicResource>.instance.HasResource(item.costType, cost) )
            {
                compCostValueLabel.color = Color.red;
            }
        }
        compCostValueLabel.text = label;

        // 交換増減
        if(item.eventType == (int)LegacyShopItemEventType.ExchangeResource){
            // Only exchange entries show the amount received, taken from exchangeInfo.getResource.
            compExchangeValueLabel.gameObject.SetActive(true);
            label = item.exchangeInfo.getResource.value.ToString();
            compExchangeValueLabel.text = label;
        }
        else{
            compExchangeValueLabel.gameObject.SetActive(false);
        }

        SetInfoLine(null);

        // 表示不要
        if (isDisable)
        {
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// お友達召喚記念券の設定
    /// </summary>
    private void SetEnergyDrinkView()
    {
        // Fills an item entry: it shows the owned count and blocks the purchase when buying would
        // pass the item's maximum amount.
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        // This local flag, not the field, drives the block in this method; SetDisableView still
        // raises the field when it is called.
        bool isDisable = false;

        int num = 0;
        int maxNum = 0;

        // The item master is looked up by the item id inside the shop master's property, and its
        // max amount is the cap.
        ItemMaster master = Worker.WorkerMasterData.instance.itemMaster[(CommonDefine.ItemID)item.master.property.item_id];

        num = playerData.GetItemAmount(master.id);
        maxNum = master.max_amount;
        // 表示不要判定
        isDisable = (num + (long)(ulong)item.master.property.amount) > maxNum; // 最大所持数に達しているか

        // エナジードリンク表示
        goPouchContainer.SetActive(true);
        compPouchNumLabel.text = LocalizeManager.Get("Shop_002_032");
        compPouchNumValueLabel.text = LocalizeManager.Get("Shop_002_033", num);
        // 注釈
        if (isDisable)
        {
            SetDisableView(LocalizeManager.Get("Shop_002_027"));
        }

        SetBaseInfo();

        // コストアイコン
        compCostTypeSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        // コスト
        compCostValueLabel.text = item.cost[0].value.ToString();

        SetInfoLine(null);

        if (isDisable)
        {
            // 非表示
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// 袋アイテムのビュー
    /// </summary>
    private void SetPouchView()
    {
        // Fills a pouch entry: shows the owned pouch count, blocks when the purchase would reach
        // the constant cap, and enables the help button.
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // 所持数
        goPouchContainer.SetActive(true);
        compPouchNumLabel.text = LocalizeManager.Get("Shop_002_032", playerData.pouch_num);
        compPouchNumValueLabel.text = LocalizeManager.Get("Shop_002_033",(playerData.pouch_num));
        // Reaching the cap also blocks, not only passing it: with a cap of 10, owning 8 and buying
        // 2 blocks the entry.
        if(playerData.pouch_num + item.master.pouch_num >= Worker.WorkerMasterData.instance.constants.pouch_max_count){
            SetDisableView(LocalizeManager.Get("Shop_002_027"));
        }

        SetBaseInfo();

        // コストアイコン
        compCostTypeSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        // コスト
        compCostValueLabel.text = item.cost[0].value.ToString();

        // 注釈
        SetHelpButtonEvent();
        if (isDisable)
        {
            // 非表示
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Fills a bonus pass entry; the remaining-days row is shown only while days are above zero,
    /// and the price uses the formatted price text.
    /// </summary>
    private void SetBonusPassiView()
    {
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        // 所持数
        if (playerData.bonus_pass_days > 0)
        {
            Utility.FindChild(gameObject, "_TreasurePassContainer").gameObject.SetActive(true);
            compTreasurePassNumValueLabel.text = LocalizeManager.Get("Shop_002_035", playerData.bonus_pass_days);
        }
        else
        {
            Utility.FindChild(gameObject, "_TreasurePassContainer").gameObject.SetActive(false);
        }

        SetBaseInfo();

        // コストアイコン
        compCostTypeSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        // コスト
        compCostValueLabel.text = item.formattedPrice;

        // 注釈
        SetHelpButtonEvent();
        // Nothing in this method raises isDisable, so the overlay appears only if an earlier call
        // set the field.
        if (isDisable)
        {
            // 非表示
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// 基本表示
    /// </summary>
    private void SetCommonView()
    {
        // At most one of the New, Hot and Sale marks is shown, picked by the master mark value,
        // and none during the tutorial.
        if (GameInfoBrisanix.instance.isTutorial)
        {
            // チュートリアル中の場合はマークを全て非表示
            compNewMark.gameObject.SetActive(false);
            compHotMark.gameObject.SetActive(false);
            compSaleMark.gameObject.SetActive(false);
        }
        else
        {
            // NEW HOT SALE
            switch (item.master.mark)
            {
                case (int)ShopMarkType.New:
                    // New is shown only while the item reports the mark as visible; Hot and Sale
                    // are shown whenever their type is chosen.
                    compNewMark.gameObject.SetActive(item.isNewMarkVisiable);
                    compHotMark.gameObject.SetActive(false);
                    compSaleMark.gameObject.SetActive(false);
                    break;
                case (int)ShopMarkType.Hot:
                    compNewMark.gameObject.SetActive(false);
                    compHotMark.gameObject.SetActive(true);
                    compSaleMark.gameObject.SetActive(false);
                    break;
                case (int)ShopMarkType.Sale:
                    compNewMark.gameObject.SetActive(false);
                    compHotMark.gameObject.SetActive(false);
                    compSaleMark.gameObject.SetActive(true);
                    break;
                default:
                    compNewMark.gameObject.SetActive(false);
                    compHotMark.gameObject.SetActive(false);
                    compSaleMark.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// 素材表示を更新
    /// </summary>
    private void SetMaterialItemView()
    {
        // Fills a material entry: it shows the forge's current count and the training requirement,
        // and turns the count red when buying would pass the forge's capacity.
        bool isOverCapacity = false;

        // 購入条件確認
        ForgingMaterialDesc materialDesc = BrisanixForgeManager.instance.materials[item.materialID];
        // For example, 95 held plus 10 bought against a capacity of 100 sets isOverCapacity; that
        // flag only changes the count color and does not set isDisable.
        if (materialDesc.num + item.materialNum > BrisanixForgeManager.MaterialCapacity)
        {
            isOverCapacity = true;
        }

        // 詳細更新
        SetBaseInfo();

        // コストアイコン
        compCostTypeSprite.spriteName = Singleton<LogicResource>.instance.GetResourceSpriteName((int)item.costType);
        // コスト
        var cost = item.cost[0].value;
        // This layout writes rows 0 and 1 directly instead of through SetInfoLine, so row
        // visibility stays as set in the prefab.
        compCostValueLabel.text = (cost == 0)? "-": cost.ToString();
        if (item.costType != ResourceType.Gem && cost > 0 && !Singleton<LogicResource>.instance.HasResource(item.costType, cost))
        {
            compCostValueLabel.color = Color.red;
        }

        // 所持している材料数表記
        compInfoTitleLine[0].text = LocalizeManager.Get("Pixie_Shop_001_004");
        // 現在数表記
        compInfoValueLine[0].text = LocalizeManager.Get("Pixie_Shop_001_005",
            new System.Collections.ArrayList(){materialDesc.num});
        compInfoValueLine[0].color = (isOverCapacity)? Color.red: Color.white;

        // 訓練必要数
        compInfoValueLine[1].text = string.Empty + materialDesc.training_required_num;

        // 表示不要
        if (isDisable)
        {
            // A blocked material entry gets an empty message along with the overlay.
            SetDisableText(string.Empty);
            compDisableSprite.gameObject.SetActive(true);
            thisButton.isEnabled = false;
        }
    }

    /// <summary>
    /// 基本情報の設置
    /// </summary>
    private void SetBaseInfo()
    {
        // 名前
        compItemNameLabel.text = LocalizeManager.Get(item.name);
        // 説明文
        compItemInfoLabel.text = LocalizeManager.Get(item.description);
        // アイコン
        compItemIconSprite.atlas = GetAtlas(item.master.atlas);
        compItemIconSprite.spriteName = item.sprite;
    }

    /// <summary>
    /// 表示しない情報行を不可視にする
    /// </summary>
    private void SetInfoLine(LineText[] texts)
    {
        // Rows past the end of the given array, or all rows when it is null, are hidden; for
        // example one row shows slot 0 and hides slots 1 and 2.
        for (int i = 0; i < 3; i++)
        {
            if (texts == null || i >= texts.Length)
            {
                compInfoLineTopWidget[i].gameObject.SetActive(false);
            }
            else
            {
                compInfoLineTopWidget[i].gameObject.SetActive(true);
                compInfoTitleLine[i].text = texts[i].titleText;
                compInfoValueLine[i].text = texts[i].valueText;
            }
        }
    }

    /// <summary>
    /// ?ボタンのイベント設定
    /// </summary>
    private void SetHelpButtonEvent()
    {
        // EventDelegate.Set replaces the click handlers instead of adding one, so calling this on
        // each refresh leaves a single handler.
        compHelpSprite.gameObject.SetActive(true);
        EventDelegate.Set(compHelpSprite.onClick, OnHelpButtonClick);
    }

    /// <summary>
    /// ヘルプボタンのクリックイベント
    /// </summary>
    private void OnHelpButtonClick()
    {
        BrisanixConfirmDialog dialog = null;
        // Only bonus pass and pouch items have help text; for any other type no dialog is created
        // and the click does nothing.
        switch (item.type)
        {
            case ShopItemType.BonusPass:
                dialog = new BrisanixConfirmDialog(LocalizeManager.Get("Shop_0015_001"), LocalizeManager.Get("Shop_0015_002"));
                break;
            case ShopItemType.Pouch:
                dialog = new BrisanixConfirmDialog(LocalizeManager.Get("Shop_0014_001"), LocalizeManager.Get("Shop_0014_002"));
                break;
        }
        if (dialog != null)
        {
            // The dialog runs as a coroutine on this entry, and its button callback takes no
            // action.
            StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) => {
            }));
        }
    }

    /// <summary>
    /// 購入できない
    /// </summary>
    private void SetDisableText(string label)
    {
        // Shows the message only; callers raise isDisable themselves when the entry must be
        // blocked.
        compDisableMessageLabel.gameObject.SetActive(true);
        compDisableMessageLabel.text = label;
    }

    /// <summary>
    /// 表示不可
    /// </summary>
    private void SetDisableView(string label)
    {
        // Unlike SetDisableText, this also raises isDisable, so the calling view method shows the
        // overlay at its end.
        compDisableMessageLabel.gameObject.SetActive(true);
        compDisableMessageLabel.text = label;
        isDisable = true;
    }
}

/// <summary>
/// 表示行テキストの型
/// </summary>
public struct LineText
{
    /// <summary>
    /// Being a struct, a LineText held in an array is changed in place when a field is written
    /// through the array index, as the building view does for its value text.
    /// </summary>
    public string titleText;
    public string valueText;

    public LineText(string title, string value)
    {
        titleText = title;
        valueText = value;
    }
}
