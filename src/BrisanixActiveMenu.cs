/*
 * Builds the action buttons of a pop-up menu for the unit that BrisanixActiveMenuManager has as
 * its current unit, with one button subclass per option type for most types listed here. The base
 * class finds its child widgets and asks the subclass for a cost in Initialize, draws the label,
 * sprite and cost in SetCommonUI on Start, and on click runs the subclass's Exec coroutine. A flag
 * on each button and a semaphore on the manager let only one Exec run at a time, and the menu
 * closes afterwards unless the button set keepActive. Most Exec overrides show a confirmation or
 * cost dialog, pay through a process object, and then start a command on BrisanixCommandManager or
 * open another manager's screen.
 */
using UnityEngine;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

// option types
public enum BrisanixActiveMenuType
{
    /// <summary>
    /// Member names are used through ToString() as keys into the manager's activeMenuDataDic, so
    /// renaming a member, Orientaion included, changes which entry supplies a button's sprite and
    /// label.
    /// </summary>
    Info,
    Upgrade,
    Cancel,
    Remove,
    IntoInventory,
    QuickBuild,
    Boost,
    Summon,
    MagicCreate,
    RemoveCancel,
    Enhance,
    Sell,
    Rearm,
    AllRearm,
    UnitEditMode,
    EditFloor,
    GuildMenu,
    GuildSummon,
    Forging,
    ForgingEnhance,
    AllResummon,
    Orientaion,
    PixieShop,
    Collect,
    ForgingPicBook,
}

// Button interface
public class BrisanixActiveMenuButtonBase : MonoBehaviour
{
    /// <summary>
    /// Set by Initialize and used by SetCommonUI and Boost.UpdateMenu as the dictionary key for the
    /// button's sprite and localized name.
    /// </summary>
    public BrisanixActiveMenuType type;
    int index;

    ///<summary>
    /// 可能の状態になる。
    /// 常時可能の情報の場合は必ず１に設定。
    ///</summary>
    bool _isEnable = true;
    /// <summary>
    /// The setter shows the disable sprite whenever the value is false. If the sprite reference is
    /// still null, only the flag is stored, and SetCommonUI later brings the sprite into line with
    /// it.
    /// </summary>
    public bool isEnable
    {
        get
        {
            return _isEnable;
        }
        set
        {
            if(compDisableSprite != null)
            {
                compDisableSprite.gameObject.SetActive(!value);
            }

            _isEnable = value;
        }
    }

    /// <summary>
    /// Filled by SetCost and read by SetCommonUI. useCost shows or hides the cost container,
    /// haveCost picks a red or white cost label, and cost supplies the amount and the resource
    /// icon.
    /// </summary>
    protected bool useCost;
    /// <summary>
    /// When true, run leaves the menu open after Exec finishes; Orientaion sets it so the player
    /// can turn the unit again.
    /// </summary>
    protected bool keepActive;
    protected bool haveCost;
    protected Cost cost;

    public UIButton compButton;
    public UILabel compButtonLabel;
    public UILabel compDisableLabel;
    public UISprite compDisableSprite;
    protected UIWidget compCostContainerWidget;
    protected UILabel compCostLabel;
    protected UISprite compCostSprite;
    protected UILabel compButtonSubLabel;

    // tween
    public BrisanixActiveMenuManager.ButtonTween tween = new BrisanixActiveMenuManager.ButtonTween();

