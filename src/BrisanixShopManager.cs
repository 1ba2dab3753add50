/*
 * Runs the in-game shop as a small state machine over ShopState: Awake registers one callback per
 * state with YmFsm, Update ticks it, and each callback does its work only when isStateChanged
 * reports a change. Button handlers collect ShopItemInfo entries from ShopDataHelper and pass them
 * to SetLineup, which stores them and asks for SelectItem; MoveState sends any first entry through
 * Start so the shop controller is opened before the requested state. OnSelectItem dispatches the
 * chosen item by its type to a purchase coroutine. Most of these confirm with a dialog, charge a
 * cost, call the game server, poll a done flag and clear the shared semaphore on their failure
 * exits. The pixie shop section fetches a time-limited lineup from the server and refetches it
 * once a second after the reset time has passed. lockPixieShopTimeReset keeps those refetches from
 * overlapping a pixie purchase or another reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using static TALDAREN.DialogManager;
using TALDAREN.Logic;
using Brisanix;

/// <summary>
/// Reached through SingletonMonoBehaviour&lt;BrisanixShopManager&gt;.instance, which
/// PurchaseIAPItem and IsPixieShopResetTimeOver also use to read their own fields.
/// </summary>
public class BrisanixShopManager : SingletonMonoBehaviour<BrisanixShopManager>
{
    /// <summary>
    /// Written by OnSelectItem before any purchase coroutine starts; GetSelectItemInfo and
    /// PurchasePixie read the item back through this id rather than through their own parameter.
    /// </summary>
    [HideInInspector]
    public int selectItemID;

    /// <summary>
    /// PurchaseIAPItem reads this first; when it is false, a store-payment dialog is shown and the
    /// purchase stops before anything else happens.
    /// </summary>
    public bool canMakePayment = false;
    /// <summary>
    /// Set to true when a purchase coroutine starts and back to false on its cancel and failure
    /// exits, in StartCallback and in EndCallback.
    /// </summary>
    public bool semaphore = false;
    /// <summary>
    /// Gate for MoveState: while it is false, any non-closing request is sent through Start first.
    /// It becomes true only in StartCallback, after the shop controller has been opened.
    /// </summary>
    public bool isFinishedStartState = false;
    /// <summary>
    /// Raised by Close and lowered again each time the Start state is entered.
    /// </summary>
    public bool isClosing = false;

    /// <summary>
    /// Last array given to SetLineup; SelectItemCallback scans it for in-app purchase items to
    /// decide whether to wait for the store first.
    /// </summary>
    public ShopItemInfo[] currentLineupList;

    public enum ShopState
    {
        Hidden,
        Start,
        SelectCategory,
        SelectItem,
        PixieShopStart,
        End,
    }
    /// <summary>
    /// Target that StartCallback forwards to after the controller opens; MoveState fills it
    /// whenever it has to detour through Start.
    /// </summary>
    public ShopState nextStateAfterStart = ShopState.Hidden;

    protected YmFsm<ShopState> fsm = new YmFsm<ShopState>();

    /// <summary>
    /// True while the pixie shop lineup is the one being shown. It is cleared by ResetState,
    /// EndCallback and ShowGemLineup, and it is required by CanGetPixieShopItemsAPI.
    /// </summary>
    public bool isPixieShopOpened = false;
    /// <summary>
    /// Server next_reset_time of the current pixie lineup, compared with Clock time in
    /// IsPixieShopResetTimeOver. Zero means no lineup has been received, and both the balloon check
    /// and the polling loop treat it specially.
    /// </summary>
    public long pixieNextResetTime = 0;
    /// <summary>
    /// Server time_limited_shop_at of the current pixie lineup; UserCheckedNewPixieShopItems copies
    /// it into the persisted check time to mark the lineup as seen.
    /// </summary>
    public long pixieResetTime = 0;
    public bool isPixieShopLineup = false;
    /// <summary>
    /// While true, ResetPixieShopByTime returns at once and CanGetPixieShopItemsAPI reports false.
    /// It is held during pixie purchases and resets so that the lineup is not replaced in the
    /// middle of a flow.
    /// </summary>
    public bool lockPixieShopTimeReset = false;
    public bool isShowPixieShopBallon = false;

    public static readonly string SHOP_PIXIESHOP_CHECKEDTIME_KEY = "Shop.PixieShopCheckTime";
    /// <summary>
    /// Writing this property persists the value to PlayerPrefs and saves right away before updating
    /// the field, so the seen-lineup marker survives a restart.
    /// </summary>
    public long pixieShopItemUserCheckTime
    {
        get
        {
            return _pixieShopItemUserCheckTime;
        }
        set
        {
            // PlayerPrefs stores only an int, so the long is cast down here, while the field keeps
            // the full long for the rest of the session.
            PlayerPrefs.SetInt(SHOP_PIXIESHOP_CHECKEDTIME_KEY, (int)value);
            PlayerPrefs.Save();
            _pixieShopItemUserCheckTime = value;
        }
    }
    /// <summary>
    /// Initialize loads this backing field directly from PlayerPrefs, which avoids a pointless
    /// write-back through the setter.
    /// </summary>
    public long _pixieShopItemUserCheckTime;
    /// <summary>
    /// Handle of the one-second pixie polling loop started in InitializePixieShopOpend; EndCallback
    /// stops it and clears it when the shop closes.
    /// </summary>
    private Coroutine pixieShopCoroutine;
    /// <summary>
    /// Wait dialog shown while pending store transactions are processed. It is created by the start
    /// handler, updated by the proceed handler, and closed and nulled by the finished handler.
    /// </summary>
    private WaitDialog pendingTransactionDialog;

    /// <summary>
    /// Read-only view of the state machine, used by the button handlers, which act only from
    /// Hidden.
    /// </summary>
    public ShopState currentState { get { return fsm.currentState; } }
    /// <summary>
    /// The state callbacks wrap their work in this check, so their bodies run only when it reports
    /// a change.
    /// </summary>
    public bool isStateChanged { get { return fsm.isStateChanged; } }

    /// <summary>
    /// Fixed shop ids that code here refers to directly; OnCarpenterPlusButtonClicked looks up
    /// PixiesTent by its value 1.
    /// </summary>
    public enum ShopItemID
    {
        PixiesTent = 1,
    }

    /// <summary>
    /// Binds every ShopState value to its callback. This has to happen before Update starts ticking
    /// the machine, or requested states would have nothing to dispatch to.
    /// </summary>
    void Awake()
    {
        fsm.RegisterState(ShopState.Hidden, HiddenCallback);
        fsm.RegisterState(ShopState.Start, StartCallback);
        fsm.RegisterState(ShopState.PixieShopStart, PixieShopStartCallback);
        fsm.RegisterState(ShopState.SelectCategory, SelectCategoryCallback);
        fsm.RegisterState(ShopState.SelectItem, SelectItemCallback);
        fsm.RegisterState(ShopState.End, EndCallback);
    }

	/// <summary>
	/// Ticks the state machine once per frame; every state callback below runs from this tick.
	/// </summary>
	void Update()
	{
		fsm.Update();
	}

    /// <summary>
    /// Rebuilds the ShopDataHelper registry from the shop master data. The registry is cleared
    /// first so that a repeated call does not register categories or items twice. Categories are
    /// registered before items, and then the persisted pixie check time is loaded, with 0 when no
    /// value was ever saved.
    /// </summary>
    public void Initialize()
    {
        var masterData = Worker.WorkerMasterData.instance.shopMaster;
        ShopDataHelper.Clear();

        foreach (var cateogory in masterData.categories)
        {
            var newCategory = new ShopCategoryInfo(cateogory);
            ShopDataHelper.RegisterCategory(newCategory);
        }

        for (int i = 0; i < masterData.items.Length; ++i)
        {
            var newItem = new ShopItemInfo(masterData.items[i]);
            ShopDataHelper.RegisterItem(newItem);
        }

        _pixieShopItemUserCheckTime = PlayerPrefs.GetInt(SHOP_PIXIESHOP_CHECKEDTIME_KEY, 0);
    }

    /// <summary>
    /// Routes a state request. Hidden and End are always accepted and reset the start gate. Other
    /// states go straight through once Start has finished; before that, the machine is sent to
    /// Start with the target parked in nextStateAfterStart. For example, from a fresh Hidden,
    /// MoveState(SelectItem) sets Start plus nextStateAfterStart = SelectItem; StartCallback then
    /// opens the controller, sets isFinishedStartState and calls MoveState(SelectItem) again, which
    /// now takes the direct branch.
    /// </summary>
    public void MoveState(ShopState nextState)
    {
        if (nextState == ShopState.Hidden || nextState == ShopState.End)
        {
            fsm.nextState = nextState;
            isFinishedStartState = false;
        }
        else if (isFinishedStartState)
        {
            fsm.nextState = nextState;
            // When a new lineup arrives while SelectItem is already current, forcedStateChange is
            // set so that the same-state move still counts as a change and SelectItemCallback runs
            // again.
            if (fsm.currentState == ShopState.SelectItem && fsm.nextState == ShopState.SelectItem)
            {
                fsm.forcedStateChange = true;
            }
        }
        else
        {
            fsm.nextState = ShopState.Start;
            nextStateAfterStart = nextState;
        }
    }

    /// <summary>
    /// Drops the pixie-shop flags and requests Hidden, which also clears the start gate through
    /// MoveState.
    /// </summary>
    public void ResetState()
    {
        isPixieShopOpened = false;
        lockPixieShopTimeReset = false;
        MoveState(ShopState.Hidden);
    }

    /// <summary>
    /// Copies each server repurchase timestamp onto the matching registered item. Shop ids with no
    /// registered item are skipped without error.
    /// </summary>
    public void SetShieldRepurchaseTime(GameServer.Protocol.PlayersStatus.Shield shieldState)
    {
        foreach (GameServer.Protocol.PlayersStatus.Shield.Info info in shieldState.shop_infos)
        {
            var item = ShopDataHelper.FindItem(info.shop_id);
            if (item != null)
            {
                item.shieldRepurchaseTime = info.purchasable_at;
            }
        }
    }

    /// <summary>
    /// Hidden has no per-frame work; the shop stays idle until a handler calls MoveState.
    /// </summary>
    void HiddenCallback()
    {
    }

    /// <summary>
    /// Entry work for every opening of the shop. In the edit room it clears the current selection
    /// and closes the active menu, then it opens the shop controller and forwards to the parked
    /// target. isFinishedStartState is set before the forwarding MoveState call; in the other
    /// order, MoveState would route straight back to Start. If the parked target is Hidden, which
    /// is its initial value, the forward call clears the gate again.
    /// </summary>
    void StartCallback()
    {
        if (isStateChanged)
        {
            // A new session starts with no close pending, no purchase in progress and no pixie
            // reset lock.
            isClosing = false;
            semaphore = false;
            lockPixieShopTimeReset = false;

            if (GameInfoBrisanix.instance.currentScene == Scene.EditRoom)
            {
                SingletonMonoBehaviour<GameController>.instance.selected = null;
                SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close();
            }
            SingletonMonoBehaviour<BrisanixShopController>.instance.Open();
            isFinishedStartState = true;
            MoveState(nextStateAfterStart);
        }
    }

    /// <summary>
    /// Entry to the pixie shop starts its polling and either fetches or shows the stored lineup;
    /// see InitializePixieShopOpend.
    /// </summary>
    void PixieShopStartCallback()
    {
        if (isStateChanged)
        {
            InitializePixieShopOpend();
        }
    }

    /// <summary>
    /// Shows the category view by opening the controller's sub container once on entry.
    /// </summary>
    void SelectCategoryCallback()
    {
        if (isStateChanged)
        {
            SingletonMonoBehaviour<BrisanixShopController>.instance.OpenSubContainer();
        }
    }

    /// <summary>
    /// When the lineup contains any in-app purchase item, the store process has to report back
    /// before the item list opens. In that case a spinner is shown and the pending-transaction
    /// handlers are attached. Lineups without such items open immediately.
    /// </summary>
    void SelectItemCallback()
    {
        if (isStateChanged)
        {
            if (IncludesPurchaseItem(currentLineupList))
            {
                GameSystemManager.instance.StartLoadSpinner(true);

                InGameStoreProcess.instance.onPendingTransactionStart += OnInGameStorePendingTransactionStart;
                InGameStoreProcess.instance.onPendingTransactionFinished += OnInGameStorePendingTransactionFinished;
                InGameStoreProcess.instance.onPendingTransactionProceed += OnInGameStorePendingTransactionProceed;

                // The store result is not inspected here: the spinner stops and the sub container
                // opens whatever the outcome.
                InGameStoreProcess.instance.OnShopOpened((InGameStoreProcess.Result result) => {
                    GameSystemManager.instance.StopLoadSpinner();
                    // The same edit-room cleanup as StartCallback is repeated here, because the
                    // store callback can arrive later, after the player may have selected
                    // something.
                    if (GameInfoBrisanix.instance.currentScene == Scene.EditRoom)
                    {
                        SingletonMonoBehaviour<GameController>.instance.selected = null;
                        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close();
                    }
                    SingletonMonoBehaviour<BrisanixShopController>.instance.OpenSubContainer();
                });
            }
            else
            {
                SingletonMonoBehaviour<BrisanixShopController>.instance.OpenSubContainer();
            }
        }
    }

    /// <summary>
    /// Runs while the machine is in End, with no isStateChanged guard. It closes the controller,
    /// releases the purchase semaphore, requests Hidden for the next tick and clears the start gate
    /// and the pixie flag. It also stops the pixie polling loop so that no refetch fires after the
    /// shop is gone.
    /// </summary>
    public void EndCallback()
    {
        SingletonMonoBehaviour<BrisanixShopController>.instance.Close();
        semaphore = false;
        MoveState(ShopState.Hidden);
        isFinishedStartState = false;
        isPixieShopOpened = false;

        if (pixieShopCoroutine != null)
        {
            StopCoroutine(pixieShopCoroutine);
            pixieShopCoroutine = null;
        }

        // The item view history is saved at close time, so badges computed from isAlreadyDisplayed
        // reflect what was seen in this session.
        LogicDataBase.instance.FileSaveShopItemViewHistoryList();

        BrisanixShop_AllNewItemBadge.S_UpdateBadge();
    }

    /// <summary>
    /// Collects the store product ids of every in-app purchase item, in the order ShopDataHelper
    /// returns them. When there are none, the result is an empty array.
    /// </summary>
    public string[] GetAllInAppPurchaseProductID()
    {
        List<ShopItemInfo> iapItems = ShopDataHelper.FindAllItem(ShopItemEventType.InAppPurchase);

        string[] result = new string[iapItems.Count];
        for (int i = 0; i < result.Length; ++i)
        {
            result[i] = iapItems[i].productID;
        }

        return result;
    }

    /// <summary>
    /// Returns false for a null or empty lineup. Otherwise it returns true if any entry's eventType
    /// equals the InAppPurchase value, compared as an int.
    /// </summary>
    bool IncludesPurchaseItem( ShopItemInfo[] items )
    {
        if ( items == null || items.Length == 0 )
        {
            return false;
        }

        int index = System.Array.FindIndex<ShopItemInfo>( items, 
                        (ShopItemInfo item)=>{ return item.eventType == (int)ShopItemEventType.InAppPurchase; } );

        return index == -1 ? false : true;
    }
    #region // button callbacks

    /// <summary>
    /// The single funnel for showing items: it stores the lineup and its pixie flag, then requests
    /// SelectItem. From Hidden, this goes through Start; from SelectItem, it forces the entry
    /// callback to run again.
    /// </summary>
    public void SetLineup( ShopItemInfo[] items , bool isPixieShopItem = false )
    {
        currentLineupList = items;
        isPixieShopLineup = isPixieShopItem;
        
        MoveState(ShopState.SelectItem);
    }

    /// <summary>
    /// Opens the category view only from Hidden and only while the new-building controller is not
    /// open.
    /// </summary>
    public void OnLaunchButtonClicked()
    {
        if (currentState == ShopState.Hidden && !SingletonMonoBehaviour<NewBuildingController>.instance.isOpend)
        {
            MoveState(ShopState.SelectCategory);
        }
    }
    
    /// <summary>
    /// Builds a one-entry lineup holding the PixiesTent item, looked up by id 1.
    /// </summary>
    public void OnCarpenterPlusButtonClicked()
    {
        if( currentState == ShopState.Hidden )
        {
            var items = new ShopItemInfo[] { ShopDataHelper.FindItem((int)ShopItemID.PixiesTent) };
            SetLineup( items );
        }
    }

    /// <summary>
    /// Lineup of every item in the Shield category, available only from Hidden.
    /// </summary>
    public void OnShiledPlusButtonClicked()
    {
        if( currentState == ShopState.Hidden )
        {
            var items = ShopDataHelper.FindAllItem(CategoryType.Shield).ToArray();
            SetLineup( items );
        }
    }

    /// <summary>
    /// Orb items come first and Pouchi items follow, merged into one list before it becomes the
    /// lineup.
    /// </summary>
    public void OnOrbPlusButtonClicked()
    {
        if( currentState == ShopState.Hidden )
        {
            var items = ShopDataHelper.FindAllItem(ShopItemEventType.Orb);
            items.AddRange( ShopDataHelper.FindAllItem(ShopItemEventType.Pouchi) );
            SetLineup( items.ToArray() );
        }
    }
    
    /// <summary>
    /// Lineup of every item whose event type is Item, opened only from Hidden.
    /// </summary>
    public void OnEnergyPlusButtonClicked()
    {
        if( currentState == ShopState.Hidden )
        {
            var items = ShopDataHelper.FindAllItem(ShopItemEventType.Item);
            SetLineup( items.ToArray() );
        }
    }

    /// <summary>
    /// Shows the floor-skin lineup and starts the skin edit process with -1 rather than an item id;
    /// OnSelectItem later passes the chosen id to StartSkin.
    /// </summary>
    public void OnReplaceFloorSkinButtonClicked()
    {
        if (currentState == ShopState.Hidden)
        {
            var items = ShopDataHelper.FindAllItem(ShopItemEventType.FloorSkin).ToArray();
            SetLineup(items);

            // BrisanixRoom 의 설계도를 보여주면서 통신대기.
            SingletonMonoBehaviour<EditFloorProcess>.instance.StartSkin(-1);
        }
    }

    /// <summary>
    /// The same floor-skin lineup as OnReplaceFloorSkinButtonClicked, but without starting the edit
    /// process.
    /// </summary>
    public void ShowSkinLineup()
    {
        if (currentState == ShopState.Hidden)
        {
            var items = ShopDataHelper.FindAllItem(ShopItemEventType.FloorSkin).ToArray();
            SetLineup(items);
        }
    }

    /// <summary>
    /// Guarded the same way as the launch button: only from Hidden and only while the new-building
    /// controller is closed.
    /// </summary>
    public void OnGemPlusButtonClicked()
    {
        if( currentState == ShopState.Hidden && !SingletonMonoBehaviour<NewBuildingController>.instance.isOpend)
        {
            ShowGemLineup();
        }
    }

    /// <summary>
    /// Unlike the other lineup handlers, this one has no Hidden check, so it can switch an open
    /// shop to gems. If the pixie shop is showing, that flag is dropped first and the controller's
    /// container reference is refreshed, so the gem list does not go into the pixie container.
    /// </summary>
    public void ShowGemLineup()
    {
        // 픽시샵이 켜져 있으면 끈다.
        if (isPixieShopOpened == true)
        {
            isPixieShopOpened = false;
            SingletonMonoBehaviour<BrisanixShopController>.instance.RefreshCommonContainerReference();
        }

        // The filter keeps every registered item whose isGem is true.
        var items = ShopDataHelper.FindAllItem(
            info => { return info.isGem; }
        ).ToArray();

        SetLineup(items);

        // This check runs after SetLineup has only set fsm.nextState. When the shop was already in
        // SelectItem, the controller swaps the lineup right away; from Hidden, the state still
        // reads Hidden, so this step is skipped and the normal entry path shows the items.
        if (currentState == ShopState.SelectItem)
            SingletonMonoBehaviour<BrisanixShopController>.instance.ChangeLineup();

    }

    /// <summary>
    /// The bonus pass lineup is every item with the InAppPurchase event type, available only from
    /// Hidden.
    /// </summary>
    public void OnBonusPassButtonClicked()
    {
        if (currentState == ShopState.Hidden)
        {
            var items = ShopDataHelper.FindAllItem(ShopItemEventType.InAppPurchase).ToArray();
            SetLineup(items);
        }
    }

    /// <summary>
    /// End bypasses the start gate in MoveState, so Close works from any state. isClosing is raised
    /// after the request.
    /// </summary>
    public void Close()
    {
        MoveState(ShopState.End);
        isClosing = true;
    }

    /// <summary>
    /// Passes straight through to the controller; true asks for a rebuild, which the purchase flows
    /// use after counts change.
    /// </summary>
    void RefreshItemButtons(bool isRebuilding = false)
    {
        SingletonMonoBehaviour<BrisanixShopController>.instance.RefreshItemButtons(isRebuilding);
    }

    /// <summary>
    /// Returns to the category view. From a shop that has not started, MoveState routes this
    /// through Start.
    /// </summary>
    public void OnBackButtonClicked()
    {
        MoveState(ShopState.SelectCategory);
    }

    /// <summary>
    /// Handles a generic back action. If the controller or its back button is missing, it returns
    /// without doing anything. If the back button is enabled, it goes back to categories; otherwise
    /// it closes the shop. An open pixie shop is closed first.
    /// </summary>
    public void UndoSeqeunce()
    {
        if( null == SingletonMonoBehaviour<BrisanixShopController>.instance )
        {
            return;
        }

        if (isPixieShopOpened)
        {
            Close();
        }

        if ( null == SingletonMonoBehaviour<BrisanixShopController>.instance.backButton )
        {
            return;
        }
        if( null == SingletonMonoBehaviour<BrisanixShopController>.instance.backButton.gameObject )
        {
            return;
        }
        
        if (SingletonMonoBehaviour<BrisanixShopController>.instance.backButton.enabled)
        {
            OnBackButtonClicked();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// The raw id is cast to CategoryType and every item in that category becomes the lineup.
    /// </summary>
    public void OnCategoryButtonClicked(int categoryID)
    {
        var items = ShopDataHelper.FindAllItem((CategoryType)categoryID).ToArray();
        SetLineup(items);
    }

    /// <summary>
    /// Returns null when selectItemID is not registered, for example before any item has been
    /// selected.
    /// </summary>
    public ShopItemInfo GetSelectItemInfo()
    {
        return ShopDataHelper.FindItem(selectItemID);
    }

    /// <summary>
    /// Floor-category lineup, opened only from Hidden.
    /// </summary>
    public void OnEditFloorShopButtonClicked()
    {
        if (currentState == ShopState.Hidden)
        {
            var items = ShopDataHelper.FindAllItem(CategoryType.Floor).ToArray();
            SetLineup(items);
        }
    }

    /// <summary>
    /// Same floor lineup, with no Hidden check, followed by starting the replace flow for the given
    /// floor id.
    /// </summary>
    public void ShowReplaceFloorLineup(int floorID)
    {
        var items = ShopDataHelper.FindAllItem(CategoryType.Floor).ToArray();
        SetLineup(items);
        SingletonMonoBehaviour<EditFloorProcess>.instance.StartReplace(floorID);
    }

    /// <summary>
    /// Records the selection and dispatches on the item type; unknown ids return after the id is
    /// stored. GEM and BonusPass share the in-app purchase flow. ReplaceFloor hands the id to the
    /// floor editor and leaves the shop state unchanged. The two skin types end the shop
    /// immediately. Types not listed here do nothing beyond recording the id.
    /// </summary>
    public void OnSelectItem(int itemID)
    {
        selectItemID = itemID;

        var itemInfo = ShopDataHelper.FindItem(selectItemID);
        if (itemInfo == null)
            return;
        switch (itemInfo.type)
        {
            case ShopItemType.Building:
                StartCoroutine(PurchaseBuilding(itemID));
                break;
            case ShopItemType.Pixie:
                StartCoroutine(PurchasePixie(itemID));
                break;
            case ShopItemType.GEM:
                StartCoroutine(PurchaseIAPItem(itemID));
                break;
            case ShopItemType.Pouch:
                StartCoroutine(PurchasePouch(itemID));
                break;
            case ShopItemType.BonusPass:
                StartCoroutine(PurchaseIAPItem(itemID));
                break;
            case ShopItemType.ExchangeResource:
                StartCoroutine(BuyExchangeItem(itemID, itemInfo.exchangeInfo));
                break;
            case ShopItemType.Shield:
                StartCoroutine(RunBuyShieldProcess(itemID));
                break;
            case ShopItemType.Orb:
                StartCoroutine(RunBuyOrbProcess(itemID));
                break;
            case ShopItemType.Floor:
                StartCoroutine(RunBuyFloorProcess(itemID));
                break;
            case ShopItemType.ReplaceFloor:
                SingletonMonoBehaviour<EditFloorProcess>.instance.OnReplaceShopItemSelected(itemID);
                break;
            case ShopItemType.FloorSkin:
            case ShopItemType.ReplaceFloorSkin:
                // In the edit room the skin is applied through StartSkin; elsewhere it goes
                // through the change-skin path. In both cases the shop then moves to End.
                if (GameInfoBrisanix.instance.currentScene == Scene.EditRoom)
                {
                    SingletonMonoBehaviour<EditFloorProcess>.instance.StartSkin(itemID);
                }
                else
                {
                    SingletonMonoBehaviour<EditFloorProcess>.instance.OnChangeSkinShopItemSelected(itemID);
                }
                MoveState(ShopState.End);
                break;
            case ShopItemType.Item :
                StartCoroutine(BuyItemCoroutine(itemID));
                break;
        }
    }

    /// <summary>
    /// Pixie shop entries carry their pixieDesc, so the whole ShopItemInfo is passed on instead of
    /// only an id.
    /// </summary>
    public void OnMaterialItemSelected( ShopItemInfo selectedShopItemInfo )
    {
        StartCoroutine( PurchaseMaterial_PixieShop( selectedShopItemInfo ) );
    }
    #endregion

    #region // index == ShopItemType.GEM
    /// <summary>
    /// Store purchase for gems and the bonus pass. The flow checks payment availability and bonus
    /// pass eligibility, then shows a price confirmation. After OK it blocks level loading,
    /// attaches the pending-transaction handlers and calls InGameStoreProcess.Buy. Each result code
    /// then shows its own dialog, and updateInterrupt is lowered either straight away or when that
    /// dialog is dismissed.
    /// </summary>
    IEnumerator PurchaseIAPItem(int itemID)
    {
        var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

        if (SingletonMonoBehaviour<BrisanixShopManager>.instance.canMakePayment == false)
        {
            BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_001"), LocalizeManager.Get("Charge_Dialog__001_002"));
            StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
            {
            }));
            yield break;
        }

        // Server routine updates are interrupted for the duration of the purchase; the result
        // branches below lower this flag again.
        BrisanixServerRoutineSubscription.instance.updateInterrupt = true;

        var itemInfo = ShopDataHelper.FindItem(itemID);
        if (itemInfo.type == ShopItemType.BonusPass && player.canPurchaseBonusPass == false)
        {
            BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Shop_0013_001"), LocalizeManager.Get("Shop_0013_002"));
            yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
            {
            }));
            yield break;
        }

		bool isPurchase = false;

        BrisanixCostDialog purchaseDialog = null;
        if (itemInfo.type == ShopItemType.GEM)
        {
            string dialogMessageLocalizationKey = "Shop_003_004";
            ArrayList values = new ArrayList();
            values.Add(LocalizeManager.Get("Resources_004", itemInfo.name));
            // The confirmation shows paid plus free gems together; for example, gem 100 and
            // freeGem 20 display as 120.
            values.Add(itemInfo.gem + itemInfo.freeGem);
            purchaseDialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_003_001", itemInfo.name),
                LocalizeManager.Get(dialogMessageLocalizationKey, values));
        }
        if (itemInfo.type == ShopItemType.BonusPass)
        {
            purchaseDialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_0012_001", itemInfo.name),
                LocalizeManager.Get("Shop_0012_002", itemInfo.name));
        }

        // No resource icon is shown, and the price comes from the item's formattedPrice string
        // rather than from a Cost.
        purchaseDialog.costIcon = string.Empty; // 표시하지 않음.
        purchaseDialog.costValue = itemInfo.formattedPrice;

        yield return StartCoroutine( DialogManager.instance.Exec(purchaseDialog, false, (string btn) =>
        {
			if (btn == "OKButton")
				isPurchase = true;
		}));

		if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }
		// One frame passes after the confirmation closes before the spinner and the store call
		// begin.
		yield return null;

		// 구매가 진행되고 있는 동안 앱이 종료되는 것을 막는다.
		SuspentionTimer.isAvailableLoadLevel = false;

		GameSystemManager.instance.StartLoadSpinner(true);

        // The handlers are attached before Buy so that pending-transaction events raised during
        // the purchase can show and update the wait dialog.
        InGameStoreProcess.instance.onPendingTransactionStart += OnInGameStorePendingTransactionStart;
        InGameStoreProcess.instance.onPendingTransactionFinished += OnInGameStorePendingTransactionFinished;
        InGameStoreProcess.instance.onPendingTransactionProceed += OnInGameStorePendingTransactionProceed;

        InGameStoreProcess.instance.Buy(itemInfo.id, itemInfo.productID, (InGameStoreProcess.Result result) =>
        {
			// Level loading is allowed again and the spinner stops before the switch, so every
			// result code leaves both of these restored.
			SuspentionTimer.isAvailableLoadLevel = true;

			GameSystemManager.instance.StopLoadSpinner();
            switch (result.code)
            {
                case InGameStoreProcess.ErrorCode.Success:
                    // The local purchased_count is bumped only on success, and the item buttons
                    // are rebuilt afterwards so that limits based on this count take effect.
                    ++itemInfo.purchased_count;

                    BrisanixSoundManager.se.Play(SE.ID_185);

                    if (itemInfo.type == ShopItemType.GEM)
                    {
                        BrisanixConfirmDialog dialog = new BrisanixConfirmDialog(LocalizeManager.Get("Charge_Dialog__001_005"), LocalizeManager.Get("Charge_Dialog__001_006"), null);
                        StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
                        {
                            // For gems, updates resume only once the player dismisses the
                            // thank-you dialog.
                            BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                        }));
                    }
                    else if (itemInfo.type == ShopItemType.BonusPass)
                    {
                        MessageDialog mDialog = new MessageDialog("Common/BrisanixMessageDialogContainer",
                            LocalizeManager.Get("Shop_0017_001", LocalizeManager.Get(itemInfo.name)));
                        StartCoroutine(DialogManager.instance.Exec(mDialog, 2.0f));
                        // For the bonus pass, the message closes on its own after 2 seconds, so
                        // updates resume immediately without waiting on it.
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }
                    RefreshItemButtons(true);
                    break;
                case InGameStoreProcess.ErrorCode.Cancel:
                    BrisanixConfirmDialog dialog2 = new BrisanixConfirmDialog(LocalizeManager.Get("Charge_Dialog__001_007"), LocalizeManager.Get("Charge_Dialog__001_008"), null);
                    StartCoroutine(DialogManager.instance.Exec(dialog2, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;

                case InGameStoreProcess.ErrorCode.WaitParentsAcceptance:
                    BrisanixConfirmDialog dialog3 = new BrisanixConfirmDialog(LocalizeManager.Get("Charge_Dialog__001_013"), LocalizeManager.Get("Charge_Dialog__001_014"), null);
                    StartCoroutine(DialogManager.instance.Exec(dialog3, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;

                // These codes show no dialog; only the update interrupt is released.
                case InGameStoreProcess.ErrorCode.None:
                case InGameStoreProcess.ErrorCode.Error_Process_Working:
                    BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    break;
                case InGameStoreProcess.ErrorCode.Error_GameStore_PendingTransactionProcess:
                    BrisanixConfirmDialogS dialog4 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_003"), LocalizeManager.Get("Charge_Dialog__001_004"));
                    StartCoroutine(DialogManager.instance.Exec(dialog4, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;
                case InGameStoreProcess.ErrorCode.Error_RefusePayment:
                    BrisanixConfirmDialogS dialog0 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_001"), LocalizeManager.Get("Charge_Dialog__001_002"));
                    StartCoroutine(DialogManager.instance.Exec(dialog0, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;
                case InGameStoreProcess.ErrorCode.Error_ProductDataFaild:
                    BrisanixConfirmDialogS dialog1 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_011"), LocalizeManager.Get("Charge_Dialog__001_012"));
                    StartCoroutine(DialogManager.instance.Exec(dialog1, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;
                case InGameStoreProcess.ErrorCode.Error_GameServer_Before:
                case InGameStoreProcess.ErrorCode.Error_GameStore_Purchase:
                    BrisanixConfirmDialogS dialog5 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_011"), LocalizeManager.Get("Charge_Dialog__001_012"));
                    StartCoroutine(DialogManager.instance.Exec(dialog5, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    }));
                    break;
                // This server error, like Error_GameServer_End below, also closes the shop when
                // the dialog is dismissed, while the other errors leave it open.
                case InGameStoreProcess.ErrorCode.Error_GameServer_Begin:
                    BrisanixConfirmDialogS dialog6 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_011"), LocalizeManager.Get("Charge_Dialog__001_012"));
                    StartCoroutine(DialogManager.instance.Exec(dialog6, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                        Close();
                    }));
                    break;
                case InGameStoreProcess.ErrorCode.Error_GameServer_End:
                    BrisanixConfirmDialogS dialog7 = new BrisanixConfirmDialogS(LocalizeManager.Get("Charge_Dialog__001_009"), LocalizeManager.Get("Charge_Dialog__001_010"));
                    StartCoroutine(DialogManager.instance.Exec(dialog7, false, (string btn) =>
                    {
                        BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                        Close();
                    }));
                    break;
                default:
                    BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
                    break;
            }
        });
    }

    /// <summary>
    /// Opens the wait dialog with a progress of 0 out of the number of pending transactions.
    /// </summary>
    void OnInGameStorePendingTransactionStart(int _transactionLength)
    {
        pendingTransactionDialog = new WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("Charge_Dialog__001_016", new ArrayList { 0, _transactionLength }));
        StartCoroutine(DialogManager.instance.Exec(pendingTransactionDialog));
    }

    /// <summary>
    /// The index is shown one-based: index 0 of 3 transactions displays as 1 of 3. Progress
    /// arriving when no dialog exists is ignored.
    /// </summary>
    void OnInGameStorePendingTransactionProceed(int _transactionIndex, int _transactionLength)
    {
        if (pendingTransactionDialog != null)
        {
            pendingTransactionDialog.SetMessageText("MessageLabel", LocalizeManager.Get("Charge_Dialog__001_016", new ArrayList { _transactionIndex + 1, _transactionLength }));
        }
    }

    /// <summary>
    /// When a wait dialog is open, it is closed and a success dialog or a failure dialog with
    /// processed and failed counts is shown; callback runs once that dialog is dismissed. With no
    /// dialog open, callback runs at once. The dialog field is cleared on every path, so the next
    /// batch starts fresh.
    /// </summary>
    void OnInGameStorePendingTransactionFinished(InGameStoreProcess.ErrorCode error, int processCount, int failedCount, System.Action callback)
    {
        if (pendingTransactionDialog != null)
        {
            pendingTransactionDialog.Close();

            if (error == InGameStoreProcess.ErrorCode.Success)
            {
                BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS( LocalizeManager.Get("Charge_Dialog__001_017"), LocalizeManager.Get("Charge_Dialog__001_018"));
                StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }));
            }
            else
            {
                BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS( LocalizeManager.Get("Charge_Dialog__001_019"), LocalizeManager.Get("Charge_Dialog__001_020", new ArrayList { processCount, failedCount }));
                StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }));
            }
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }

        pendingTransactionDialog = null;
    }
    #endregion

    #region // index == ShopItemType.ExchangeResource
    /// <summary>
    /// Exchanges gems for a resource. The cost dialog shows the resource name, the amount and
    /// payGem as a gem cost. After OK the exchange process runs; on success the shop closes and a
    /// one-second result message is shown.
    /// </summary>
    IEnumerator BuyExchangeItem( int itemID , ExchangeInfo exchangeInfo )
    {
        semaphore = true;

        bool isPurchase = false;

        var message = LocalizeManager.Get("Shop_003_002", new ArrayList { Singleton<LogicResource>.instance.GetLocalizeName((int)exchangeInfo.getResource.type), exchangeInfo.getResource.value });
        BrisanixCostDialog dialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_003_001", (object)Singleton<LogicResource>.instance.GetLocalizeName((int)exchangeInfo.getResource.type)),
                    message, new Cost(ResourceType.Gem, exchangeInfo.payGem));
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if ( isPurchase == false )
        {
            semaphore = false;
            yield break;
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // The confirmation flag is reused to carry the exchange result.
        isPurchase = false;
        yield return StartCoroutine(ExchangeProcess.Create().Exec(exchangeInfo.getResource, (ExchangeProcess.Result result) =>
        {
            if (result == ExchangeProcess.Result.Success)
            {
                isPurchase = true;
            }
        }));
        if (isPurchase == false)
        {
            semaphore = false;
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            yield break;
        }
        else
        {
            // The shop is closed before the success message, so the message appears over the game
            // rather than over the shop.
            Close();
            BrisanixSoundManager.se.Play(SE.ID_185);

            MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer",
                LocalizeManager.Get("Shop_004_001", new ArrayList { Singleton<LogicResource>.instance.GetLocalizeName((int)exchangeInfo.getResource.type), exchangeInfo.getResource.value }));
            yield return StartCoroutine( DialogManager.instance.Exec(mdialog, 1.0f));
        }

        // On the failure path the spinner is stopped before the early exit; on success it stops
        // here, after the message has finished.
        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }
    #endregion

    #region // index == ShopItemType.Orb
    /// <summary>
    /// Buys orbs. The player confirms, the first cost entry is charged, the server records the
    /// purchase and the player's orbs are updated from the response. Unlike shields, the shop stays
    /// open afterwards and only the orb display and item buttons are refreshed.
    /// </summary>
    IEnumerator RunBuyOrbProcess(int itemID)
    {
        semaphore = true;

        string message = string.Empty;

        bool isDone = false;
        bool isPurchase = false;

        var itemInfo = ShopDataHelper.FindItem(itemID);
        var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

        // The name key is built from the zero-padded id: item 7 gives "Shop_Item_Name_0007".
        string itemNameLocalizationKey = "Shop_Item_Name_" + itemID.ToString("D4");
        string itemName = LocalizeManager.Get(itemNameLocalizationKey);

        BrisanixCostDialog dialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_010_001"),
            LocalizeManager.Get("Shop_010_002", new ArrayList { itemName, string.Empty }),
            itemInfo.price);

        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        bool costProcessSucceed = false;
        // Only the first entry of itemInfo.cost is charged here.
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(itemInfo.cost[0], true, (BrisanixResourceCostProcess.Result result) =>
        {
            if ( result == BrisanixResourceCostProcess.Result.Success )
            {
                costProcessSucceed = true;
            }
        }));

        if (costProcessSucceed == false)
        {
            semaphore = false;
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            yield break;
        }

        isPurchase = false;

        var request = new GameServer.Protocol.UserOrbsPurchase.Request();
        request.shop_id = (uint)itemID;

        // The response callback sets isDone whether or not there was an error; the loop below
        // polls it once per frame, and isPurchase reports the outcome.
        BrisanixServiceManager.service.gsConnection.UserOrbsPurchase(request,
            (response, err) =>
            {
                isDone = true;

                if (err == AsyncRequestError.None)
                {
                    isPurchase = true;
                    player.PurchasedOrb( response.orb );
                    LocalNotificationEventProcess.instance.NotificateMaxOrbStored();
                }
            });

        while (isDone == false)
        {
            yield return null;
        }

        if (isPurchase == false)
        {
            semaphore = false;
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            yield break;
        }
        SingletonMonoBehaviour<BrisanixShopController>.instance.RefreshOrb();
        RefreshItemButtons();
        // The edit-room orb label is refreshed from the player data that PurchasedOrb updated in
        // the callback.
        SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshOrbLabel(player);

        message = LocalizeManager.Get("Shop_007_001", LocalizeManager.Get(itemInfo.name));

        BrisanixSoundManager.se.Play(SE.ID_185);

        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer", message);
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));
        semaphore = false;
        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }
    #endregion

    #region // index == ShopItemType.Building
    /// <summary>
    /// Makes no server call: it opens the new-building controller with the selected item info and
    /// closes the shop. The item comes from selectItemID, which OnSelectItem set before starting
    /// this coroutine.
    /// </summary>
    public IEnumerator PurchaseBuilding(int itemID)
    {
        semaphore = true;

        SingletonMonoBehaviour<NewBuildingController>.instance.Open();
        SingletonMonoBehaviour<NewBuildingController>.instance.itemInfo = SingletonMonoBehaviour<BrisanixShopManager>.instance.GetSelectItemInfo();
        Close();
        yield break;
    }
    #endregion

    #region // index == ShopItemType.Pixie
    /// <summary>
    /// Buys an extra builder. The builder count is captured before the purchase so the message can
    /// show the change, for example 2 becoming 3. After OK, CanPurchaseBuilder's reported success
    /// decides whether to continue. Then the shop closes, and with input and GUI disabled the
    /// camera moves to the builders' hut and the hut upgrade plays. Input is re-enabled afterwards
    /// with the same handles.
    /// </summary>
    public IEnumerator PurchasePixie(int itemID)
    {
        semaphore = true;
        // The item is looked up through selectItemID rather than the itemID parameter; both hold
        // the same id when the call comes from OnSelectItem.
        ShopItemInfo info = ShopDataHelper.FindItem(selectItemID);
        bool isPurchase = false;
        int beforeBuildersNum = BuildersManager.instance.buildersNum;

        BrisanixCostDialog dialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_008_001"),
                    LocalizeManager.Get("Shop_008_002"),
                    info.price);
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if(isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        isPurchase = false;
        yield return StartCoroutine(BuildersManager.instance.CanPurchaseBuilder(
            (bool isSuccess) =>
            {
                isPurchase = isSuccess;
            }));

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        Close();

        BrisanixSoundManager.se.Play(SE.ID_185);

        string message = LocalizeManager.Get("Shop_009_002") + "\n";
        message += LocalizeManager.Get("Shop_009_003", new ArrayList { beforeBuildersNum, beforeBuildersNum + 1 });
        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer", message);
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));

        // The returned handles have to be passed back to the matching Enable calls below to
        // restore input.
        int handle = BrisanixGameSystemManager.instance.DisableInput();
        int ghandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();

        var builders = BuildersManager.instance.GetBuildersUnit();
        CameraCtrl.instance.LookAtInterporate(builders.transform.position, CameraCtrl.instance.minAngle);
        // The upgrade starts only after the camera has left look-at mode.
        while (CameraCtrl.instance.isLookAtMode)
        {
            yield return null;
        }

        yield return StartCoroutine(BuildersManager.instance.UpgradeBuildersHut());
        yield return new WaitForSeconds(1.0f);

        BrisanixGameSystemManager.instance.EnableInput(handle);
        BrisanixGameSystemManager.instance.EnableGUIInteraction(ghandle);
    }
    #endregion

    #region // index == ShopItemType.Shield
    /// <summary>
    /// Buys shield time. After confirmation and the cost charge, the server is told the shop id and
    /// the current time. On success the shield expiry is extended and a repurchase cooldown is set;
    /// after that the shop closes and a message is shown.
    /// </summary>
    IEnumerator RunBuyShieldProcess(int itemID)
    {
        semaphore = true;

        string message = string.Empty;

        bool isDone = false;
        bool isPurchase = false;

        var itemInfo = ShopDataHelper.FindItem(itemID);

        string itemNameLocalizationKey = "Shop_Item_Name_" + itemID.ToString("D4");
        string itemName = LocalizeManager.Get(itemNameLocalizationKey);

        BrisanixCostDialog dialog = new BrisanixCostDialog(LocalizeManager.Get("Shop_006_001"),
            LocalizeManager.Get("Shop_006_002", new ArrayList { itemName, string.Empty }),
            itemInfo.price);
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        bool costProcessSucceed = false;
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(itemInfo.cost[0], true, (BrisanixResourceCostProcess.Result result) =>
        {
            if (result == BrisanixResourceCostProcess.Result.Success)
            {
                costProcessSucceed = true;
            }
        }));

        if (costProcessSucceed == false)
        {
            semaphore = false;
            yield break;
        }

        isPurchase = false;

        // Here the spinner starts after the cost is charged, not before it as in the orb flow.
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        var request = new GameServer.Protocol.ShieldsPurchase.Request();
        request.shop_id = itemID;
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.ShieldsPurchase(request,
            (response, err) =>
            {
                isDone = true;

                if (err == AsyncRequestError.None)
                {
                    isPurchase = true;

                    var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

                    // With no active shield, the expiry is measured from now; otherwise the time
                    // is added on. For example, with now 1000 and shiledTime 3600, an expiry of 0
                    // becomes 4600 and an expiry of 5000 becomes 8600.
                    if (player.shield_expire_time == 0)
                    {
                        player.shield_expire_time = Clock.instance.GetTime() + itemInfo.shiledTime;
                    }
                    else
                    {
                        player.shield_expire_time += itemInfo.shiledTime;
                    }

                    LocalNotificationEventProcess.instance.NotificateShiledExpire();

                    // The next purchase of this item is blocked until now plus its cool time;
                    // CanAnyShiledPurchase compares against this value.
                    itemInfo.shieldRepurchaseTime = Clock.instance.GetTime() + itemInfo.shiledCoolTime;
                    SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshShiledTime();
                    // The success message is built inside the callback, so it is empty if the
                    // request failed.
                    message = LocalizeManager.Get("Shop_007_001", LocalizeManager.Get(itemInfo.name));
                }
            });

        while (isDone == false)
        {
            yield return null;
        }

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        Close();

        BrisanixSoundManager.se.Play(SE.ID_185);

        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer", message);
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));

        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }
    #endregion

    #region // index == ShopItemType.Floor
    /// <summary>
    /// Waits one frame, starts the floor build process for the item, then ends the shop.
    /// </summary>
    IEnumerator RunBuyFloorProcess(int itemID)
    {
        semaphore = true;

        yield return null;

        SingletonMonoBehaviour<EditFloorProcess>.instance.StartBuild(itemID);

        MoveState(ShopState.End);
    }
    #endregion

    #region // index == ShopItemType.Pouch
    /// <summary>
    /// Buys pouch slots. The dialog shows the current and resulting pouch counts, for example 3
    /// plus 2 giving 5, along with the integer price. After the cost is charged and the server
    /// confirms, the pouches are added and purchased_count is increased. The buttons and the pouch
    /// label are refreshed whether or not the request succeeded.
    /// </summary>
    IEnumerator PurchasePouch(int itemID)
    {
        semaphore = true;

        bool isDone = false;
        bool isPurchase = false;

        var itemInfo = ShopDataHelper.FindItem(itemID);
        var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

        int beforePouchNum = player.pouch_num;
        int afterPouchNum = player.pouch_num + itemInfo.master.pouch_num;

        PurchasePouchDialog dialog = new PurchasePouchDialog(LocalizeManager.Get("Shop_0011_001", itemInfo.name),
            LocalizeManager.Get("Shop_0011_002", itemInfo.name),
            player.pouch_num,
            player.pouch_num + itemInfo.master.pouch_num,
            (int)itemInfo.price.value,
            itemInfo);
        
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        bool costProcessSucceed = false;
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(itemInfo.cost[0], true, (BrisanixResourceCostProcess.Result result) =>
        {
            if (result == BrisanixResourceCostProcess.Result.Success)
            {
                costProcessSucceed = true;
            }
        }));
        if (costProcessSucceed == false)
        {
            semaphore = false;
            yield break;
        }

        isPurchase = false;

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        var request = new GameServer.Protocol.PouchesPurchase.Request();
        request.shop_id = itemID;

        BrisanixServiceManager.service.gsConnection.PouchesPurchase(request,
            (response, err) =>
            {
                isDone = true;

                if (err == AsyncRequestError.None)
                {
                    isPurchase = true;

                    player.AddPouch(itemInfo.master.pouch_num);
                    ++itemInfo.purchased_count;

                }
            });

        while (isDone == false)
        {
            yield return null;
        }

        // This refresh runs before the failure check, so the buttons and the label reflect the
        // real state on both outcomes.
        RefreshItemButtons(true);

        SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshPouchLabel(player);

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        // The semaphore is released before the success message, so another purchase can begin
        // while the message is still showing.
        semaphore = false;

        BrisanixSoundManager.se.Play(SE.ID_185);

        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer",
            LocalizeManager.Get("Shop_0016_001", new ArrayList { LocalizeManager.Get(itemInfo.name), beforePouchNum, afterPouchNum }));
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));

        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }
    #endregion

    #region // 픽시샵
    /// <summary>
    /// Buys a material from the pixie shop. lockPixieShopTimeReset is held for the whole flow and
    /// released on each exit, so the polling loop cannot replace the lineup mid-purchase. The reset
    /// time is checked again after confirmation but before anything is charged, so an entry from an
    /// expired lineup is refused. On success the material is added to the forge and the local
    /// lineup entry is marked sold out.
    /// </summary>
    IEnumerator PurchaseMaterial_PixieShop( ShopItemInfo selectedShopItemInfo )
    {
        lockPixieShopTimeReset = true;

        semaphore = true;

        string message = string.Empty;

        bool isDone = false;
        bool isPurchase = false;

        // Cost and name come from the registry entry for this id, while the slot number comes from
        // the pixieDesc attached to the passed-in entry.
        int itemID = selectedShopItemInfo.id;

        var itemInfo = ShopDataHelper.FindItem(itemID);
        
        string itemName = LocalizeManager.Get( itemInfo.name );
        BrisanixCostDialog dialog = new BrisanixCostDialog(
                                    LocalizeManager.Get("Pixie_Shop_Dialog_002_001"),
                                    LocalizeManager.Get("Pixie_Shop_Dialog_002_002" , new ArrayList { itemName } ),
                                    itemInfo.cost[0]);

        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
                isPurchase = true;
        }));

        if (isPurchase == false)
        {
            semaphore = false;
            lockPixieShopTimeReset = false;
            yield break;
        }


        // If the lineup expired while the confirmation was open, a time-over dialog is shown and
        // nothing is charged.
        if (IsPixieShopResetTimeOver())
        {
            BrisanixConfirmDialog timeoverDialog = new BrisanixConfirmDialog(
                                                        LocalizeManager.Get("Pixie_Shop_Dialog_004_001"),
                                                        LocalizeManager.Get("Pixie_Shop_Dialog_004_002"));

            yield return StartCoroutine(DialogManager.instance.Exec(timeoverDialog, false, (string btn) =>
            {

            }));

            semaphore = false;
            lockPixieShopTimeReset = false;
            yield break;
        }

        bool costProcessSucceed = false;
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(itemInfo.cost[0], true, (BrisanixResourceCostProcess.Result result) =>
        {
            if (result == BrisanixResourceCostProcess.Result.Success)
            {
                costProcessSucceed = true;
            }
        }));

        if (costProcessSucceed == false)
        {
            semaphore = false;
            lockPixieShopTimeReset = false;
            yield break;
        }

        isPurchase = false;

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        var request = new GameServer.Protocol.TimeLimitedShopsPurchase.Request();
        request.shop_id = (uint)itemID;
        // The slot number tells the server which lineup position is being bought, since the same
        // shop id can appear more than once.
        request.no = selectedShopItemInfo.pixieDesc.no;
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.TimeLimitedShopsPurchase(request,
            (response, err) =>
            {
                isDone = true;

                if (err == AsyncRequestError.None)
                {
                    isPurchase = true;

                    SingletonMonoBehaviour<BrisanixForgeManager>.instance.AddMaterial(selectedShopItemInfo.materialID, selectedShopItemInfo.materialNum);
                    
                    // 로컬로 구매가 끝난 아이템은 soldout 처리해준다 , 서버데이타 수정하지 않고 하기때문에 초기화시 서버의 픽시리스트데이타가 들어간다 서버에서 상태가 바뀌길 기다릴 필요없음.
                    GameServer.Protocol.TimeLimitedShopItemDesc descData = ShopDataHelper.GetPixieShopItem( (int)selectedShopItemInfo.pixieDesc.no );
                    descData.soldout = true;
                }
                else
                {
                    isPurchase = false;
                }
            });

        while (isDone == false)
        {
            yield return null;
        }

        if (isPurchase == false)
        {
            // A failed server request shows the same title and message as the time-over case.
            BrisanixConfirmDialog errorDialog = new BrisanixConfirmDialog();
            errorDialog.title = LocalizeManager.Get("Pixie_Shop_Dialog_004_001");
            errorDialog.message = LocalizeManager.Get("Pixie_Shop_Dialog_004_002");
            
            yield return StartCoroutine(DialogManager.instance.Exec(errorDialog, false, (string btn) =>
            {

            }));

            semaphore = false;
            lockPixieShopTimeReset = false;
            yield break;
        }


        RefreshItemButtons();
        message = LocalizeManager.Get("Shop_007_001", LocalizeManager.Get(itemInfo.name));
        BrisanixSoundManager.se.Play(SE.ID_185);
        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer", message);
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));

        // 이 시점까지 아이템 구매. 아이콘 활성화 비활성화가 된다.

        semaphore = false;
        lockPixieShopTimeReset = false;
        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }

    #endregion

    #region //index == ShopItemType.Item
    /// <summary>
    /// Buys a consumable item. The amount owned comes from the player data for the master item id,
    /// and the pouch dialog is reused to show owned and resulting amounts, for example 4 owned plus
    /// 3 giving 7. The request asks for one unit of the shop entry, while locally the player gains
    /// the master amount and purchased_count is increased.
    /// </summary>
    IEnumerator BuyItemCoroutine(int itemID)
    {
        semaphore = true;

        string message = string.Empty;

        bool isDone = false;
        bool isPurchase = false;

        var itemInfo = ShopDataHelper.FindItem(itemID);
        var player = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
        var owned = 0;

        // The master item is looked up by casting the shop entry's item_id to CommonDefine.ItemID.
        var info = Worker.WorkerMasterData.instance.itemMaster[(CommonDefine.ItemID)itemInfo.master.property.item_id];
        owned = player.GetItemAmount(info.id);
        
        {
            PurchasePouchDialog dialog = new PurchasePouchDialog(LocalizeManager.Get("Shop_0011_001", itemInfo.name),
            LocalizeManager.Get("Shop_0011_002", itemInfo.name),
            owned,
            owned + (int)itemInfo.master.property.amount,
            (int)itemInfo.price.value,
            itemInfo);

            yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (string btn) =>
            {
                if (btn == "OKButton")
                    isPurchase = true;
            }));

            if ( false == isPurchase )
            {
                semaphore = false;
                yield break;
            }
        }

        bool costProcessSucceed = false;
        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(itemInfo.cost[0], true, (BrisanixResourceCostProcess.Result result) =>
        {
            if ( result == BrisanixResourceCostProcess.Result.Success )
            {
                costProcessSucceed = true;
            }
        }));

        if (false == costProcessSucceed)
        {
            semaphore = false;
            yield break;

        }

        isPurchase = false;

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        var request = new GameServer.Protocol.UserItemsPurchase.Request();
        request.shop_id = itemID;
        // One unit of the shop entry is requested; the local grant below uses property.amount, not
        // this value.
        request.amount = 1;
        BrisanixServiceManager.service.gsConnection.UserItemsPurchase(request,
            (response, err) =>
            {
                isDone = true;

                if (err == AsyncRequestError.None)
                {
                    isPurchase = true;

                    player.AddItem((CommonDefine.ItemID)itemInfo.master.property.item_id, (int)itemInfo.master.property.amount);
                    message = LocalizeManager.Get("Shop_007_001", LocalizeManager.Get(itemInfo.name));
                    ++itemInfo.purchased_count;
                }
            });

        while (isDone == false)
        {
            yield return null;
        }

        if (isPurchase == false)
        {
            semaphore = false;
            yield break;
        }

        RefreshItemButtons(true);

        BrisanixSoundManager.se.Play(SE.ID_185);

        MessageDialog mdialog = new MessageDialog("Common/BrisanixMessageDialogContainer", message);
        yield return StartCoroutine(DialogManager.instance.Exec(mdialog, 1.0f));
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        semaphore = false;
    }
    #endregion
    /// <summary>
    /// Returns true if any shield item's repurchase time is strictly earlier than now. An empty
    /// shield list, or an item whose time equals now, gives false.
    /// </summary>
    public bool CanAnyShiledPurchase()
    {
        var ret = ShopDataHelper.FindAllItem(ShopItemEventType.Shield).Find(
            (item) =>
            {
                return Clock.instance.GetTime() > item.shieldRepurchaseTime;
            });
        
        return ret == null ? false : true;
    }

    /// <summary>
    /// Only ExchangeResource items can be full; every other type returns false. For those, the
    /// exchange rate is compared with the percentage of free space. It counts as full when the rate
    /// is over 100, when free space is below the rate unless the rate is exactly 100, or when there
    /// is no free space. For example, rate 50 with 30 free is full; rate 100 with 30 free is not;
    /// rate 100 with 0 free is.
    /// </summary>
    public bool IsFullTank(ShopItemInfo item)
    {
        if ( item.eventType == (int)ShopItemEventType.ExchangeResource )
        {
            ResourceType type;
            int rate;
            item.GetExchangeInfo(out type, out rate);

            int number = Singleton<LogicResource>.instance.GetPercentageOfFreeSpace(type);

            if (rate > 100 || (number < rate && rate != 100) || number <= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Counts registered items that are unlocked for the OS level and have not been displayed yet;
    /// the result feeds the shop-wide new-item badge.
    /// </summary>
    public int GetAllUnshownItemNum()
    {
        var items = ShopDataHelper.GetAllItem();
        var unshownItems = items.FindAll(
            (item)=>{
                // BrisanixOnly items are never counted in the shop-wide total, but they are counted
                // when their own category is asked for.
                if(item.category == (int)CategoryType.BrisanixOnly)
                {
                    return false;
                }

                if( item.isOSLvUnlock == false)
                {
                    return false;
                }

                return item.isAlreadyDisplayed ? false : true;
            });

        return unshownItems == null ? 0 : unshownItems.Count;
    }

    /// <summary>
    /// Same count restricted to one category id. Unlike the shop-wide total, BrisanixOnly items are
    /// not excluded here.
    /// </summary>
    public int GetCategoryUnshownItemNum( int categoryID )
    {
        var items = ShopDataHelper.GetAllItem();
        var unshownItems = items.FindAll(
            (item) =>
            {
                if (item.category != categoryID)
                {
                    return false;
                }

                if (item.isOSLvUnlock == false)
                {
                    return false;
                }

                return item.isAlreadyDisplayed ? false : true;
            });

        return unshownItems == null ? 0 : unshownItems.Count;
    }

    public bool IsShowPixieBenchBallon()
    {
        // 요술 밥그릇이 없을 때는 뱃지표시를 보여준다. ( 이펙트는 안보여준다. )
        if (pixieNextResetTime == 0)
        {
            return true;
        }

        // 데이터가 초기화 되고, 초기화 시간동안은 체크하지 않으면 뱃지를 보여준다.
        if (pixieResetTime == pixieShopItemUserCheckTime && !IsPixieShopResetTimeOver() )
        {
            return true;
        }

        // 아닌 경우에는 보여주지 않는다.
        return false;
    }

    /// <summary>
    /// All four conditions must hold before polling refetches: the pixie shop is showing, the item
    /// view is current, no purchase or reset holds the lock, and the reset time has passed.
    /// </summary>
    public bool CanGetPixieShopItemsAPI()
    {
        // 픽시샵이 업데이트 중인 상황에선 리스트 업데이트를 하지 않는다. ( 중복 API 호출 방지 )
        // 서버마스터 값이 처리될 경우 next_reset_time 이 0이 될 경우가 생기기 때문에 픽시샵이 열려있을 경우에는 공급처리를 해야한다.
        if ( isPixieShopOpened && currentState == ShopState.SelectItem && ! lockPixieShopTimeReset && IsPixieShopResetTimeOver() )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True once the clock is strictly past pixieNextResetTime. With a next reset of 1000, a time
    /// of 1000 gives 1 and false, and a time of 1001 gives 0 and true. When the value is 0, it is
    /// true for any positive clock time.
    /// </summary>
    public bool IsPixieShopResetTimeOver()
    {
        if (SingletonMonoBehaviour<BrisanixShopManager>.instance.pixieNextResetTime + 1 - Clock.instance.GetTime() <= 0)
        {
            return true;
        }

        return false;
    }

    #region 픽시샵 시작 루틴 ( 아이템 데이터 업데이트 )
    /// <summary>
    /// The pixie flag is raised before the state request, so it is already set when
    /// PixieShopStartCallback runs, which may happen after a detour through Start.
    /// </summary>
    public void OnPixieShopButtonClicked()
    {
        isPixieShopOpened = true;
        MoveState( ShopState.PixieShopStart );
    }

    /// <summary>
    /// The lock is released and the polling loop starts first. Then either an expired lineup is
    /// refetched from the server, with checkResetTime set so it is marked as seen, or the stored
    /// lineup is shown and marked as seen straight away.
    /// </summary>
    void InitializePixieShopOpend()
    {
        lockPixieShopTimeReset = false;
        pixieShopCoroutine = StartCoroutine( UpdatePixieShopRoutine() );

        if (IsPixieShopResetTimeOver())
        {
            StartCoroutine( ResetPixieShopByTime(true) );
        }
        else    // 초기화 시간이 지나지 않음, 로컬에 저장된 리스트를 보여준다.
        {
            lockPixieShopTimeReset = true; // 초기화 시간이 아직 안됐을 때는 별 다른 조건처리 없이 초기화 함수를 쓰지 못하도록막는다.

            var pixieShopItemArray = GetAllPixieShopItem();
            SetLineup(pixieShopItemArray, true);
            SingletonMonoBehaviour<BrisanixShopController>.instance.SetPixieShopEventUI( pixieShopItemArray.Length <= 0 ? false : true );

            UserCheckedNewPixieShopItems();
            lockPixieShopTimeReset = false;
        }
    }

    /// <summary>
    /// Checks once a second until EndCallback stops it. A zero pixieNextResetTime is skipped so
    /// polling never fetches before a first lineup exists. Because ResetPixieShopByTime sets the
    /// lock before its first yield, the next tick sees the lock and does not start a second reset.
    /// </summary>
    public IEnumerator UpdatePixieShopRoutine()
    {
        while ( true )
        {
            if ( CanGetPixieShopItemsAPI() && pixieNextResetTime != 0 )
            {
                StartCoroutine( ResetPixieShopByTime() );
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Asks the server for the current lineup, replaces the locally registered pixie entries with
    /// the response and stores both reset timestamps. It then polls each frame until the callback
    /// has run.
    /// </summary>
    public IEnumerator GetPixieShopItems()
    {
        bool isDone = false;

        var request = new GameServer.Protocol.TimeLimitedShopsItems.Request();
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.TimeLimitedShopsItems(request,
            (response, err) =>
            {
                ShopDataHelper.ClearPixieShopItem();

                for( int i = 0 ; i < response.list.Length ; i++ )
                {
                    ShopDataHelper.RegisterPixieShopItem( response.list[i] );
                }

                pixieResetTime = response.time_limited_shop_at;
                pixieNextResetTime = response.next_reset_time;

                isDone = true;
            });

        while (isDone == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Refetches the lineup while holding the lock and showing a wait dialog. Short half-second
    /// pauses frame the request, then the new lineup is shown and the event UI is toggled by
    /// whether it has entries. The lock is released only at the end.
    /// </summary>
    public IEnumerator ResetPixieShopByTime(bool checkResetTime = false)  // bool checkResetTime 은 앱 시작 후 초기화할 때만 체크한다.
    {
        if (lockPixieShopTimeReset == true)   // 계속호출되는 픽시샵리스트 초기화함수를 true로 막아두지 않으면 예고없이 아이템 구매 선택시 초기화를 해서 문제가 생기므로 막아둔다.
        {
            yield break;
        }

        lockPixieShopTimeReset = true;

        WaitDialog waitDialog = new WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("Pixie_Shop_Dialog_005_001"));
        StartCoroutine(DialogManager.instance.Exec( waitDialog ));

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(GetPixieShopItems());

        var items = GetAllPixieShopItem();
        SetLineup( items, true );
        SingletonMonoBehaviour<BrisanixShopController>.instance.SetPixieShopEventUI(items.Length <= 0 ? false : true);
        
        if ( checkResetTime == true )
        {
            UserCheckedNewPixieShopItems();
        }

        yield return new WaitForSeconds(0.5f);

        lockPixieShopTimeReset = false;
        waitDialog.Close();
    }

    /// <summary>
    /// Lets the player pay gems for a new lineup. After OK the constant reset cost is charged, then
    /// the server reset is requested. On success the entries, timestamps and seen marker are
    /// updated and the same gem cost is paid locally through LogicResource. If the server request
    /// fails, the lock is released and the shop closes.
    /// </summary>
    public IEnumerator ResetPixieShopByGem()
    {
        lockPixieShopTimeReset = true;

        bool isConfirm = false;
        BrisanixConfirmDialog confirmDialog = new BrisanixConfirmDialog();
		confirmDialog.title = LocalizeManager.Get("Pixie_Shop_Dialog_005_001");
		confirmDialog.message = LocalizeManager.Get("Pixie_Shop_Dialog_005_002", Worker.WorkerMasterData.instance.constants.pixieshop_reset_cost);
        confirmDialog.SetResource( new Cost(ResourceType.Gem, Worker.WorkerMasterData.instance.constants.pixieshop_reset_cost) );
        yield return StartCoroutine(DialogManager.instance.Exec(confirmDialog, false, (btn) =>
        {
            switch (btn)
            {
                case "OKButton":
                    isConfirm = true;
                    break;
            }
        }));

        if (isConfirm == false)
        {
            lockPixieShopTimeReset = false;
            yield break;
        }

        int i = 0;

        bool isDone = false;
        bool isSuccess = false;

        yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec( new Cost( ResourceType.Gem, Worker.WorkerMasterData.instance.constants.pixieshop_reset_cost), false, (BrisanixResourceCostProcess.Result result) =>
        {
            if( result == BrisanixResourceCostProcess.Result.Success)
            {
                isSuccess = true;
            }
        } ));

        if( isSuccess == false )
        {
            lockPixieShopTimeReset = false;
            yield break;
        }

        bool isResetRequestSucceed = false;
        WaitDialog waitDialog = new WaitDialog("Common/BrisanixWaitDialogContainer", LocalizeManager.Get("Pixie_Shop_Dialog_005_001"));
        StartCoroutine(DialogManager.instance.Exec(waitDialog));

        yield return new WaitForSeconds(0.5f);

        var request = new GameServer.Protocol.TimeLimitedShopsReset.Request();
        request.time = Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.TimeLimitedShopsReset(request,
            (response, err) =>
            {
                ShopDataHelper.ClearPixieShopItem();

                if (err == AsyncRequestError.None)
                {
                    for ( i = 0 ; i < response.list.Length ; i++ )
                    {
                        ShopDataHelper.RegisterPixieShopItem( response.list[i] );
                    }

                    pixieResetTime = response.time_limited_shop_at;
                    pixieNextResetTime = response.next_reset_time;

                    UserCheckedNewPixieShopItems();
                    
                    isResetRequestSucceed = true;

                    // The local gem deduction is applied only inside the success branch of the
                    // server callback.
                    Singleton<LogicResource>.instance.Pay(new Cost(ResourceType.Gem, Worker.WorkerMasterData.instance.constants.pixieshop_reset_cost));
                }
                else
                {
                    isResetRequestSucceed = false;
                }

                isDone = true;
            });

        while (isDone == false)
        {
            yield return null;
        }

        if ( isResetRequestSucceed == false )
        {
            lockPixieShopTimeReset = false;
            Close();
            yield break;
        }

        // The new lineup is shown only after the polling loop above has confirmed that the
        // callback ran and succeeded.
        var items = GetAllPixieShopItem();
        SetLineup( items , true );
        SingletonMonoBehaviour<BrisanixShopController>.instance.SetPixieShopEventUI(items.Length <= 0 ? false : true);

        yield return new WaitForSeconds(0.5f);

        waitDialog.Close();
        lockPixieShopTimeReset = false;
    }
    #endregion


    /// <summary>
    /// Assigns through the property, so the marker is also written to PlayerPrefs.
    /// </summary>
    void UserCheckedNewPixieShopItems()
    {
        pixieShopItemUserCheckTime = pixieResetTime;
    }

    /// <summary>
    /// Turns the registered pixie descriptors into a lineup. Each descriptor's shop_id is resolved
    /// through FindItem with true, and the descriptor is attached as pixieDesc so the purchase flow
    /// can send its slot number. The result has one entry per descriptor, and none when no pixie
    /// items are registered.
    /// </summary>
    ShopItemInfo[] GetAllPixieShopItem()
    {
        var pixieShopItemInfoList = ShopDataHelper.GetAllPixieShopItem();
        ShopItemInfo[] pixieShopItemInfoAry = new ShopItemInfo[pixieShopItemInfoList.Count];

        for ( int i = 0 ; i < pixieShopItemInfoAry.Length ; i++ )
        {
            pixieShopItemInfoAry[i] = ShopDataHelper.FindItem( pixieShopItemInfoList[i].shop_id, true );
            pixieShopItemInfoAry[i].pixieDesc = pixieShopItemInfoList[i];
        }

        return pixieShopItemInfoAry;
    }
}
