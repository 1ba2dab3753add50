/*
 * Drives floor selection and floor moving through two state machines ticked from Update. The main
 * machine goes from Entry to Execute, where a tap or long touch raycasts the Floor layer to set
 * selected; a selection switches to Select, and a drag without one switches to CameraDrag. Select
 * runs the nested StateSelect machine: Entry records the floor and its cell, Execute chooses
 * between reselecting, moving the floor or panning, UnitDrag moves the floor cell by cell, and
 * Exit commits or reverts the move before returning to the main Execute. RegisterState must run in
 * Start before the first fsm.Update.
 */
using TALDAREN;
using UnityEngine;

namespace TALDAREN
{
    public class FloorController : SingletonMonoBehaviour<FloorController>
    {
        /// <summary>
        /// Layer bit masks built in Start: the ground mask projects pointer positions for drags,
        /// and the floor mask is used to pick floors.
        /// </summary>
        private int groundLayerMask;
        private int floorLayerMask;
        public enum MainState
        {
            Entry,
            Execute,                  // メイン処理
            Select,                  // フロア単体選択中
            CameraDrag,             // カメラ視点操作中
        };

        public enum StateSelect
        {
            Entry,                  // フロア単体選択開始
            Execute,                  // メイン処理
            UnitDrag,               // フロアドラッグ選択
            CameraDrag,             // カメラ視点操作中
            Exit,                   // フロア単体選択終了
        };

        private Floor m_selected;
        /// <summary>
        /// The floor being edited by the Select machine, fixed at StateSelect.Entry and cleared at
        /// Exit; Execute ends editing once selected stops being this floor.
        /// </summary>
        private Floor operationalUnit;            // 現在選択中のユニット
        private GridVector2 beforePos;
        private YmFsm<MainState> fsm = new YmFsm<MainState>();
        private SimpleFsm<StateSelect> fsmSelect = new SimpleFsm<StateSelect>(StateSelect.Entry);
        public bool isFloorSelectFinished;         // 図鑑で、選択を解除したら
        private bool isShopMode_UnitSelect;         // 図鑑で、選択を解除したら
        /// <summary>
        /// When true, PickUnit returns null and SelectCallback returns before ticking fsmSelect, so
        /// the Select sub-state stays where it is.
        /// </summary>
        public bool isDisabel = false;
        public MainState currentState { get { return fsm.currentState; } }

        public Floor selected
        {
            set
            {
                // Only a real change calls Deselect on the old floor and Select on the new one.
                // Assigning the current floor again does nothing, and assigning null just
                // deselects.
                if (m_selected != value)
                {
                    if (m_selected != null)
                    {
                        m_selected.Deselect();
                    }

                    m_selected = value;

                    if (m_selected != null)
                    {
                        m_selected.Select();
                    }
                }
            }
            get
            {
                return m_selected;
            }
        }

        void Start()
        {
            // States must be registered here before Update ticks fsm. Each mask is a single bit
            // for the named layer, so layer 8 gives 1 << 8 = 256.
            RegisterState();

            // 物体に Ground タグを付けた LayerMask 用のビット列を生成
            groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
            // 物体に Floor タグを付けた LayerMask 用のビット列を生成
            floorLayerMask = 1 << LayerMask.NameToLayer("Floor");
        }

        void Update()
        {
            fsm.Update();
        }

        /// <summary>
        /// Objects without a Floor component are ignored and the current selection is left as it
        /// was.
        /// </summary>
        public void SetSelected(GameObject gameObject)
        {
            Floor s = gameObject.GetComponent<Floor>();
            if (s != null)
            {
                selected = s;
            }
        }

