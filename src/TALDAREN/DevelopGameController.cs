/*
 * Turns touch input in the develop editor into unit selection, unit dragging and camera panning,
 * using two state machines. fsm switches between idle Execute, CameraDrag and Select; while in
 * Select, SelectCallback steps the nested fsmSelect, which handles reselection, unit dragging,
 * camera dragging and exit. Update clears isManualReselected before stepping fsm, so the flag
 * holds only from the step that re-picked a unit until the next frame. During a unit drag only
 * SetGridPosition is called; ExitSelect later commits the move with ApplyPosition or undoes it
 * with ResetPosition. Outside callers enter Select through SetShopSelectMode or
 * ChangeSelectAndDrag and leave it through ResetState.
 */
using UnityEngine;

namespace TALDAREN
{
	public class DevelopGameController : SingletonMonoBehaviour<DevelopGameController>
	{
		public bool enableTouchAction = true;
		public enum MainState
		{
			Entry = 0,
			Execute = 1,
			Select = 2,
			CameraDrag = 3,
		}
		public YmFsm<MainState>	fsm = new YmFsm<MainState>();
		
		public enum StateSelect {
			Entry = 0,
			Execute = 1,
			UnitDrag = 2,
			CameraDrag = 3,
			SelectAndUnitDrag = 4,
			Exit = 5,
		}
		private SimpleFsm<StateSelect> fsmSelect = new SimpleFsm<StateSelect>(StateSelect.Entry);
		private int groundLayerMask;

		private DevelopUnit						m_selected	= null;
		public	DevelopUnit						selected
		{
			get { return m_selected; }
			// The old unit is deselected first. The new one is kept only if its Select() returns
			// true; otherwise selected ends up null. Assigning the unit already selected does
			// nothing.
			set
			{
				if(m_selected != value)
				{
					if(m_selected != null)	m_selected.Deselect();

					bool selectSuccess = false;
					if(value != null) selectSuccess = value.Select();
					if(selectSuccess)	m_selected	= value;
					else				m_selected	= null;
				}
			}
		}
		public	bool							isManualReselected	{ get; private set; }

		public			bool					isDisableMoveUnit		= false;			// 移動禁止

		/// <summary>
		/// The unit Select works on, captured on entering Select. It differs from selected when the
		/// user picks another unit, which is how Execute detects the change.
		/// </summary>
		private			DevelopUnit				operationalUnit			= null;
		private			GridVector2				beforeGridPosSE			= new GridVector2();
		private			bool					isShopMode_UnitSelect	= false;			// ショップからユニット移動の処理
		/// <summary>
		/// Grid offset from the cell under the touch start to the unit's cell, so the unit keeps
		/// its distance from the finger while dragged.
		/// </summary>
		private			GridVector2				pickUnitGridOffset;
		private			float					unitDragTimer	= 0.0f;
		/// <summary>
		/// Records whether 3D icons were showing when the drag began, so they are shown again only
		/// in that case.
		/// </summary>
		private			bool					unitDrag3DIcon	= false;
		private			bool					isOutputInventory = false;

		void Start()
		{
			RegisterState();
			
			// Bit mask for the Ground layer, passed to every IntersectWithPlaneXZ call in this
			// class.
			groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
		}

		void Update()
		{
			isManualReselected = false;
			fsm.Update();
		}

		public void SetSelected(GameObject gameObject)
		{
			var unit = gameObject.GetComponent<DevelopUnit>();
			if(unit != null)
			{
				this.selected = unit;
				
			}
		}

		private DevelopUnit PickUnit(Vector3 position)
		{
			DevelopUnit unit = null;
			
			// ユニットチェック.
			var ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(position);
			// Returns the first hit in the array whose collider object carries a DevelopUnit, or
			// null when none does; callers assign null straight to selected, which clears it.
			RaycastHit[] hitList = Physics.RaycastAll(ray);
			foreach(RaycastHit hit in hitList)
			{
				unit = hit.collider.transform.GetComponent<DevelopUnit>();
				if(unit != null) break;
			}

			return unit;
		}

