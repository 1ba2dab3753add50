/*
 * Turns pointer input into unit selection, unit dragging and camera dragging, and manages the
 * building edit mode and its storage of units. Two state machines drive the input: fsm (Entry,
 * Execute, Select, CameraDrag) is ticked in Update, and while it is in Select, SelectCallback
 * ticks fsmSelect, which handles picking, dragging and committing the selected unit. Edit mode
 * shifts the active menu container and backs up the logic grid on entry. Applying commits the map
 * and sends move commands, while cancelling restores the map and unit positions. Storage entries
 * are keyed by (unitType, level) and shown as InventoryItem widgets in a UIGrid, so
 * SetInventoryGridContainer and SetActiveMenuContainer must be called before those features are
 * used.
 */
using System;
using System.Collections.Generic;
using TALDAREN.Logic;
using UnityEngine;

namespace TALDAREN
{
    /// <summary>
    /// クリック等の入力を操作対象に分配するクラス
    /// </summary>
    public class GameController : SingletonMonoBehaviour<GameController>
    {
        /// <summary>
        /// メインステートの状態.
        /// </summary>
        public enum MainState
        {
            Entry,      // 開始
            Execute,    // 実行
            Select,     // ユニットが選択された状態
            CameraDrag, // カメラのドラッグ
        }

        /// <summary>
        /// ユニット選択状態の状態.
        /// </summary>
        public enum StateSelect
        {
            Entry,      // 開始
            Execute,    // 実行
            UnitDrag,   // ユニットドラッグ
            CameraDrag, // カメラのドラッグ
            /// <summary>
            /// Entered only through ChangeSelectAndDrag. It skips the Entry snapshot, marks the
            /// unit as coming from storage (isOutputInventory) and moves straight on to UnitDrag.
            /// </summary>
            SelectAndUnitDrag, // 選択と実行
            Exit,       // 終了
        }

        /// <summary>
        /// レイヤーのマスク.
        /// </summary>
        int groundLayerMask;

        /// <summary>
        /// 選択しているユニット.
        /// </summary>
        private Unit m_selected;

        /// <summary>
        /// ユニットの移動を無効化するかどうか.
        /// </summary>
        public bool isDisableMoveUnit;

        /// <summary>
        /// タッチ操作の有効フラグ.
        /// </summary>
        public bool enableTouchAction = true;

        /// <summary>
        /// Serializable so that instances can be edited in the inspector as elements of
        /// ObjectEditModeConfig_.OnEnter_.disabelUIroots.
        /// </summary>
        [System.Serializable]
        public class GameObjectDesc_
        {
            [HideInInspector]
            public System.Collections.Generic.Dictionary<GameObject, bool> activeFlagBackups { get; private set; }

            public GameObject gameObject;

            /// <summary>
            /// コンストラクタ.
            /// </summary>
            public GameObjectDesc_()
            {
                // The dictionary is created in the constructor, so ClearBackup and any reader
                // never see null.
                activeFlagBackups = new System.Collections.Generic.Dictionary<GameObject, bool>();
            }

            /// <summary>
            /// バックアップをクリアする.
            /// </summary>
            public void ClearBackup()
            {
                activeFlagBackups.Clear();
            }
        }

        /// <summary>
        /// Inspector-editable settings for entering edit mode, read through the serialized
        /// objectEditModeConfig field.
        /// </summary>
        [System.Serializable]
        public class ObjectEditModeConfig_
        {
            [System.Serializable]
            public class OnEnter_
            {
                public GameObjectDesc_[] disabelUIroots;
                public GameObject[] enableUIs;
            }

            public OnEnter_ onEnter;

        }

        /// <summary>
        /// オブジェクト編集モードか
        /// </summary>
        private bool m_isObjectEditMode;

        /// <summary>
        /// UIの親コンテナ
        /// </summary>
        private UIWidget activeMenuContainer { get; set; }

        /// <summary>
        /// アクティブメニューの親コンテナの初期値.
        /// </summary>
        int[] activeMenuContainerOffset = new int[4];

        /// <summary>
        /// アクティブメニューの親コンテナの初期値.
        /// </summary>
        int[] activeMenuContainerAnchorsBackup = new int[4];

        /// <summary>
        /// アクティブメニューの親コンテナをセット.
        /// </summary>
        /// <param name="activeMenuContainer"></param>
        /// <param name="offset"></param>
        public void SetActiveMenuContainer(UIWidget activeMenuContainer, int[] offset)
        {
            // Copies into the existing four-element array. An offset longer than four makes CopyTo
            // throw, and a shorter one leaves the remaining slots at their previous values.
            // Element order is left, right, bottom, top, as OnEnterObjectEditMode adds them to the
            // anchors.
            offset.CopyTo(activeMenuContainerOffset, 0);
            this.activeMenuContainer = activeMenuContainer;
        }

        /// <summary>
        /// 倉庫アイテムを取得.
        /// </summary>
        /// <param name="unitType"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public InventoryItem GetInventoryItem(int unitType, int level)
        {
            // Returns null for a (unitType, level) pair that has no entry, instead of letting the
            // dictionary indexer throw.
            InventoryItem item = null;
            KeyValuePair<int, int> key = new KeyValuePair<int, int>(unitType, level);
            if (inventoryItems.ContainsKey(key))
            {
                item = inventoryItems[key];
            }
            return item;
        }

        /// <summary>
        /// 蔵に収容しているアイテムの種類数.
        /// </summary>
        public int inventoryItemNum { get { return inventoryItems.Count; } }

        /// <summary>
        /// Instantiated once per new (unitType, level) key in IntoInventory. An InventoryItem is
        /// added if the prefab lacks one, and a UISprite on it receives the unit's icon.
        /// </summary>
        [SerializeField]
        GameObject inventoryItemPrefab;

        [SerializeField]
        ObjectEditModeConfig_ objectEditModeConfig;

        /// <summary>
        /// 倉庫管理.
        /// </summary>
        private System.Collections.Generic.Dictionary<KeyValuePair<int, int>, InventoryItem> inventoryItems = new System.Collections.Generic.Dictionary<KeyValuePair<int, int>, InventoryItem>();
        /// <summary>
        /// Records each stored unit's level at the moment it went in, so LeaveInventory rebuilds
        /// the same key even if unit.level changes later.
        /// </summary>
        private System.Collections.Generic.Dictionary<Unit, int> inventoryIntoLevels = new System.Collections.Generic.Dictionary<Unit, int>();

