/*
 * Shows and edits the current summon portal unit's details: header, capacity and range labels, a
 * grid of stocked monsters, their effect list, and a 3D preview of the unit drawn by a separate
 * camera. Open finds the widgets, wires the buttons, spawns the preview through Setup and then
 * calls Refresh. Clicking stock buttons builds per-monster pending removal counts in
 * removeMonsterInfoDic and switches the Unchanged/Changed state machine, which swaps the visible
 * container. OK sends the pending counts to the portal manager; Cancel or Undo zeroes them. Update
 * polls the stocked total and rebuilds the lists when it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static TALDAREN.Logic.LogicUnit;
using TALDAREN;

public class BrisanixSummonPortal_InfoPageController : PageControllerBase<BrisanixSummonPortal_InfoPageController>
{
    /// <summary>
    /// Unchanged shows UnchangedContainer; Changed shows ChangedContainer and is entered on the
    /// first stock-button click while removals are pending.
    /// </summary>
    private enum State
    {
        Unchanged,
        Changed,
    };

    private UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");

    private UIRoot m_CachedUIRoot;
    /// <summary>
    /// The callbacks registered in Awake run through state.Update, and nextState requests a
    /// transition.
    /// </summary>
    private YmFsm<State> state = new YmFsm<State>();

    /// <summary>
    /// Total stocked monsters at the last rebuild; Update compares it against a fresh sum to detect
    /// changes.
    /// </summary>
    private int oldMonsterCount = 0;

    // メイン
    private UIButton compCloseButton = null;
    private UIWidget compSummonPortalContainer = null;
    private UIWidget compLegendarySummonContainer = null;
    private UIWidget compSummonContainer = null;
    private UIWidget compUnchangedContainer = null;
    private UIWidget compChangedContainer = null;
    private UILabel compHeader1Label = null;

    // 保管数
    private UIScrollView compStockMonsterScrollView = null;
    private UIGrid compStockMonsterGrid = null;
    private UISprite compFacilityIconSprite = null;
    private UIButton compPortalOKButton = null;
    private UIButton compPortalCancelButton = null;
    private UILabel compCostLabel = null;
    private UILabel compCordEnemyLabel = null;
    /// <summary>
    /// Pending removal count per monster id. Entries are created lazily, and entries for monsters
    /// no longer stocked are pruned on each list rebuild.
    /// </summary>
    private Dictionary<int,RemoveMonsterInfo> removeMonsterInfoDic = new Dictionary<int, RemoveMonsterInfo>();

    // 入手できるキャラ
    private UIScrollView compMonsterEffectScrollView = null;
    private UIGrid compMonsterEffectGrid = null;
    private UIWidget compDustboxWidget = null;

    // 伝説ポータル用に転用
    private UILabel compLegendaryMonsterEffectHelpLabel = null;
    /// <summary>
    /// Looked up by tag on first use and cached afterwards.
    /// </summary>
    private UIRoot uiRoot
    {
        get
        {
            if (null != m_CachedUIRoot)
            {
                return m_CachedUIRoot;
            }
            return m_CachedUIRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>(); 
        }
    }

    /// <summary>
    /// Registration must happen before the first Update drives the state machine.
    /// </summary>
    private void Awake()
    {
        state.RegisterState(State.Unchanged, UnChangedCallback);
        state.RegisterState(State.Changed,ChangedCallback);
    }

    private void Update()
    {
        state.Update();

        // Polls only while the page is open and visible and a current unit exists.
        if (CanCheckMonsterCount()) 
        {
            int num = GetMonsterCount();

            if (num != oldMonsterCount)
            {
                // Passes the current state so pending counts survive the rebuild while in Changed.
                RefreshKeepState(state.currentState);
                oldMonsterCount = num;
            }

        }

    }
    public override void Open()
    {
        base.Open();

        compSummonContainer = Utility.GetComponentDeep<UIWidget>(pageContainer,"SummonContainer");
        compSummonPortalContainer = Utility.GetComponentDeep<UIWidget>(pageContainer,"SummonPortalContainer");
        compLegendarySummonContainer = Utility.GetComponentDeep<UIWidget>(pageContainer, "LegendaryContainer");
        compUnchangedContainer = Utility.GetComponentDeep<UIWidget>(pageContainer,"UnchangedContainer");
        compChangedContainer = Utility.GetComponentDeep<UIWidget>(pageContainer,"ChangedContainer");
        compStockMonsterScrollView = Utility.GetComponentDeep<UIScrollView>(pageContainer,"+11_StockMonsterScroll View");
        // The grid is searched beneath the scroll view, so the scroll view must be found first.
        compStockMonsterGrid = Utility.GetComponentDeep<UIGrid>(compStockMonsterScrollView.gameObject, "Grid");
        

        compCloseButton = Utility.GetComponentDeep<UIButton>(pageContainer,"CloseButton");
        compFacilityIconSprite = Utility.GetComponentDeep<UISprite>(pageContainer,"FacilityIconSprite");
        compPortalOKButton = Utility.GetComponentDeep<UIButton>(pageContainer,"PortalOKButton");
        compPortalCancelButton = Utility.GetComponentDeep<UIButton>(pageContainer,"PortalCancelButton");
        compCordEnemyLabel = Utility.GetComponentDeep<UILabel>(pageContainer,"CordEnemyLabel");
        compCostLabel = Utility.GetComponentDeep<UILabel>(pageContainer,"CostLabel");
        compHeader1Label = Utility.GetComponentDeep<UILabel>(pageContainer, "Header1Label");

        compMonsterEffectScrollView = Utility.GetComponentDeep<UIScrollView>(pageContainer,"+100 Scroll View");
        compMonsterEffectGrid = Utility.GetComponentDeep<UIGrid>(compMonsterEffectScrollView.gameObject, "Grid");

        compDustboxWidget = Utility.GetComponentDeep<UIWidget>(pageContainer,"DustBox");
        // The hidden DustBox is passed to Utility.DestroyForGrid when the effect rows are cleared.
        compDustboxWidget.gameObject.SetActive(false);

        // 伝説ポータル用に転用
        compLegendaryMonsterEffectHelpLabel = Utility.GetComponentDeep<UILabel>(pageContainer, "LegendaryMonsterEffectHelpLabel");

        EventDelegate.Set(compCloseButton.onClick, OnCloseButtonClicked);
        EventDelegate.Set(compPortalOKButton.onClick, OnPortalOKButtonClicked);
        EventDelegate.Set(compPortalCancelButton.onClick, OnPortalCancelButtonClicked);
        
        // Starts in the portal layout with the Unchanged view, matching the state Refresh
        // requests.
        compSummonContainer.gameObject.SetActive(false);
        compLegendarySummonContainer.gameObject.SetActive(false);
        compSummonPortalContainer.gameObject.SetActive(true);
        compUnchangedContainer.gameObject.SetActive(true);
        compChangedContainer.gameObject.SetActive(false );
        
        // The icon's image is cleared, but its rect is still read below as the preview camera's
        // viewport.
        compFacilityIconSprite.spriteName = string.Empty;
        compFacilityIconSprite.atlas = null;

        BrisanixLogicUSummonPortal unit = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit;

        this.Setup(unit.unitType, unit.level, compFacilityIconSprite.GetSpriteRect());

        this.Refresh();
    }

    /// <summary>
    /// Clears the effect rows and tears down the preview unit and camera.
    /// </summary>
    protected override void CloseCommon()
    {
        ClearMonsterEffectList();
        Cleaup();
    }

    /// <summary>
    /// While removals are pending, Undo only cancels them and keeps the page open; a second Undo
    /// then runs the base behaviour.
    /// </summary>
    public override void Undo()
    {
        if(state == null){
            return;
        }
        
        if (state.currentState == State.Changed)
        {
            OnPortalCancelButtonClicked();

            return;
        }
        base.Undo(); 

    }

    /// <summary>
    /// モンスター効果リストの生成
    /// </summary>
    /// <param name="isRefresh"></param>
    private void CreateMonsterEffectList(bool isRefresh)
    {
        // Without isRefresh, new rows are appended to any rows already in the grid.
        if (isRefresh)
        {
            ClearMonsterEffectList();
        }

        // 現在保存されているモンスター一覧
        List<MonsterDesc> monsterDescList = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedMonsters();

        // 伝説ポータルの場合
        if (SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal)
        {
            // A legendary portal shows no rows, only the first stocked monster's effect help text,
            // or an empty label when nothing is stocked.
            if (monsterDescList.Count <= 0)
            {
                compLegendaryMonsterEffectHelpLabel.text = string.Empty;
                return;
            }
            BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterDescList[0].monster_id);
            compLegendaryMonsterEffectHelpLabel.text = LocalizeManager.Get(monsterInfo.effectHelpText);

        }
        else //通常のポータルの場合
        {
            compLegendaryMonsterEffectHelpLabel.text = string.Empty;

            if (monsterDescList.Count > 0)
            {

                // If the row prefab is missing, the method returns before the scroll view is
                // repositioned.
                GameObject orgItemForGrid = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/SummonPortal/MonsterEffectContainer") as GameObject;

                if (orgItemForGrid == null)
                {
                    return;
                }

                // Each LineText becomes one row with a title label and a value label.
                LineText[] lineTextList = Singleton<BrisanixMonsterManager>.instance.GetMonsterEffectLineText(monsterDescList.ToArray());

                // すべてのモンスター効果をリスト化
                for (int index = 0; index < lineTextList.Length; ++index)
                {

                    GameObject newGameObject = GameObject.Instantiate(orgItemForGrid) as GameObject;
                    compMonsterEffectGrid.gameObject.ChangeParent(newGameObject);
                    newGameObject.ChangeLabel("MonsterEffectNameLabel", lineTextList[index].titleText);
                    newGameObject.ChangeLabel("MonsterEffectValueLabel", lineTextList[index].valueText);
                }

            }
        }
        compMonsterEffectScrollView.ResetPositionPlus(compMonsterEffectGrid, "BGDragContainer");

    }

    /// <summary>
    /// モンスター効果リストの削除
    /// </summary>
    private void ClearMonsterEffectList()
    {
        Utility.DestroyForGrid(compMonsterEffectGrid.transform, compDustboxWidget.transform);
    }

    /// <summary>
    /// Acts only on the call where state.isStateChanged is set, so the containers are swapped once
    /// per transition.
    /// </summary>
    private void UnChangedCallback()
    {
        if( state.isStateChanged )
        {
            compUnchangedContainer.gameObject.SetActive(true);
            compChangedContainer.gameObject.SetActive(false );
        }
    }

    private void ChangedCallback()
    {
        if( state.isStateChanged )
        {
            compUnchangedContainer.gameObject.SetActive(false);
            compChangedContainer.gameObject.SetActive(true );
        }
    }

    private void RefreshStockedMonsterList( State state )
    {
        foreach( Transform t in compStockMonsterGrid.transform )
        {
            t.gameObject.SetActive(false);
            // Hidden first because Destroy takes effect only at the end of the frame.
            UnityEngine.Object.Destroy(t.gameObject);
        }

        // Detaching makes the grid stop counting the dying children before new buttons are added.
        compStockMonsterGrid.transform.DetachChildren();

        oldMonsterCount = 0;

        List<MonsterDesc> monsterDescList = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedMonsters();        

        foreach( MonsterDesc desc in monsterDescList )
        {
            RemoveMonsterInfo info = null;

            // The Remove before Add covers a key that exists with a null value, which Add alone
            // would reject.
            if( removeMonsterInfoDic.TryGetValue(desc.monster_id,out info) == false || info == null )
            {
                info = new RemoveMonsterInfo();
                info.monster_id = desc.monster_id;
                info.num = 0;
                removeMonsterInfoDic.Remove(desc.monster_id);
                removeMonsterInfoDic.Add(desc.monster_id,info);
            }

            // Outside Changed, pending counts are reset, so Refresh always discards earlier
            // selections.
            if(state != State.Changed )
            {
                info.num = 0;
            }

            BrisanixSummonPortal_MonsterButton.Create(
                desc.monster_id,
                compStockMonsterGrid.gameObject,
                BrisanixSummonPortal_MonsterButton.Type.Stock,
                false,
                info.num
            );

            // Rebuilds the running total from each entry's num, e.g. entries of 3 and 2 give 5.
            oldMonsterCount += desc.num;
            
        }

        // Ids are collected first because removing keys while enumerating the dictionary would
        // invalidate the enumerator.
        List<int> removeInfoList = new List<int>();
        foreach( int monster_id in removeMonsterInfoDic.Keys )
        {
            if( monsterDescList.Exists( (MonsterDesc monster) => monster.monster_id == monster_id ) == false )
            {
                removeInfoList.Add(monster_id);
            }
        }

        foreach( int monster_id in removeInfoList )
        {
            removeMonsterInfoDic.Remove(monster_id);
        }

        // Few items are centred and overflow is left-aligned for scrolling. For example, with
        // 100-wide cells, 5 monsters need 500 and stay centred on a wider screen, while 15 need
        // 1500.
        if (GameInfoBrisanix.instance.screenWidth > compStockMonsterGrid.cellWidth * monsterDescList.Count)
        {
            compStockMonsterScrollView.contentPivot = UIWidget.Pivot.Center;
        }
        else
        {
            compStockMonsterScrollView.contentPivot = UIWidget.Pivot.Left;
        }

        compStockMonsterScrollView.ResetPositionPlus(compStockMonsterGrid, "BGDragContainer");

        // The effect list is rebuilt with a clear every time the stock list is rebuilt.
        CreateMonsterEffectList(true);
    }

    /// <summary>
    /// Resets to Unchanged and rebuilds with Unchanged, dropping all pending removals.
    /// </summary>
    public void Refresh()
    {
        state.nextState = State.Unchanged;
        RefreshKeepState(State.Unchanged);
    }

    /// <summary>
    /// The parameter shadows the state field and only decides whether pending counts are kept.
    /// </summary>
    private void RefreshKeepState(State state)
    {
        compHeader1Label.text = LocalizeManager.Get("Defenses_Info_010_001",
                                                    new ArrayList() { BrisanixHelper.GetUnitTypeLocalize(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.unitType),
                                                                      SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.level });


        int curActor;
        int maxActor;
        SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.GetCurrentUnitCapacity(out curActor, out maxActor);

        compCostLabel.text = LocalizeManager.Get("Defenses_Info_010_003") + " " +
                             LocalizeManager.Get("Defenses_Info_010_004",
                                                 new ArrayList() { curActor, maxActor });
            
        // Shows half the search range to one decimal, e.g. a searchRange of 7 shows 3.5.
        compCordEnemyLabel.text = LocalizeManager.Get("Defenses_Info_010_005",
                                                      (SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.searchRange / 2.0f).ToString("0.0"));


        RefreshStockedMonsterList(state);
        
    }
    
    private bool CanCheckMonsterCount()
    {
        if (!isOpen ||
             null == pageContainer ||
            !pageContainer.activeInHierarchy)
        {
            return false;
        }

        if (null == SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance ||
            SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit == null)
        {
            return false;
        }

        return true;
    }

    private int GetMonsterCount()
    {
        if (null == SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance ||
            SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit == null)
        {
            return 0;
        }

        List<MonsterDesc> monsterDescList = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedMonsters();
        int num = 0;
        foreach (MonsterDesc desc in monsterDescList)
        {
            num += desc.num;
        }
        return num;
    }

    /// <summary>
    /// Sends only entries with a positive count. It changes neither the state nor the counts; the
    /// rebuild comes from Update once the stocked total changes.
    /// </summary>
    private void OnPortalOKButtonClicked()
    {
        List<RemoveMonsterInfo> removeMonsterInfo = new List<RemoveMonsterInfo>();
        foreach (RemoveMonsterInfo info in removeMonsterInfoDic.Values)
        {
            if( info.num > 0 )
            {
                removeMonsterInfo.Add(info);    
            }
        }

        SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.RemoveStockedMonsters(removeMonsterInfo.ToArray());    
    }
    
    private void OnPortalCancelButtonClicked()
    {
        foreach (RemoveMonsterInfo info in removeMonsterInfoDic.Values)
        {
            info.num = 0;
        }

        state.nextState = State.Unchanged;

        // DontRequireReceiver lets grid children that lack OnClearDeleteNum ignore the message
        // instead of logging an error.
        compStockMonsterGrid.BroadcastMessage("OnClearDeleteNum",SendMessageOptions.DontRequireReceiver);    
    }

    public void OnStockMonsterButtonClicked(int monsterID)
    {
        int num = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetStockedNum(monsterID);

        RemoveMonsterInfo info = null;

        if( removeMonsterInfoDic.TryGetValue(monsterID,out info) == false || info == null )
        {
            info = new RemoveMonsterInfo();
            info.monster_id = monsterID;
            info.num = 0;
            removeMonsterInfoDic.Remove(monsterID);
            removeMonsterInfoDic.Add(monsterID,info);
        }

        // Caps the pending count at the stocked count. With 3 stocked and 2 pending, setvalue is 0
        // and the count becomes 3; the next click gives -1 and it stays 3.
        int setvalue = num - (info.num + 1);
        if( setvalue >= 0 )
        {
            info.num += 1;
        }

        if( state.currentState == State.Unchanged )
        {
            state.nextState = State.Changed;
        }
    }

    private void OnCloseButtonClicked()
    {
        Close();
    }
    
    #region DefensiveObjInfoContainer
    /// <summary>
    /// Preview state: the info camera, the spawned unit handle, and the last viewport rect in UI
    /// coordinates.
    /// </summary>
    private Camera m_CachedCamera;
    private DefensiveUnitGen.UnitHandle m_UnitHandle;
    private Rect m_CachedViewportRect = new Rect(0, 0, 0, 0);

    /// <summary>
    /// Searched under the World object by name on first use and cached afterwards.
    /// </summary>
    private Camera camera
    {
        get
        {
            if (null != m_CachedCamera)
            {
                return m_CachedCamera;
            }
            return m_CachedCamera = Utility.FindComponentAll<Camera>(GameObject.Find("World"), "DefensiveObjInfoCamera"); 
        }
    }

    public bool Setup(int unitType, int lv, Rect rect)
    {
        
        // The rect is cached even when setup fails later, so SetCameraViewport() can reapply it.
        m_CachedViewportRect = rect;

        DefensiveUnitGen gen = GameObject.FindObjectOfType<DefensiveUnitGen>();
        if (null == gen)
        {
            return false;
        }

        // Spawns a display instance of the unit type and level; the handle is later released in
        // Cleaup.
        m_UnitHandle = gen.Spawn(unitType, lv);
        if (m_UnitHandle == null)
        {
            return false;
        }

        if (null == camera)
        {
            return false;
        }
        camera.gameObject.SetActive(true);

        SetCameraViewport(camera, rect);

        return true;
    }

    /// <summary>
    /// Undoes Setup: hides the preview camera and removes the spawned unit.
    /// </summary>
    public void Cleaup()
    {
        if (null != camera)
        {
            camera.gameObject.SetActive(false);
        }
        if (m_UnitHandle != null)
        {
            m_UnitHandle.Remove();
        }
    }
    
    public void SetCameraViewport()
    {
        SetCameraViewport(camera, m_CachedViewportRect);
    }
    
    public void SetCameraViewport(Rect rect)
    {
        m_CachedViewportRect = rect;
        SetCameraViewport(camera, rect);
    }

    /// <summary>
    /// Maps a rect in UI root units, with the origin at screen centre, to a normalised camera
    /// viewport.
    /// </summary>
    public void SetCameraViewport( Camera camera, Rect rect )
    {
        if (null == camera)
        {
            return;
        }
        if (null == uiRoot)
        {
            return;
        }
         int uiRootHeight = uiRoot.manualHeight;
         // UI width is the manual height scaled by the screen aspect, e.g. 720 at 1280x720 gives
         // 1280.
         float uiRootWidth = uiRoot.manualHeight * ((float)Screen.width / (float)Screen.height);
         float halfWidth = uiRootWidth * 0.5f;
         float halfHeight = uiRootHeight * 0.5f;

        // Shifts the origin to the bottom-left corner. With half sizes 640 and 360, a rect at x
        // -100, y -50, size 200x100, gives ax 540, bx 740, ay 310, by 410.
        float ax = halfWidth + rect.x;
        float bx = halfWidth + rect.xMax;
        float ay = halfHeight + rect.y;
        float by = halfHeight + rect.yMax;

        float axResult = ax / uiRootWidth;
        float bxResult = bx / uiRootWidth;
        float ayResult = ay / uiRootHeight;
        float byResult = by / uiRootHeight;

        // Continuing the example: x 540/1280 = 0.4219, width 0.1563, y 310/720 = 0.4306, height
        // 0.1389.
        camera.rect = new Rect(axResult,
                               ayResult,
                               bxResult - axResult,
                               byResult - ayResult);
    }

    #endregion DefensiveObjInfoContainer

}