		// 当たり判定チェック.
		private bool PickTest(Transform parentTransform, Vector3 screenPosition){
			bool isPicking = false;
			var ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
			RaycastHit hit;
			// Only the collider on parentTransform itself is tested; PickTestWithChild also covers
			// colliders on child objects.
			Collider collider = parentTransform.GetComponent<Collider>();
			isPicking = collider.Raycast(ray, out hit, Mathf.Infinity);
			return isPicking;
		}
		// 当たり判定チェック(子も含む).
		private bool PickTestWithChild(Transform parentTransform, Vector3 screenPosition) {
			bool isPicking = false;
			var ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
			RaycastHit hit;
			Collider[] colliders = parentTransform.GetComponentsInChildren<Collider>();
			foreach(var collider in colliders)	{
				if (collider.Raycast(ray, out hit, Mathf.Infinity)) {
					isPicking = true;
					break;
				}
			}
			return isPicking;
		}
		//--------------------------------------------------------------------------------
		// ステートマシン.
		//--------------------------------------------------------------------------------
		private void RegisterState()
		{
			fsm.RegisterState(MainState.Entry,		new YmFsm<MainState>.StateFunction(EntryCallback));
			fsm.RegisterState(MainState.Execute,	new YmFsm<MainState>.StateFunction(MainCallback));
			fsm.RegisterState(MainState.Select,		new YmFsm<MainState>.StateFunction(SelectCallback));
			fsm.RegisterState(MainState.CameraDrag, new YmFsm<MainState>.StateFunction(CameraDragCallback));
		}

		private bool isSelectGesture
		{
			get
			{
				return InputManager.instance.touchUp || InputManager.instance.longTouch;
			}
		}

		private bool IntersectWithPlaneXZ(Ray ray, out Vector3 pos, int? layerMask)
		{
			RaycastHit hitInfo;
			bool result	= false;

			// With no mask, the ray is tested against every layer.
			result = layerMask.HasValue ? Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.Value)
									 : Physics.Raycast(ray, out hitInfo, float.PositiveInfinity);

			if(result)
			{
				pos = hitInfo.point;
			}
			else
			{	// レイキャストが失敗したらメッシュのないところは無限平面との交点を求める。
				// Falls back to the horizontal plane through the world origin, so dragging over
				// empty space still yields a point. The result is false only if that intersection
				// also fails.
				result = MathUtility.LinePlaneIntersection(out pos, ray.origin, ray.direction, Vector3.up, Vector3.zero);
			}

			return result;
		}

		// ショップからのユニット設置用.
		public bool SetShopSelectMode()
		{
			// Acts only when a unit is already selected. It enters Select in shop mode, where
			// Execute ignores new picks and Exit shows the room edit UI again.
			bool isSelectSuccess = false;

			if(selected)
			{
				isShopMode_UnitSelect = true;

				fsm.nextState = DevelopGameController.MainState.Select;
				// fsmSelect is reset here only when assigning Select did not flag a change on fsm.
				if(!fsm.isStateChange)	fsmSelect.Reset();

				if(EditRoomSceneManager.isInstanciated) {
					EditRoomSceneManager.instance.ShowRoomEditUI(false);
				}
				isSelectSuccess = true;
			}

			return isSelectSuccess;
		}

		public void ChangeSelectAndDrag(DevelopUnit unit)
		{
			fsm.nextState = DevelopGameController.MainState.Select;
			if(!fsm.isStateChange)	fsmSelect.Reset();
			
			selected = unit;
			// SelectAndUnitDrag goes straight to UnitDrag. It skips the movable flag and
			// touch-on-unit checks that Execute applies before a drag.
			fsmSelect.nextState = DevelopGameController.StateSelect.SelectAndUnitDrag;
		}

		//choose unit manually from other place.
		public void ResetState()
		{
			selected = null;
			
			fsm.nextState = MainState.Execute;
			
			// When Select is left this way, operationalUnit is dropped without ExitSelect, so
			// neither ApplyPosition nor ResetPosition runs for it.
			if(fsm.isStateChange && fsm.currentState == DevelopGameController.MainState.Select)
			{
				operationalUnit = null;
				fsmSelect.Reset();
			}
		}

		private void EntryCallback()
		{
			fsm.nextState = MainState.Execute;
		}

		private void MainCallback()
		{
			if(isSelectGesture)
			{
				// A tap or long touch that hits no unit sets selected to null, which clears any
				// earlier selection.
				selected = PickUnit(InputManager.instance.position);
			}

			// Any selection moves to Select, including one set from outside through SetSelected.
			// The drag check runs only when no change is pending, so selection takes precedence
			// over a camera drag in the same step.
			if(selected)
			{
				// ユニットがマウスポインタ下にあった.
				fsm.nextState = MainState.Select;
			}
			// ドラッグ
			if(!fsm.isStateChange)
			{
				if(InputManager.instance.drag)
				{
					fsm.nextState = MainState.CameraDrag;
				}
			}
		}

		private void CameraDragCallback()
		{
			if(fsm.isStateChanged)
			{
				Vector3	startPosition = InputManager.instance.startPosition;
				Ray ray = Camera.main.ScreenPointToRay(startPosition);
				Vector3 wpos;
				// The camera drag is anchored on the ground point under where the touch began, not
				// where it is now.
				if(IntersectWithPlaneXZ(ray, out wpos, groundLayerMask))
				{
					CameraCtrl.instance.Drag(true, wpos);
				}
			}
			
			if(!fsm.isStateChange)
			{
				// Releasing the drag stops the camera drag and returns to Execute.
				if(!InputManager.instance.drag)
				{
					CameraCtrl.instance.Drag(false, Vector3.zero);
					fsm.nextState = MainState.Execute;
				}
			}
		}