    private bool isRunning; // allow only one process run at one time

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(BrisanixActiveMenuType type, int index)
    {
        this.type = type;
        isEnable = true;
        selected = SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.currentUnit;
        selectedtUnitLogic = selected.logic;
        SetTweenInfo(0.1f);

        compButton = GetComponent<UIButton>();
        // The button is always re-enabled with a white default colour; a disabled option is shown
        // by the disable sprite, not by NGUI's disabled state.
        compButton.isEnabled = true;
        compButton.defaultColor = Color.white;

        compDisableLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "DisableLabel");
        compDisableSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "DisableSprite");
        compButtonLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "ButtonLabel");
        compCostContainerWidget = Utility.GetComponentDeep<UIWidget>(this.gameObject, "CostContainer");
        compCostLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "CostLabel");
        compCostSprite = Utility.GetComponentDeep<UISprite>(this.gameObject, "CostSprite");
        compButtonSubLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "ButtonSubLabel");

        // SetCost runs after the widget lookups because several overrides set isEnable to false,
        // and the setter needs compDisableSprite to show the disabled look.
        SetCost();
    }

    // Use this for initialization
    private void Start()
    {
        // SetCommonUI reads the cost fields and the selected unit that Initialize filled, so
        // Initialize must have run before Unity calls Start.
        SetCommonUI();
    }
  
    /// <summary>
    /// Caches the tween components and starts them from the button's current x position with the
    /// given delay. EventDelegate.Set replaces earlier onFinished callbacks, so calling this again
    /// does not add a second handler.
    /// </summary>
    public void SetTweenInfo(float delay)
    {
        tween.position = gameObject.GetComponent<TweenPosition>();
        tween.alpha    = gameObject.GetComponent<TweenAlpha>();
        tween.Init((int)transform.localPosition.x, delay);
        EventDelegate.Set(tween.position.onFinished, OnFinishTweenPosition);
    }

    /// <summary>
    /// Tells other code that the last position tween has ended. Close clears it first, so it reads
    /// false while the closing tween is still running.
    /// </summary>
    public void OnFinishTweenPosition()
    {
        isFinishedAnimation = true;
    }

    /// <summary>
    /// Called by NGUI when the button is clicked. Clicks are dropped while this button is running,
    /// while the menu is closing, and for a unit whose status is Broken.
    /// </summary>
    private void OnClick()
    {
        // Discard over multiple clicked
        if(isRunning || SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.isClosing)
        {
            return;
        }

        if (selected.logic.status == LogicUnitStatus.Broken) // disable when building is broken
        {
            return;
        }

        StartCoroutine(run());
    }

    /// <summary>
    /// Two guards are used: isRunning stops this button from being started twice, and the
    /// manager-wide semaphore stops any other button. For example, while Sell's confirmation dialog
    /// is open, a click on Upgrade passes its own isRunning check but exits here. Both flags are
    /// cleared before Close so the next menu starts unlocked.
    /// </summary>
    protected IEnumerator run()
    {
        // Semaphore
        if (SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.semaphore)
        {
            yield break;
        }

        isRunning = true; 
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.semaphore = true;
        // Waits for the whole Exec. Work that Exec starts without yielding, such as commands
        // launched from dialog callbacks, can still be running after the semaphore is released.
        yield return StartCoroutine(Exec());
        isRunning = false;
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.semaphore = false;

        if (!keepActive)
        {
            SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        }
    }

    /// <summary>
    /// The default does nothing, so the button only closes the menu; subclasses override this with
    /// their action.
    /// </summary>
    virtual protected IEnumerator Exec()
    {
        yield break;
    }

    public void Show()
    {
        // Plays the button's entry tween from its starting position.
        tween.StartFromPosition();
    }

    public void Close()
    {
        isFinishedAnimation = false;
        tween.StartReverse();
    }

    virtual public void UpdateMenu()
    {
    }

    /// <summary>
    /// Takes the button sprite and label from the manager's data for this option type, then fills
    /// the cost area when useCost is set. Overrides that set isEnable before calling base, or
    /// change widgets after it, depend on this order.
    /// </summary>
    virtual public void SetCommonUI()
    {

         compButton.normalSprite    = SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuDataDic[type.ToString()].spriteName;
         compButtonLabel.text       = SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuDataDic[type.ToString()].localizeName;

        if (useCost)
        {
            compCostContainerWidget.gameObject.SetActive(true);
            // A cost the player cannot pay is shown in red, except for Gem costs, which always
            // stay white.
            if (!haveCost && cost.type != ResourceType.Gem)
            {
                compCostLabel.color        = Color.red;
            }
            else
            {
                compCostLabel.color        = Color.white;
            }

            // A value of 0 shows a localized text instead of a number; for example, a cost of 150
            // shows "150", while a cost of 0 shows the text for that key.
            compCostLabel.text             = (cost.value != 0) ? cost.value.ToString() : LocalizeManager.Get("Tutorial1_99_001_004");
            compCostSprite.spriteName      = Singleton<LogicResource>.instance.GetResourceSpriteName(cost.type);
        }
        else
        {
            compCostContainerWidget.gameObject.SetActive(false);
        }

        // Repeats the setter's work because isEnable may have been set before compDisableSprite
        // was found.
        compDisableSprite.gameObject.SetActive(!isEnable);

        compDisableLabel.text = string.Empty;
        compDisableLabel.gameObject.SetActive(false);
        compButtonSubLabel.gameObject.SetActive(false);

        // The cost icon is switched on here each time; Remove hides it again after calling this
        // method.
        NGUIBridge.ChangeActive(this.gameObject, "CostSprite", true); 
    }
    virtual public void SetCost()
    {
        useCost = false;
    }
    public bool isFinishedAnimation;
    /// <summary>
    /// The unit taken from the manager in Initialize, and its logic cached at the same moment. Most
    /// Exec methods read selected.logic again at click time.
    /// </summary>
    public Unit selected;
    public LogicUnit selectedtUnitLogic;
}