        private Floor PickUnit(Vector3 position)
        {
            Floor selected = null;
            // Disabled picking gives null, and callers assign that result to selected, which
            // clears it.
            if (isDisabel)
            {
                return null;
            }
            Ray ray = SingletonMonoBehaviour<CameraCtrl>.instance.GetComponent<Camera>().ScreenPointToRay(position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, floorLayerMask))
            {
                Floor hitFloor = null;
                Transform t = hit.collider.transform;
                // The hit collider may sit on a child, so the hierarchy is walked upward to the
                // first Floor; a hit with no Floor above it yields null.
                while (hitFloor == null && t != null)
                {
                    hitFloor = t.GetComponent<Floor>();
                    t = t.parent;
                }
                selected = hitFloor;
            }
            return selected;
        }

        /// <summary>
        /// テスト
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <param name="screenPosition"></param>
        /// <returns></returns>
        private bool PickTest(Transform parentTransform , Vector3 screenPosition)
        {
            // Tests the ray against every collider under parentTransform regardless of layer and
            // stops at the first hit. It is called with the drag start position to decide whether
            // a drag began on the selected floor.
            bool ret = false;

            Ray ray = SingletonMonoBehaviour<CameraCtrl>.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
            RaycastHit hit;

            Collider[] colliders = parentTransform.GetComponentsInChildren<Collider>();
            foreach( Collider c in colliders )
            {
                if (c.Raycast(ray, out hit, Mathf.Infinity) == true)
                {
                    ret = true;
                    break;
                }
            }


            return ret;
        }

        #region Fsm
        private void RegisterState()
        {
            fsm.RegisterState(MainState.Entry, EntryCallback);
            fsm.RegisterState(MainState.Execute, MainCallback);
            fsm.RegisterState(MainState.Select, SelectCallback);
            fsm.RegisterState(MainState.CameraDrag, CameraDragCallback);
        }

        /// <summary>
        /// A touch release and a long touch both count as a select gesture.
        /// </summary>
        private bool isSelectGesture
        {
            get { return (SingletonMonoBehaviour<InputManager>.instance.touchUp || SingletonMonoBehaviour<InputManager>.instance.longTouch); }
        }

        public bool isFloorSelectStart
        {
            get
            {
                if (currentState == MainState.Select &&
                     fsm.isStateChanged)
                {
                    return true;
                }
                return false;
            }
        }

        private bool IntersectWithPlaneXZ(Ray ray, out Vector3 pos, int? layerMask)
        {
            RaycastHit hit;
            // With a mask only that layer is tested; with null every layer is.
            bool isSuccess = layerMask.HasValue ? Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.Value) : Physics.Raycast(ray, out hit, Mathf.Infinity);
            if (isSuccess == true)
            {
                pos = hit.point;
            }
            else
            {
                // When the raycast misses, falls back to the ray's intersection with the plane
                // through Vector3.zero with normal Vector3.up, so a drag can still be anchored
                // where no ground collider exists.
                isSuccess = MathUtility.LinePlaneIntersection(out pos, ray.origin, ray.direction, Vector3.up, Vector3.zero);
            }