        /// <summary>
        /// Set through SetInventoryGridContainer. While it is null, IntoInventory stores nothing,
        /// and ClearInventory dereferences it, so it must be set first.
        /// </summary>
        private UIGrid inventoryGridContainer { get; set; }

        /// <summary>
        /// 格納用UIGrid.
        /// </summary>
        /// <param name="inventoryGridContainer"></param>
        public void SetInventoryGridContainer(UIGrid inventoryGridContainer)
        {
            this.inventoryGridContainer = inventoryGridContainer;
        }

        /// <summary>
        /// 位置のオフセット.
        /// </summary>
        Vector3 inventoryPositionOffset = new Vector3(0, 10000, 0);

        /// <summary>
        /// 倉庫アイテムを全てクリアする.
        /// </summary>
        public void ClearInventory()
        {
            // Any drag of a storage item is stopped before the items it belongs to are destroyed
            // below.
            InventoryItem.StopDraggingInventoryItems(null, inventoryGridContainer.gameObject);
            foreach (var item in inventoryItems)
            {
                // Only the storage UI objects are destroyed; the stored units themselves are not
                // moved back here. Clearing inventoryIntoLevels next makes LeaveInventory ignore
                // those units afterwards.
                UnityEngine.Object.Destroy(item.Value.gameObject);
            }
            inventoryItems.Clear();
            inventoryIntoLevels.Clear();
        }

        /// <summary>
        /// 倉庫に入れる.
        /// </summary>
        /// <param name="unit"></param>
        public bool IntoInventory(Unit unit)
        {
            bool IsSucceeded = false;
            // A unit already in storage, an unset grid container or a unit that cannot move gives
            // false without touching any state.
            if (unit.inInventory == false && inventoryGridContainer != null && unit.CanMove())
            {
                var key = new KeyValuePair<int, int>(unit.unitType, unit.level);
                // One InventoryItem serves every unit with the same type and level. A second
                // matching unit reuses it, and the item's count grows through Add below.
                if (inventoryItems.ContainsKey(key) == false)
                {
                    GameObject inventoryItemObj = GameObject.Instantiate(inventoryItemPrefab);
                    // The new widget is parented under the grid with unit scale and zero local
                    // position. repositionNow then asks the UIGrid to lay its children out again.
                    inventoryItemObj.transform.parent = inventoryGridContainer.gameObject.transform;
                    inventoryItemObj.transform.localScale = new Vector3(1, 1, 1);
                    inventoryItemObj.transform.localPosition = Vector3.zero;

                    InventoryItem item = inventoryItemObj.GetOrAddComponent<InventoryItem>();
                    item.restriction = UIDragDropItem.Restriction.Vertical;
                    item.parentGrid = inventoryGridContainer;

                    // スプライトを設定.
                    UISprite sprite = inventoryItemObj.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        BuildingLevelInfo levelInfo = null;
                        // Any exception from reading nowLevelInfo is swallowed; levelInfo stays
                        // null and the sprite keeps the prefab's default image.
                        try
                        {
                            levelInfo = unit.logic.nowLevelInfo;
                        }
                        catch (Exception)
                        { }
                        if (levelInfo != null)
                        {
                            // The icon is replaced only when the named atlas is found; otherwise
                            // the prefab sprite stays.
                            UIAtlas iconAtlas = InventoryController.instance.GetIconAtlas(levelInfo.inventoryAtlasName);
                            if (iconAtlas != null)
                            {
                                sprite.atlas = iconAtlas;
                                sprite.spriteName = levelInfo.inventorySpriteName;
                            }
                        }
                    }

                    inventoryItems.Add(key, item);
                    inventoryGridContainer.repositionNow = true;
                }
                // When the item refuses the unit, nothing below runs and the method returns false.
                if (inventoryItems[key].Add(unit))
                {
                    // Dropping operationalUnit and selected keeps the select state machine from
                    // acting on a unit that is now in storage.
                    operationalUnit = null;
                    selected = null;

                    // 配置済のグリッドから削除.
                    int size = Mathf.Max(unit.sizeX, unit.sizeZ);
                    // Frees a square whose side is the larger footprint dimension. For example, a
                    // 2 by 3 unit frees 3 by 3 cells starting at (gridX, gridZ).
                    LogicGrid.instance.Free(unit.gridX, unit.gridZ, size, size, unit.GetUnitID());

                    Vector3 position = unit.transform.position;
                    // Adds 10000 to the world y position. LeaveInventory subtracts the same
                    // offset, so the two must stay paired for the unit to return to its height.
                    position += inventoryPositionOffset;
                    unit.transform.position = position;

                    InventoryItem item = inventoryItems[key];
                    item.showLabel = true;
                    // With two or more units behind one entry, dragging clones the widget so the
                    // entry remains in the grid. With one unit, the widget itself is dragged.
                    item.cloneOnDrag = item.count > 1 ? true : false;

                    // Stores the level used for the key, which LeaveInventory needs to find the
                    // entry again.
                    inventoryIntoLevels[unit] = unit.level;

                    IsSucceeded = true;
                }
            }
            // On failure the flag keeps its earlier value, so a unit already in storage stays
            // marked as stored.
            unit.inInventory = unit.inInventory || IsSucceeded;
            return IsSucceeded;
        }