//
// Info
//
public class BrisanixActiveMenuInfo : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Routes by the unit's type number: 103001 opens guild info, 300001 to 300003 open
    /// summon-portal info, and every other type opens the defence info dialog and waits for it to
    /// close. Type 301001 tells the magic lab about the click first and then also falls through to
    /// that dialog.
    /// </summary>
    protected override IEnumerator Exec()
    {
        switch (selected.unitType)
        {
            case 103001:
                SingletonMonoBehaviour<GuildInfoController>.instance.Open();
                break;

            case 300001:
            case 300002:
            case 300003:
                SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.OnSummoningPortalInfoOpened(selected.GetUnitID());
                break;

            default:
                if (selected.unitType == 301001)
                {
                    SingletonMonoBehaviour<BrisanixMagicLabManager>.instance.OnInfoClicked(selected.GetUnitID());
                }
                DefenceInfoDialog pDialog = new DefenceInfoDialog(selected.logic);
                yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(pDialog, false, (string btn) =>
                    {

                    }));
                break;
        }
        yield return null;
    }
}

//
// Upgrade
//
public class BrisanixActiveMenuUpgrade : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// The cost is read from the logic and haveCost is checked against the current resources, so
    /// the red or white label shows whether the player could pay when the menu opened.
    /// </summary>
    override public void SetCost()
    {
        useCost = true;
        haveCost = Singleton<LogicResource>.instance.HasResource(selected.logic.upgradeCost);
        cost = selectedtUnitLogic.upgradeCost;
    }

    override public void SetCommonUI()
    {
        base.SetCommonUI();
    }

    /// <summary>
    /// Cost is read again at click time because resources or level may have changed since SetCost
    /// ran.
    /// </summary>
    protected override IEnumerator Exec()
    {
        cost = selected.logic.upgradeCost;

        bool canUpgrade = false;

        // DispatchUnitProcess reports its answer through a callback, so a local flag carries the
        // answer back into this coroutine.
        yield return StartCoroutine(DispatchUnitProcess((bool result) =>
        {
            canUpgrade = result;
        }));

        // Upgrade dialog
        if (canUpgrade)
        {
            DefenceUpgradeDialog dialog = new DefenceUpgradeDialog(selected.logic);
            // The dialog and everything started from its callback run on DialogManager, which ties
            // their lifetime to that object rather than to this button.
            yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (string btn) =>
                {
                    // Only the dialog's StartButton leads to an upgrade; any other button name
                    // closes it with no action.
                    if ("StartButton" != btn)
                    {
                        return;
                    }

                    // The upgrade is checked again after the dialog closes, so the result matches
                    // the state at that moment rather than when the dialog opened.
                    CostActionCheckResult result = selected.logic.CanUpgradeUnit();
                    switch (result)
                    {
                        case CostActionCheckResult.NotEnoughTownhallLv:
                            {
                                string message = dialog.GetConditionNotEnoughTownhallLvString(selected.logic);
                                SingletonMonoBehaviour<BrisanixShortMessageController>.instance.Register(message);
                            }
                            break;

                        // Shows a notice naming the resource and the storage building for that
                        // resource, taken from the upgrade cost's type.
                        case CostActionCheckResult.NotEnoughStorage:
                            {
                                Cost cost = selected.logic.upgradeCost;
                                BrisanixConfirmDialogS pDialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Empty_Resources_001_001", Singleton<LogicResource>.instance.GetLocalizeName((int)cost.type)),
                                    LocalizeManager.Get("CastleError_001_001", Singleton<LogicResource>.instance.GetStorageUnitName((int)cost.type)), null);
                                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                                    SingletonMonoBehaviour<DialogManager>.instance.Exec(pDialog, false,
                                        delegate(string buttonName)
                                        {
                                        }));
                            }
                            break;

                        // Both Success and NotEnoughResource go through BuilderActionProcess with
                        // the upgrade cost; the Upgrade command starts only when that process
                        // reports Success.
                        case CostActionCheckResult.Success:
                        case CostActionCheckResult.NotEnoughResource:
                            {
                                bool isBuilderProcesssSuccess = false;
                                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                                    BuilderActionProcess.Create().Exec(cost, delegate(BuilderActionProcess.Result result2)
                                    {
                                        switch (result2)
                                        {
                                            case BuilderActionProcess.Result.Success:
                                                isBuilderProcesssSuccess = true;
                                                break;
                                        }
                                        if (isBuilderProcesssSuccess)
                                        {
                                            SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                                                SingletonMonoBehaviour<BrisanixCommandManager>.instance.Upgrade(selected.logic, (bool isSuccess) =>
                                                {
                                                }));
                                        }
                                    })
                                );
                            }
                            break;

                        default:
                            break;
                    }
                })
            );
            yield break;
        }
        yield break;
    }

    /// <summary>
    /// Decides whether the upgrade dialog may open. Only building type 200 while boosting needs a
    /// Yes/No confirmation, where OKButton gives true and any other button false; every other case
    /// reports true at once.
    /// </summary>
    private IEnumerator DispatchUnitProcess(System.Action<bool> canUpgrade)
    {
        switch (selectedtUnitLogic.buildingType)
        {
            case 200:
                if (selected.logic.isBoosting)
                {
                    BrisanixYesNoDialogS pDialog = new BrisanixYesNoDialogS(LocalizeManager.Get("Defenses_confirmation_001_004"), LocalizeManager.Get("Defenses_confirmation_001_005"));
                    yield return StartCoroutine(
                        SingletonMonoBehaviour<DialogManager>.instance.Exec(pDialog, false, (string btn) =>
                        {
                            if (btn == "OKButton")
                            {
                                canUpgrade(true);
                            }
                            else
                            {
                                canUpgrade(false);
                            }
                        })
                    );
                    yield break;
                }
                break;
        }
        canUpgrade(true);
        yield break;
    }
}