		// ショップからのユニット設置.
		public	bool isShopMode	{ get { return isShopMode_UnitSelect; } }

		private void SelectCallback()
		{
			fsmSelect.Update();
			switch(fsmSelect.currentState)
			{
			case StateSelect.SelectAndUnitDrag:
				{
					if(selected == null)
					{	// unit == null
						fsmSelect.nextState = StateSelect.Exit;
					}
					else
					{
						isOutputInventory	= true;
						operationalUnit	= selected;
						fsmSelect.nextState	= StateSelect.UnitDrag;
					}
				}
				break;

			case StateSelect.Entry:
				{
					if(selected == null)
					{	// unit == null
						fsmSelect.nextState = StateSelect.Exit;
					}
					else
					{
						isOutputInventory	= false;
						operationalUnit	= selected;
						fsmSelect.nextState	= StateSelect.Execute;
					}
				}
				break;
			case StateSelect.Execute:
				{
					// switch unit or reselect unit.
					// The PickUnit has logic for left mouse pressed only.
					// Therefore, shop mode could not allow user to switch unit.
					if(!fsmSelect.isStateChange && !isShopMode_UnitSelect && isSelectGesture)
					{
						var oldUnit = selected;
						selected = PickUnit(InputManager.instance.position);
						// Picking the same unit again sets isManualReselected. Picking empty space
						// or another unit falls through to Exit below.
						if(selected != null && selected == oldUnit)
						{
							isManualReselected = true;
						}
					}

					if(selected == null)
					{	// ユニットの選択が外れた.
						fsmSelect.nextState = StateSelect.Exit;
					}
					
					else if(!fsmSelect.isStateChange && selected != operationalUnit)
					{	// ユニットの選択がかわった
						fsmSelect.nextState = StateSelect.Exit;
					}
					
					else if(!fsmSelect.isStateChange)
					{	// ドラッグ開始.
						// A drag moves the unit only when moving is allowed, the unit's master has
						// movable 1, and the drag began on operationalUnit's own collider; any
						// other drag pans the camera.
						if(InputManager.instance.drag)
						{	// ドラッグ開始.
							if( isDisableMoveUnit == false
							&& selected.master.movable == 1
							&& PickTest(operationalUnit.transform, InputManager.instance.startPosition))
							{	// 選択ユニットをドラッグで移動. 
								fsmSelect.nextState = StateSelect.UnitDrag;
							}
							else
							{	// 画面をドラッグ
								fsmSelect.nextState = StateSelect.CameraDrag;
							}
						}
					}				
				}
				break;
			case StateSelect.CameraDrag:
				if(fsmSelect.isStateChanged)
				{
					Vector3	startPosition = InputManager.instance.startPosition;
					Ray ray = Camera.main.ScreenPointToRay(startPosition);
					Vector3 wpos;
					if(IntersectWithPlaneXZ(ray, out wpos, groundLayerMask))
					{
						CameraCtrl.instance.Drag(true, wpos);
					}
				}
				
				if(!fsmSelect.isStateChange)
				{
					if(!InputManager.instance.drag)
					{
						CameraCtrl.instance.Drag(false, Vector3.zero);
						fsmSelect.nextState = StateSelect.Execute;
					}
				}
				break;
			case StateSelect.UnitDrag:
				if(fsmSelect.isStateChanged)
				{
					// Example: a unit at grid (10,4) and a touch start over grid (12,5) give an
					// offset of (-2,-1); when the finger reaches (15,9), the unit is set to
					// (13,8). If the ray misses, the offset stays 0 and the unit lands under the
					// finger.
					pickUnitGridOffset.x = pickUnitGridOffset.z = 0;
					var ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.startPosition);
					Vector3 wpos;
					if(IntersectWithPlaneXZ(ray, out wpos, groundLayerMask))
					{
						var gridpos			= GridUtil.WoldToGrid(wpos);
						pickUnitGridOffset.x	= operationalUnit.viewPosition.grid.x - gridpos.x;
						pickUnitGridOffset.z	= operationalUnit.viewPosition.grid.z - gridpos.z;
					}

					beforeGridPosSE.x	= operationalUnit.viewPosition.grid.x;
					beforeGridPosSE.z	= operationalUnit.viewPosition.grid.z;
					unitDragTimer		= 0.0f;
					
					// 3Dアイコン非表示.
					unitDrag3DIcon = global::BrisanixGameSystemManager.instance.IsShow3DIcons();
					if(unitDrag3DIcon) {
						global::BrisanixGameSystemManager.instance.Hide3DIcons();
					}
				}
			
				if(!InputManager.instance.drag)
				{	// ドラッグ終了
					// Ending the drag returns to Execute without committing the move; the position
					// is applied or reset only when Select exits through ExitSelect.
					fsmSelect.nextState = StateSelect.Execute;
					
					// ３DUI表示.
					if(unitDrag3DIcon) {
						global::BrisanixGameSystemManager.instance.Show3DIcons();
						unitDrag3DIcon = false;
					}
				}
				else
				{	// ドラッグ中.
					if(!fsmSelect.isStateChange)
					{
						// transform position: worldspace.
						// input position: screen space.
						var ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.position);
						Vector3 wpos;
						if(IntersectWithPlaneXZ(ray, out wpos, groundLayerMask))
						{	// ドラッグ中.
								var gridpos	= GridUtil.WoldToGrid(wpos);
								gridpos		+= pickUnitGridOffset;
		
								operationalUnit.SetGridPosition(gridpos.x, gridpos.z);

							beforeGridPosSE.x	= operationalUnit.viewPosition.grid.x;
							beforeGridPosSE.z	= operationalUnit.viewPosition.grid.z;
						}

						// カメラ移動チェック.
						unitDragTimer += Time.deltaTime;
	
						var v_pos = CameraCtrl.instance.GetComponent<Camera>().WorldToViewportPoint(operationalUnit.transform.position);
						// unitDragTimer is reset only when the drag starts. So from 0.5 s on, a
						// unit outside the viewport band x 0.1 to 0.9, y 0.2 to 0.8 pans the
						// camera on every step.
						if(unitDragTimer >= 0.5f) {
							if(v_pos.x < 0.1f || v_pos.x > 0.9f || v_pos.y < 0.2f || v_pos.y > 0.8f) {
								// Steps 0.1 viewport units from the screen center toward the unit.
								// For example, v_pos (0.95, 0.5) gives direction (1, 0), so the
								// camera looks at viewport (0.6, 0.5) at the unit's depth.
								Vector3 panStep = new Vector3(v_pos.x-0.5f, v_pos.y-0.5f, 0.0f).normalized * 0.1f;	// ゆっくり動かしたい為.
								Vector3 p0 = new Vector3(0.5f,0.5f,v_pos.z)+panStep;
								var w_pos = CameraCtrl.instance.GetComponent<Camera>().ViewportToWorldPoint(p0);
		
								CameraCtrl.instance.LookAtInterporate(w_pos, CameraCtrl.instance.GetCameraAngle());
							}
						}
					}
				}
				break;

