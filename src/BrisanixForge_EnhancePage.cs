/*
 * Runs the forge enhance screen: the player picks one equipment to enhance, then up to ten others
 * to consume, pays gold and watches a pixie animation before the result. A state machine stepped
 * from Update moves through target selection, material selection, animation and result. Each state
 * callback does its setup when isStateChanged is set. One button per owned equipment is built per
 * opening, cached by equipment id and reset between states. The nested Controller orders these
 * buttons, and PageView draws the panels, tweens and info window. Server replies update the local
 * player data and the cached buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Network;
using Worker;
using TALDAREN.Logic;
using GameServer.Protocol;

public partial class BrisanixForge_EnhancePage : PageControllerBase<BrisanixForge_EnhancePage> {
    #region Property

    /// <summary>
    /// Undo compares these states with &lt;, so their order matters: only None and the two
    /// selection states sit below PixieAnimation.
    /// </summary>
    public enum State {
        None = 0,
        SelectEnhanceTarget,
        SelectExpTarget,

        PixieAnimation,
        EnhanceResult,

        Close,
    }

    public enum AnimationStep {
        Start = 0,
        Instantiated,
        HammerEnd,
        Finished,
    }

    /// <summary>
    /// The sort dialog offers Kind, Lv, Attr, Tier and Time. PartExp has a label key but reaches
    /// the comparer's default case.
    /// </summary>
    public enum SortType {
        Kind,
        Lv,
        Attr,
        PartExp,
        Tier,
        Time,
    }

    /// <summary>
    /// Atlases are searched by the master's atlas_name for the button icons, the preview target
    /// sprite, the animation sprite and the info window.
    /// </summary>
    protected UIAtlasCache atlasCache = new UIAtlasCache("Atlas/Equipments/");
    /// <summary>
    /// Replaced by a fresh machine on the first Open, which also registers the callbacks.
    /// </summary>
    private YmFsm<State> fsm = new YmFsm<State>();

    /// ---- Variable ----

    private readonly int SELECTABLE_EXP_EQUIPMENT_NUM = 10;

    /// <summary>
    /// If any selected material has a tier of at least this value, the player must accept a
    /// confirmation dialog before the gold check.
    /// </summary>
    private readonly int NOTICE_TIER = 3;

    /// <summary>
    /// Stored by the reinforce reply and read later for the success type and bonus ratio, which
    /// choose and label the animation.
    /// </summary>
    private GameServer.Protocol.UserEquipmentsReinforce.Response reinforceResponse;

    /// <summary>
    /// The equipment last shown in the info window by a long press; the favorite toggle acts on
    /// this one.
    /// </summary>
    public LogicPlayerData.TmpBrisanixEquipments.Equipment currentEquipmentInfo;

    /// <summary>
    /// Null while a target is being chosen. A target click sets it, and it is kept through material
    /// selection, animation and result.
    /// </summary>
    public LogicPlayerData.TmpBrisanixEquipments.Equipment enhanceTargetInfo;
    public List<LogicPlayerData.TmpBrisanixEquipments.Equipment> selectedExpEquipments = new List<LogicPlayerData.TmpBrisanixEquipments.Equipment>();

    /// <summary>
    /// Preview of exp gained, gold needed and level after. It is recomputed on entering material
    /// selection and on each material toggle, and its needGold is the amount charged.
    /// </summary>
    private EquipmentEnhanceCalcResult calcResult;

    /// <summary>
    /// Looked up once on the effect container; its Play callbacks drive the pixie, finish and exp
    /// stages.
    /// </summary>
    private EquipmentEnhanceAnimationCtr animationCtr;

    private PageView view = new PageView();
    /// <summary>
    /// On the first Open the view is bound to this controller by passing view.Update as its refresh
    /// callback.
    /// </summary>
    private Controller ctr = new Controller();
    /// <summary>
    /// Localization keys for the sort button label. PageView.Update looks up the current type, so
    /// every SortType needs an entry here.
    /// </summary>
    public readonly Dictionary<SortType, string> sortTypeToText = new Dictionary<SortType, string>()
    {
        { SortType.Kind, "Enhancing_005_001" },
        { SortType.Lv, "Enhancing_005_002" },
        { SortType.Attr, "Enhancing_005_003" },
        { SortType.PartExp, "Enhancing_005_004" },
        { SortType.Tier, "Enhancing_005_005" },
        { SortType.Time, "Enhancing_005_006" },
    };

    [NonSerialized]
    public Dictionary<ulong, ForgeEnhanceButton> cacheButtons = new Dictionary<ulong, ForgeEnhanceButton>();

    public bool isInitialized = false;
    /// <summary>
    /// While true, ClickButton drops every page button except those named in
    /// ignoreSemaphoreButtons; LockClickButton also copies the lock to the base page.
    /// </summary>
    public bool semaphore = false;
    /// <summary>
    /// Set on every Open so the next SetupButtons instantiates buttons. Cleared once they are
    /// built, after which buttons are only reset.
    /// </summary>
    private bool requestRebuild = false;
    /// <summary>
    /// Set when pixie spawning begins. Skip and finish do nothing unless it is true, and finish
    /// clears it so a second press is ignored.
    /// </summary>
    private bool isAnimationStarted = false;
    /// <summary>
    /// Marks a return to material selection after an enhance with the same target. That state then
    /// redraws the buttons and re-marks the target.
    /// </summary>
    private bool isContinuation = false;

    /// <summary>
    /// Target level and exp from before the request. The exp animation runs from these, and a
    /// changed level sends the flow to the result dialog.
    /// </summary>
    public int beforeEquipmentLv = 0;
    public int beforeEquipmentExp = 0;

    [SerializeField]
    private GameObject iconPrefab;

    /// <summary>
    /// The two pixies spawned for the current enhance. Cleared when spawning starts; they are
    /// removed from view when the animation ends or is skipped.
    /// </summary>
    private List<PixieForgeController> pixieCtr = new List<PixieForgeController>();

    /// <summary>
    /// Child names under the CharaCameras object. The cameras found here are shown only while the
    /// pixies are on screen.
    /// </summary>
    private const string PIXIE_CAMERA_RIGHT = "ForgeRightPixieCamera";
    private const string PIXIE_CAMERA_LEFT  = "ForgeLeftPixieCamera";

    private Camera rightPixieViewportCamera;
    private Camera leftPixieViewportCamera;

    /// <summary>
    /// Button names still accepted while the semaphore is set; LockClickButton replaces or clears
    /// the list.
    /// </summary>
    private List<string> ignoreSemaphoreButtons = new List<string>();

    #endregion

    #region event
    private void Update() {
        if (!isOpen) return;
        fsm?.Update();
    }
    #endregion

    #region Main

    public override void Open() {
        base.Open();

        // Bindings, icon prefab, cameras and animation controller are resolved once; later
        // openings reuse them.
        if (!isInitialized) {
            fsm = new YmFsm<State>();
            RegisterState();

            view.Init(this);
            ctr.viewUpdateAction = view.Update;

            if (iconPrefab == null) {
                // Loads the prefab from Resources when the serialized field is empty.
                iconPrefab = Resources.Load("Prefabs/UI/Forge/ForgeEnhanceButton") as GameObject;
            }

            var cameras = GameObject.Find("CharaCameras");
            // Either camera stays null if the object or child is missing; the show and hide
            // toggles check for null.
            if (cameras != null) rightPixieViewportCamera = Utility.GetComponentDeep<Camera>(cameras, PIXIE_CAMERA_RIGHT);
            if (cameras != null) leftPixieViewportCamera = Utility.GetComponentDeep<Camera>(cameras, PIXIE_CAMERA_LEFT);
            animationCtr = Utility.GetComponentDeep<EquipmentEnhanceAnimationCtr>(pageContainer, "+20_ForgingEnhance_Effect");

            isInitialized = true;
        }

        // Re-applies the stored sort so the label and markers match the controller before any
        // button exists.
        ctr.SetSortType(ctr.currentSortType);

        view.Setup(State.SelectEnhanceTarget, 0, 0);

        // Closing destroyed the buttons, so this makes SetupButtons, run by the target-selection
        // state, build fresh ones.
        requestRebuild = true;

        // The change is picked up on a later fsm update, which runs SelectEnhanceTargetCallback.
        fsm.nextState = State.SelectEnhanceTarget;
    }

    protected override void CloseCommon() {
        fsm.nextState = State.Close;

        // ソート用要素の保持を防ぐ為にオブジェクト丸ごと破棄する
        foreach (var button in cacheButtons.Values) {
            // Each button is destroyed through its parent object, the same way consumed materials
            // are.
            Destroy(button.transform.parent.gameObject);
        }
        cacheButtons.Clear();

        // The selection is dropped so the next opening starts with no target or materials.
        enhanceTargetInfo = null;
        selectedExpEquipments.Clear();

        fsm.nextState = State.Close;
        // Steps the machine here so the Close state runs within this call rather than on a later
        // frame.
        fsm.Update();

        base.CloseCommon();
    }

    public override void Undo() {
        // Returns silently when there is no base page to forward to.
        if (null == BrisanixForge_ForgingBasePage.instance) return;

        var currentState = fsm.currentState;
        var nextState = fsm.nextState;

        // The back-out is forwarded only while neither the current nor the pending state has
        // reached the animation. During the animation or the result, the base page is not told to
        // go back.
        if (currentState < State.PixieAnimation && nextState < State.PixieAnimation) {
            BrisanixForge_ForgingBasePage.instance.Undo();
        }
    }

    private void RegisterState() {
        // Every State value gets a callback, so the machine has a handler for whichever state is
        // set.
        fsm.RegisterState(State.None, EmptyCallback);
        fsm.RegisterState(State.SelectEnhanceTarget, SelectEnhanceTargetCallback);
        fsm.RegisterState(State.SelectExpTarget, SelectExpTargetCallback);
        fsm.RegisterState(State.PixieAnimation, PixieAnimationCallback);
        fsm.RegisterState(State.EnhanceResult, EnhanceResultCallback);
        fsm.RegisterState(State.Close, CloseCallback);
    }

    private void EmptyCallback() { }

    private void SelectEnhanceTargetCallback() {
        if (fsm.isStateChanged) {
            // A fresh target selection ends any continuation from an earlier enhance.
            isContinuation = false;

            // Unlocks both the per-button events and the page clicks that the animation locked.
            LockEquipButtonEvent(false);
            LockClickButton(false);

            enhanceTargetInfo = null;
            selectedExpEquipments.Clear();

            // On the first entry after Open this builds the buttons; otherwise it resets every
            // cached button to enhance mode.
            SetupButtons();

            view.Setup(State.SelectEnhanceTarget, 0, 0);
        }
    }

    private void SelectExpTargetCallback() {
        if (fsm.isStateChanged) {
            LockEquipButtonEvent(false);
            LockClickButton(false);

            // 初期化
            selectedExpEquipments.Clear();
            // After an enhance the buttons are reset once, which re-marks the kept target. The
            // flag is cleared so later entries skip this.
            if (isContinuation) {
                SetupButtons();
                isContinuation = false;
            }

            // The selection was just emptied, so the preview shows the zero-material state.
            calcResult = BrisanixGameCalc.EquipmentEnhance(enhanceTargetInfo, selectedExpEquipments);

            // Switching every button to Exp mode makes UpdateView apply the material rules: the
            // target and any equipped or favorite items become unselectable.
            foreach (var button in cacheButtons.Values) {
                button.type = ForgeEnhanceButton.Type.Exp;
                button.UpdateView();
            }

            view.Setup(State.SelectExpTarget, selectedExpEquipments.Count, SELECTABLE_EXP_EQUIPMENT_NUM);
            view.UpdateEnhanceTargetInfo(enhanceTargetInfo, calcResult);
        }
    }

    private void PixieAnimationCallback() {
        if (fsm.isStateChanged) {
            // The reinforce reply may leave the loading spinner running, so it is stopped on
            // entering the animation.
            BrisanixGameSystemManager.instance.StopLoadSpinner();

            // Equipment buttons stay locked until a selection state unlocks them again.
            LockEquipButtonEvent(true);

            // The pixie cameras are shown here and hidden again in FinishEnhanceAnimation.
            if (rightPixieViewportCamera != null) rightPixieViewportCamera.gameObject.SetActive(true);
            if (leftPixieViewportCamera != null) leftPixieViewportCamera.gameObject.SetActive(true);

            // The reply's success type is converted through int into the client enum. That value
            // picks the result text and the tween groups.
            view.SetupAnimation(enhanceTargetInfo, (EquipmentEnhanceSuccessType)(int)reinforceResponse.success_type, reinforceResponse.bonus_ratio);
            // Despite its name this runs synchronously: it spawns both pixies and starts the
            // animation controller.
            EnhanceAnimationCoroutine();
        }
    }

    private void EnhanceResultCallback() {
        if (fsm.isStateChanged) {
            // The flag is cleared before the result dialog opens, so skip and finish clicks are
            // ignored while it is shown.
            isAnimationStarted = false;
            StartCoroutine(EnhanceResultCoroutine());
        }
    }

    private void CloseCallback() {
        if (fsm.isStateChanged) {
            // Close moves straight on to None, whose callback does nothing.
            fsm.nextState = State.None;
        }
    }

    // icon部分追加
    private UIButton AddEmptyIcon(UIGrid compGrid) {
        // Each step accepts a null from the one before. A missing instance, BoxCollider or object
        // yields null, and the caller then skips that equipment.
        var addObj = NGUITools.AddChild(compGrid.gameObject, iconPrefab) as GameObject;
        var uiCollider = null == addObj ? null : Utility.FindComponentAll<BoxCollider>(addObj);
        var btnObject = null == uiCollider ? null : uiCollider.gameObject;
        UIButton button = null;
        if (btnObject == null) {
            return button;
        }

        // The UIButton is read from the object that carries the BoxCollider.
        button = btnObject.GetComponent<UIButton>();
        return button;
    }

    // ボタンコンテンツの設定
    private void SetupButtons() {
        // The spinner is shown only for a full rebuild, but it is stopped at the end either way.
        if (requestRebuild) {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        }

        var playerData = TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        // Every owned equipment, each of which gets one button on a rebuild.
        var all = playerData.brisanixEquipments.GetAll();

        // 再構築
        if (requestRebuild) {
            // 所持している装備用のボタン表示
            foreach (var equip in all) {
                var t = AddEmptyIcon(view.compIconScrollViewGrid);
                if (t == null) continue;

                // ReplaceComponent swaps the prefab's UIButton for a ForgeEnhanceButton, so clicks
                // reach OnClicked and the grid can read gridSortID.
                var btn = t.gameObject.ReplaceComponent<UIButton, ForgeEnhanceButton>(t);
                var e = equip;
                btn.Setup(e);
                // Setup runs before the type is assigned here, so its accessory and max-level
                // check sees the field's Enhance default.
                btn.type = ForgeEnhanceButton.Type.Enhance;
                btn.useGrayMode = true;
                // For a repeated id, the first button stays in the cache.
                if (!cacheButtons.ContainsKey(e.id)) {
                    cacheButtons.Add(e.id, btn);
                }
            }

            // 装備しているか調べる
            foreach (var deck in playerData.brisanixDecks) {
                // Every deck is scanned, so equipment worn in any deck gets the equip badge.
                // UpdateView then treats it as equipped.
                var ids = deck.GetAllID();
                for (int i = 0; i < ids.Length; i++) {
                    if (cacheButtons.ContainsKey(ids[i])) {
                        cacheButtons[ids[i]].SetEquipBadge(true);
                    }
                }
            }
        } else {
            // 表示更新
            foreach (var button in cacheButtons.Values) {
                // Clear resets the flags and sets the type back to Enhance. ReSetup then re-reads
                // the equipment and restores the stored equip badge.
                button.Clear();
                button.ReSetup();
            }

            if (isContinuation) {
                // After an enhance the kept target is flagged again, so its id must still be in
                // cacheButtons.
                cacheButtons[enhanceTargetInfo.id].SetEnhanceTarget();
            }

        }

        // Setup wrote the master id into gridSortID, so the sort must run after it to restore the
        // chosen order.
        ctr.SetSortType(ctr.currentSortType);

        BrisanixGameSystemManager.instance.StopLoadSpinner();

        requestRebuild = false;
    }

    /// <summary>ボタンクリックイベント</summary>
    public override void ClickButton(UIButton uiButton) {
        // While the semaphore is set, only buttons listed in ignoreSemaphoreButtons get through.
        var i = ignoreSemaphoreButtons.FindIndex(name => name == uiButton.name);
        if (semaphore && i == -1) return;

        switch (uiButton.name) {
        case "SortButton" : {
                // The dialog lists these options in this order, and its reply is an index into
                // this array.
                var enhanceSort = new SortType[] {
                    SortType.Kind,
                    SortType.Lv,
                    SortType.Attr,
                    SortType.Tier,
                    SortType.Time,
                };
                if (fsm.currentState == State.SelectExpTarget || fsm.currentState == State.SelectEnhanceTarget) {
                    var dialog = new EquipmentEnhanceSortDialog(enhanceSort, sortTypeToText);
                    StartCoroutine(DialogManager.instance.Exec(dialog, true, (buttonName) => {
                        int resultIndex = 0;
                        // A reply that is not a number leaves the sort unchanged.
                        if (int.TryParse(buttonName, out resultIndex)) {
                            ctr.SetSortType(enhanceSort[resultIndex]);
                        }
                    }));
                }
            }
            break;

        case "UpDownButton" : {
                if (fsm.currentState == State.SelectExpTarget || fsm.currentState == State.SelectEnhanceTarget) {
                    // Flips between ascending and descending; SetSortOrder then re-sorts with the
                    // current key.
                    ctr.SetSortOrder(ctr.currentSortOrder == CommonDefine.SortOrder.DescendingOrder ? CommonDefine.SortOrder.AscendingOrder : CommonDefine.SortOrder.DescendingOrder);
                }
            }
            break;

        case "EnhanceOKButton" : {
                if (fsm.currentState == State.SelectExpTarget) {
                    // Only works in material selection, and the coroutine does nothing if no
                    // material is selected.
                    StartCoroutine(EnhanceCoroutine());
                }
            }
            break;

        case "MyPageEquipInfoBgSprite": {
                // The info window's background sprite hides the window.
                view.ShowEquipmentInfoContainer(false);
            }
            break;

        case "InfoFavoriteButton": {
                OnWindowFavoriteButtonClicked();
            }
            break;

        case "PopUpButtonSprite": {
                // Ends the result animation; FinishEnhanceAnimation ignores the press unless the
                // pixie animation is running.
                FinishEnhanceAnimation();
            }
            break;

        case "GrSprite": {
                // GrSprite stays clickable during the enhance lock, and pressing it skips the
                // running animation.
                SkipEnhanceAnimation();
            }
            break;
        }
    }

    private void SkipEnhanceAnimation(){
        if (!isAnimationStarted) return;
        if (fsm.currentState != State.PixieAnimation) return;

        // Clicks are unlocked so the pop-up button can then finish the animation.
        LockClickButton(false);

        // Sets the tweens and exp meter to their end state instead of playing them.
        view.SkipAnimation(enhanceTargetInfo, beforeEquipmentExp, beforeEquipmentLv, calcResult, (EquipmentEnhanceSuccessType)(int)reinforceResponse.success_type);
        animationCtr.Stop();

        // pixie delete
        foreach (var third in pixieCtr) {
            // Pixies are removed at once, not through their disappear animation.
            if (third != null) third.DisappearImmediate();
        }
    }

    private void FinishEnhanceAnimation() {
        if (!isAnimationStarted) return;
        if (fsm.currentState != State.PixieAnimation) return;

        // Cleared first so a repeated press does nothing.
        isAnimationStarted = false;

        view.CloseGetExpAnimation();
        animationCtr.Stop();

        // レベルアップか経験値獲得時で処理が分岐
        if (enhanceTargetInfo.lv != beforeEquipmentLv) {
            fsm.nextState = State.EnhanceResult;
        } else {
            SetContinueEnhance();
        }

        // pixie delete
        foreach (var third in pixieCtr) {
            if (third != null) third.DisappearImmediate();
        }

        // Hides the pixie cameras shown when the animation state began.
        if (rightPixieViewportCamera != null) rightPixieViewportCamera.gameObject.SetActive(false);
        if (leftPixieViewportCamera != null) leftPixieViewportCamera.gameObject.SetActive(false);
    }

    /// <summary>装備お気に入り登録処理（ローディングスピナーを被せる）</summary>
    private void OnWindowFavoriteButtonClicked() {
        // The spinner covers the request and is stopped on both success and error.
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);

        // Shared success path, run only after the server accepts the change.
        Action<bool> action = (isFavorite) => {
            // 登録した装備のお気に入りフラグを反転させる
            currentEquipmentInfo.is_favorite = isFavorite;
            view.SetEquipmentInfoWindowFavorite(isFavorite);

            // アイコン更新
            cacheButtons[currentEquipmentInfo.id].SetFavoriteBadge(isFavorite);
            // Refreshes selectability and passes whether the material cap is reached. In material
            // selection a favorite cannot be chosen.
            cacheButtons[currentEquipmentInfo.id].UpdateView(selectedExpEquipments.Count >= SELECTABLE_EXP_EQUIPMENT_NUM);

            BrisanixGameSystemManager.instance.StopLoadSpinner();
        };

        // The request goes against the current flag: register when the item is not a favorite,
        // unregister when it is.
        if (!currentEquipmentInfo.is_favorite) {
            var request = new UserEquipmentsRegisterFavorites.Request();
            request.user_equipment_ids = new ulong[] { currentEquipmentInfo.id };

            BrisanixServiceManager.service.gsConnection.UserEquipmentsRegisterFavorites(request,
                (response, err) => {
                    // On an error only the spinner is stopped; the flag, window and badge keep
                    // their old state. The unregister path does the same.
                    if (err != AsyncRequestError.STATUS_NO_ERROR) {
                        BrisanixGameSystemManager.instance.StopLoadSpinner();
                        return;
                    }
                    action(true);
                }
            );
        } else {
            var request = new UserEquipmentsUnregisterFavorites.Request();
            request.user_equipment_ids = new ulong[] { currentEquipmentInfo.id };

            BrisanixServiceManager.service.gsConnection.UserEquipmentsUnregisterFavorites(request,
                (response, err) => {
                    if (err != AsyncRequestError.STATUS_NO_ERROR) {
                        BrisanixGameSystemManager.instance.StopLoadSpinner();
                        return;
                    }
                    action(false);
                });
        }
    }

    #endregion

    #region Button events from buttons

    /// <summary>
    /// A button click in enhance mode calls this. It captures the target with its level and exp,
    /// then moves to material selection.
    /// </summary>
    public void OnEnhanceButtonClicked(ForgeEnhanceButton clickedBtn) {

        enhanceTargetInfo = clickedBtn.equipment;
        beforeEquipmentLv = enhanceTargetInfo.lv;
        beforeEquipmentExp = enhanceTargetInfo.exp;

        fsm.nextState = State.SelectExpTarget;
    }

    public void OnEnhanceTargetClicked() {
        // Clicking the target again during material selection goes back to target selection, which
        // clears the materials.
        if (fsm.currentState == State.SelectExpTarget) {
            fsm.nextState = State.SelectEnhanceTarget;
        }
    }

    public void OnExpButtonClicked(ForgeEnhanceButton clickedBtn) {
        // The button flips isExpTarget before calling, so the flag tells a select from a deselect.
        if (clickedBtn.isExpTarget) {
            // 追加
            if (!selectedExpEquipments.Contains(clickedBtn.equipment)) {
                // The Contains guard keeps a repeated click from counting the same equipment
                // twice.
                selectedExpEquipments.Add(clickedBtn.equipment);
            }
            // At the cap every button is refreshed as full, which grays each unselected candidate;
            // for example, the tenth pick grays the rest.
            if (selectedExpEquipments.Count >= SELECTABLE_EXP_EQUIPMENT_NUM) {
                foreach (var button in cacheButtons.Values) {
                    button.UpdateView(true);
                }
            }
        } else {
            // 削除
            foreach (var button in cacheButtons.Values) {
                // Any deselect refreshes every button as not full, so grayed candidates become
                // selectable again unless another rule blocks them.
                button.UpdateView();
            }
            if (selectedExpEquipments.Contains(clickedBtn.equipment)) {
                selectedExpEquipments.Remove(clickedBtn.equipment);
            }
        }

        // The preview is recomputed from the whole current selection, then the panel and the
        // counter are redrawn.
        calcResult = BrisanixGameCalc.EquipmentEnhance(enhanceTargetInfo, selectedExpEquipments);
        view.UpdateEnhanceTargetInfo(enhanceTargetInfo, calcResult);
        view.RefreshSelectNum(selectedExpEquipments.Count, SELECTABLE_EXP_EQUIPMENT_NUM);
    }

    #endregion

    //---------

    #region animation

    private void OnPixieAnimationStart() {
        // Animation-controller callback for the pixie stage. It plays only the target tweens for
        // this success type.
        view.PlayPixieAnimation(enhanceTargetInfo, (EquipmentEnhanceSuccessType)(int)reinforceResponse.success_type);
    }
    private void OnPixieAnimationFinished() {
        // At the end of the pixie stage the pixies leave through their own disappear animation.
        foreach (var third in pixieCtr) {
            third.Disappear();
        }
    }
    private void OnGetExpAnimationStart() {
        // From the exp stage on clicks are open again, so the player can finish through the pop-up
        // button.
        LockClickButton(false);
        view.PlayGetExpAnimation(enhanceTargetInfo, beforeEquipmentExp, beforeEquipmentLv, calcResult, (EquipmentEnhanceSuccessType)(int)reinforceResponse.success_type);
    }

    #endregion

    #region Coroutine
    IEnumerator EnhanceCoroutine() {
        // With no materials the coroutine ends at once.
        if (selectedExpEquipments.Count > 0) {
            // Locks every page button except GrSprite for the whole request.
            LockClickButton(true, new string[] { "GrSprite" });

            // 神話装備の合流確認ダイアログ
            int index = selectedExpEquipments.FindIndex((eq) => { return eq.master.tier >= NOTICE_TIER; });
            if (index >= 0) {
                var isOk = false;
                var dialog = new ForgingEnhanceDialogContainer(selectedExpEquipments, atlasCache, NOTICE_TIER);
                yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) => {
                    // Only the OK button counts as acceptance.
                    if (btn == "OKButton") isOk = true;
                }));

                // Declining unlocks clicks and ends before any gold is charged.
                if (!isOk) {
                    LockClickButton(false);
                    yield break;
                }
            }

            // gold確認
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            var isSuccessCost = false;
            // Charges the preview's needGold through the cost process; only a SUCCESS result lets
            // the request go ahead.
            yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(new TALDAREN.Cost(ResourceType.Gold, calcResult.needGold), true, (result) => {
                if (result == BrisanixResourceCostProcess.Result.SUCCESS) {
                    isSuccessCost = true;
                }
            }));

            if (!isSuccessCost) {
                LockClickButton(false);
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                yield break;
            }

            // Captured again just before the request, so the animation starts from the target's
            // values at that moment.
            beforeEquipmentLv = enhanceTargetInfo.lv;
            beforeEquipmentExp = enhanceTargetInfo.exp;

            // Material ids, in selection order.
            var array = new UInt64[selectedExpEquipments.Count];
            for (int i = 0; i < selectedExpEquipments.Count; i++) {
                array[i] = selectedExpEquipments[i].id;
            }

            var request = new UserEquipmentsReinforce.Request();
            request.base_user_equipment_id = enhanceTargetInfo.id;
            request.part_user_equipment_ids = array;

            // The reply handler below runs later, after this coroutine has finished yielding.
            BrisanixServiceManager.service.gsConnection.UserEquipmentsReinforce(request,
                (response, err) => {
                    // On a network error the callback releases the click lock and the spinner set
                    // earlier, then returns early.
                    if (err != AsyncRequestError.STATUS_NO_ERROR) {
                        LockClickButton(false);
                        BrisanixGameSystemManager.instance.StopLoadSpinner();
                        return;
                    }

                    // Kept for the animation state, which reads the success type and bonus ratio.
                    reinforceResponse = response;

                    var playerData = LogicDataBase.instance.GetPlayerData();
                    // The spinner is stopped here if the local store accepted the new item data;
                    // otherwise the animation state stops it.
                    if (playerData.brisanixEquipments.SetReinforceItem(response.equipment)) {
                        BrisanixGameSystemManager.instance.StopLoadSpinner();
                    }
                    // The state change is set before the local cleanup below, which runs in this
                    // same callback.
                    fsm.nextState = State.PixieAnimation;

                    // Consumed materials are removed from the local store.
                    foreach (var eq in selectedExpEquipments) {
                        playerData.brisanixEquipments.Remove(eq.id);
                    }

                    // Each material's button is removed from the cache and destroyed with its
                    // parent object. Every material id must still be cached.
                    for (int i = 0; i < selectedExpEquipments.Count; i++) {
                        // ソート用に保持するオブジェクトごと削除
                        var button = cacheButtons[selectedExpEquipments[i].id];
                        cacheButtons.Remove(selectedExpEquipments[i].id);
                        Destroy(button.transform.parent.gameObject);
                    }
                    // The target button is set up again with the updated equipment, so it shows
                    // the new level.
                    cacheButtons[enhanceTargetInfo.id].Setup(playerData.brisanixEquipments.GetEquipment(enhanceTargetInfo.id));
                }

            );
        }
    }

    IEnumerator EnhanceResultCoroutine() {
        // The dialog compares the target with its level before the enhance.
        var dialog = new ForgingEnhanceCreatedEquipmentDialog(enhanceTargetInfo, beforeEquipmentLv, atlasCache);
        yield return StartCoroutine(DialogManager.instance.Exec(dialog, false, (btn) => {
        }));

        // Clicks are unlocked only after the dialog closes.
        LockClickButton(false);

        // At max level the target cannot improve further, so selection starts over. Otherwise
        // material selection continues with the same target.
        if (enhanceTargetInfo.isMaxLv) {
            // 最大LVなので最初からやり直し
            fsm.nextState = State.SelectEnhanceTarget;
        } else {
            SetContinueEnhance();
        }
    }

    void EnhanceAnimationCoroutine() {
        // Drops the pixies from a previous enhance from the list.
        pixieCtr.Clear();

        // 開始フラグ
        isAnimationStarted = true;

        // ピクシー、武器をロード
        var pixiePrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Monsters/Mst_pxi");
        if(pixiePrefab == null) {
            return;
        }

        // right pixie
        var pixie0 = Instantiate(pixiePrefab) as GameObject;

        if(pixie0 == null) {
            return;
        }

        // destroy PixieConstructorController
        Destroy(pixie0.GetComponent<PixieConstructorController>());

        // setting
        pixie0.name = "PixieRight";
        // The right pixie is placed at x -100 and the left one at x -200.
        pixie0.transform.localPosition = new Vector3(-100f, 0f, 0f);

        // GetOrAddComponent wires the animator, the equipment changer and the zero-rotation child
        // into the forge controller.
        var pixieCtr0 = pixie0.GetOrAddComponent<PixieForgeController>();
        pixieCtr0.m_Animator = pixie0.GetOrAddComponent<Animator>();
        pixieCtr0.m_EquipmentChanger = pixie0.GetOrAddComponent<EquipmentChanger2>();
        pixieCtr0.m_ZeroRatateObject = Utility.FindChild(pixie0, "WorldZeroRotate");

        // タテ振りタイミングでハンマーSEを再生
        var receiver0 = pixie0.AddComponent<ForgingPixieEventReceiver>();
        // Both pixies call OnHammerEvent: the right pixie fills the first callback slot and the
        // left pixie the second.
        receiver0.SetCallback(OnHammerEvent, null);

        // 表示
        pixieCtr0.SetVisible(true);
        // The flag is false here and true for the left pixie, and each pixie gets its own viewport
        // camera.
        pixieCtr0.Initialize(false, rightPixieViewportCamera);

        pixieCtr.Add(pixieCtr0);


        // left pixie
        var pixie1 = Instantiate(pixiePrefab) as GameObject;
        if(pixie1 == null) {
            return;
        }

        // destroy PixieConstructorController
        Destroy(pixie1.GetComponent<PixieConstructorController>());

        // setting
        pixie1.name = "PixieLeft";
        pixie1.transform.localPosition = new Vector3(-200f, 0f, 0f);

        var pixieCtr1 = pixie1.GetOrAddComponent<PixieForgeController>();

        pixieCtr1.m_Animator = pixie1.GetOrAddComponent<Animator>();
        pixieCtr1.m_EquipmentChanger = pixie1.GetOrAddComponent<EquipmentChanger2>();
        pixieCtr1.m_ZeroRatateObject = Utility.FindChild(pixie1, "WorldZeroRotate");

        // ヨコ振りタイミングでハンマーSEを再生
        var receiver1 = pixie1.AddComponent<ForgingPixieEventReceiver>();
        receiver1.SetCallback(null, OnHammerEvent);

        pixieCtr1.SetVisible(true);
        pixieCtr1.Initialize(true, leftPixieViewportCamera);

        pixieCtr.Add(pixieCtr1);

        // set animation event & start
        if (animationCtr != null) animationCtr.Play(OnPixieAnimationStart, OnPixieAnimationFinished, OnGetExpAnimationStart);
    }

    private void OnHammerEvent() {
        // Hammer sound shared by both pixies' swing events.
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_191);
    }

    #endregion

    //--- 便利系 ---

    public bool IsSelectedExp(ulong uid) {
        // True when the given user equipment id is among the selected materials. The info window
        // uses it to disable the favorite button.
        int col = selectedExpEquipments.FindIndex((item) => { return (item.id == uid); });
        return (col > -1) ? true : false;
    }

    private void LockEquipButtonEvent(bool isLock) {
        // Sets isEventLock on every cached button; OnClicked and OnLongPress do nothing while it
        // is set.
        foreach (var btn in cacheButtons.Values) {
            btn.isEventLock = isLock;
        }
    }

    private void LockClickButton(bool isLock, string[] ignoreButtons = null) {
        // Copies the lock to the base page. The exception list is kept only when locking with
        // names; any other call empties it.
        semaphore = isLock;
        BrisanixForge_ForgingBasePage.instance.isClickButtonLocked = isLock;

        if (isLock && ignoreButtons != null) {
            ignoreSemaphoreButtons = new List<string>(ignoreButtons);
        } else {
            ignoreSemaphoreButtons.Clear();
        }
    }

    private void SetContinueEnhance() {
        // Keeps the target and re-enters material selection with continuation set.
        isContinuation = true;
        fsm.nextState = State.SelectExpTarget;
    }

    #region class

    /// <summary>装備強化選択画面の管理クラス</summary>
    public class ForgeEnhanceButton : MyPageDeckController.EquipButton {

        /// <summary>
        /// Enhance buttons pick a target; Exp buttons toggle a material.
        /// </summary>
        public enum Type { Empty = 0, Enhance = 1, Exp = 2 }

        /// <summary>
        /// Position read by ForgeEnhanceButtonGrid, lowest first. Setup sets it to the master id,
        /// and the controller's sort overwrites it.
        /// </summary>
        public int gridSortID = 0;

        public LogicPlayerData.TmpBrisanixEquipments.Equipment equipment;

        /// <summary>
        /// The target flag lasts until Clear; in material mode it makes the button unselectable.
        /// </summary>
        public bool isEnhanceTarget = false;
        /// <summary>
        /// Flipped by each click in material mode and mirrored by the check mark.
        /// </summary>
        public bool isExpTarget = false;
        public bool selectable = false;
        public bool isEquipped = false;
        /// <summary>
        /// Set for all buttons during the animation and cleared by Clear or by a selection state.
        /// </summary>
        public bool isEventLock = false;

        public GameObject goCheckMark;
        private UISprite compEquipItemAttrSprite;
        private UILabel compEquipItemLvLabel;
        private UILabel goEnhanceTargetLabel;

        /// <summary>
        /// Starts as Enhance and Clear sets it back, so Setup's target check applies on every build
        /// and every reset.
        /// </summary>
        public Type type = Type.Enhance;

        public ForgeEnhanceButton() {
        }

        /// <summary>
        /// 生成時の設定
        /// </summary>
        public void Setup(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment) {
            // The category comes from the master's equipment_type and chooses the attack or
            // defense badge.
            this.equipmentCategoryType = (BrisanixEquipmentCategoryType)equipment.master.equipment_type;
            this.equipment = equipment;
            // A provisional value; the controller's sort replaces it with the sorted position.
            this.gridSortID = equipment.master_id;
            this.useGrayMode = true;
            this.isAllWidgetTarget = true;
            this.ignoreWidgetNames = new string[]{
                "EquipItemLvLabel",
                "EnhanceTargetLabel",
                "EquipItemEquipSprite",
                "EquipItemFavoriteSprite",
                "selectedLabelBGSprite",
                "Sprite01_blk",
                "Sprite02_white",
                "Sprite03_yellow",
                "Sprite04_red",
            };

            this.compEquipItemLvLabel = this.FindGameObject("EquipItemLvLabel").GetComponent<UILabel>();
            this.compEquipItemAttrSprite = this.transform.FindChild("EquipItemAttrSprite").GetComponent<UISprite>();

            this.atkAttrBadge = this.FindGameObject("SwordIconSprite_ele");
            this.defAttrBadge = this.FindGameObject("ShieldIconSprite_ele");
            this.equipBadge = this.FindGameObject("EquipItemEquipSprite");
            this.favoriteBadge = this.FindGameObject("EquipItemFavoriteSprite");
            this.newMark = this.FindGameObject("NewMarkLabel");

            this.goCheckMark = this.FindGameObject("SelectMarkSprite");
            this.goEnhanceTargetLabel = Utility.GetComponentDeep<UILabel>(this.gameObject, "EnhanceTargetLabel");

            // Hide
            NGUIBridge.ChangeChildrenActive(gameObject, false);

            this.SetIcon();
            this.SetAttributeBadge(equipment.master.attr, equipmentCategoryType);
            this.SetNewMark(StoredNewEquipments.IsExistEquipment(equipment.id));
            this.SetFavoriteBadge(equipment.is_favorite);
            this.SetLv(equipment.lv);
            // Selectable and enabled by default; the check below can take this back.
            this.selectable = true;
            this.isEnabled = true;

            // EventDelegate.Set replaces earlier handlers, so repeated Setup calls do not stack
            // clicks.
            this.SetEvent();

            if (type == Type.Enhance) {
                // Accessories and max-level equipment cannot be enhanced, so in Enhance mode they
                // are grayed and made unselectable.
                if (equipment.master.largeCategory == BrisanixEquipmentLargeCategory.Accessory || equipment.isMaxLv) {
                    this.selectable = false;
                    this.ChangeGrayMode(false);
                    this.UpdateColor(true);
                }
            }
        }

        /// <summary>
        /// 表示更新時の設定
        /// </summary>
        public void ReSetup() {
            // Setup leaves isEquipped alone, so the badge is restored from that flag after the
            // rebuild.
            Setup(equipment);

            // 別の装備品で再生成
            this.SetEquipBadge(isEquipped);
        }

        public void SetEvent() {
            EventDelegate.Set(this.onClick, () => {
                this.OnClicked();
            });
        }

        /// <summary>
        /// アイコンの画像を設定する。
        /// </summary>
        private UIButton SetIcon(bool isEmpty = false) {
            // Returns this button. With isEmpty the sprite loses its atlas and the normal sprite
            // is cleared.
            var btn = this as UIButton;
            var containAtlas = false;
            var sprite = this.gameObject.GetComponent<UISprite>();
            if (isEmpty) {
                sprite.atlas = null;
                btn.normalSprite = string.Empty;
                return btn;
            }
            // The atlas is found by name through the page's cache. The sprite is applied only if
            // that atlas holds the master's sprite name.
            UIAtlas foundAtlas = TALDAREN.SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.atlasCache.Search(this.equipment.master.atlas_name);
            UISpriteData foundSprite = foundAtlas.GetSprite(this.equipment.master.sprite_name);
            if (foundSprite != null) {
                sprite.atlas = foundAtlas;
                if(btn != null){
                    btn.normalSprite = this.equipment.master.sprite_name;
                    containAtlas = true;
                }
            }
            return btn;
        }

        /// <summary>リストの再取得時にフラグの初期化を行う</summary>
        public void Clear() {
            // Returns the button to the Enhance baseline before ReSetup runs.
            isEventLock = false;
            type = Type.Enhance;
            isEnhanceTarget = false;
            isExpTarget = false;
            selectable = true;
            SetCheckMark(false);
            SetEnhanceTargetLabel(false);
            ChangeGrayMode(true);
            UpdateColor(true);
        }

        /// <summary>プレハブから派生したスクリプトの状態を更新する</summary>
        public void UpdateView(bool isFullSelected = false) {
            // Rules are tried in order, and the first match wins. Enhance mode is always
            // selectable. In material mode, grayed and unselectable are the target, then equipped
            // or favorite items, then unchosen items once the cap is full.
            if (type == Type.Enhance) {
                selectable = true;
            } else if (isEnhanceTarget) {
                ChangeGrayMode(false);
                selectable = false;
            } else if (isEquipped || equipment.is_favorite) {
                selectable = false;
                if (!isEnhanceTarget) ChangeGrayMode(false);
            } else if (isFullSelected && !isExpTarget) {
                ChangeGrayMode(false);
                selectable = false;
            } else {
                ChangeGrayMode(true);
                selectable = true;
            }
            UpdateColor(true);
        }

        /// <summary>武器のLvを設定する。</summary>
        public void SetLv(int lv) {
            // Does nothing if the label was not found at Setup.
            if (compEquipItemLvLabel != null) {
                compEquipItemLvLabel.gameObject.SetActive(true);
                string lvText = LocalizeManager.Get("Equip_Lv_001", lv);
                compEquipItemLvLabel.text = lvText;
            }
        }

        /// <summary>装備バッジを設定する</summary>
        public override void SetEquipBadge(bool b) {
            if (this.equipBadge != null) {
                this.equipBadge.SetActive(b);
            }
            // The flag is kept even without a badge object, since UpdateView and ReSetup read it.
            isEquipped = b;
        }

        public void SetCheckMark(bool b) {
            if (goCheckMark != null) {
                goCheckMark.SetActive(b);
            }
        }

        public void SetEnhanceTargetLabel(bool b) {
            if (goEnhanceTargetLabel != null) {
                goEnhanceTargetLabel.gameObject.SetActive(b);
                // The label text is cleared when hidden.
                goEnhanceTargetLabel.text = (b) ? LocalizeManager.Get("Enhancing_002_008") : string.Empty;
            }
        }

        public override void SetAttributeBadge(int attrNo, BrisanixEquipmentCategoryType categoryType) {
            // Values up to 5 index EquipAttrSpriteNames; larger values hide the sprite, so 6 shows
            // none.
            if (attrNo <= 5) {
                compEquipItemAttrSprite.gameObject.SetActive(true);
                compEquipItemAttrSprite.spriteName = CommonDefine.EquipAttrSpriteNames[attrNo];
            } else {
                compEquipItemAttrSprite.gameObject.SetActive(false);
            }

            // Weapons get the attack badge, accessories and SPOOF neither, and every other
            // category the defense badge.
            switch (categoryType) {
                case BrisanixEquipmentCategoryType.WEAPON: {
                    atkAttrBadge.SetActive(true);
                    defAttrBadge.SetActive(false);
                    break;
                }
                case BrisanixEquipmentCategoryType.ACCESSORY:
                case BrisanixEquipmentCategoryType.SPOOF: {
                    atkAttrBadge.SetActive(false);
                    defAttrBadge.SetActive(false);
                    break;
                }
                default: {
                    atkAttrBadge.SetActive(false);
                    defAttrBadge.SetActive(true);
                    break;
                }
            }
        }

        public void SetEnhanceTarget() {
            // Marks and labels this button only; the page is told separately by the caller.
            isEnhanceTarget = true;
            SetEnhanceTargetLabel(true);
        }

        /// <summary>クリック時の処理</summary>
        public void OnClicked() {
            // Unselectable or event-locked buttons ignore clicks.
            if (!selectable) return;
            if (isEventLock) return;

            switch (type) {
                case Type.Enhance: {
                        // In Enhance mode a click marks this button and makes it the page's
                        // target.
                        SetEnhanceTarget();
                        BrisanixForge_EnhancePage.instance.OnEnhanceButtonClicked(this);
                        break;
                    }
                case Type.Exp: {
                        // In material mode the target button sends the page back to target
                        // selection, and any other button toggles itself as a material.
                        if (isEnhanceTarget) {
                            BrisanixForge_EnhancePage.instance.OnEnhanceTargetClicked();
                        } else {
                            isExpTarget = !isExpTarget;
                            SetCheckMark(isExpTarget);
                            BrisanixForge_EnhancePage.instance.OnExpButtonClicked(this);
                        }
                        break;
                    }
            }
        }

        //---

        /// <summary>長押し時、装備情報を表示</summary>
        void OnLongPress() {
            // Ignored while events are locked. Otherwise it records the equipment as the info
            // window's subject before showing and filling the window.
            if (isEventLock) return;

            TALDAREN.SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.currentEquipmentInfo = equipment;
            TALDAREN.SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.view.ShowEquipmentInfoContainer(true, equipment);
            
            TALDAREN.SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.view.SetupEquipmentInfoWindow(equipment, false, false);
        }
    }

    /// <summary>アイテム選択画面のGrid</summary>
    public class ForgeEnhanceButtonGrid : UIGrid {
        protected override void Sort(List<Transform> list) {
            // gridSortIDの昇順でソート
            list.Sort((t1, t2) =>
            {
                // Inactive children are included in the search. For example, sort IDs 4 and 1 give
                // 3, so the second child is placed first.
                var eb1 = t1.GetComponentInChildren<ForgeEnhanceButton>(true);
                var eb2 = t2.GetComponentInChildren<ForgeEnhanceButton>(true);

                return eb1.gridSortID - eb2.gridSortID;
            });
        }
    }

    /// <summary>
    /// Finds and caches the page's widgets once in Init. After that it redraws them for each state,
    /// the preview, the info window and each animation step.
    /// </summary>
    public class PageView : PageViewBase {
        /// <summary>
        /// Each value indexes labelTable and must match its name's position in labelNames.
        /// </summary>
        private enum Label {
            TotalExp = 0,
            RequiredGold,
            RequiredGoldAlpha,
            AfterLv,
            ExpLabel,
            EnhanceOkButton,
            EnhanceOkButtonAlpha,
            StepHelpTextLabel,
        }

        /// <summary>
        /// Each value indexes buttonTable and must match its position in buttonNames.
        /// </summary>
        private enum Button {
            EnhanceOKButton = 0,
            EnhanceTargetSprite,
        }

        /// <summary>
        /// Each value indexes spriteTable and must match its position in spriteNames.
        /// </summary>
        private enum Sprite {
            EnhanceInfoWindowSprite = 0,
            EnhanceTargetSprite,
            EnhanceTargetAttrSprite,
        }

        /// <summary>
        /// Each value indexes goTable and must match its position in gameobjectNames.
        /// </summary>
        private enum GameObjectIndex {
            EnhanceExpBarObject = 0,
            PopUpButtonSprite,
        }

        // compLabel
        private readonly string[] labelNames = new string[]{
            "TotalExpLabel_Dummy",
            "CostLabel",
            "AlphaCostLabel",
            "AfterLvLabel",
            "ExpLabel",
            "EnhanceOkButtonLabel",
            "AlphaEnhanceOkButtonLabel",
            "StepHelpTextLabel"
        };
        // compButton
        private readonly string[] buttonNames = new string[]{
            "EnhanceOKButton",
            "EnhanceTargetSprite"
        };
        // compSprite
        private readonly string[] spriteNames = new string[]{
            "EnhanceInfoWindowSprite",
            "EnhanceTargetSprite",
            "EnhanceTargetAttrSprite"
        };
        // compGameObject
        private readonly string[] gameobjectNames = new string[]{
            "EnhanceExpBarObject",
            "PopUpButtonSprite"
        };

        /// <summary>
        /// Filled by Init from the name arrays, keyed by the matching enum value cast to int.
        /// </summary>
        private Dictionary<int, UIButton> buttonTable = new Dictionary<int, UIButton>();
        private Dictionary<int, UISprite> spriteTable = new Dictionary<int, UISprite>();
        private Dictionary<int, UILabel> labelTable = new Dictionary<int, UILabel>();
        private Dictionary<int, GameObject> goTable = new Dictionary<int, GameObject>();


        private GameObject pageContainer;

        private UIProgressBar expBar;
        private UISprite expBarForegroundSprite;
        private UISprite expBarMiddlegroundSprite;
        private UIButton compSortButton;
        public UILabel compSortButtonLabel;

        public UIScrollView compIconScrollView;
        public ForgeEnhanceButtonGrid compIconScrollViewGrid;

        public GameObject goTemporaryContainer;

        //sort部分
        public UIWidget compUpContainer;
        public UIWidget compDownContainer;

        //EquipInfo部分
        public GameObject goForgingEnhance_EquipInfoContainer;
        private List<ParamComponents> equipInfoEquipBaseParams;
        private List<ParamComponents> equipInfoEquipBonusParams;

        //ForgingEnhance_Effect部分
        public GameObject goForgingEnhance_Effect;
        private ForgingEnhanceMeter enhanceExpMeter;
        private UIProgressBar compPixieEnhanceExpBarObject;
        private EquipmentEnhanceAnimationCtr animationSetter;
        private GameObject goPixieEffectsContainer;
        private GameObject goEnhanceEffectContainer;
        private GameObject goAnimationEnhanceTarget;
        private UITweener[] enhanceTargetSpriteTweens;
        private EquipmentEnhanceSuccessType successType;

        /// <summary>
        /// One row of the info window: a name label, a value label and an underline, shown or
        /// hidden together. Any part not found is skipped.
        /// </summary>
        public class ParamComponents {
            public UILabel compLabel;
            public UILabel compValueLabel;
            public UISprite compUnderLine;

            public ParamComponents() {
            }

            public void Enable(string label, string value) {
                if (this.compLabel != null) {
                    compLabel.gameObject.SetActive(true);
                    compLabel.text = label;
                }
                if (this.compValueLabel != null) {
                    compValueLabel.gameObject.SetActive(true);
                    compValueLabel.text = value;
                }
                if (this.compUnderLine != null) {
                    compUnderLine.gameObject.SetActive(true);
                }
            }
            public void Disable() {
                if (this.compLabel != null) {
                    compLabel.gameObject.SetActive(false);
                }
                if (this.compValueLabel != null) {
                    compValueLabel.gameObject.SetActive(false);
                }
                if (this.compUnderLine != null) {
                    compUnderLine.gameObject.SetActive(false);
                }
            }
        }

        public override void Init(IPageController pageController) {

            // Every lookup below searches under the page's container.
            this.pageContainer = pageController.pageContainer;

            // The label under the sort button shows the current sort type's text.
            compSortButton = Utility.FindComponentAll<UIButton>(pageContainer, "SortButton");
            compSortButtonLabel = Utility.FindComponentAll<UILabel>(compSortButton.gameObject, "Label");

            compIconScrollView = Utility.FindComponentAll<UIScrollView>(pageContainer, "+10_IconScroll View");
            goTemporaryContainer = Utility.FindChild(pageContainer, "TemporaryContainer");
            goTemporaryContainer.SetActive(false);
            var g = Utility.FindComponentAll<UIGrid>(compIconScrollView.gameObject, "Grid");
            // The grid's UIGrid is swapped for ForgeEnhanceButtonGrid and set to Custom, so NGUI
            // orders children through its Sort override.
            this.compIconScrollViewGrid = g.gameObject.ReplaceComponent<UIGrid, ForgeEnhanceButtonGrid>(g);
            this.compIconScrollViewGrid.sorting = UIGrid.Sorting.Custom;

            compUpContainer = Utility.FindComponentAll<UIWidget>(pageContainer, "UpContainer");
            compDownContainer = Utility.FindComponentAll<UIWidget>(pageContainer, "DownContainer");

            goForgingEnhance_EquipInfoContainer = Utility.FindChild(pageContainer, "+12_ForgingEnhance_EquipInfoContainer");
            goForgingEnhance_EquipInfoContainer.SetActive(false);
            goForgingEnhance_Effect = Utility.FindChild(pageContainer, "+20_ForgingEnhance_Effect");
            // The effect container starts hidden; SetupAnimation shows it.
            goForgingEnhance_Effect.SetActive(false);

            animationSetter = goForgingEnhance_Effect.GetComponent<EquipmentEnhanceAnimationCtr>();

            for (int i = 0; i < gameobjectNames.Length; i++) {
                // The GameObject and label tables skip indexes already present, but the sprite and
                // button tables call Add unchecked, which throws on a second Init. The page calls
                // Init only on its first Open.
                if (!goTable.ContainsKey(i)) {
                    var obj = Utility.FindChild(pageContainer, gameobjectNames[i]);
                    goTable.Add(i, obj);
                }
            }

            for (int i = 0; i < spriteNames.Length; i++) {
                var sprite = Utility.FindComponentAll<UISprite>(pageContainer, spriteNames[i]);
                spriteTable.Add(i, sprite);
            }

            for (int i = 0; i < labelNames.Length; i++) {
                if (!labelTable.ContainsKey(i)) {
                    var label = Utility.FindComponentAll<UILabel>(pageContainer, labelNames[i]);
                    labelTable.Add(i, label);
                }
            }

            for (int i = 0; i < buttonNames.Length; i++) {
                var btn = Utility.FindComponentAll<UIButton>(pageContainer, buttonNames[i]);
                buttonTable.Add(i, btn);
            }

            expBar = Utility.FindComponentAll<UIProgressBar>(pageContainer, "ExpBarSprite");
            expBarForegroundSprite = Utility.FindComponentAll<UISprite>(expBar.gameObject, "Foreground");
            expBarMiddlegroundSprite = Utility.FindComponentAll<UISprite>(expBar.gameObject, "Middleground");

            // The animated meter sits under the effect container, apart from the preview bar above
            // it.
            enhanceExpMeter = Utility.GetComponentDeep<ForgingEnhanceMeter>(goForgingEnhance_Effect, "ExpBarSprite");

            Utility.FindChild(pageContainer, "MyPage_ButtonObject").SetActive(false);
        }

        //-----

        /// <summary>状態に応じて画面表示を設定する</summary>
        public void Setup(State state, int selectedCount, int selectableMaxCount) {
            // Target selection hides the info panel and shows one help text. Any other state shows
            // the panel and the selected count against the cap, for example 3 and 10.
            if (state == State.SelectEnhanceTarget) {
                spriteTable[(int)Sprite.EnhanceInfoWindowSprite].gameObject.SetActive(false);
                labelTable[(int)Label.StepHelpTextLabel].text = LocalizeManager.Get("Enhancing_001_002");
            } else {
                spriteTable[(int)Sprite.EnhanceInfoWindowSprite].gameObject.SetActive(true);
                labelTable[(int)Label.StepHelpTextLabel].text = LocalizeManager.Get("Enhancing_002_002", new ArrayList { selectedCount, selectableMaxCount });
            }

            // Clicking the target sprite returns to target selection; Set replaces any earlier
            // handler.
            if (buttonTable[(int)Button.EnhanceTargetSprite] != null) {
                EventDelegate.Set(buttonTable[(int)Button.EnhanceTargetSprite].onClick,
                    () => {
                        BrisanixForge_EnhancePage.instance.OnEnhanceTargetClicked();
                    } );
            }
        }

        /// <summary>
        /// Redraws only the count; called after each material toggle.
        /// </summary>
        public void RefreshSelectNum(int selectedCount, int selectableMaxCount) {
            labelTable[(int)Label.StepHelpTextLabel].text = LocalizeManager.Get("Enhancing_002_002", new ArrayList { selectedCount, selectableMaxCount });
        }

        /// <summary>強化対象の情報を表示する</summary>
        public void UpdateEnhanceTargetInfo(LogicPlayerData.TmpBrisanixEquipments.Equipment enhanceTarget, EquipmentEnhanceCalcResult calcResult) {
            // Nothing is drawn without both a target and a preview.
            if (enhanceTarget == null || calcResult == null) {
                return;
            }

            if (spriteTable[(int)Sprite.EnhanceTargetSprite] != null) {
                spriteTable[(int)Sprite.EnhanceTargetSprite].atlas = BrisanixForge_EnhancePage.instance.atlasCache.Search(enhanceTarget.master.atlas_name);
                spriteTable[(int)Sprite.EnhanceTargetSprite].spriteName = enhanceTarget.master.sprite_name;

                if (buttonTable[(int)Button.EnhanceTargetSprite] != null) {
                    buttonTable[(int)Button.EnhanceTargetSprite].normalSprite = enhanceTarget.master.sprite_name;
                    buttonTable[(int)Button.EnhanceTargetSprite].pressedSprite = enhanceTarget.master.sprite_name;
                    buttonTable[(int)Button.EnhanceTargetSprite].hoverSprite = enhanceTarget.master.sprite_name;
                    buttonTable[(int)Button.EnhanceTargetSprite].disabledSprite = enhanceTarget.master.sprite_name;
                }
            }

            if (spriteTable[(int)Sprite.EnhanceTargetAttrSprite] != null) {
                // The master's attr indexes EquipAttrSpriteNames directly.
                spriteTable[(int)Sprite.EnhanceTargetAttrSprite].spriteName = CommonDefine.EquipAttrSpriteNames[enhanceTarget.master.attr];
            }

            if (labelTable[(int)Label.TotalExp] != null) {
                string getExp = (calcResult == null) ? "0" : calcResult.getExp.ToString();
                labelTable[(int)Label.TotalExp].text = LocalizeManager.Get("Enhancing_002_004", getExp);
            }

            if (buttonTable[(int)Button.EnhanceOKButton] != null) {
                // Enhance is enabled only when at least one material is selected.
                buttonTable[(int)Button.EnhanceOKButton].isEnabled = (BrisanixForge_EnhancePage.instance.selectedExpEquipments.Count > 0) ? true : false;
                buttonTable[(int)Button.EnhanceOKButton].UpdateColor(true);
            }

            string needGold = (calcResult == null) ? "0" : calcResult.needGold.ToString();
            var goldIsEnough = (calcResult == null) ? true : LogicResource.instance.HasResource(ResourceType.Gold, calcResult.needGold);
            // Gold is white when affordable and red when not; gray when nothing is selected
            // overrides both.
            Color color = (goldIsEnough) ? Color.white : Color.red;
            if (BrisanixForge_EnhancePage.instance.selectedExpEquipments.Count == 0) color = Color.gray;

            if (labelTable[(int)Label.RequiredGold] != null) {
                labelTable[(int)Label.RequiredGold].text = needGold;
                labelTable[(int)Label.RequiredGold].color = color;
            }
            if (labelTable[(int)Label.RequiredGoldAlpha].text != null) {
                labelTable[(int)Label.RequiredGoldAlpha].text = needGold;
                labelTable[(int)Label.RequiredGoldAlpha].color = color;
            }
            if(labelTable[(int)Label.EnhanceOkButton].text != null) {
                labelTable[(int)Label.EnhanceOkButton].color = color;
            }
            if(labelTable[(int)Label.EnhanceOkButtonAlpha].text != null) {
                labelTable[(int)Label.EnhanceOkButtonAlpha].color = color;
            }

            if (labelTable[(int)Label.AfterLv] != null) {
                string result = String.Empty;

                // At max level the label shows the max text. Otherwise it shows the current level
                // and the preview level, using the max text once the preview reaches max.
                if (enhanceTarget.lv >= enhanceTarget.master.max_lv) {
                    result = LocalizeManager.Get("Equip_Lv_002");
                } else {
                    var lvString = (calcResult.afterLv >= enhanceTarget.master.max_lv) ? LocalizeManager.Get("Equip_Lv_002") : calcResult.afterLv.ToString();
                    result = LocalizeManager.Get("Enhancing_002_005", new ArrayList { enhanceTarget.lv, lvString });
                }
                labelTable[(int)Label.AfterLv].text = result;
            }

            if (expBar != null) {
                float normalizedExp = enhanceTarget.GetNormalizedExp();
                // If the preview levels up, the current-exp fill starts at zero so only progress
                // in the new level shows.
                if (enhanceTarget.lv != calcResult.afterLv) normalizedExp = 0.0f;
                float normalizedAfterExp = (calcResult == null) ? 0f : calcResult.GetNormalizedAfterExp();

                expBarForegroundSprite.fillAmount = normalizedExp;
                expBarMiddlegroundSprite.fillAmount = normalizedAfterExp;

                if (calcResult.afterLv < enhanceTarget.master.max_lv) {
                    // Below max, the label shows the preview exp over the exp needed at the
                    // preview level, read from stage[afterLv].
                    labelTable[(int)Label.ExpLabel].text = LocalizeManager.Get("Enhancing_002_007", new ArrayList { calcResult.afterExp, enhanceTarget.needExpTableDesc.stage[calcResult.afterLv] });
                } else {
                    // At max the label shows stage[max_lv - 1] twice; for example, max_lv 10 reads
                    // stage 9, and max_lv 1 reads stage 1.
                    var maxIndex = (enhanceTarget.master.max_lv <= 1) ? 1 : enhanceTarget.master.max_lv - 1;
                    labelTable[(int)Label.ExpLabel].text = LocalizeManager.Get("Enhancing_002_007", new ArrayList { enhanceTarget.needExpTableDesc.stage[maxIndex], enhanceTarget.needExpTableDesc.stage[maxIndex] });
                }
            }
        }

        // ソートのテキスト更新
        public void Update(BrisanixForge_EnhancePage.Controller ctr, List<EquipmentInfo> infoList) {
            // The controller's refresh callback: shows the current sort type's text and the marker
            // for the current direction.
            compSortButtonLabel.text = LocalizeManager.Get(BrisanixForge_EnhancePage.instance.sortTypeToText[ctr.currentSortType]);
            compUpContainer.gameObject.SetActive(ctr.currentSortOrder == CommonDefine.SortOrder.AscendingOrder);
            compDownContainer.gameObject.SetActive(ctr.currentSortOrder == CommonDefine.SortOrder.DescendingOrder);
            // Resets the scroll view against the grid after a sort change.
            compIconScrollView.ResetPositionPlus(compIconScrollViewGrid, "BGDragContainer", null);
        }

        //-----------------

        public void ShowEquipmentInfoContainer(bool show, LogicPlayerData.TmpBrisanixEquipments.Equipment equipment = null) {
            // Only toggles the container; SetupEquipmentInfoWindow fills its contents.
            goForgingEnhance_EquipInfoContainer.SetActive(show);
        }

        /// <summary>
        /// Fills the info icon and its badges. Returns false without changes if the object has no
        /// UISprite.
        /// </summary>
        private bool MakeEquipmentInfoSprite(GameObject rootSpriteObject, string atlasName, string spriteName, bool isEquipped, bool is_favorite, BrisanixEquipmentCategoryType categoryType, int attr) {
            var compSprite = rootSpriteObject.GetComponent<UISprite>();
            if (compSprite != null) {
                UIAtlas foundAtlas = BrisanixForge_EnhancePage.instance.atlasCache.Search(atlasName);
                compSprite.atlas = foundAtlas;
                compSprite.spriteName = spriteName;

                // 比較装備バッジオブジェクトの全アクティブを切る
                string[] plusMinusesNames = new string[]{
                    "InfoItemEqualLabel",
                    "InfoItemPlusLabel",
                    "InfoItemMinusLabel",
                };
                // The comparison badges are hidden every time.
                foreach (var name in plusMinusesNames) {
                    var obj = Utility.FindChild(rootSpriteObject, name);
                    if (obj != null) obj.SetActive(false);
                }

                // Atk/Defのオブジェクトもアクティブ切る
                // 属性バッジ
                string[] attrNames = new string[]{
                    "InfoItemFireSprite",
                    "InfoItemWaterSprite",
                    "InfoItemForestSprite",
                    "InfoItemLightSprite",
                    "InfoItemDarkSprite",
                };
                // attr - 1 is passed as the index into attrNames, so attr 1 selects the first
                // name.
                NGUIBridge.ChangeChildrenActive(rootSpriteObject, attrNames, attr - 1);

                // Same category rule as the button badges: attack for weapons, neither for
                // accessories and SPOOF, defense otherwise.
                switch (categoryType) {
                    case BrisanixEquipmentCategoryType.WEAPON: {
                        NGUIBridge.ChangeActive(rootSpriteObject, "SwordIconSprite_ele", true);
                        NGUIBridge.ChangeActive(rootSpriteObject, "ShieldIconSprite_ele", false);
                        break;
                    }
                    case BrisanixEquipmentCategoryType.ACCESSORY:
                    case BrisanixEquipmentCategoryType.SPOOF: {
                        NGUIBridge.ChangeActive(rootSpriteObject, "SwordIconSprite_ele", false);
                        NGUIBridge.ChangeActive(rootSpriteObject, "ShieldIconSprite_ele", false);
                        break;
                    }
                    default: {
                        NGUIBridge.ChangeActive(rootSpriteObject, "SwordIconSprite_ele", false);
                        NGUIBridge.ChangeActive(rootSpriteObject, "ShieldIconSprite_ele", true);
                        break;
                    }
                }

                var equipBadge = Utility.FindChild(rootSpriteObject, "InfoItemEquipSprite");
                if (equipBadge != null) {
                    equipBadge.SetActive(isEquipped);
                }
                var favBadge = Utility.FindChild(rootSpriteObject, "InfoItemFavoriteSprite");
                if (favBadge != null) {
                    favBadge.SetActive(is_favorite);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 装備の情報を表示する。引数は(item, 装備か外すかボタンの無効化フラグ, 説明文表示用ラベル);
        /// </summary>
        public void SetupEquipmentInfoWindow(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, bool isDisableFavorite = false, bool isDisableApart = false) {
            // Fills the info window for one owned equipment. Nothing is drawn unless the item has
            // a nonzero id and master id and that master id is found.
            var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

            var obj = goForgingEnhance_EquipInfoContainer;
            var categoryType = (BrisanixEquipmentCategoryType)equipment.master.equipment_type;

            if (equipment != null && equipment.id != 0 && equipment.master_id != 0) {
                bool isEquippedEquipment = false;
                var isFavoriteEquipment = false;
                EquipmentDescMaster masterEquipment = null;
                if (!Worker.WorkerMasterData.instance.equipmentMaster.TryGetValue(equipment.master_id, out masterEquipment)) {
                    return;
                }

                // 初回は生成
                if (equipInfoEquipBaseParams == null) {
                    equipInfoEquipBaseParams = new List<ParamComponents>(3);
                    var texts = new string[] {"Atk", "Crt", "Eva"};
                    for (int i = 0; i < 3; i++) {
                        var newParam = new ParamComponents();
                        newParam.compLabel = Utility.FindComponentAll<UILabel>(obj, "InfoWeapon" + texts[i] + "Label");
                        newParam.compValueLabel = Utility.FindComponentAll<UILabel>(obj, "InfoWeapon" + texts[i] + "ValueLabel");
                        newParam.compUnderLine = Utility.FindComponentAll<UISprite>(obj, "TextLineSprite" + texts[i]);

                        equipInfoEquipBaseParams.Add(newParam);
                    }
                }

                // Stats scaled to this equipment's level, used by the weapon and armor rows.
                var lvParam = BrisanixGameCalc.CalcEquipmentLvParam(equipment.lv, equipment.master_id);

                #region 装備基礎パラメータの表示

                // Weapons show attack, critical rate and attribute value. Armor shows defense and
                // attribute value, with evasion before it on boots. Accessories fill up to three
                // rows from their master.
                if (categoryType == BrisanixEquipmentCategoryType.WEAPON) {
                    NGUIBridge.ChangeLabel(obj, "InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(Rarity.names[masterEquipment.tier])));

                    equipInfoEquipBaseParams[0].Enable(LocalizeManager.Get("AboutUser_003_011"),
                        LocalizeManager.Get("AboutUser_003_012", lvParam.atk));
                    equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_013"),
                        LocalizeManager.Get("AboutUser_003_014", Utility.ConvertParcentTextWithoutMark(lvParam.critical_rate)));
                    equipInfoEquipBaseParams[2].Enable(LocalizeManager.Get("AboutUser_003_023"),
                        LocalizeManager.Get("AboutUser_003_024", lvParam.attr_value));
                } else if (
                    (categoryType == BrisanixEquipmentCategoryType.HELMET) ||
                    (categoryType == BrisanixEquipmentCategoryType.BODYARMOR) ||
                    (categoryType == BrisanixEquipmentCategoryType.GLOVE) ||
                    (categoryType == BrisanixEquipmentCategoryType.BOOTS)) {
                    NGUIBridge.ChangeLabel(obj, "InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(Rarity.names[masterEquipment.tier])));

                    equipInfoEquipBaseParams[0].Enable(LocalizeManager.Get("AboutUser_003_015"),
                        LocalizeManager.Get("AboutUser_003_016", lvParam.def));
                    if (categoryType == BrisanixEquipmentCategoryType.BOOTS) {
                        equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_017"),
                            LocalizeManager.Get("AboutUser_003_018", Utility.ConvertParcentTextWithoutMark(lvParam.evasion_rate)));
                        equipInfoEquipBaseParams[2].Enable(LocalizeManager.Get("AboutUser_003_025"),
                            LocalizeManager.Get("AboutUser_003_026", lvParam.attr_value));
                    } else {
                        equipInfoEquipBaseParams[1].Enable(LocalizeManager.Get("AboutUser_003_025"),
                            LocalizeManager.Get("AboutUser_003_026", lvParam.attr_value));
                        // Armor other than boots uses only two rows.
                        equipInfoEquipBaseParams[2].Disable();
                    }
                } else if (categoryType == BrisanixEquipmentCategoryType.ACCESSORY) {
                    NGUIBridge.ChangeLabel(obj, "InfoTierLabel", LocalizeManager.Get("AboutUser_005_002", LocalizeManager.Get(Rarity.names[masterEquipment.tier])));

                    // A missing entry, or one with id 0, hides the row.
                    var abs = masterEquipment.GetAccessoryBaseParameterInfo();
                    for (int i = 0; i < equipInfoEquipBaseParams.Count; i++) {
                        if (i < abs.Length && abs[i].id != 0) {
                            equipInfoEquipBaseParams[i].Enable(abs[i].localizeName, abs[i].parameterText);
                        } else {
                            equipInfoEquipBaseParams[i].Disable();
                        }
                    }
                }

                #endregion

                #region 装備ボーナスパラメータの表示

                if (equipInfoEquipBonusParams == null) {
                    equipInfoEquipBonusParams = new List<ParamComponents>(3);
                    for (int i = 0; i < 3; i++) {
                        var newParam = new ParamComponents();
                        newParam.compLabel = Utility.FindComponentAll<UILabel>(obj, "InfoWeaponBonus" + (i + 1) + "Label");
                        newParam.compValueLabel = Utility.FindComponentAll<UILabel>(obj, "InfoWeaponBonus" + (i + 1) + "ValueLabel");
                        newParam.compUnderLine = Utility.FindComponentAll<UISprite>(obj, "TextLineSprite" + (i + 1));

                        equipInfoEquipBonusParams.Add(newParam);
                    }
                }

                // Bonus rows follow the equipment's bonus list. Rows past its length are hidden,
                // and all of them are hidden when it is null.
                var bonusParams = equipment.bonusParam;
                for (int i = 0; i < equipInfoEquipBonusParams.Count; i++) {
                    var hasBonusParam = (bonusParams != null && i < bonusParams.Length);
                    if (hasBonusParam) {
                        equipInfoEquipBonusParams[i].Enable(
                            BrisanixBonusParameterManager.instance.GetLocalizeName(bonusParams[i].type),
                            BrisanixBonusParameterManager.instance.GetValueText(bonusParams[i])
                        );
                    } else {
                        equipInfoEquipBonusParams[i].Disable();
                    }
                }

                #endregion

                // The equipped and favorite states come from the player data, and only an item
                // that is neither counts as deck-free.
                isEquippedEquipment = MyPageDeckController.IsEquippedEquipment(playerData, equipment.id);
                isFavoriteEquipment = MyPageDeckController.IsFavoriteEquipment(playerData, equipment.id);
                var isNoneDeck = (!isEquippedEquipment && !isFavoriteEquipment);

                var equipmentInfoSpriteObj = Utility.FindChild(obj, "InfoSprite");
                var isExistEquipmentInAllDeck = false;
                // Decks are checked one by one, stopping at the first deck that holds the item.
                // The result drives the icon's equip badge and the equip button labels.
                foreach (var deck in playerData.brisanixDecks) {
                    isExistEquipmentInAllDeck = MyPageDeckController.IsEquippedEquipment(deck, equipment.id);
                    if (isExistEquipmentInAllDeck) {
                        break;
                    }
                }
                MakeEquipmentInfoSprite(equipmentInfoSpriteObj, masterEquipment.atlas_name, masterEquipment.sprite_name,
                    isExistEquipmentInAllDeck, isFavoriteEquipment, categoryType, masterEquipment.attr);

                //--- ボタン ---
                if (categoryType == BrisanixEquipmentCategoryType.WEAPON) {
                    NGUIBridge.ChangeDisabled(obj, "InfoEquipButton", !isExistEquipmentInAllDeck);
                    NGUIBridge.ChangeActive(obj, "InfoEquipOnLabel", true);
                    NGUIBridge.ChangeActive(obj, "InfoEquipOffLabel", false);
                } else {
                    NGUIBridge.ChangeDisabled(obj, "InfoEquipButton", true);
                    NGUIBridge.ChangeActive(obj, "InfoEquipOnLabel", !isExistEquipmentInAllDeck);
                    NGUIBridge.ChangeActive(obj, "InfoEquipOffLabel", isExistEquipmentInAllDeck);
                }

                NGUIBridge.ChangeDisabled(obj, "InfoTearDownButton", !isDisableFavorite);

                var btn = Utility.GetComponentDeep<UIButton>(obj, "Enhance_ButtonObject/InfoFavoriteButton");
                if (btn != null) {
                    // Favorite toggling is disabled for an item that is currently selected as a
                    // material.
                    btn.isEnabled = !BrisanixForge_EnhancePage.instance.IsSelectedExp(equipment.id);
                    btn.UpdateColor(true);
                }

                NGUIBridge.ChangeActive(obj, "Enhance_ButtonObject/InfoFavoriteButton/InfoFavoriteOnLabel", !isFavoriteEquipment);
                NGUIBridge.ChangeActive(obj, "Enhance_ButtonObject/InfoFavoriteButton/InfoFavoriteOffLabel", isFavoriteEquipment);
                NGUIBridge.ChangeDisabled(obj, "InfoTearDownButton", !isDisableApart && isNoneDeck);

                NGUIBridge.ChangeLabel(obj, "InfoTitleLabel", LocalizeManager.Get("AboutUser_005_001", masterEquipment.localizeName));

                // コスト
                var costObj = Utility.FindChild(obj, "CostSprite");
                var nowcost = 0;
                var afterCost = 0;
                NGUIBridge.ChangeLabel(costObj, "CostValueLabel", LocalizeManager.Get("AboutUser_005_009", masterEquipment.equipment_cost));
                // With both counts at 0, the cost is over only when the item's own cost exceeds
                // maxEquipmentCost. For example, cost 12 against a max of 10 turns the labels red
                // and plays their tweens.
                var    isOverCost = (nowcost - afterCost + masterEquipment.equipment_cost > playerData.maxEquipmentCost);
                NGUIBridge.ChangeColor<UILabel>(costObj, "CostLabel", (isOverCost) ? Color.red : Color.white);
                NGUIBridge.ChangeColor<UILabel>(costObj, "CostValueLabel", (isOverCost) ? Color.red : Color.white);
                if (isOverCost) {
                    NGUIBridge.PlayChildUITween(costObj);
                } else {
                    NGUIBridge.StopChildUITween(costObj);
                }

                BattleMenuUtility.SetEquipLvLabel(obj, "EquipItemLvLabel", categoryType, equipment.lv, masterEquipment.max_lv, true);

                var isAccessory = categoryType == BrisanixEquipmentCategoryType.ACCESSORY;
                NGUIBridge.ChangeActive(obj, "WeaponExpBarObject", !isAccessory);

                if (!isAccessory) {
                    // At max level both numbers are the last stage and the bar is full. Otherwise
                    // the label shows exp over stage[lv], so lv 3 with exp 50 and stage[3] of 200
                    // gives 0.25.
                    var maxIndex = (equipment.master.max_lv <= 1) ? 1 : equipment.master.max_lv - 1;
                    int currentExp = equipment.isMaxLv ? equipment.needExpTableDesc.stage[maxIndex]
                            : equipment.exp;
                    var maxExp = equipment.isMaxLv ? equipment.needExpTableDesc.stage[maxIndex]
                        : equipment.needExpTableDesc.stage[equipment.lv];
                    var valueExp = equipment.isMaxLv ? 1.0f : (float)equipment.exp / (float)maxExp;

                    var expBar = Utility.FindComponentAll<UIProgressBar>(obj, "ExpBarSprite");

                    NGUIBridge.ChangeLabel(obj, "NextTimeWeaponLvValueLabel", LocalizeManager.Get("AboutUser_003_020", new ArrayList { currentExp, maxExp }));
                    if (expBar != null) {
                        expBar.value = valueExp;
                    }
                }
            }
        }

        /// <summary> ウィンドウのお気に入り登録アイコンを更新する</summary>
        public void SetEquipmentInfoWindowFavorite(bool isFavorite) {
            // ロックは「インフォウィンドウのアイコン」と「アイテム選択のアイコン」で状態を同期する
            var lockInfoIconObj = Utility.FindChild(goForgingEnhance_EquipInfoContainer, "InfoItemFavoriteSprite");
            if (lockInfoIconObj != null) {
                lockInfoIconObj.SetActive(isFavorite);
            }

            //--- GameObject ---
            NGUIBridge.ChangeActive(goForgingEnhance_EquipInfoContainer, "Enhance_ButtonObject/InfoFavoriteButton/InfoFavoriteOnLabel", !isFavorite);
            NGUIBridge.ChangeActive(goForgingEnhance_EquipInfoContainer, "Enhance_ButtonObject/InfoFavoriteButton/InfoFavoriteOffLabel", isFavorite);
        }

        //----

        public void SetupAnimation(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, EquipmentEnhanceSuccessType type, float expRatio) {
            // Prepares the effect for a new run. It rewinds the tweens, hides the exp bar and
            // pop-up button, and sets the target sprite and result text.
            this.successType = type;
            var root = this.goForgingEnhance_Effect;
            root.SetActive(true);

            NGUIBridge.ChangeActive(root, "TweenCheckObject (1)", false);
            NGUIBridge.ChangeActive(root, "TweenCheckObject (2)", false);

            // 対象アイテム表示
            goAnimationEnhanceTarget = Utility.FindChild(root, "EnhanceTargetSprite");
            // Stops any target tweens still running from a previous run.
            NGUIBridge.StopUITweens(goAnimationEnhanceTarget);

            // ピクシーエフェクト
            goPixieEffectsContainer = Utility.FindChild(root, "PixieEffectsContainer");
            goPixieEffectsContainer.SetActive(true);
            var pixieEffectTweens = goPixieEffectsContainer.GetComponentsInChildren<UITweener>();
            foreach (var tween in pixieEffectTweens) {
                tween.ResetToBeginning();
            }

            // 強化エフェクト
            goEnhanceEffectContainer = Utility.FindChild(root, "EnhanceEffectContainer");
            goEnhanceEffectContainer.SetActive(false);
            var enhanceInfoWindowTweens = goEnhanceEffectContainer.GetComponentsInChildren<UITweener>();
            foreach (var tween in enhanceInfoWindowTweens) {
                tween.ResetToBeginning();
            }

            // EXPバー
            goTable[(int)GameObjectIndex.EnhanceExpBarObject].SetActive(false);

            // ポップアップボタン
            goTable[(int)GameObjectIndex.PopUpButtonSprite].SetActive(false);

            // ターゲット
            var targetSprite = Utility.GetComponentDeep<UISprite>(goForgingEnhance_Effect, "EnhanceTargetSprite");
            targetSprite.atlas = BrisanixForge_EnhancePage.instance.atlasCache.Search(equipment.master.atlas_name);
            targetSprite.spriteName = equipment.master.sprite_name;
            targetSprite.transform.rotation = Quaternion.identity;
            // Target tweens are rewound and disabled here; PlayPixieAnimation enables only the
            // groups for the success type.
            enhanceTargetSpriteTweens = goAnimationEnhanceTarget.GetComponentsInChildren<UITweener>();
            foreach (var t in enhanceTargetSpriteTweens) {
                t.ResetToBeginning();
                t.enabled = false;
            }

            targetSprite.gameObject.SetActive(true);

            // テキスト
            var textNames = new string[]{
                "",
                "TextContainer_1",
                "TextContainer_2",
                "TextContainer_3",
            };
            // The success type cast to int indexes textNames, so types 1 to 3 pick TextContainer_1
            // to TextContainer_3.
            var textContainer = Utility.FindChild(goEnhanceEffectContainer, textNames[(int)type]);
            var texts = textContainer.GetComponentsInChildren<UILabel>();
            foreach (var label in texts) {
                // Every label in the chosen container shows the bonus ratio through the
                // Enhancing_006_001 text.
                label.text = LocalizeManager.Get("Enhancing_006_001", expRatio);
            }
        }

        /// <summary> 強化ピクシーアニメーションを開始 </summary>
        public void PlayPixieAnimation(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment,  EquipmentEnhanceSuccessType type) {
            var root = this.goForgingEnhance_Effect;

            // ピクシーエフェクト
            var pixieEffect = Utility.FindChild(root, "PixieEffectsContainer");
            pixieEffect.SetActive(true);

            // アニメーション
            var tweenIds = animationSetter.GetTweenIDs((int)type);
            enhanceTargetSpriteTweens = goAnimationEnhanceTarget.GetComponentsInChildren<UITweener>();
            foreach (var tween in enhanceTargetSpriteTweens) {
                // 対象のツイーングループのみ再生
                if (Array.IndexOf(tweenIds, tween.tweenGroup) >= 0) {
                    tween.enabled = true;
                    tween.PlayForward();
                } else {
                    tween.enabled = false;
                }
            }
        }

        /// <summary> ピクシーアニメーションを終了。</summary>
        private void ClosePixieAnimation() {
            goPixieEffectsContainer.SetActive(false);
        }

        /// <summary> 取得演出開始 </summary>
        public void PlayGetExpAnimation(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, int beforeExp, int beforeLv, EquipmentEnhanceCalcResult calc, EquipmentEnhanceSuccessType type) {
            // Closes the pixie effects first. It then shows only the effect children whose names
            // contain an underscore followed by one of this type's tween IDs, and restarts each of
            // their tweens.
            ClosePixieAnimation();

            goEnhanceEffectContainer.SetActive(true);
            NGUIBridge.ChangeChildrenActive(goEnhanceEffectContainer, false);

            var tweenIds = animationSetter.GetTweenIDs((int)type);
            foreach (Transform child in goEnhanceEffectContainer.transform) {
                for (int i = 0; i < tweenIds.Length; i++) {
                    if (child.name.Contains("_" + tweenIds[i])) {
                        child.gameObject.SetActive(true);
                        NGUIBridge.ChangeChildrenActive(child.gameObject, true);
                        var tweens = child.GetComponentsInChildren<UITweener>();
                        foreach (var tween in tweens) {
                            tween.ResetToBeginning();
                            tween.enabled = true;
                            tween.Play(true);
                        }
                    }
                }
            }

            // EXPメーター再生
            goTable[(int)GameObjectIndex.EnhanceExpBarObject].SetActive(true);
            goTable[(int)GameObjectIndex.PopUpButtonSprite].SetActive(true);
            // The meter receives the level and exp from before the request, the equipment's
            // current level and exp, and the success type.
            enhanceExpMeter.Setup(equipment.master_id, beforeLv, equipment.lv, beforeExp, equipment.exp, type);
        }

        /// <summary> 取得演出スキップ（内部はほぼ再生と同じだが、演出を終了させる処理が入る） </summary>
        public void SkipAnimation(LogicPlayerData.TmpBrisanixEquipments.Equipment equipment, int beforeExp, int beforeLv, EquipmentEnhanceCalcResult calc, EquipmentEnhanceSuccessType type) {
            ClosePixieAnimation();

            goEnhanceEffectContainer.SetActive(true);
            NGUIBridge.ChangeChildrenActive(goEnhanceEffectContainer, false);

            goTable[(int)GameObjectIndex.EnhanceExpBarObject].SetActive(true);
            goTable[(int)GameObjectIndex.PopUpButtonSprite].SetActive(true);

            var tweenIds = animationSetter.GetTweenIDs((int)type);
            foreach (Transform child in goEnhanceEffectContainer.transform) {
                for (int i = 0; i < tweenIds.Length; i++) {
                    if (child.name.Contains("_" + tweenIds[i])) {
                        child.gameObject.SetActive(true);
                        NGUIBridge.ChangeChildrenActive(child.gameObject, true);
                        var tweens = child.GetComponentsInChildren<UITweener>();
                        foreach (var tween in tweens) {
                            tween.enabled = false;
                            // The same children are shown as in PlayGetExpAnimation, but each
                            // tween is disabled and sampled at its end so the final frame appears
                            // at once.
                            tween.Sample(1.0f, true);
                        }
                    }
                }
            }

            // The meter's Skip receives the same values that Setup gets in the played version.
            enhanceExpMeter.Skip(equipment.master_id, beforeLv, equipment.lv, beforeExp, equipment.exp, type);
        }

        /// <summary> 取得演出止める </summary>
        public void CloseGetExpAnimation() {
            // Hides the whole effect and both containers; SetupAnimation shows them again for the
            // next run.
            goForgingEnhance_Effect.SetActive(false);
            goEnhanceEffectContainer.SetActive(false);
            goPixieEffectsContainer.SetActive(false);
        }
    }

    #endregion
}