//
// Cancel
//
public class BrisanixActiveMenuCancel : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Works only for units that are Upgrading or UnderConstruction and picks the dialog text for
    /// each of the two states. The Cancel command runs only after OKButton, and this coroutine
    /// waits for it to finish.
    /// </summary>
    protected override IEnumerator Exec()
    {
        string title = string.Empty;
        string message = string.Empty;
        if (selected.logic.status != LogicUnitStatus.Upgrading && selected.logic.status != LogicUnitStatus.UnderConstruction)
        {
            yield break;
        }
        if (selected.logic.status == LogicUnitStatus.Upgrading)
        {
            title = LocalizeManager.Get("Defenses_confirmation_001_008");
            message = LocalizeManager.Get("Defenses_confirmation_001_009", selected.logic.localizeName);
        }
        else
        {
            title = LocalizeManager.Get("Defenses_confirmation_001_018");
            message = LocalizeManager.Get("Defenses_confirmation_001_019", selected.logic.localizeName);
        }
        BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS(title, message);
        bool isAgree = false;
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
            {
                isAgree = true;
            }
            else
            {
                isAgree = false;
            }
        }));
        if (!isAgree)
        {
            yield break;
        }
        yield return StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Cancel(selected, null));
    }
}

//
// Remove
//
public class BrisanixActiveMenuRemove : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// haveCost is false only when CanRemove reports missing resources or storage. Every other
    /// result, including ones that are not Success, marks the cost as payable for display.
    /// </summary>
    public override void SetCost()
    {
        useCost = true;
        CostActionCheckResult result = selectedtUnitLogic.CanRemove();
        switch (result)
        {
            case CostActionCheckResult.NotEnoughResource:
            case CostActionCheckResult.NotEnoughStorage:
                haveCost = false;
                break;

            default:
                haveCost = true;
                break;
        }
        cost = selectedtUnitLogic.removeCost;
    }

    /// <summary>
    /// The button's own sprite shows the currency: Gold removal costs use one sprite and all other
    /// resource types use the other. The separate cost icon is hidden after base shows it.
    /// </summary>
    public override void SetCommonUI()
    {
        base.SetCommonUI();
        string spriteName = string.Empty;

        if (selected.logic.removeCost.type == ResourceType.Gold)
        {
            spriteName = "room_coin";
        }
        else
        {
            spriteName = "room_mana";
        }
        NGUIBridge.ChangeActive(this.gameObject, "CostSprite", false);
        compButton.normalSprite = spriteName;
    }

    protected override IEnumerator Exec()
    {
        // Both input and GUI interaction are blocked during the builder process. The handles they
        // return are used to lift the blocks afterwards, whatever result the process reports.
        const int DISABLE_INPUT_BAP = -1;
        const int DISABLE_GUI_INTERACTION_BAP = -1;

        int disableInputHandle = BrisanixGameSystemManager.instance.DisableInput(DISABLE_INPUT_BAP);
        int disableGUIInteractionHandle = BrisanixGameSystemManager.instance.DisableGUIInteraction(DISABLE_GUI_INTERACTION_BAP);

        bool isBAPSuccess = false;
        yield return StartCoroutine(BuilderActionProcess.Create().Exec(selected.logic.removeCost, delegate(BuilderActionProcess.Result result)
        {
            switch (result)
            {
                case BuilderActionProcess.Result.Success:
                    isBAPSuccess = true;
                    break;
            }
        }));

        BrisanixGameSystemManager.instance.EnableInput(disableInputHandle);
        BrisanixGameSystemManager.instance.EnableGUIInteraction(disableGUIInteractionHandle);

        // The Remove command is started only after the builder process succeeds. It is not
        // awaited, so the menu may close before it ends.
        if (isBAPSuccess)
        {
            StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Remove(selected, (bool isSuccess) =>
            {
            }));
        }
        yield break;
    }
}

