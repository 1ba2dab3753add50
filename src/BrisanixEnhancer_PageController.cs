/*
 * Drives the enhancer research page. On open it finds its widgets inside the page container,
 * builds one research button per manager item, and then refreshes the view once per second while
 * the page stays open. RefreshView is the shared update path used by the timer, the quick-finish
 * callback and the upgrade callback. It switches between a waiting layout and a researching
 * layout, refreshes every button and shows or hides the quick-finish gem cost. The isOpen flag
 * gates all of this: Open must set it before the first refresh, and CloseCommon clears it, which
 * ends the timer loop and turns later refresh calls into no-ops.
 */
using TALDAREN;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BrisanixEnhancer_PageController : PageControllerBase<BrisanixEnhancer_PageController>
{
    /// <summary>
    /// Layout the page currently shows; RefreshView rebuilds the static parts of a layout only when
    /// this value changes.
    /// </summary>
    private enum PageState
    {
        /// <summary>
        /// Default value of state, so the first RefreshView after the controller is created always
        /// counts as a change and sets up one of the two layouts.
        /// </summary>
        Init,
        Waiting,
        Researching
    }

    private UILabel compCapacityLabel;

    private UIButton compCloseButton;

    private UIGrid compGrid;

    private UIScrollView compScrollview;

    private UILabel compRemainingTimeLabel;

    private UILabel compResearchingTargetNameLabel;

    private UILabel compGemLabel;

    private UISprite compTargetIconSprite;

    private UIWidget compWaitingWidget;

    private UIWidget compResearchingWidget;

    private UISprite compElementIconSprite;

    /// <summary>
    /// Filled by CreateItemButtons on each Open and set to null in CloseCommon; RefreshView walks
    /// it on every call.
    /// </summary>
    private BrisanixEnhancer_ResearchItemButton[] compUpgradingItems;

    private BrisanixEnhancer_PageController.PageState state;

    public override void Open()
    {
        this.compGemLabel = this.pageContainer.GetComponentDeep<UILabel>("GemLabel");
        this.compResearchingTargetNameLabel = this.pageContainer.GetComponentDeep<UILabel>("ResearchingTargetNameLabel");
        this.compWaitingWidget = this.pageContainer.GetComponentDeep<UIWidget>("WaitingContainer");
        this.compResearchingWidget = this.pageContainer.GetComponentDeep<UIWidget>("ResearchingContainer");
        this.compRemainingTimeLabel = this.pageContainer.GetComponentDeep<UILabel>("RemainingTimeLabel");
        this.compTargetIconSprite = this.pageContainer.GetComponentDeep<UISprite>("TargetIconSprite");
        this.compScrollview = this.pageContainer.GetComponentDeep<UIScrollView>("[+23_ItemScroll View]");
        this.compGrid = this.compScrollview.gameObject.FindChild("[Grid]").GetComponent<UIGrid>();
        this.compElementIconSprite = this.pageContainer.GetComponentDeep<UISprite>("ElementIconSprite");
        string text = string.Empty;
        // isOpen must be true before RefreshView(true) below, because RefreshView returns at once
        // while it is false.
        base.Open();
        this.isOpen = true;
        // Header text comes from this localization key, formatted with the current unit's level as
        // its only argument.
        string key = "Defenses_Enhancer_001_001";
        ArrayList arrayList = new ArrayList();
        arrayList.Add(SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.currentUnit.level);
        text = LocalizeManager.Get(key, arrayList);
        this.pageContainer.ChangeLabel("HeaderLabel", text);
        this.compCloseButton = this.pageContainer.GetComponentDeep<UIButton>("[CloseButton]");
        // EventDelegate.Set replaces any earlier onClick handlers, so reopening the page does not
        // stack close callbacks.
        EventDelegate.Set(this.compCloseButton.onClick, new EventDelegate.Callback(this.OnCloseButtonClicked));
        // The manager's items list must be filled before CreateItemButtons walks it.
        SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.CreateItems();
        this.CreateItemButtons();
        // Passes true so each button's Refresh can tell this is the opening pass.
        this.RefreshView(true);
        // Starts the once-per-second refresh loop, which ends by itself once isOpen turns false.
        base.StartCoroutine(this.UpdateList());
        if (!SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.isTutorialFinished)
        {
            base.StartCoroutine(this.StartTutorial());
        }
    }

    /// <summary>
    /// Creates a button under the grid for each manager item and then collects every research
    /// button component under the grid into compUpgradingItems, so the array also holds any button
    /// objects still under the grid. The scroll view is reset against the grid only after the
    /// buttons exist.
    /// </summary>
    private void CreateItemButtons()
    {
        List<EnhancerItem>.Enumerator enumerator = SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.items.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                EnhancerItem current = enumerator.Current;
                BrisanixEnhancer_ResearchItemButton.Create(current, this.compGrid.gameObject);
            }
        }
        finally
        {
            ((IDisposable)enumerator).Dispose();
        }
        IEnumerable<BrisanixEnhancer_ResearchItemButton> componentsInChildren = this.compGrid.GetComponentsInChildren<BrisanixEnhancer_ResearchItemButton>();
        this.compUpgradingItems = componentsInChildren.ToArray<BrisanixEnhancer_ResearchItemButton>();
        this.compScrollview.ResetPositionPlus(this.compGrid, "BGDragContainer", null);
    }

    /// <summary>
    /// Marking the page closed stops UpdateList at its next check and makes later RefreshView calls
    /// return early. Destroying every child of the grid lets the next Open build a fresh set of
    /// buttons.
    /// </summary>
    protected override void CloseCommon()
    {
        this.isOpen = false;
        this.compUpgradingItems = null;
        Transform grid = this.compGrid.gameObject.transform;
        foreach (Transform child in grid)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Only the button named ReductionButton is handled, and any other name returns without action.
    /// The quick-finish coroutine runs on the manager, so it is not tied to this page. Its callback
    /// refreshes whether or not the finish succeeded, and RefreshView ignores the call if the page
    /// has closed in the meantime.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        string name = uiButton.name;
        if (name != null)
        {
            if (!(name == "ReductionButton"))
            {
                return;
            }
            SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.StartCoroutine(SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.QuickFinish(delegate(bool isSuccess)
            {
                this.RefreshView(false);
            }));
        }
    }

    private IEnumerator UpdateList()
    {
        // The flag is checked before each refresh, so after close the loop ends once the current
        // one-second wait is over, without refreshing again.
        while (this.isOpen)
        {
            this.RefreshView(false);
            yield return new WaitForSeconds(1f);
        }
        yield break;
    }

    /// <summary>
    /// isOpenCall is only forwarded to each button's Refresh; the layout logic does not read it.
    /// </summary>
    public void RefreshView(bool isOpenCall = false)
    {
        if (!this.isOpen)
        {
            return;
        }
        EnhancerItem researchDesc = SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.GetResearchDesc();
        long researchLeftTime = SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.GetResearchLeftTime();
        // A positive remaining time selects the researching layout, and zero or a negative value
        // selects the waiting layout.
        if (researchLeftTime > 0L)
        {
            // The icon, name and element icon are set only when this state is entered; while it
            // lasts, only the time label below changes.
            if (this.state != BrisanixEnhancer_PageController.PageState.Researching)
            {
                this.state = BrisanixEnhancer_PageController.PageState.Researching;
                this.SetTargetIcon(researchDesc);
                this.compWaitingWidget.gameObject.SetActive(false);
                this.compResearchingWidget.gameObject.SetActive(true);
                this.compResearchingTargetNameLabel.text = researchDesc.localizeName;
                // A negative element means no element, so -1 hides the element icon, while 0 and
                // above pick a sprite for that element.
                if (researchDesc.element >= 0)
                {
                    this.compElementIconSprite.gameObject.SetActive(true);
                    this.compElementIconSprite.spriteName = BrisanixAttributeDesc.getSpriteName(researchDesc.element);
                }
                else
                {
                    this.compElementIconSprite.gameObject.SetActive(false);
                }
            }
            // Rebuilt on every call so the countdown moves each second; the remaining time is cast
            // to int for the clock's formatter.
            this.compRemainingTimeLabel.text = LocalizeManager.Get("Defenses_Enhancer_001_071") + LocalizeManager.Get("Defenses_Enhancer_001_004", Clock.instance.ConvertShieldFormatText((int)researchLeftTime));
        }
        else if (this.state != BrisanixEnhancer_PageController.PageState.Waiting)
        {
            this.state = BrisanixEnhancer_PageController.PageState.Waiting;
            this.SetTargetIcon(researchDesc);
            this.compWaitingWidget.gameObject.SetActive(true);
            this.compResearchingWidget.gameObject.SetActive(false);
            this.compRemainingTimeLabel.text = string.Empty;
            this.compElementIconSprite.gameObject.SetActive(false);
        }
        // Every button is refreshed on every call, in either layout.
        BrisanixEnhancer_ResearchItemButton[] array = this.compUpgradingItems;
        for (int i = 0; i < array.Length; i++)
        {
            BrisanixEnhancer_ResearchItemButton brisanixEnhancer_ResearchItemButton = array[i];
            brisanixEnhancer_ResearchItemButton.Refresh(isOpenCall);
        }
        // The upgrade marker sprite follows the manager's working flag on each refresh.
        if (SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.isEnhancerWorking())
        {
            this.pageContainer.ChangeActive("TargetUpGradeItemSprite", true);
        }
        else
        {
            this.pageContainer.ChangeActive("TargetUpGradeItemSprite", false);
        }
        // The gem cost is written and shown both when quick finish is allowed and when gems are
        // short, and the return then skips the hide below. Any other state falls through and hides
        // the cost's parent object.
        switch (SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.currentUnit.GetQuickFinishState(Clock.instance.GetTime()))
        {
            case QuickFinishState.OK:
            case QuickFinishState.NotEnoughGem:
                {
                    Cost quickFinishCost = SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.currentUnit.GetQuickFinishCost(Clock.instance.GetTime());
                    this.compGemLabel.transform.parent.gameObject.SetActive(true);
                    this.compGemLabel.text = quickFinishCost.value.ToString();
                    return;
                }
        }
        this.compGemLabel.transform.parent.gameObject.SetActive(false);
    }

    private void OnCloseButtonClicked()
    {
        this.Close();
    }

    /// <summary>
    /// Runs the resource payment for the item's cost first and calls Enhance only when that payment
    /// reports Success. The refresh after Enhance runs whether or not Enhance succeeded.
    /// </summary>
    public void OnUpgradeItemClicked(EnhancerItem item)
    {
        base.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(item.cost, delegate(BrisanixResourceCostProcess.Result result)
        {
            if (result == BrisanixResourceCostProcess.Result.Success)
            {
                SingletonMonoBehaviour<BrisanixEnhancerManager>.instance.Enhance(item, delegate(bool isSuccess)
                {
                    this.RefreshView(false);
                });
            }
        }));
    }

    /// <summary>
    /// A null item hides the icon and clears its sprite name; otherwise the icon is shown and the
    /// item's atlas is assigned before its sprite name.
    /// </summary>
    private void SetTargetIcon(EnhancerItem item)
    {
        if (item == null)
        {
            this.compTargetIconSprite.gameObject.SetActive(false);
            this.compTargetIconSprite.spriteName = string.Empty;
            return;
        }
        this.compTargetIconSprite.gameObject.SetActive(true);
        this.compTargetIconSprite.atlas = item.atlas;
        this.compTargetIconSprite.spriteName = item.spriteName;
    }

    /// <summary>
    /// Shows the enhancer tutorial dialog with a single OK button, and when it closes, clears
    /// individual tutorial 4 in the player data.
    /// </summary>
    private IEnumerator StartTutorial()
    {
        DialogManager.DialogBase dialog = new DialogManager.DialogBase("TutorialLevel4_EnhancerDialogContainer", new string[]
        {
            "OKButton"
        });
        yield return base.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, delegate(string btn)
        {
            BrisanixLogicPlayerData brisanixLogicPlayerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
            brisanixLogicPlayerData.ClearIndividualTurorial(4);
        }));
        yield break;
    }
}
