/*
 * Controls the edit-floor page buttons. A nested view caches five buttons from the page container
 * and gives each one a setter for visibility and enable state. While the page is open in Edit
 * mode, LateUpdate recomputes the enable state of the shop, skin, save and replace buttons every
 * frame from FloorChecker and the selected floor. Clicks are handled only while the scene change
 * manager reports InScene. Actions that leave the editor first ask for confirmation in a yes/no
 * dialog, then save the floor and continue in the save callback.
 */
using TALDAREN;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EditFloorSceneController : PageControllerBase<EditFloorSceneController>
{
    public class PageView : PageViewBase
    {
        private UIButton compShopLaunchButton;

        private UIButton compEditFloorSaveButton;

        private UIButton compEditFloorCancelButton;

        private UIButton compReplaceFloorButton;

        private UIButton compReplaceFloorSkinButton;

        /// <summary>
        /// Finds each button by name under the controller's page container and turns on useGrayMode
        /// for each one before any setter calls ChangeGrayMode.
        /// </summary>
        public override void Init(IPageController pageController)
        {
            this.compShopLaunchButton = pageController.pageContainer.GetComponentDeep<UIButton>("ShopLaunchButton");
            this.compShopLaunchButton.useGrayMode = true;
            this.compEditFloorSaveButton = pageController.pageContainer.GetComponentDeep<UIButton>("EditFloorSaveButton");
            this.compEditFloorSaveButton.useGrayMode = true;
            this.compEditFloorCancelButton = pageController.pageContainer.GetComponentDeep<UIButton>("EditFloorCancelButton");
            this.compEditFloorCancelButton.useGrayMode = true;
            this.compReplaceFloorButton = pageController.pageContainer.GetComponentDeep<UIButton>("ReplaceFloorButton");
            this.compReplaceFloorButton.useGrayMode = true;
            this.compReplaceFloorSkinButton = pageController.pageContainer.GetComponentDeep<UIButton>("ReplaceFloorSkinButton");
            this.compReplaceFloorSkinButton.useGrayMode = true;
        }

        /// <summary>
        /// Each setter applies visibility through SetActive and passes the enable flag to
        /// ChangeGrayMode; the two flags are applied independently.
        /// </summary>
        public void UpdateShopButton(bool isVisible, bool isEnable)
        {
            this.compShopLaunchButton.gameObject.SetActive(isVisible);
            this.compShopLaunchButton.ChangeGrayMode(isEnable);
        }

        public void UpdateEditFloorSaveButton(bool isVisible, bool isEnable)
        {
            this.compEditFloorSaveButton.gameObject.SetActive(isVisible);
            this.compEditFloorSaveButton.ChangeGrayMode(isEnable);
        }

        public void UpdateFloorCancelButton(bool isVisible, bool isEnable)
        {
            this.compEditFloorCancelButton.gameObject.SetActive(isVisible);
            this.compEditFloorCancelButton.ChangeGrayMode(isEnable);
        }

        public void UpdateReplaceFloorButton(bool isVisible, bool isEnable)
        {
            this.compReplaceFloorButton.gameObject.SetActive(isVisible);
            this.compReplaceFloorButton.ChangeGrayMode(isEnable);
        }

        public void UpdateReplaceFloorSkinButton(bool isVisible, bool isEnable)
        {
            this.compReplaceFloorSkinButton.gameObject.SetActive(isVisible);
            this.compReplaceFloorSkinButton.ChangeGrayMode(isEnable);
        }
    }

    /// <summary>
    /// Created together with the controller, but its button fields stay null until Open calls Init.
    /// </summary>
    private EditFloorSceneController.PageView view = new EditFloorSceneController.PageView();

    /// <summary>
    /// Runs every frame after Update, but only while open and in Edit mode. The cancel button is
    /// not touched here and is left to OnEditFloorSceneModeChanged.
    /// </summary>
    private void LateUpdate()
    {
        if (!this.isOpen)
        {
            return;
        }
        if (SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Edit)
        {
            bool flag = FloorChecker.CanSave();
            // The shop needs both room for a new floor and a savable layout; for example,
            // canBuildNewFloor true with CanSave false passes false as the shop's enable flag.
            bool isEnable = FloorChecker.canBuildNewFloor && flag;
            this.view.UpdateShopButton(true, isEnable);
            this.view.UpdateReplaceFloorSkinButton(true, flag);
            this.view.UpdateEditFloorSaveButton(true, flag);
            // With no selected floor the replace button stays visible with its enable flag false;
            // otherwise it is enabled only when CanReplaceFloor returns OK.
            if (SingletonMonoBehaviour<FloorController>.instance.selected == null)
            {
                this.view.UpdateReplaceFloorButton(true, false);
            }
            else
            {
                FloorChangeState floorChangeState = SingletonMonoBehaviour<EditFloorProcess>.instance.CanReplaceFloor();
                bool isEnable2 = (floorChangeState == FloorChangeState.OK) ? true : false;
                this.view.UpdateReplaceFloorButton(true, isEnable2);
            }
        }
    }

    public override void Open()
    {
        base.Open();
        // The view searches pageContainer for its buttons again on every Open.
        this.view.Init(this);
    }

    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

    /// <summary>
    /// Ignored unless the scene is in InScene; otherwise it acts like the cancel button.
    /// </summary>
    public override void Undo()
    {
        if (SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentState != BrisanixSceneChangeManager.State.InScene)
        {
            return;
        }
        SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditCancelButtonClicked();
    }

    /// <summary>
    /// Clicks are dropped in any scene change state other than InScene.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        if (SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.currentState != BrisanixSceneChangeManager.State.InScene)
        {
            return;
        }
        string name = uiButton.name;
        if (name != null)
        {
            switch (name)
            {
                // The checks run in order. With no room for a new floor, a short message is shown.
                // With an unsavable layout, a different message is shown. Only a savable layout
                // gets the confirmation dialog, after which the floor is saved and the shop is
                // opened from the save callback.
                case "ShopLaunchButton":
                    if (!FloorChecker.canBuildNewFloor)
                    {
                        SingletonMonoBehaviour<BrisanixShortMessageController>.instance.Register(LocalizeManager.Get("Castle_001_011"));
                    }
                    else
                    {
                        if (FloorChecker.CanSave())
                        {
                            BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS(LocalizeManager.Get("Castle_005_001"), LocalizeManager.Get("Castle_005_002"));
                            base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate(string btn)
                            {
                                if (btn == "OKButton")
                                {
                                    SingletonMonoBehaviour<FloorManager>.instance.SaveFloor(delegate
                                    {
                                        SingletonMonoBehaviour<BrisanixShopManager>.instance.OnEditFloorShopButtonClicked();
                                    });
                                }
                            }));
                        }
                        else
                        {
                            SingletonMonoBehaviour<BrisanixShortMessageController>.instance.Register(LocalizeManager.Get("Castle_001_007"));
                        }
                    }
                    break;
                case "ReplaceFloorButton":
                    // With no selected floor, a message dialog is shown and nothing is saved.
                    if (SingletonMonoBehaviour<FloorController>.instance.selected == null)
                    {
                        DialogManager.MessageDialog dialog2 = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", LocalizeManager.Get("Castle_014_001"));
                        base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog2));
                    }
                    else
                    {
                        FloorChangeState floorChangeState = SingletonMonoBehaviour<EditFloorProcess>.instance.CanReplaceFloor();
                        if (floorChangeState == FloorChangeState.OK)
                        {
                            BrisanixYesNoDialogS dialog3 = new BrisanixYesNoDialogS(LocalizeManager.Get("Castle_005_001"), LocalizeManager.Get("Castle_005_002"));
                            base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog3, false, delegate(string btn)
                            {
                                if (btn == "OKButton")
                                {
                                    SingletonMonoBehaviour<FloorManager>.instance.SaveFloor(delegate
                                    {
                                        // The selection is checked again inside the save callback,
                                        // which runs later and reads the selected floor's id for
                                        // the lineup.
                                        if (SingletonMonoBehaviour<FloorController>.instance.selected != null)
                                        {
                                            SingletonMonoBehaviour<BrisanixShopManager>.instance.ShowReplaceFloorLineup(SingletonMonoBehaviour<FloorController>.instance.selected.desc.id);
                                        }
                                    });
                                }
                            }));
                        }
                        else
                        {
                            string text = string.Empty;
                            // Each of the three listed errors maps to its own message key; any
                            // other state leaves text empty, so no dialog appears.
                            switch (floorChangeState)
                            {
                                case FloorChangeState.Error_CantChangeFloor:
                                    text = "Castle_006_002";
                                    break;
                                case FloorChangeState.Error_DustOnFloor:
                                    text = "Castle_006_001";
                                    break;
                                case FloorChangeState.Error_FloorsConnection:
                                    text = "Castle_001_007";
                                    break;
                                default:
                                    text = string.Empty;
                                    break;
                            }
                            if (!string.IsNullOrEmpty(text))
                            {
                                DialogManager.MessageDialog dialog4 = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", LocalizeManager.Get(text));
                                base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog4));
                            }
                        }
                    }
                    break;
                case "EditFloorSaveButton":
                    // Saving goes through EditFloorProcess only when CanSave holds; otherwise the
                    // same short message as the shop's unsavable case is shown.
                    if (FloorChecker.CanSave())
                    {
                        SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditSaveButtonClicked();
                    }
                    else
                    {
                        SingletonMonoBehaviour<BrisanixShortMessageController>.instance.Register(LocalizeManager.Get("Castle_001_007"));
                    }
                    break;
                case "EditFloorCancelButton":
                    // Cancel needs no check beyond the InScene guard above.
                    SingletonMonoBehaviour<EditFloorProcess>.instance.OnEditCancelButtonClicked();
                    break;
                case "ReplaceFloorSkinButton":
                    // Uses the same confirm-then-save flow as the shop button, with a different
                    // dialog body key, and opens the skin shop from the save callback.
                    if (FloorChecker.CanSave())
                    {
                        BrisanixYesNoDialogS dialog5 = new BrisanixYesNoDialogS(LocalizeManager.Get("Castle_005_001"), LocalizeManager.Get("Castle_005_003"));
                        base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog5, false, delegate(string btn)
                        {
                            if (btn == "OKButton")
                            {
                                SingletonMonoBehaviour<FloorManager>.instance.SaveFloor(delegate
                                {
                                    SingletonMonoBehaviour<BrisanixShopManager>.instance.OnReplaceFloorSkinButtonClicked();
                                });
                            }
                        }));
                    }
                    else
                    {
                        SingletonMonoBehaviour<BrisanixShortMessageController>.instance.Register(LocalizeManager.Get("Castle_001_007"));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Build, Skin and Replace all hide every button. Any other mode shows all five, with save
    /// enabled only when CanSave holds and the other four enabled.
    /// </summary>
    public void OnEditFloorSceneModeChanged()
    {
        switch (SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode)
        {
            case EditFloorMode.Build:
                this.view.UpdateShopButton(false, false);
                this.view.UpdateEditFloorSaveButton(false, false);
                this.view.UpdateFloorCancelButton(false, false);
                this.view.UpdateReplaceFloorButton(false, false);
                this.view.UpdateReplaceFloorSkinButton(false, false);
                break;
            case EditFloorMode.Skin:
                this.view.UpdateShopButton(false, false);
                this.view.UpdateEditFloorSaveButton(false, false);
                this.view.UpdateFloorCancelButton(false, false);
                this.view.UpdateReplaceFloorButton(false, false);
                this.view.UpdateReplaceFloorSkinButton(false, false);
                break;
            case EditFloorMode.Replace:
                this.view.UpdateShopButton(false, false);
                this.view.UpdateEditFloorSaveButton(false, false);
                this.view.UpdateFloorCancelButton(false, false);
                this.view.UpdateReplaceFloorButton(false, false);
                this.view.UpdateReplaceFloorSkinButton(false, false);
                break;
            default:
                this.view.UpdateShopButton(true, true);
                this.view.UpdateEditFloorSaveButton(true, FloorChecker.CanSave());
                this.view.UpdateFloorCancelButton(true, true);
                this.view.UpdateReplaceFloorButton(true, true);
                this.view.UpdateReplaceFloorSkinButton(true, true);
                break;
        }
    }
}