// 
// Intokai
//
public class BrisanixActiveMenuIntoInventory : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// The game controller applies or cancels any pending inventory selection before the selected
    /// unit itself is moved into the inventory.
    /// </summary>
    protected override IEnumerator Exec()
    {
        SingletonMonoBehaviour<GameController>.instance.AppplyOrCancelInventorySelect();
        selected.IntoInventory();

        yield return null;
    }
}

//
// QuickBuild
//
public class BrisanixActiveMenuQuickBuild : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// The Gem amount is worked out from the logic's quick-finish cost and haveCost is always true,
    /// so the label never turns red.
    /// </summary>
    override public void SetCost()
    {
        useCost = true;
        haveCost = true;
        cost = new Cost(ResourceType.Gem, LogicCost.GetNeedGemForQuickFinish(selectedtUnitLogic));
    }

    protected override IEnumerator Exec()
    {
        // Recomputes the Gem cost when clicked, because the amount from LogicCost can differ from
        // the value shown when the menu opened.
        Cost cost = new Cost(ResourceType.Gem, LogicCost.GetNeedGemForQuickFinish(selected.logic));
        QuickFinishProcess p = QuickFinishProcess.Create();
        yield return StartCoroutine(
            p.Exec(selected.logic, cost, false, (QuickFinishProcess.Result result) =>
            {
            })
        );
    }
}

//
// Boost
//
public class BrisanixActiveMenuBoost : BrisanixActiveMenuButtonBase
{
    override public void SetCost()
    {
        useCost = true;
        haveCost = true;
        cost = selected.logic.boostCost;
    }