			case StateSelect.Exit:
				// Exit commits or undoes the move and hands control back to fsm.Execute, but it
				// does not clear selected. If another unit is selected, MainCallback enters Select
				// again with that unit on its next step.
				ExitSelect();
				
				// ショップからの出力だった場合レイアウトを戻す.
				if(isShopMode_UnitSelect && EditRoomSceneManager.isInstanciated) {
					EditRoomSceneManager.instance.ShowRoomEditUI(true);
				}
				isShopMode_UnitSelect = false;

				fsmSelect.Reset();
				fsm.nextState = MainState.Execute;
				break;
			}
		}

		private void ExitSelect()
		{
			if(operationalUnit != null)
			{
				// A position that cannot be placed is always reset to the last fixed position;
				// only Null (no error) keeps the move.
				var placeUnitError = operationalUnit.CanPlaceUnit();
				if(placeUnitError == PlaceUnitError.Null)
				{
					operationalUnit.ApplyPosition();
				}
				else
				{
					// 料理が配置できない場合のメッセージ.
					if(operationalUnit.buildingType != 700) {
						// グリッドが埋まっていないのでメッセージは出さない.
						if(placeUnitError != PlaceUnitError.NotFreeLogicGrid) {
							// Reached only for units whose buildingType is not 700 and for errors
							// other than NotFreeLogicGrid. An error outside the two cases below
							// leaves msg empty.
							string msg = string.Empty;
							switch(placeUnitError)
							{
							case PlaceUnitError.FloorCostOver:
								msg	= LocalizeManager.Get("CastleError_001_002");
								break;
							case PlaceUnitError.StartFloorCantSet:
								msg	= LocalizeManager.Get("CastleError_001_003");
								break;
							}
							DialogManager.MessageDialog dialog = new DialogManager.MessageDialog("Common/BrisanixMessageDialogContainer", msg);
							StartCoroutine(DialogManager.instance.Exec(dialog, 1.0f));
						}
					}

					// The unit is moved back to its last fixed position for every error, whether
					// or not a dialog was shown.
					operationalUnit.ResetPosition();
				}
			}
			// Cleared on both paths, so a later Exit cannot apply or reset this unit again.
			operationalUnit	= null;
		}
	}
}