        /// <summary>
        /// 倉庫から出す.
        /// </summary>
        /// <param name="unit"></param>
        public void LeaveInventory(Unit unit)
        {
            // Acts only on units recorded by IntoInventory since the last ClearInventory.
            if (inventoryIntoLevels.ContainsKey(unit))
            {
                Vector3 position = unit.transform.position;
                position -= inventoryPositionOffset;
                unit.transform.position = position;
                unit.inInventory = false;

                // The unit is placed under the current pointer. IntersectWithPlaneXZ tries the
                // Ground layer first and falls back to the y = 0 plane.
                Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.position);
                Vector3 intersectionPos;
                if (IntersectWithPlaneXZ(ray, out intersectionPos, groundLayerMask))
                {
                    GridVector2 gridPosition = GridUtil.WoldToGrid(intersectionPos);
                    // Adds the pick offset left by the last UnitDrag entry. For example, a hit
                    // cell of (10, 5) with an offset of (1, -2) places the unit at (11, 3).
                    gridPosition += pickUnitGridOffset;
                    unit.SetGridPosition(gridPosition.x, gridPosition.z);
                }

                // Switching the input to drag mode and the controller to SelectAndUnitDrag makes
                // the unit follow the pointer from the next frames on.
                InputManager.instance.ChangeDragMode();
                GameController.instance.ChangeSelectAndDrag(unit);

                // Uses the level recorded at storage time, not the unit's current level.
                var key = new KeyValuePair<int, int>(unit.unitType, inventoryIntoLevels[unit]);
                // When the count reads 1, the key is removed from the dictionary. Otherwise the
                // label and clone flag are refreshed from the current count.
                if (inventoryItems[key].count == 1)
                {
                    inventoryItems.Remove(key);
                }
                else
                {
                    InventoryItem item = inventoryItems[key];
                    item.showLabel = true;
                    item.cloneOnDrag = item.count > 1 ? true : false;
                }
            }
        }

        /// <summary>
        /// オブジェクト編集モードを開始する.
        /// </summary>
        public void StartObjectEditMode()
        {
            // Enters edit mode without moving any unit into storage.
            StartObjectEditMode(null);
        }

        /// <summary>
        /// オブジェクト編集モードを開始する.
        /// </summary>
        public void StartObjectEditMode(Unit[] units)
        {
            // オブジェクト編集モードになりました.
            isObjectEditMode = true;

            // 開始.
            OnEnterObjectEditMode();

            // inventory整理
            if (units != null)
            {
                // UnitTypeでソート
                Array.Sort(
                    units,
                    new Utility.MultiKeyCompare<Unit>(
                        new Comparison<Unit>((x, y) => x.unitType.CompareTo(y.unitType)),
                        new Comparison<Unit>((x, y) => x.level.CompareTo(y.level))
                    )
                );

                // 指定されたユニットを倉庫に移動.
                foreach (var unit in units)
                {
                    // Null entries are skipped, and each remaining unit is stored only if it can
                    // move. IntoInventory checks CanMove again.
                    if (unit != null)
                    {
                        if (unit.CanMove()) IntoInventory(unit);
                    }
                }
            }
        }

        /// <summary>
        /// オブジェクト編集モードを適用
        /// <para>（オブジェクト編集モード終了時に呼び出す）</para>
        /// </summary>
        public void ApplyObjectEditMode()
        {
            // 編集モード終了時
            this.OnApplyObjectEditMode();
        }

        /// <summary>
        /// オブジェクト編集モードを適用
        /// <para>（フロア移動オブジェクト編集モード終了時に呼び出す）</para>
        /// </summary>
        public System.Collections.IEnumerator ApplyFloorChangeObjectEditMode(Action<bool> callback)
        {
            // Runs the inner coroutine to completion, so callers that yield on this see it end
            // only after the callback has been invoked.
            yield return StartCoroutine(OnApplyFloorChangeObjectEditMode(callback));
        }

        /// <summary>
        /// オブジェクト編集モードを解除する.
        /// </summary>
        public void CancelObjectEditMode()
        {
            // 編集モード終了時
            this.OnCancelObjectEditMode();
        }

        /// <summary>
        /// Ends any selection that is still in progress, then puts every movable unit not yet in
        /// storage into storage. Units are sorted by unitType and then level, so their storage
        /// entries are created in that order.
        /// </summary>
        public void OnRemoveAllObjectEditMode()
        {
            // 編集中ならば、それを中止する
            AppplyOrCancelInventorySelect();

            // 全て格納する
            GameObject unitFolder = UnitManager.instance.GetDefaultUnitFolder();
            // Without includeInactive, GetComponentsInChildren returns only units on active
            // objects, so inactive units are neither stored here nor checked in
            // IsContainsAllUnits.
            Unit[] units = unitFolder.GetComponentsInChildren<Unit>();
            Array.Sort(
                units,
                new Utility.MultiKeyCompare<Unit>(
                    new Comparison<Unit>((x, y) => x.unitType.CompareTo(y.unitType)),
                    new Comparison<Unit>((x, y) => x.level.CompareTo(y.level))
                )
            );
            foreach (Unit unit in units)
            {
                if (!unit.inInventory && unit.CanMove())
                {
                    IntoInventory(unit);
                }
            }

        }

        /// <summary>
        /// True when no active, movable unit remains outside storage. It also returns true for an
        /// empty folder.
        /// </summary>
        public bool IsContainsAllUnits()
        {
            GameObject unitFolder = UnitManager.instance.GetDefaultUnitFolder();
            Unit[] units = unitFolder.GetComponentsInChildren<Unit>();
            foreach (Unit unit in units)
            {
                if (unit.CanMove() && !unit.inInventory)
                {
                    return false;
                }
            }
            return true;
        }
        #region オブジェクト編集モード

        /// <summary>
        /// オブジェクト編集モード開始時
        /// </summary>
        private void OnEnterObjectEditMode()
        {

            // アクティブメニューの親コンテナの移動開始
            if (activeMenuContainer != null)
            {
                // The four absolute anchors are saved before the offsets are added, and
                // CommonExitObjectEditMode writes them back. Entering twice without an exit
                // between would save already shifted values, so entry and exit must alternate.
                activeMenuContainerAnchorsBackup[0] = activeMenuContainer.leftAnchor.absolute;
                activeMenuContainerAnchorsBackup[1] = activeMenuContainer.rightAnchor.absolute;
                activeMenuContainerAnchorsBackup[2] = activeMenuContainer.bottomAnchor.absolute;
                activeMenuContainerAnchorsBackup[3] = activeMenuContainer.topAnchor.absolute;
                activeMenuContainer.leftAnchor.absolute += activeMenuContainerOffset[0];
                activeMenuContainer.rightAnchor.absolute += activeMenuContainerOffset[1];
                activeMenuContainer.bottomAnchor.absolute += activeMenuContainerOffset[2];
                activeMenuContainer.topAnchor.absolute += activeMenuContainerOffset[3];
            }

            // Snapshot of the logic grid. OnCancelObjectEditMode restores it with RestoreMap, and
            // the apply paths commit changes with ChangedMap.
            LogicGrid.instance.BackupMap();
        }

        /// <summary>
        /// オブジェクト編集モード終了時
        /// </summary>
        private void OnApplyObjectEditMode()
        {
            // 共通終了処理
            this.CommonExitObjectEditMode();

            // The map is committed before the move commands are issued for every movable unit.
            LogicGrid.instance.ChangedMap();

            var units = UnitManager.instance.FindMovableUnits();
            // The Moves coroutine is started with no callback and is not waited on, so this method
            // returns before the moves complete.
            StartCoroutine(BrisanixCommandManager.instance.Moves(units, null, true));

            // BuildersManager may be absent; when it exists, each moved unit's new position is
            // reported to it.
            if ( null != BuildersManager.instance)
            {
                foreach (Unit unit in units)
                {
                    BuildersManager.instance.NotifyChangePosition(unit.gameObject);
                }
            }
        }

        /// <summary>
        /// オブジェクト編集モードの終了時処理.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator OnApplyFloorChangeObjectEditMode(Action<bool> callback)
        {
            // Set from inside the callbacks below. The loop at the end polls it once per frame, so
            // the coroutine lasts until a result has been delivered.
            bool isDone = false;

            Unit[] units = UnitManager.instance.FindMovableUnits();
            // When relocation is refused, the result goes straight to callback(false) and edit
            // mode is left on.
            SingletonMonoBehaviour<EditFloorProcess>.instance.OnRelocationApplied(units, (result) =>
            {
                if (result)
                {
                    // サーバーへ編集フロアを保存.
                    CommonExitObjectEditMode();

                    LogicGrid.instance.ChangedMap();

                    // isObjectEditMode is cleared only when the moves succeed. The caller's
                    // callback receives the success flag either way.
                    StartCoroutine(BrisanixCommandManager.instance.Moves(units, (isSuccess) =>
                    {
                        isDone = true;
                        if (isSuccess)
                        {
                            isObjectEditMode = false;
                        }
                        callback(isSuccess);
                    }, false));

                    if (null != BuildersManager.instance)
                    {
                        foreach (Unit unit in units)
                        {
                            BuildersManager.instance.NotifyChangePosition(unit.gameObject);
                        }
                    }

                }
                else
                {
                    isDone = true;
                    callback(false);
                }
            });


            while (!isDone) yield return null;
        }


        /// <summary>
        /// オブジェクト編集モード解除時
        /// </summary>
        private void OnCancelObjectEditMode()
        {
            // 共通終了処理
            CommonExitObjectEditMode();
            
            // Undoes every logic grid change made since BackupMap in OnEnterObjectEditMode.
            LogicGrid.instance.RestoreMap();

            // In Replace mode the floor process undoes the relocation itself. Otherwise
            // ResetPosition is broadcast to every object under the unit folder, and
            // DontRequireReceiver keeps objects without that method from raising errors.
            if (SingletonMonoBehaviour<EditFloorProcess>.instance.currentMode == EditFloorMode.Replace)
            {
                SingletonMonoBehaviour<EditFloorProcess>.instance.OnRelocationCanceled();
            }
            else
            {
                // インベントリにある建物を元に戻す.
                GameObject unitFolder = UnitManager.instance.GetDefaultUnitFolder();
                unitFolder.BroadcastMessage("ResetPosition", SendMessageOptions.DontRequireReceiver);
            }

            // The edit flag stays set until the main machine's nextState reads Execute, checked
            // once per frame by WaitExecuteState.
            StartCoroutine(WaitExecuteState(() => { isObjectEditMode = false; }));

        }

        /// <summary>
        /// オブジェクト編集モード終了時の処理
        /// </summary>
        private void CommonExitObjectEditMode()
        {

            // Writes back the anchors saved on entry, so the container returns to where it was
            // before the offsets were added.
            if (activeMenuContainer != null)
            {
                activeMenuContainer.leftAnchor.absolute = activeMenuContainerAnchorsBackup[0];
                activeMenuContainer.rightAnchor.absolute = activeMenuContainerAnchorsBackup[1];
                activeMenuContainer.bottomAnchor.absolute = activeMenuContainerAnchorsBackup[2];
                activeMenuContainer.topAnchor.absolute = activeMenuContainerAnchorsBackup[3];
            }

            // The storage is emptied and the selection dropped on both apply and cancel.
            ClearInventory();
            selected = null;
        }

        #endregion

        private void Start()
        {
            // The callbacks must be registered before the first Update ticks fsm.
            RegisterState();

            // Builds a single-bit mask for the Ground layer, used by every IntersectWithPlaneXZ
            // call in this class.
            groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
        }

        private void Update()
        {
            // Reset each frame before the state machine runs, so isManualReselected is true only
            // during the frame in which the select Execute state saw the same unit tapped again.
            isManualReselected = false;
            fsm.Update();
        }

        /// <summary>
        /// 選択中のユニット.
        /// </summary>
        public Unit selected
        {
            get
            {
                return m_selected;
            }
            set
            {
                // Assigning the current value does nothing. Otherwise the old unit is deselected
                // first, then the new one is asked to select.
                if (m_selected != value)
                {
                    if (m_selected != null)
                    {
                        m_selected.Deselect();
                    }

                    bool isSucceeded = false;
                    if (value != null)
                    {
                        isSucceeded = value.Select();
                    }

                    // If Select returns false, or the value is null, the selection ends up null.
                    // For example, moving from A to B where B.Select fails leaves A deselected and
                    // nothing selected.
                    if (isSucceeded)
                    {
                        m_selected = value;
                    }
                    else
                    {
                        m_selected = null;
                    }
                }
            }
        }

        /// <summary>
        /// ユーザーの操作による再選択.
        /// </summary>
        public bool isManualReselected { get; private set; }

        /// <summary>
        /// ヒエラルキー上にあるオブジェクトを選択する.
        /// </summary>
        /// <param name="gameObject">選択するゲーム オブジェクト.</param>
        public void SetSelected(GameObject gameObject)
        {
            // Looks only on the given object itself, not its children or parents. An object
            // without a Unit leaves the current selection unchanged.
            Unit unit = gameObject.GetComponent<Unit>();
            if (unit != null)
            {
                selected = unit;
            }
            else
            {

            }
        }

        /// <summary>
        /// 画面座標にあるユニットを取得する.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private Unit PickUnit(Vector3 position)
        {
            Unit unit = null;
            Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(position);
            // RaycastAll returns hits in no defined order, so when several units lie under the
            // point, any of them may be picked. The Unit must sit on the hit collider's own
            // object; null is returned when none is found.
            RaycastHit[] hits = Physics.RaycastAll(ray);
            foreach (RaycastHit hit in hits)
            {
                unit = hit.collider.transform.GetComponent<Unit>();
                if (unit != null)
                {
                    break;
                }
            }
            return unit;
        }

        /// <summary>
        /// 画面座標がオブジェクトのコライダーに当たるか判定する.
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <param name="screenPosition"></param>
        /// <returns></returns>
        private bool PickTest(Transform parentTransform, Vector3 screenPosition)
        {
            bool isHit = false;
            Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
            RaycastHit hit;
            // The transform must carry its own Collider, because the raycast is made against that
            // collider alone.
            var collider = parentTransform.GetComponent<Collider>();
            isHit = collider.Raycast(ray, out hit, float.PositiveInfinity);
            return isHit;
        }

        /// <summary>
        /// 画面座標が子を含むオブジェクトのコライダーに当たるか判定する.
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <param name="screenPosition"></param>
        /// <returns></returns>
        private bool PickTestWithChild(Transform parentTransform, Vector3 screenPosition)
        {
            bool isHit = false;
            Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
            RaycastHit hit;
            // Includes the parent's own colliders and stops at the first collider the ray hits.
            var colliders = parentTransform.GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                if (collider.Raycast(ray, out hit, float.PositiveInfinity))
                {
                    isHit = true;
                    break;
                }
            }
            return isHit;
        }


        /// <summary>
        /// オブジェクト編集モードかを取得、或いはセットする.
        /// </summary>
        public bool isObjectEditMode
        {
            get
            {
                return m_isObjectEditMode;
            }

            set
            {
                m_isObjectEditMode = value;
            }
        }

        /// <summary>
        /// メインステートマシン.
        /// </summary>
        YmFsm<MainState> fsm = new YmFsm<MainState>();

        /// <summary>
        /// 選択ステートマシン.
        /// </summary>
        SimpleFsm<StateSelect> fsmSelect = new SimpleFsm<StateSelect>(StateSelect.Entry);

        /// <summary>
        /// Grid cell of the dragged unit in the previous frame. UnitDrag compares against it to
        /// play a sound once per cell change.
        /// </summary>
        GridVector2 beforeGridPosSE = new GridVector2();

        /// <summary>
        /// Snapshot of a unit's grid position, direction and size, taken when selection starts.
        /// Clear marks it empty by zeroing the size, which isUsing reports as false.
        /// </summary>
        class InventoryUnitDesc
        {
            public int x, z, direction;
            public int sizeX, sizeZ;

            public bool isUsing { get { return sizeX > 0 && sizeZ > 0; } }

            public void Set(Unit unit)
            {
                x = unit.gridX;
                z = unit.gridZ;
                direction = unit.direction;
                sizeX = unit.sizeX;
                sizeZ = unit.sizeZ;
            }

            public void Clear()
            {
                sizeX = 0;
                sizeZ = 0;
            }
        }

        /// <summary>
        /// Filled in the Entry state and cleared in SelectAndUnitDrag, since a unit leaving storage
        /// has no earlier placement to return to.
        /// </summary>
        InventoryUnitDesc beforeUnitDesc = new InventoryUnitDesc();

        /// <summary>
        /// 入力の状態を取得する.
        /// </summary>
        bool isSelectGesture
        {
            get
            {
                // A release or a long touch counts as a select gesture. MainCallback and the
                // select Execute state both pick under the pointer when it is true.
                return InputManager.instance.touchUp || InputManager.instance.longTouch;
            }
        }

        /// <summary>
        /// XZ平面に対する交点を求める.
        /// </summary>
        /// <param name="ray">光線</param>
        /// <param name="pos">交点</param>
        /// <param name="layerMask">レイヤーのマスク</param>
        /// <returns>交点の有無</returns>
        bool IntersectWithPlaneXZ(Ray ray, out Vector3 pos, int? layerMask)
        {
            RaycastHit hitInfo;
            // With a mask, only colliders on those layers are tested. With null, all layers are
            // tested.
            bool isHit = layerMask != null ? Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.Value) : Physics.Raycast(ray, out hitInfo, float.PositiveInfinity);
            if (isHit)
            {
                pos = hitInfo.point;
            }
            else
            {
                // When no collider is hit, the point is taken on the horizontal plane through the
                // world origin. False is returned only if that also fails.
                isHit = MathUtility.LinePlaneIntersection(out pos, ray.origin, ray.direction, Vector3.up, Vector3.zero);
            }
            return isHit;
        }

        /// <summary>
        /// ショップ用 UnitSelectモードへ
        /// </summary>
        public bool SetShopSelectMode()
        {
            bool bRet = false;
            // Works only with a current selection. The shop flag blocks reselect gestures in the
            // select Execute state, and Exit later shows the room edit UI again and clears the
            // flag.
            if (selected)
            {
                isShopMode_UnitSelect = true;
                // ステート変更
                fsm.nextState = MainState.Select;

                // When no main state change is pending, the controller is presumably already in
                // Select, so the select machine is reset to start again from Entry.
                if (!fsm.isStateChange)
                {
                    fsmSelect.Reset();
                }

                if (SingletonMonoBehaviour<EditRoomSceneManager>.isInstanciated)
                {
                    SingletonMonoBehaviour<EditRoomSceneManager>.instance.ShowRoomEditUI(false);
                }

                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// 選択状態から選択ユニットをドラッグ操作に変更する.
        /// </summary>
        /// <param name="unit">ドラッグ操作するユニット.</param>
        public void ChangeSelectAndDrag(Unit unit)
        {
            // ステート変更
            fsm.nextState = MainState.Select;

            // If the controller is already in Select, the previous unit's edit mode placement is
            // settled first and the select machine restarts. The new unit is then selected and
            // sent to SelectAndUnitDrag.
            if (!fsm.isStateChange)
            {
                // オブジェクト編集モードの終了処理を行う.
                if (isObjectEditMode)
                {
                    ExitSelect_ObjectEditMode();
                }

                fsmSelect.Reset();
            }

            selected = unit;
            fsmSelect.nextState = StateSelect.SelectAndUnitDrag;
        }

        /// <summary>
        /// ゲーム終了時にランダムで暗転になるバグ対応のメソッド
        /// </summary>
        public void ResetState()
        {
            // Clears the selection and requests Execute. When leaving Select, the operational unit
            // is dropped before ExitSelect_ObjectEditMode runs, so no placement is settled for it.
            selected = null;
            fsm.nextState = MainState.Execute;
            if (fsm.isStateChange && fsm.currentState == MainState.Select)
            {
                operationalUnit = null;
                ExitSelect_ObjectEditMode();
                fsmSelect.Reset();
            }
        }

        /// <summary>
        /// ステート登録.
        /// </summary>
        void RegisterState()
        {
            // Each MainState maps to one callback, which fsm runs while that state is current.
            fsm.RegisterState(MainState.Entry, EntryCallback);
            fsm.RegisterState(MainState.Execute, MainCallback);
            fsm.RegisterState(MainState.Select, SelectCallback);
            fsm.RegisterState(MainState.CameraDrag, CameraDragCallback);
        }

        void EntryCallback()
        {
            // Entry passes straight to Execute on its first tick.
            fsm.nextState = MainState.Execute;
        }

        void MainCallback()
        {
            // A select gesture always reassigns the selection, so tapping empty ground deselects.
            // A resulting selection moves to Select, and otherwise a drag starts a camera drag.
            if (isSelectGesture)
            {
                selected = PickUnit(InputManager.instance.position);
            }

            if (selected)
            {
                fsm.nextState = MainState.Select;
            }

            if (!fsm.isStateChange && InputManager.instance.drag)
            {
                fsm.nextState = MainState.CameraDrag;
            }
        }

        void CameraDragCallback()
        {
            // On the first frame of the state, the camera drag is anchored at the ground point
            // under the drag's start position. When the drag ends, the camera drag is released and
            // control returns to Execute.
            if (fsm.isStateChanged)
            {
                Vector3 p = InputManager.instance.startPosition;
                Ray ray = Camera.main.ScreenPointToRay(p);
                Vector3 pos;
                if (IntersectWithPlaneXZ(ray, out pos, groundLayerMask))
                {
                    CameraCtrl.instance.Drag(true, pos);
                }
            }

            if (!fsm.isStateChange && !InputManager.instance.drag)
            {
                CameraCtrl.instance.Drag(false, Vector3.zero);
                fsm.nextState = MainState.Execute;
            }
        }

        /// <summary>
        /// ショップからのユニット移動処理中
        /// </summary>
        private bool isShopMode_UnitSelect = false;

        /// <summary>
        /// ショップインベントリにいれる間.
        /// </summary>
        public bool isShopMode { get { return isShopMode_UnitSelect; } }

        /// <summary>
        /// Grid座標のオフセット.
        /// </summary>
        GridVector2 pickUnitGridOffset;

        /// <summary>
        /// The unit the select machine is acting on. Execute compares it with selected to notice
        /// that another unit was picked.
        /// </summary>
        Unit operationalUnit;

        void SelectCallback()
        {
            // fsmSelect is updated first, so the switch below acts on the state it has just made
            // current.
            fsmSelect.Update();

            switch (fsmSelect.currentState)
            {
                case StateSelect.SelectAndUnitDrag:
                    if (selected == null)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else
                    {
                        // The unit came from storage, so UnitDrag will snap it under the touch
                        // point in edit mode. The empty snapshot means a failed placement sends it
                        // back to storage.
                        isOutputInventory = true;
                        operationalUnit = selected;
                        fsmSelect.nextState = StateSelect.UnitDrag;

                        beforeUnitDesc.Clear();
                    }
                    break;

                case StateSelect.Entry:
                    if (selected == null)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else
                    {
                        isOutputInventory = false;
                        operationalUnit = selected;
                        
                        // Snapshot of the unit's placement, which ExitSelect and
                        // ExitSelect_ObjectEditMode use to detect a move or to revert one.
                        PlaySelectedSE();

                        beforeUnitDesc.Set(operationalUnit);
                        fsmSelect.nextState = StateSelect.Execute;
                    }
                    break;

                case StateSelect.Execute:
                    // Re-picking is skipped in shop mode. Tapping the same unit sets
                    // isManualReselected, and tapping another unit or empty ground makes selected
                    // differ from operationalUnit, which leads to Exit.
                    if (!fsmSelect.isStateChange && isShopMode_UnitSelect == false && isSelectGesture)
                    {
                        Unit saveSelect = selected;
                        selected = PickUnit(InputManager.instance.position);
                        if (selected != null && selected == saveSelect)
                        {
                            isManualReselected = true;
                        }
                    }

                    if (selected == null)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else if (!fsmSelect.isStateChange && selected != operationalUnit)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else if (!fsmSelect.isStateChange && InputManager.instance.drag)
                    {
                        // A unit drag needs moving enabled, a movable selected unit and a drag
                        // that began on the unit's own collider. Any other drag moves the camera.
                        if (isDisableMoveUnit == false && SingletonMonoBehaviour<GameController>.instance.selected.CanMove() && PickTest(operationalUnit.transform, InputManager.instance.startPosition))
                        {
                            fsmSelect.nextState = StateSelect.UnitDrag;
                        }
                        else
                        {
                            fsmSelect.nextState = StateSelect.CameraDrag;
                        }
                    }

                    break;
                case StateSelect.CameraDrag:
                    if (fsmSelect.isStateChanged)
                    {
                        // Same anchoring and release as CameraDragCallback, but returning to the
                        // select Execute state so the unit stays selected.
                        Vector3 p = InputManager.instance.startPosition;
                        Ray ray = Camera.main.ScreenPointToRay(p);
                        Vector3 pos;
                        if (IntersectWithPlaneXZ(ray, out pos, groundLayerMask))
                        {
                            CameraCtrl.instance.Drag(true, pos);
                        }
                    }

                    if (!fsmSelect.isStateChange && !InputManager.instance.drag)
                    {
                        CameraCtrl.instance.Drag(false, Vector3.zero);
                        fsmSelect.nextState = StateSelect.Execute;
                    }
                    break;
                case StateSelect.UnitDrag:
                    if (fsmSelect.isStateChanged)
                    {
                        if (isObjectEditMode)
                        {
                            BRIDGE.ExecAction<bool>(BRIDGE.UI.ACTIVEMENU_SET_VISIBLE, false);
                        }

                        // The offset is the difference between the unit's cell and the touched
                        // cell. For example, a unit at (4, 7) touched at (6, 6) gets (-2, 1), and
                        // a later pointer cell of (10, 10) places it at (8, 11).
                        pickUnitGridOffset.x = pickUnitGridOffset.z = 0;
                        Ray rayTouch = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.startPosition);
                        Vector3 unitPos;
                        if (IntersectWithPlaneXZ(rayTouch, out unitPos, groundLayerMask))
                        {
                            GridVector2 gridPosition = GridUtil.WoldToGrid(unitPos);
                            // In edit mode, a unit leaving storage first jumps to the touched
                            // cell, which makes its offset zero. The flag is consumed here, so
                            // this happens only once.
                            if (isOutputInventory)
                            {
                                if (isObjectEditMode)
                                {
                                    operationalUnit.SetGridPosition(gridPosition.x, gridPosition.z);
                                }
                                isOutputInventory = false;
                            }

                            pickUnitGridOffset.x = operationalUnit.gridX - gridPosition.x;
                            pickUnitGridOffset.z = operationalUnit.gridZ - gridPosition.z;
                        }

                        beforeGridPosSE.x = operationalUnit.gridX;
                        beforeGridPosSE.z = operationalUnit.gridZ;

                        this.unitDragTimer = 0.0f;

                        // 3D icons shown when the drag starts are hidden for the drag's length and
                        // shown again on release.
                        this.unitDrag3DIcon = BrisanixGameSystemManager.instance.IsShow3DIcons();
                        if(this.unitDrag3DIcon)
                        {
                            BrisanixGameSystemManager.instance.Hide3DIcons();
                        }
                    }

                    // Releasing ends the drag in Execute. The unit is not committed until Exit.
                    if (!InputManager.instance.drag)
                    {
                        if (isObjectEditMode)
                        {
                            BRIDGE.ExecAction<bool>(BRIDGE.UI.ACTIVEMENU_SET_VISIBLE, true);
                        }
                        fsmSelect.nextState = StateSelect.Execute;

                        if (this.unitDrag3DIcon)
                        {
                            BrisanixGameSystemManager.instance.Show3DIcons();
                            this.unitDrag3DIcon = false;
                        }
                    }
                    else
                    {
                        if (!fsmSelect.isStateChange)
                        {
                            Ray rayPosition = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.position);
                            Vector3 unitPos;
                            if (IntersectWithPlaneXZ(rayPosition, out unitPos, groundLayerMask))
                            {
                                GridVector2 gridPosition = GridUtil.WoldToGrid(unitPos);
                                gridPosition += pickUnitGridOffset;
                                operationalUnit.SetGridPosition(gridPosition.x, gridPosition.z);

                                // Plays the move sound only when the unit's cell differs from the
                                // previous frame's cell.
                                if (beforeGridPosSE.x != operationalUnit.gridX || beforeGridPosSE.z != operationalUnit.gridZ)
                                {
                                    BrisanixSoundManager.se.Play(Brisanix.SE.ID_196);
                                }
                                beforeGridPosSE.x = operationalUnit.gridX;
                                beforeGridPosSE.z = operationalUnit.gridZ;
                            }

                            // ユニットを画面端で画面中央に寄せていく

                            // タイマー更新
                            this.unitDragTimer += Time.deltaTime;

                            Vector3 viewPos = CameraCtrl.instance.GetComponent<Camera>().WorldToViewportPoint(operationalUnit.transform.position);

                            // After half a second of dragging, a unit outside viewport x 0.1–0.9
                            // or y 0.2–0.8 pulls the camera toward it. For example, viewPos (0.95,
                            // 0.5) gives direction (1, 0) times 0.1, so the camera eases toward
                            // viewport (0.6, 0.5) at the unit's depth.
                            if (this.unitDragTimer >= 0.5f)
                            {
                                if (viewPos.x < 0.1f || 0.9f < viewPos.x || viewPos.y < 0.2f || 0.8f < viewPos.y)
                                {
                                    Vector3 moveVector2 = new Vector3(viewPos.x - 0.5f, viewPos.y - 0.5f, 0).normalized * 0.1f;
                                    Vector3 adjustPos3 = new Vector3(0.5f, 0.5f, viewPos.z);
                                    adjustPos3 += moveVector2;
                                    Vector3 worldPos = CameraCtrl.instance.GetComponent<Camera>().ViewportToWorldPoint(adjustPos3);
                                    CameraCtrl.instance.LookAtInterporate(worldPos, CameraCtrl.instance.GetCameraAngle());
                                }
                            }
                        }
                        // This break ends the case for a continuing drag; the one below serves a
                        // release.
                        break;
                    }

                    break;

                case StateSelect.Exit:
                    // Outside edit mode the position is checked against the placement rules; in
                    // edit mode it is settled on the logic grid. Both paths end with the select
                    // machine reset and the controller back in Execute.
                    if (!isObjectEditMode)
                    {
                        ExitSelect();
                    }
                    else
                    {
                        ExitSelect_ObjectEditMode();
                    }

                    if (isShopMode_UnitSelect && SingletonMonoBehaviour<EditRoomSceneManager>.isInstanciated)
                    {
                        SingletonMonoBehaviour<EditRoomSceneManager>.instance.ShowRoomEditUI(true);
                    }

                    isShopMode_UnitSelect = false;

                    fsmSelect.Reset();
                    fsm.nextState = MainState.Execute;
                    break;
            }
        }

        /// <summary>
        /// A valid spot is applied, with a sound when the cell changed. An invalid spot resets the
        /// unit's position and may show a one-second message dialog. No dialog or failure sound is
        /// made for buildingType 700, and no dialog for NotFreeLogicGrid. Other errors show the
        /// dialog with an empty message.
        /// </summary>
        void ExitSelect()
        {
            if (operationalUnit != null)
            {
                PlaceUnitError Error = operationalUnit.CanPlaceUnit(operationalUnit.gridX, operationalUnit.gridZ);
                if (PlaceUnitError.Null == Error)
                {
                    operationalUnit.ApplyPosition();
                    if (beforeUnitDesc.x != operationalUnit.gridX || beforeUnitDesc.z != operationalUnit.gridZ)
                    {
                        BrisanixSoundManager.se.Play(Brisanix.SE.ID_197);
                    }
                }
                else
                {
                    if(operationalUnit.buildingType != 700)
                    {
                        // 配置失敗（論理グリッドに配置不可）の場合はダイアログを出さない
                        if (Error != PlaceUnitError.NotFreeLogicGrid)
                        {
                            string message = string.Empty;
                            switch( Error )
                            {
                                case PlaceUnitError.FloorCostOver:  // 配置失敗（フロア配置コスト上限）
                                    message = LocalizeManager.Get("CastleError_001_002");
                                    break;

                                case PlaceUnitError.StartFloorCantSet:  // 配置失敗（開始地点フロアには配置不可）
                                    message = LocalizeManager.Get("CastleError_001_003");
                                    break;
                            }

                            DialogManager.MessageDialog dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", message);
                            StartCoroutine(DialogManager.instance.Exec(dialog, 1.0f));
                        }
                    }
                    operationalUnit.ResetPosition();
                    if (operationalUnit.buildingType != 700)
                    {
                        BrisanixSoundManager.se.Play(Brisanix.SE.ID_198);
                    }
                }
            }

            operationalUnit = null;
        }

        /// <summary>
        /// Drops out of Select into Execute, settling the operational unit through the normal
        /// placement rules before clearing the selection.
        /// </summary>
        public void StartInventory()
        {
            fsm.nextState = MainState.Execute;
            fsmSelect.Reset();
            ExitSelect();
            selected = null;
        }

        /// <summary>
        /// Does nothing unless the controller is in Select. Otherwise it leaves for Execute and
        /// settles the operational unit's edit mode placement.
        /// </summary>
        public void AppplyOrCancelInventorySelect()
        {
            if (fsm.currentState == MainState.Select)
            {
                fsm.nextState = MainState.Execute;
                fsmSelect.Reset();
                ExitSelect_ObjectEditMode();
            }
        }

        /// <summary>
        /// Set by SelectAndUnitDrag and Entry, and consumed on the first frame of UnitDrag.
        /// </summary>
        bool isOutputInventory;

        void ExitSelect_ObjectEditMode()
        {
            // Units with a negative unitID are skipped. The unit's current logic cells are freed
            // first, using a square of its larger side, so the placement test does not collide
            // with the unit itself.
            if (operationalUnit != null && operationalUnit.unitID >= 0)
            {
                int max = Mathf.Max(operationalUnit.sizeX, operationalUnit.sizeZ);
                int unitID = operationalUnit.unitID;

                LogicGrid.instance.Free(operationalUnit.logic.x, operationalUnit.logic.z, max, max, unitID);

                // On success, the snapshot's cells are also freed and the unit is written at its
                // new cell. On failure, it returns to the snapshot position and direction when
                // that spot still fits, and otherwise goes to storage.
                if (operationalUnit.CanPlaceUnit_InventoryMode(operationalUnit.gridX, operationalUnit.gridZ, null))
                {
                    LogicGrid.instance.Free(beforeUnitDesc.x, beforeUnitDesc.z, max, max, unitID);
                    LogicGrid.instance.PlaceUnit(operationalUnit.gridX, operationalUnit.gridZ, operationalUnit.sizeX, operationalUnit.sizeZ, unitID);
                    if (beforeUnitDesc.x != operationalUnit.gridX || beforeUnitDesc.z != operationalUnit.gridZ)
                    {
                        BrisanixSoundManager.se.Play(Brisanix.SE.ID_197);
                    }
                }
                else
                {
                    if(operationalUnit.buildingType != 700)
                    {
                        BrisanixSoundManager.se.Play(Brisanix.SE.ID_198);
                    }

                    if (beforeUnitDesc.isUsing && operationalUnit.CanPlaceUnit_InventoryMode(beforeUnitDesc.x, beforeUnitDesc.z, beforeUnitDesc.direction))
                    {
                        if (operationalUnit.direction != beforeUnitDesc.direction)
                        {
                            operationalUnit.ChangeDirection();
                        }

                        operationalUnit.SetGridPosition(beforeUnitDesc.x, beforeUnitDesc.z);
                        LogicGrid.instance.PlaceUnit(beforeUnitDesc.x, beforeUnitDesc.z, beforeUnitDesc.sizeX, beforeUnitDesc.sizeZ, unitID);
                    }
                    else
                    {
                        operationalUnit.IntoInventory();
                    }
                }

                // フロアコストを更新する（倉庫用）
                SingletonMonoBehaviour<FloorManager>.instance.RefreshInventoryFloorCost();

                // フロアコストを更新する
                SingletonMonoBehaviour<FloorManager>.instance.RefreshFloorCost();
            }
        }

        /// <summary>
        /// 選択ユニットのサウンドを再生
        /// </summary>
        protected void PlaySelectedSE()
        {
			// The checks run in order and the first match returns, so a working builder or a
			// listed unit type gets its sound before any buildingType rule. Anything unmatched
			// gets ID_189.
			bool isBuilderWorking = false;
			if(selected.logic!=null)
            {
				isBuilderWorking = selected.logic.isBuilderWorking;
			}
            // 特定ユニット指定
            if(   selected.unitType == 104001 // ビルダー
               || selected.unitType == 102001 // シーフギルド
               || isBuilderWorking // ビルダーが作業中
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_191);
                return ;
            }

            if(   selected.unitType == 100001 // 居城
               || selected.unitType == 302001 // ナースギルド
               || selected.unitType == 301001 // 養成所
               || selected.buildingType == 300 // 防衛建築
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_189);
                return ;
            }

            if(selected.buildingType == 700)// 道
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_190);
                return ;
            }
            if(   selected.unitType == 200002 // 鍛冶
               || selected.unitType == 201002 // 錬金
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_192);
                return;
            }
            if(   selected.unitType == 200001 // 織物
               || selected.unitType == 201001 // 木工
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_193);
                return;
            }

            if(   selected.unitType == 200003 // 料理
               || selected.unitType == 201003 // 農場
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_194);
                return;
            }

            if(   selected.buildingType == 400 // 生産建築
               || selected.buildingType == 500 // 研究建築
               )
            {
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_195);
                return;
            }

            BrisanixSoundManager.se.Play(Brisanix.SE.ID_189);
        }

        private System.Collections.IEnumerator WaitExecuteState(System.Action calback)
        {
            // Polls once per frame until the main machine's nextState reads Execute, then runs the
            // callback.
            yield return new WaitUntil(() => fsm.nextState == MainState.Execute);
            calback();
        }

        /// <summary>
        /// ユニットのドラッグの制御に使用する一時的なタイマー.
        /// </summary>
        private float unitDragTimer = 0.0f;

        /// <summary>
        /// シーン中にユニットドラッグを行う際の3DIconの表示状態.
        /// </summary>
        private bool unitDrag3DIcon = false;
    }
}