    /// <summary>
    /// isEnable is set from CanBoost before base.SetCommonUI so that base shows the matching
    /// disable sprite.
    /// </summary>
    override public void SetCommonUI()
    {
        if (!selected.logic.CanBoost())
        {
            isEnable = false;
        }
        else
        {
            isEnable = true;
        }

        base.SetCommonUI();
    }
    protected override IEnumerator Exec()
    {
        // A disabled boost button does nothing, but run still closes the menu afterwards.
        if (isEnable)
        {
            bool confirm = false;

            string dialogTitle = LocalizeManager.Get("Defenses_confirmation_001_001");
            {
                string key = "Defenses_confirmation_001_002";
                System.Collections.ArrayList args = new System.Collections.ArrayList();
                args.Add(BrisanixHelper.GetUnitTypeLocalize(selected.logic.unitType));
                args.Add(Clock.instance.ConvertShieldFormatText(selected.logic.boostTime));
                // The message is filled with the unit type's localized name and the boost duration
                // formatted by Clock.
                BrisanixCostDialog dialog = new BrisanixCostDialog(dialogTitle, LocalizeManager.Get(key, args), selected.logic.boostCost);
                yield return StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, (string btnName) =>
                    {
                        if (btnName == "OKButton")
                        {
                            confirm = true;
                        }
                    })
                );
            }
            if (!confirm)
            {
                yield break;
            }
            Cost cost = selected.logic.boostCost;
            BrisanixResourceCostProcess.Result costResult = BrisanixResourceCostProcess.Result.Failed;
            // Payment goes through BrisanixResourceCostProcess, and the Boost command starts only
            // on Success. Cancelling the dialog or failing to pay ends Exec with no change.
            yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, (BrisanixResourceCostProcess.Result result) =>
            {
                costResult = result;
            }));

            if (costResult != BrisanixResourceCostProcess.Result.Success)
            {
                yield break;
            }
            StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Boost(selected.logic, (bool isSuccess) =>
            {
            }));
        }
    }

    private float lastCheckTime;

    /// <summary>
    /// Updates at most once per second using Time.time. For example, with lastCheckTime at 12.3 a
    /// call at 13.0 is skipped (0.7 s), and a call at 13.4 runs and stores 13.4. Each update sets
    /// isEnable from CanBoost again.
    /// </summary>
    public override void UpdateMenu()
    {
        if (Time.time - lastCheckTime >= 1.0f)
        {
            if (!selected.logic.CanBoost())
            {
                isEnable = false;
            }
            else
            {
                isEnable = true;
            }

            if (selected.logic.isBoosting)
            {
                // While a boost is running, the label shows the time left from now until
                // boostEndTime, the cost is hidden and the sub-label is shown. Otherwise the
                // localized name and cost come back.
                int span = LogicUnit.Span(Clock.instance.GetTime(), selected.logic.boostEndTime);
                string time = Clock.instance.RemainTime(span);
                compButtonLabel.text = time;
                compCostContainerWidget.gameObject.SetActive(false);
                compButtonSubLabel.gameObject.SetActive(true);

            }
            else
            {
                compButtonLabel.text        = SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuDataDic[type.ToString()].localizeName;
                compCostContainerWidget.gameObject.SetActive(true);
                compButtonSubLabel.gameObject.SetActive(false);
            }

            lastCheckTime = Time.time;
        }
    }
}

//
// Summon
//
public class BrisanixActiveMenuSummon : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.OnLaunchButtonClicked(selected.GetUnitID());
        yield break;
    }
}

//
// MagicCreate
//
public class BrisanixActiveMenuMagicCreate : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Waits one frame before opening the magic lab; Enhance, EditFloor, GuildMenu and the Forging
    /// buttons do the same.
    /// </summary>
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<BrisanixMagicLabManager>.instance.OnLaunchButtonClicked(selected.GetUnitID());
        yield break;
    }
}