            return isSuccess;
        }
        #endregion

        #region SelectModeの入り口
        /// <summary>
        /// 図鑑で、床をロックした
        /// </summary>
        public bool SetLockMode()
        {
            // Acts only when a floor is already selected. It sets the shop flag, which stops
            // Select.Execute from repicking, and requests the Select state. fsmSelect is reset
            // only when fsm.isStateChange is false after that request. The return value tells
            // whether the lock was applied.
            bool isShopMode_FloorSelect = false;
            if (selected)
            {
                isShopMode_UnitSelect = true;
                fsm.nextState = MainState.Select;
                if (!fsm.isStateChange)
                {
                    fsmSelect.Reset();
                }
                isShopMode_FloorSelect = true;
            }

            return isShopMode_FloorSelect;
        }

        /// <summary>
        /// 図鑑で、床を非アクティブにした
        /// </summary>
        public void SetExcute()
        {
            // Requests StateSelect.Exit; SelectCallback's Exit branch then commits or reverts the
            // floor position and clears the shop flag.
            fsmSelect.nextState = StateSelect.Exit;
        }
        #endregion

        #region MainState
        private void EntryCallback()
        {
            fsm.nextState = MainState.Execute;
        }

        private void MainCallback()
        {
            // Cleared on each MainCallback, so the flag raised by Select's Exit lasts only until
            // the main Execute state runs again.
            isFloorSelectFinished = false;
            // A gesture over empty space gives null and clears the selection.
            if (isSelectGesture)
            {
                selected = PickUnit(SingletonMonoBehaviour<InputManager>.instance.position);
            }

            // Any floor still selected, whether new or kept from before, sends the machine into
            // Select.
            if (selected)
            {
                fsm.nextState = MainState.Select;
            }

            // A drag becomes a camera drag only when no transition was requested above, so
            // selection takes precedence over panning.
            if (!fsm.isStateChange &&
                SingletonMonoBehaviour<InputManager>.instance.drag
                )
            {
                fsm.nextState = MainState.CameraDrag;
            }
        }

        /// <summary>
        /// カメラドラッグ
        /// </summary>
        private void CameraDragCallback()
        {
            // On entering CameraDrag, the screen point where the drag started is projected onto
            // the ground and handed to CameraCtrl as the drag anchor. If neither the raycast nor
            // the plane test succeeds, no drag is started.
            if (fsm.isStateChanged)
            {
                // ドラッグ開始
                Vector3 pos = SingletonMonoBehaviour<InputManager>.instance.startPosition;        // 現在位置
                Ray ray = Camera.main.ScreenPointToRay(pos);                            // スクリーンズ座標情報はX,Yだけカメラ方向はZ
                Vector3 lastPos;
                if (this.IntersectWithPlaneXZ(ray, out lastPos, groundLayerMask))
                {
                    SingletonMonoBehaviour<CameraCtrl>.instance.Drag(true, lastPos);
                }
            }
            // Once the pointer stops dragging, CameraCtrl's drag is released and control returns
            // to Execute.
            if (!fsm.isStateChange &&
                !SingletonMonoBehaviour<InputManager>.instance.drag)
            {
                SingletonMonoBehaviour<CameraCtrl>.instance.Drag(false, Vector3.zero);
                fsm.nextState = MainState.Execute;
            }

        }
        #endregion

        #region Selectモードに入った
        public bool isShopMode     // 今、ショップモードか？
        {
            get { return this.isShopMode_UnitSelect; }
        }

        private GridVector2 pickUnitGridOffset;     // ユニットの探掴方向のグリッドオフセット
        private GridVector2 beforeGridPosSE = new GridVector2();
        private GridVector2 startGridPos = new GridVector2();      // 移動操作前のグリッド座標
        private void SelectCallback()
        {
            // Disabled input freezes the sub-machine, including any floor drag in progress.
            if (isDisabel)
            {
                return;
            }
            fsmSelect.Update();
            switch (fsmSelect.currentState)
            {
                case StateSelect.Entry:     // フロア編集開始
                    this.isFloorSelectFinished = false;
                    // With nothing selected, Entry goes straight to Exit. Otherwise it plays the
                    // pick sound, locks operationalUnit to the selection and records its cell in
                    // startGridPos for Exit's comparison.
                    if (selected == null)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else
                    {
                        BrisanixSoundManager.se.Play(Brisanix.SE.ID_189);
                        operationalUnit = selected;
                        startGridPos.x = operationalUnit.gridX;
                        startGridPos.z = operationalUnit.gridZ;
                        fsmSelect.nextState = StateSelect.Execute;
                    }

                    break;
                case StateSelect.Execute:   // 選択状態
                    this.isFloorSelectFinished = false;

                    // 選択モードじゃないなら、
                    // 現在座標とオブジェクトのレイ当たり判定、ヒットしないとイベント通知しないよ (このイベントの終了の条件になる)
                    if (!fsmSelect.isStateChange &&
                        !isShopMode_UnitSelect &&
                        isSelectGesture)
                    {
                        // In shop mode the selection is locked and gestures do not repick;
                        // otherwise a tap elsewhere can clear or change selected.
                        selected = PickUnit(SingletonMonoBehaviour<InputManager>.instance.position);
                    }

                    // Losing the selection, or selecting a different floor, ends editing through
                    // Exit. Because selected keeps the new floor, the main Execute then sends it
                    // straight back into Select for that floor.
                    if (selected == null)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else if (!fsmSelect.isStateChange &&
                             selected != operationalUnit)
                    {
                        fsmSelect.nextState = StateSelect.Exit;
                    }
                    else if (!fsmSelect.isStateChange &&
                             SingletonMonoBehaviour<InputManager>.instance.drag
                             )
                    {
                        // PickTest checks where the drag started, not where the pointer is now: a
                        // drag that begins on the floor moves it, and one that begins elsewhere
                        // pans the camera.
                        if (PickTest(operationalUnit.transform, SingletonMonoBehaviour<InputManager>.instance.startPosition) == true)
                        {
                            fsmSelect.nextState = StateSelect.UnitDrag;
                        }
                        else
                        {
                            fsmSelect.nextState = StateSelect.CameraDrag;
                        }
                    }
                    break;

                // Same anchor and release as the main CameraDrag state, but it returns to
                // StateSelect.Execute so the floor stays selected.
                case StateSelect.CameraDrag:    // カメラ視点操作中
                    if (fsmSelect.isStateChanged)
                    {
                        // ドラッグ開始
                        Vector3 pos = SingletonMonoBehaviour<InputManager>.instance.startPosition;        // 現在位置
                        Ray ray = Camera.main.ScreenPointToRay(pos);                            // スクリーンズ座標情報はX,Yだけカメラ方向はZ
                        Vector3 lastPos;
                        if (this.IntersectWithPlaneXZ(ray, out lastPos, groundLayerMask))
                        {
                            SingletonMonoBehaviour<CameraCtrl>.instance.Drag(true, lastPos);
                        }
                    }
                    if (!fsmSelect.isStateChange &&
                        !SingletonMonoBehaviour<InputManager>.instance.drag)
                    {
                        SingletonMonoBehaviour<CameraCtrl>.instance.Drag(false, Vector3.zero);
                        fsmSelect.nextState = StateSelect.Execute;
                    }
                    break;


                case StateSelect.UnitDrag:      // ドラッグ選択中
                    if (fsmSelect.isStateChanged)
                    {
                        // The offset is the floor cell minus the cell under the drag start, so the
                        // floor keeps its place relative to the finger instead of jumping. For
                        // example, a floor at (3, 2) and a start at (2, 2) give offset (1, 0), and
                        // a later pointer cell of (0, 4) moves the floor to (1, 4). If the start
                        // cannot be projected, the offset stays (0, 0).
                        pickUnitGridOffset.x = pickUnitGridOffset.z = 0;
                        // ドラッグ開始
                        Ray ray = SingletonMonoBehaviour<CameraCtrl>.instance.GetComponent<Camera>().ScreenPointToRay(SingletonMonoBehaviour<InputManager>.instance.startPosition);
                        Vector3 lastPos;
                        if (this.IntersectWithPlaneXZ(ray, out lastPos, groundLayerMask))
                        {
                            GridVector2 newGridPos = FloorGridUtil.WoldToGrid(lastPos);
                            pickUnitGridOffset.x = operationalUnit.gridX - newGridPos.x;
                            pickUnitGridOffset.z = operationalUnit.gridZ - newGridPos.z;
                        }
                        // beforeGridPosSE tracks the last cell for the move sound. startGridPos is
                        // overwritten here, so Exit compares against where the latest drag began.
                        beforeGridPosSE.x = this.operationalUnit.gridX;
                        beforeGridPosSE.z = this.operationalUnit.gridZ;
                        startGridPos.x = operationalUnit.gridX;
                        startGridPos.z = operationalUnit.gridZ;
                    }

                    // ドラッグを終了したら、選択終了
                    if (!SingletonMonoBehaviour<InputManager>.instance.drag)
                    {
                        // Releasing the drag returns to Execute without moving the floor on this
                        // frame.
                        fsmSelect.nextState = StateSelect.Execute;
                        break;
                    }

                    if (!fsmSelect.isStateChange)
                    {
                        // 入力情報をもとに座標更新
                        Ray ray = SingletonMonoBehaviour<CameraCtrl>.instance.GetComponent<Camera>().ScreenPointToRay(SingletonMonoBehaviour<InputManager>.instance.position);
                        Vector3 lastPos;
                        if (this.IntersectWithPlaneXZ(ray, out lastPos, groundLayerMask))
                        {
                            GridVector2 newGridPos = FloorGridUtil.WoldToGrid(lastPos);
                            newGridPos += pickUnitGridOffset;

                            // Clamps the target cell to 0..4 on both axes, so -1 becomes 0 and 6
                            // becomes 4.
                            if (newGridPos.x < 0)
                            {
                                newGridPos.x = 0;
                            }
                            if (newGridPos.x >= 5)
                            {
                                newGridPos.x = 4;
                            }
                            if (newGridPos.z < 0)
                            {
                                newGridPos.z = 0;
                            }
                            if (newGridPos.z >= 5)
                            {
                                newGridPos.z = 4;
                            }

                            // Exit later calls ApplyPosition or ResetPosition, depending on
                            // whether the final cell is empty.
                            operationalUnit.SetPosition(newGridPos.x, newGridPos.z);

                            // The move sound plays only on a frame where the floor entered a new
                            // cell; the last cell is then updated.
                            if (this.beforeGridPosSE.x != this.operationalUnit.gridX || this.beforeGridPosSE.z != this.operationalUnit.gridZ)
                            {
                                BrisanixSoundManager.se.Play(Brisanix.SE.ID_196);
                            }


                            this.beforeGridPosSE.x = this.operationalUnit.gridX;
                            this.beforeGridPosSE.z = this.operationalUnit.gridZ;

                            // EditFloorProcess is told which floor is moving on every pointer
                            // update; Exit passes null to stop that.
                            SingletonMonoBehaviour<EditFloorProcess>.instance.MoveUnits(this.operationalUnit);
                        }
                    }

                    break;
                case StateSelect.Exit:      // フロア編集終了
                    if (operationalUnit != null)
                    {
                        // isSE is true only if the floor ended away from startGridPos, so dropping
                        // it back in place plays no sound.
                        bool isSE = !(startGridPos.x == operationalUnit.gridX && startGridPos.z == operationalUnit.gridZ);
                        // IsEmptyGrid with default arguments checks the current map for a floor at
                        // the target cell and counts off-map cells as occupied. An empty cell
                        // commits with ApplyPosition; otherwise ResetPosition reverts the move.
                        if (FloorGridUtil.IsEmptyGrid(operationalUnit.gridX, operationalUnit.gridZ))
                        {
                            //配置情報確定
                            operationalUnit.ApplyPosition();
                            if (isSE)
                            {
                                BrisanixSoundManager.se.Play(Brisanix.SE.ID_197);
                            }
                        }
                        else
                        {
                            //配置情報リセット
                            operationalUnit.ResetPosition();
                            if (isSE)
                            {
                                BrisanixSoundManager.se.Play(Brisanix.SE.ID_198);
                            }
                        }
                        SingletonMonoBehaviour<EditFloorProcess>.instance.MoveUnits(null);    //アクティブユニット監視終了
                    }
                    operationalUnit = null;
                    isShopMode_UnitSelect = false;
                    // Resetting fsmSelect makes the next Select begin at Entry.
                    fsmSelect.Reset();
                    // isFloorSelectFinished is raised only when editing ended with nothing
                    // selected, not when selected still holds a floor.
                    if (selected == null)
                    {
                        this.isFloorSelectFinished = true;
                    }
                    fsm.nextState = MainState.Execute;
                    break;
            }
        }
        #endregion
    }
}
