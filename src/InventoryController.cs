/*
 * Drives the inventory page, where units are placed and stored in object edit mode. Open hides the
 * room editing UI, turns off touch actions and starts StartWait, which shows a spinner and starts
 * the inventory and edit mode over several frames. CloseWait applies the edits and then calls
 * Close, and CloseCommon restores what Open changed. Update re-checks each frame whether the
 * complete and store-all buttons are usable, and ClickButton routes taps by button name. Start
 * needs pageContainer, which Inventory_Container's Awake assigns, to find the grid, scroll view
 * and help panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TALDAREN;

using UnityEngine;


public class InventoryController : PageControllerBase<InventoryController>
{
    /// <summary>
    /// Looked up by name under pageContainer in Start and hidden there. Undo and the two help
    /// buttons toggle it afterwards.
    /// </summary>
    GameObject helpPanel;

    UIScrollView inventoryScrollView;
    UIGrid inventoryGrid;

    /// <summary>
    /// These four values are passed unchanged to GameController.SetActiveMenuContainer in Start,
    /// together with the active menu container's widget.
    /// </summary>
    [SerializeField]
    int[] aActiveMenuAnchorOffset = new int[4] { 0, 0, 128, 128 };

    // ロード画面待ち時間
    [SerializeField]
    float openWaitTime = 0.5f;

    /// <summary>
    /// Runs every frame so both buttons follow the edit state as it changes. A button that isn't
    /// found on the page is skipped.
    /// </summary>
    void Update()
    {
        var uiButton = GetUIButton("ButtonCompletSprite");
        if (uiButton != null)
        {
            // Because && binds tighter than ||, completing is blocked in three cases: a unit is
            // selected and it can't be placed, any inventory item remains, or FloorManager says
            // the inventory can't be saved. For example, with no selection, zero items and a floor
            // that can be saved, the button is enabled.
            if (TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected != null 
                && !TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.selected.CanPlaceUnit()
                || TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.inventoryItemNum > 0 
                || !TALDAREN.SingletonMonoBehaviour<FloorManager>.instance.CanSaveInventory() )
            {
                uiButton.isEnabled = false;
            }
            else
            {
                uiButton.isEnabled = true;
            }
        }
        uiButton = GetUIButton("ButtonAllStoreSprite");
        if (uiButton != null)
        {
            // The store-all button is turned off once GameController reports that all units are
            // already contained.
            if (TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.IsContainsAllUnits())
            {
                uiButton.isEnabled = false;
            }
            else
            {
                uiButton.isEnabled = true;
            }
        }
    }
    /// <summary>
    /// Walks from the parent of the main depth panel to the active menu container's widget and
    /// gives that widget to GameController. Each step is skipped without error if its object is
    /// missing.
    /// </summary>
    void Start()
    {
        GameObject objPanel = TALDAREN.NGUIBridge.GetPanel(TALDAREN.DepthPanel.Main);
        if (objPanel != null)
        {
            if (objPanel.transform.parent != null)
            {
                BrisanixActiveMenuContainer objActiveMenuCont = TALDAREN.Utility.FindComponentAll<BrisanixActiveMenuContainer>(objPanel.transform.parent.gameObject);
                if (objActiveMenuCont != null)
                {
                    UIWidget uiwidget = ((Component)objActiveMenuCont).gameObject.GetComponent<UIWidget>();
                    if (uiwidget != null)
                    {
                        TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.SetActiveMenuContainer(uiwidget, aActiveMenuAnchorOffset);
                    }
                }
            }
        }

        // The grid is registered with GameController. The scroll view is looked up only when a
        // grid exists and no scroll view was found before.
        if (pageContainer != null)
        {
            inventoryGrid = TALDAREN.Utility.FindComponentAll<UIGrid>(pageContainer);
            if (inventoryGrid != null)
            {
                TALDAREN.SingletonMonoBehaviour<TALDAREN.GameController>.instance.SetInventoryGridContainer(inventoryGrid);

                if (inventoryScrollView == null)
                {
                    inventoryScrollView = TALDAREN.Utility.FindComponentAll<UIScrollView>(pageContainer);
                }
            }
        }

        helpPanel = TALDAREN.Utility.FindChild(pageContainer, "InventoryHelpPanel");
        if (helpPanel != null)
        {
            helpPanel.SetActive(false);
        }
    }

    #region Back button control

    /// <summary>
    /// Back button: the first press only closes an open help panel. Otherwise it sends OnClick to
    /// the Stop button, the same message a tap would send.
    /// </summary>
    public override void Undo()
    {
        if (helpPanel.activeSelf)
        {
            helpPanel.SetActive(false);
        }
        else
        {
            UIButton uiButton = GetUIButton("ButtonStopSprite");
            if (uiButton != null)
            {
                uiButton.SendMessage("OnClick");
            }
        }
    }

    #endregion

    /// <summary>
    /// Created with the "Atlas/" string, and every GetIconAtlas call searches this one cache
    /// instance.
    /// </summary>
    UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");

    /// <summary>
    /// Takes the units to pass to StartObjectEditMode; the parameterless Open passes null. The
    /// synchronous part closes the active menu, hides the room edit UI and the 3D icons, turns off
    /// touch actions and deactivates the builder pixies. CloseCommon reverses each of these steps.
    /// </summary>
    public void Open(TALDAREN.Unit[] units)
    {
        base.Open();
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        SingletonMonoBehaviour<EditRoomSceneManager>.instance.ShowRoomEditUI(false);

        if (BrisanixGameSystemManager.instance != null)
        {
            BrisanixGameSystemManager.instance.Hide3DIcons();
        }

        SingletonMonoBehaviour<GameController>.instance.enableTouchAction = false;
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.currentMode = BrisanixActiveMenuManager.MenuMode.INVENTORY;
        SingletonMonoBehaviour<BuildersManager>.instance.SetAllPixiesActive(false);

        // The scroll position is reset only when Start found both the grid and the scroll view.
        if (inventoryScrollView != null && inventoryGrid != null)
        {
            inventoryScrollView.ResetPositionPlus(inventoryGrid, "BGDragContainer", null);
        }

        // The remaining setup runs over later frames, so Open returns before the inventory is
        // ready.
        StartCoroutine(StartWait(units));    
    }

    public override void Open()
    {
        Open(null);
    }

    /// <summary>
    /// Each yield return null gives one frame between steps. StartInventory runs a frame after the
    /// menu closes, and the inventory flags are cleared a frame after that. StartObjectEditMode
    /// runs only after the command queue is empty.
    /// </summary>
    public IEnumerator StartWait(TALDAREN.Unit[] units)
    {
        float _startTime = Time.time;
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        yield return null;
        SingletonMonoBehaviour<TALDAREN.GameController>.instance.StartInventory();
        yield return null;
        ClearInventoryFlag();
        yield return SingletonMonoBehaviour<BrisanixCommandManager>.instance.WaitForEmptyQueue();
        SingletonMonoBehaviour<TALDAREN.GameController>.instance.StartObjectEditMode(units);

        // Caps the minimum spinner time at one second, and the cap overwrites the serialized
        // field. With the default of 0.5, if setup took 0.2 seconds, the loop below waits about
        // 0.3 seconds more. If setup took 0.5 seconds or longer, the loop doesn't wait.
        if (openWaitTime > 1.0f)
        {
            openWaitTime = 1.0f;
        }

        while (Time.time - _startTime < openWaitTime)
        {
            yield return null;
        }
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        // The upper container's tween is rewound before it plays, so it animates from its start on
        // every opening.
        UITweener tween = TALDAREN.Utility.FindComponentAll<UITweener>(pageContainer, "UpperContainer");
        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    /// <summary>
    /// Finishes editing in this order: re-show the active menu if a unit is selected, apply the
    /// changes, wait for the command queue to drain, leave object edit mode, and close. The spinner
    /// stays up for at least half a second.
    /// </summary>
    public System.Collections.IEnumerator CloseWait()
    {
        float _startTime = Time.time;

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        if (SingletonMonoBehaviour<GameController>.instance.selected != null )
        {
            TALDAREN.BRIDGE.ExecAction(TALDAREN.BRIDGE.UI.ACTIVEMENU_SET_VISIBLE, true);
            SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        }

        yield return null;

        // 折りたたんだ部屋だった場合は配置するまで折りたたみ状態で待機しないといけない
        if (SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Replace)
        {
            // The callback stores the result of ApplyFloorChangeObjectEditMode. If it reports
            // failure, the spinner stops and the coroutine ends without applying or closing, so
            // the page stays open in edit mode.
            bool _isSuccess = false;
            yield return StartCoroutine(SingletonMonoBehaviour<GameController>.instance.ApplyFloorChangeObjectEditMode((isSuccess) =>
            {
                _isSuccess = isSuccess;
            }));

            if (!_isSuccess)
            {
                BrisanixGameSystemManager.instance.StopLoadSpinner();
                yield break;
            }
        }

        SingletonMonoBehaviour<GameController>.instance.ApplyObjectEditMode();

        yield return SingletonMonoBehaviour<BrisanixCommandManager>.instance.WaitForEmptyQueue();
        SingletonMonoBehaviour<GameController>.instance.isObjectEditMode = false;

        // Keeps the spinner up for at least 0.5 seconds from the start of CloseWait, as StartWait
        // does with openWaitTime.
        while (Time.time - _startTime < 0.5f)
        {
            yield return null;
        }
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        Close();
    }

    /// <summary>
    /// Undoes the scene changes made by Open and calls RefresEditRoomInitialized on the edit room
    /// UI before the base close logic runs.
    /// </summary>
    protected override void CloseCommon()
    {
        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.Close(false);
        SingletonMonoBehaviour<EditRoomSceneManager>.instance.ShowRoomEditUI(true);
        SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefresEditRoomInitialized();

        if (BrisanixGameSystemManager.instance != null)
        {
            BrisanixGameSystemManager.instance.Show3DIcons();
        }

        SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.currentMode = BrisanixActiveMenuManager.MenuMode.DEFAULT;
        SingletonMonoBehaviour<GameController>.instance.enableTouchAction = true;
        SingletonMonoBehaviour<BuildersManager>.instance.SetAllPixiesActive(true);

        base.CloseCommon();
    }


    /// <summary>
    /// Sets inInventory to false on each active BrisanixUnit under the default unit folder. If the
    /// folder isn't found, it does nothing.
    /// </summary>
    void ClearInventoryFlag()
    {
        GameObject goDefaultUnit = TALDAREN.UnitManager.instance.GetDefaultUnitFolder();
        if (goDefaultUnit != null)
        {
            BrisanixUnit[] aUnit = goDefaultUnit.GetComponentsInChildren<BrisanixUnit>();
            foreach (BrisanixUnit _unit in aUnit)
            {
                _unit.inInventory = false;
            }
        }
    }

    /// <summary>
    /// Buttons are matched by GameObject name, and names not listed here are ignored. Stop and
    /// store-all first show a yes/no dialog and act only when the response is OKButton.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        switch (uiButton.name)
        {
            case "ButtonCompletSprite":
                {
                    StartCoroutine(CloseWait());
                    break;
                }
            case "ButtonStopSprite":
                {
                    var dialog = new BrisanixYesNoDialogS(LocalizeManager.Get("Castle_003_011"), LocalizeManager.Get("Castle_003_012"));
                    StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName =>
                    {
                        if (buttonName == "OKButton")
                        {
                            // Cancelling discards the edits and then closes, while Complete
                            // applies the edits through CloseWait.
                            SingletonMonoBehaviour<TALDAREN.GameController>.instance.CancelObjectEditMode();
                            Close();
                        }
                    }));
                    break;
                }
            case "ButtonAllStoreSprite":
                {
                    var dialog = new BrisanixYesNoDialogS(
                        LocalizeManager.Get("Castle_003_015"), 
                        LocalizeManager.Get("Castle_003_016"));
                    StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName =>
                    {
                        if (buttonName == "OKButton")
                        {
                            SingletonMonoBehaviour<TALDAREN.GameController>.instance.OnRemoveAllObjectEditMode();
                        }
                    }));
                    break;
                }
            case "HelpSprite":
                {
                    if (helpPanel != null)
                    {
                        helpPanel.SetActive(true);
                        TALDAREN.NGUIBridge.PlayChildUITween(helpPanel);
                    }
                    break;
                }
            case "InventoryHelpBgSprite":
                {
                    if (helpPanel != null)
                    {
                        helpPanel.SetActive(false);
                    }
                    break;
                }
        }
    }

    public UIAtlas GetIconAtlas(string atlasName)
    {
        return atlasCache.Search(atlasName);
    }

}