//
// Remove Cancel
//
public class BrisanixActiveMenuRemoveCancel : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Works only while the unit is Removing. The RemoveCancel command runs after OKButton, and
    /// this coroutine waits for it to finish.
    /// </summary>
    protected override IEnumerator Exec()
    {
        if (selected.logic.status != LogicUnitStatus.Removing)
        {
            yield break;
        }
        string title = LocalizeManager.Get("Defenses_confirmation_001_020");
        string message = LocalizeManager.Get("Defenses_confirmation_001_021", selected.logic.localizeName);
        BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS(title, message);
        bool isAgree = false;
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
            {
                isAgree = true;
            }
            else
            {
                isAgree = false;
            }
        }));
        if (!isAgree)
        {
            yield break;
        }
        yield return StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.RemoveCancel(selected, null));
    }
}

//
// Enhance
//
public class BrisanixActiveMenuEnhance : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.OnLaunchButtonClicked(selected.GetUnitID());
    }
}

//
// Sell
//
public class BrisanixActiveMenuSell : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        // capacityOver is true when the amount held plus the sell payback would pass the storage
        // capacity for that resource. For example, holding 900 with a payback of 200 and a
        // capacity of 1000 gives 1100 > 1000, so the longer warning message is used.
        long resVal = LogicDataBase.instance.GetPlayerData().GetResource(selected.logic.sellPayback.type);
        bool capacityOver = resVal + selected.logic.sellPayback.value > Singleton<LogicResource>.instance.GetCapacity(selected.logic.sellPayback.type);

        string title = LocalizeManager.Get("Defenses_confirmation_001_016");

        string message = string.Empty;
        if (capacityOver)
        {
            // The warning text takes four arguments, with the unit's localized name both first and
            // last; the normal text takes the first three only.
            string key = "Defenses_confirmation_001_022";
            System.Collections.ArrayList args = new System.Collections.ArrayList();
            args.Add(selected.logic.localizeName);
            args.Add(Singleton<LogicResource>.instance.GetLocalizeName((int)selected.logic.sellPayback.type));
            args.Add(selected.logic.sellPayback.value);
            args.Add(selected.logic.localizeName);
            message = LocalizeManager.Get(key, args);
        }
        else
        {
            string key = "Defenses_confirmation_001_017";
            System.Collections.ArrayList args = new System.Collections.ArrayList();
            args.Add(selected.logic.localizeName);
            args.Add(Singleton<LogicResource>.instance.GetLocalizeName((int)selected.logic.sellPayback.type));
            args.Add(selected.logic.sellPayback.value);
            message = LocalizeManager.Get(key, args);
        }
        BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS(title, message);
        bool isAgree = false;
        yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, (string btn) =>
        {
            if (btn == "OKButton")
            {
                isAgree = true;
            }
            else
            {
                isAgree = false;
            }
        }));
        if (!isAgree)
        {
            yield break;
        }
        // The sale runs only after OKButton, and Exec waits for the Sell command to finish.
        yield return StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Sell(selected, null));
    }
}

//
// Rearm
//
public class BrisanixActiveMenuRearm : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Only a unit with isUsed set gets a rearm cost. Otherwise the button is disabled, and
    /// base.SetCost leaves useCost false so no cost is shown.
    /// </summary>
    public override void SetCost()
    {
        if (selectedtUnitLogic.isUsed)
        {
            useCost = true;
            cost = selectedtUnitLogic.rearmCost;
            haveCost = Singleton<LogicResource>.instance.HasResource(cost);
        }
        else
        {
            isEnable = false;
            base.SetCost();
        }
    }

    protected override IEnumerator Exec()
    {
        // Checks isUsed again at click time. The rearm cost is paid first, and the Recycle command
        // starts without being awaited only when payment succeeds.
        if (selectedtUnitLogic.isUsed)
        {
            bool isSuccess = false;
            yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(selectedtUnitLogic.rearmCost, delegate(BrisanixResourceCostProcess.Result result)
            {
                switch (result)
                {
                    case BrisanixResourceCostProcess.Result.Success:
                        isSuccess = true;
                        break;
                }
            }));
            if (isSuccess)
            {
                StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Recycle(selected, null));
            }
        }
        yield break;
    }
}

//
// All Rearm
//
public class BrisanixActiveMenuAllRearm : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// The total rearm cost comes from TrapRecycle when all traps can be recycled. Otherwise the
    /// button is disabled and shows no cost.
    /// </summary>
    public override void SetCost()
    {		
        if (TrapRecycle.CanAllRecycle())
        {
            useCost = true;
            cost = TrapRecycle.CalcAllRecycleCost();
            haveCost = Singleton<LogicResource>.instance.HasResource(cost);
        }
        else
        {
            isEnable = false;
            base.SetCost();
        }
    }

    override public void SetCommonUI()
    {
        base.SetCommonUI();
    }

    protected override IEnumerator Exec()
    {
        // Both the check and the total cost are taken again at click time, so the payment matches
        // the current traps rather than the ones counted when the menu opened.
        if (TrapRecycle.CanAllRecycle())
        {
            bool isSuccess = false;
			Cost cost =TrapRecycle.CalcAllRecycleCost();
            yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(cost, delegate(BrisanixResourceCostProcess.Result result)
            {
                switch (result)
                {
                    case BrisanixResourceCostProcess.Result.Success:
                        isSuccess = true;
                        break;
                }
            }));
            if (isSuccess)
            {
                StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.AllRecycle(selected, null));
            }
        }
    }
}

//
// Unit Edit mode
//
public class BrisanixActiveMenuUnitEditMode : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// Closes the menu and resets the game controller's state before entering object edit mode.
    /// </summary>
    protected override IEnumerator Exec()
    {
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        SingletonMonoBehaviour<GameController>.instance.ResetState();
        SingletonMonoBehaviour<GameController>.instance.StartObjectEditMode();
        yield break;
    }
}

//
// Edit Floor
//
public class BrisanixActiveMenuEditFloor : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<EditFloorProcess>.instance.StartEdit();
    }
}

//
// Guild Menu
//
public class BrisanixActiveMenuGuildMenu : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<GuildController>.instance.Open();
    }
}

//
// Guild Summon
//
public class BrisanixActiveMenuGuildSummon : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
    }
}

//
// Forging
//
public class BrisanixActiveMenuForging : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<BrisanixForgeManager>.instance.OnForgingButtonClicked(selected);
    }
}

//
// Forging Enhance
//
public class BrisanixActiveMenuForgingEnhance : BrisanixActiveMenuButtonBase
{
    protected override IEnumerator Exec()
    {
        yield return null;
        SingletonMonoBehaviour<BrisanixForgeManager>.instance.OnEnhanceButtonClicked();
    }
}

//
// Orientaion
//
public class BrisanixActiveMenuOrientaion : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// keepActive is set before the turn, so run leaves the menu open and the button can be pressed
    /// again. Once set, it stays true for this button.
    /// </summary>
    protected override IEnumerator Exec()
    {
        yield return null; // wait an event end.
        keepActive = true;
        selected.ChangeDirection();
    }
}

//
// Resummon
//
public class BrisanixActiveMenuResummon : BrisanixActiveMenuButtonBase
{
    /// <summary>
    /// A positive total from the summon portal manager becomes a Mana cost checked against current
    /// resources. A total of zero or less disables the button and shows no cost.
    /// </summary>
    public override void SetCost()
    {
        int costVal = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.GetAllResummonCost();
        if (costVal > 0)
        {
            useCost = true;
            cost = new Cost(ResourceType.Mana, costVal);
            haveCost = Singleton<LogicResource>.instance.HasResource(cost);
        }
        else
        {
            isEnable = false;
            base.SetCost();
        }
    }
    /// <summary>
    /// Waits for the portal manager's AllResummon to finish, so the semaphore stays set for the
    /// whole resummon.
    /// </summary>
    protected override IEnumerator Exec()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.AllResummon());
    }
}

//
// Pixie Shop
//
public class BrisanixActiveMenuPixieShop : BrisanixActiveMenuButtonBase
{
	/// <summary>
	/// Opens the pixie shop right away, then yields one frame before run closes the menu.
	/// </summary>
	protected override IEnumerator Exec()
	{
        SingletonMonoBehaviour<BrisanixShopManager>.instance.OnPixieShopButtonClicked();
        yield return null;
	}
}
