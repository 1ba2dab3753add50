/*
 * Drives floor selection and dragging in the map editor from per-frame input through two state
 * machines. The main machine idles in Execute. A tap or long press there picks a floor and enters
 * Select, and a drag pans the camera for as long as it lasts. Inside Select, a sub-machine
 * captures the chosen floor, then starts a floor drag if the drag began on that floor and a camera
 * drag otherwise. On Exit it commits the floor's new cell or snaps it back, then returns the main
 * machine to Execute. The selected property keeps DevelopFloor Select and Deselect calls paired
 * with the current choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// 開発用フロアコントローラ
/// </summary>
namespace TALDAREN
{
	public class DevelopFloorController : SingletonMonoBehaviour<DevelopFloorController>
	{
		//----------------------------------------------------------------

		//--------------------

		//基本制御状態
		public enum MainState
		{
			Entry,	  // 初期化
			Execute,  // 通常操作状態
			Select,   // 選択状態
			CameraDrag, //カメラドラッグ
		}

		public YmFsm<MainState> fsm = new YmFsm<MainState>();


		//選択状態のサブ状態
		public enum StateSelect
		{
			Entry,	  // 初期化
			Execute,  // 通常操作状態
			UnitDrag, //ユニットドラッグ中
			CameraDrag, //カメラドラッグ
			Exit, //この画面を抜けます
		}

		/// <summary>
		/// Sub-state of MainState.Select; it is advanced only from SelectCallback and reset to
		/// Entry on Exit or by SetLockMode.
		/// </summary>
		private SimpleFsm<StateSelect> fsmSelect = new SimpleFsm<StateSelect>(StateSelect.Entry);
		private GridVector2 beforeGridPosSE = new GridVector2();
		private GridVector2 startGridPos = new GridVector2();

		//選択しているフロア
		private DevelopFloor		m_selected =    null;			// クリックkで選択したユニット
		public DevelopFloor			selected
		{
			get{return m_selected;}
			set{
					// Assigning the same floor again does nothing, so OnSelect and OnDeselect are
					// not repeated; assigning null clears the selection after deselecting the old
					// floor.
					if(m_selected != value){
						if(m_selected != null){
							m_selected.Deselect();
						}
						m_selected = value;
						if(m_selected != null){
							m_selected.Select();
						}
					}
				}
		}

		//ユニット選択中 操作対象のユニット
		private DevelopFloor operationalUnit = null;

		private GridVector2 beforePos =new GridVector2();


		public bool isFloorSelectFinished = false;
		/// <summary>
		/// Set by SetLockMode and cleared on Exit; while it is set, taps in the select state do not
		/// change the selection.
		/// </summary>
		private bool isShopMode_UnitSelect = false;
		public bool isDisabel = false;
		//----------------------------------------------------------------
		//掴んだユニットのオフセット
		private GridVector2 pickUnitGridOffset = new GridVector2();
		//----------------------------------------------------------------
		//Raycast Layer
		private int groundLayerMask = 0;
		private int floorLayerMask = 0;
		//----------------------------------------------------------------
		//C:U
		void Start()
		{
			RegisterState();
			groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
			floorLayerMask = 1 << LayerMask.NameToLayer("Floor");
		}
		//----------------------------------------------------------------
		//C:U
		void Update()
		{
			fsm.Update();
		}
		//共通処理
		//----------------------------------------------------------------
		//選択するユニットを設定.
		public void SetSelected(GameObject gameObject)
		{
			DevelopFloor unit = gameObject.GetComponent<DevelopFloor>();
			if (unit != null) {
				selected = unit;
			}
		}
		//----------------------------------------------------------------
		//M:引数の座標からユニットを選択.
		//ユニットをタッチしていなければ null.
		private DevelopFloor PickUnit(Vector3 position)
		{
			DevelopFloor developFloor = null;
			if (isDisabel) {
				return null;
			}
			
			Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(position);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, floorLayerMask))
			{
				DevelopFloor tempDevelopFloor = null;
				// The hit collider may sit on a child, so the loop climbs parents until one
				// carries DevelopFloor or the root is passed; a miss returns null.
				for (Transform tran = hit.collider.transform; tempDevelopFloor == null && tran != null; tran = tran.parent)
				{
					tempDevelopFloor = tran.GetComponent<DevelopFloor>();
				}
				developFloor = tempDevelopFloor;
			}
			return developFloor;
		}

		//指定したユニットを操作対象とする
		private bool PickTest(Transform parentTransform, Vector3 screenPosition)
		{
			bool isPicking = false;
			Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(screenPosition);
			RaycastHit hit;

			Collider[] cols = parentTransform.GetComponentsInChildren<Collider>();
			foreach (Collider col  in cols)
			{
				// Every collider under the floor is tested directly, so the result does not depend
				// on layers or on what lies in front.
				if (col.Raycast(ray, out hit, float.PositiveInfinity))
				{
					isPicking = true;
					break;
				}
			}

			return isPicking;
		}
		//----------------------------------------------------------------
		//UIにヒットしているか
		public static bool IsUGUIHit(Vector3 _scrPos)
		{
		        // Set up the new Pointer Event
		        PointerEventData pointerData = new PointerEventData(EventSystem.current);
		        // Set the Pointer Event Position to that of the mouse position
		        pointerData.position = _scrPos;
		        // Create a list of Raycast Results
		        List<RaycastResult> results = new List<RaycastResult>();
		        // Raycast using the Graphics Raycaster and mouse click position
		        EventSystem.current.RaycastAll(pointerData, results);

		        //UIにあたり判定がある時.
		        if(results.Count > 0){
		        	return true;
		        	}
					return false;
		}

		public MainState currentState
		{
			get
			{
				return fsm.currentState;
			}
		}

		private void RegisterState()
		{
			fsm.RegisterState(MainState.Entry, this.EntryCallback);
			fsm.RegisterState(MainState.Execute, this.MainCallback);
			fsm.RegisterState(MainState.Select, this.SelectCallback);
			fsm.RegisterState(MainState.CameraDrag, this.CameraDragCallback);
		}
		//----------------------------------------------------------------
		//選択者終了判定用.
		private bool isSelectGesture
		{
			get
			{
				return InputManager.instance.touchUp || InputManager.instance.longTouch;
			}
		}
		//----------------------------------------------------------------
		//選択操作開始.
		public bool isFloorSelectStart
		{
			get
			{
				if (currentState == MainState.Select && fsm.isStateChanged)
					return true;
				return false;
			}
		}

		//----------------------------------------------------------------
		//ユニットの移動座標取得用
		//layerMaskが指定されていたら,あたり判定取得
		//layerMaskが指定されていなかったら平面とヒット判定.
		private bool IntersectWithPlaneXZ(Ray ray, out Vector3 pos, int? layerMask)
		{
			bool result;
			RaycastHit hit;
			if(layerMask != null)
				result = Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask.Value);
			else
				result = Physics.Raycast(ray, out hit, float.PositiveInfinity);

			// When the raycast misses, the point falls back to the intersection with the
			// horizontal plane at y = 0, and the result is whatever that intersection reports.
			if (result)
				pos = hit.point;
			else			
				result = MathUtility.LinePlaneIntersection(out pos
						, ray.origin, ray.direction, Vector3.up, Vector3.zero);
			return result;
		}
		//----------------------------------------------------------------
		// ロック操作(外部からのアクセス)
		public bool SetLockMode()
		{
			bool success = false;
			if (selected)
			{
				isShopMode_UnitSelect = true;
				// SetLockMode needs a current selection. It forces the Select state and, when
				// isStateChange is not set, restarts the sub-machine at Entry so the floor is
				// captured afresh.
				fsm.nextState = MainState.Select;
				if( !fsm.isStateChange )
					fsmSelect.Reset();
				success = true;
			}
			return success;
		}
		//----------------------------------------------------------------
		//いかなる状態からでも選択を終了させます.
		public void RequestExit()
		{
			// Takes effect only when SelectCallback next runs, so only while the main machine is
			// in Select; Exit then commits or resets the dragged floor.
			fsmSelect.nextState = StateSelect.Exit;
		}
		//----------------------------------------------------------------
		//C:外部操作用UI
		//----------------------------------------------------
		//Entry
		private void EntryCallback()
		{
			fsm.nextState = MainState.Execute;
		}
		//----------------------------------------------------
		//Main
		private void MainCallback()
		{
			isFloorSelectFinished = false;

			// A tap on empty ground sets selected to null, deselecting any floor.
			if (isSelectGesture)
				selected = PickUnit(InputManager.instance.position);

			//フロアを掴んだ時
			if (selected)
				fsm.nextState = MainState.Select;
			//カメラ操作
			if (!fsm.isStateChange && InputManager.instance.drag)
			{
				fsm.nextState = MainState.CameraDrag;
			}
		}
		//------------------------
		//Camera Drag
		void CameraDragCallback()
		{
			if (fsm.isStateChanged)
			{
				// The pan is anchored at the ground point under where the touch started, not under
				// its current position.
				Vector3 startPos = InputManager.instance.startPosition;
				Ray ray = Camera.main.ScreenPointToRay(startPos);
				Vector3 worldPos;
				if (IntersectWithPlaneXZ(ray, out worldPos, groundLayerMask))
				{
					CameraCtrl.instance.Drag(true, worldPos);
				}
			}
			// Releasing ends the pan and hands control back to Execute.
			if (!fsm.isStateChange && !InputManager.instance.drag)
			{
				CameraCtrl.instance.Drag(false, Vector3.zero);
				fsm.nextState = MainState.Execute;
			}
		}
		//--------------------
		//外部操作 やめさせる為.
		public bool isShopMode
		{
			get{
				return isShopMode_UnitSelect;
			}
		}
		//----------------------------------------------------
		//Select Callback

		void SelectCallback()
		{
			if(isDisabel){
				return;}
			
			fsmSelect.Update();
			switch (fsmSelect.currentState)
			{
			case StateSelect.Entry:
				isFloorSelectFinished = false;
				if (selected == null)
				{
					fsmSelect.nextState = StateSelect.Exit;
					break;
				}


				// The floor captured here stays the drag target for the whole session, even if
				// selected changes later.
				operationalUnit = selected;
				
				startGridPos.x = operationalUnit.gridX;
				startGridPos.z = operationalUnit.gridZ;
				fsmSelect.nextState = StateSelect.Execute;
				break;
			case StateSelect.Execute:
				isFloorSelectFinished = false;
				//次の選択先を取得.
				if (!fsmSelect.isStateChange) {
					if(!isShopMode && isSelectGesture)
						selected = PickUnit(InputManager.instance.position);
				}

				//文字以外を選択,あるいは選択の解除
				if (selected == null)
				{
					fsmSelect.nextState = StateSelect.Exit;
					break;
				}
				//違うやつを選ぼうとする
				if ( !fsmSelect.isStateChange && selected != operationalUnit )
				{
					fsmSelect.nextState = StateSelect.Exit;
				}
				//ドラッグ開始
				else if (!fsmSelect.isStateChange && InputManager.instance.drag)
				{
					// A drag that begins on the operated floor moves the floor; one that starts
					// elsewhere pans the camera.
					if (PickTest(operationalUnit.transform, InputManager.instance.startPosition))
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
					Vector3 startPos = InputManager.instance.startPosition;
					Ray ray = Camera.main.ScreenPointToRay(startPos);
					Vector3 worldPos;
					if (IntersectWithPlaneXZ(ray, out worldPos, groundLayerMask))
					{
						CameraCtrl.instance.Drag(true, worldPos);
					}
				}
				if (!fsmSelect.isStateChange && !InputManager.instance.drag)
				{
					CameraCtrl.instance.Drag(false, Vector3.zero);
					fsmSelect.nextState = StateSelect.Execute;
				}
				break;

			case StateSelect.UnitDrag:
				//ドラッグ開始
				if (fsmSelect.isStateChanged)
				{
					// The offset is the floor cell minus the grabbed cell, so the floor keeps its
					// place relative to the finger; a floor at (2,3) grabbed at (1,1) gives an
					// offset of (1,2). If the start ray finds no point, the offset stays zero.
					pickUnitGridOffset.x = pickUnitGridOffset.z = 0;
					Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.startPosition);
					Vector3 worldPos;
					if (IntersectWithPlaneXZ(ray, out worldPos, groundLayerMask))
					{
						GridVector2 g = FloorGridUtil.WoldToGrid(worldPos);
						//掴んだ所のオフセット
						pickUnitGridOffset.x = operationalUnit.gridX - g.x;
						pickUnitGridOffset.z = operationalUnit.gridZ - g.z;
					}

					beforeGridPosSE.x = operationalUnit.gridX;
					beforeGridPosSE.z = operationalUnit.gridZ;
					//初期の座標記録
					startGridPos.x = operationalUnit.gridX;
					startGridPos.z = operationalUnit.gridZ;

				}
				//離した時
				if (!InputManager.instance.drag)
				{
					fsmSelect.nextState = StateSelect.Execute;
				}
				else if (!fsmSelect.isStateChange)
				{
					Ray ray = CameraCtrl.instance.GetComponent<Camera>().ScreenPointToRay(InputManager.instance.position);
					Vector3 worldPos;
					if (IntersectWithPlaneXZ(ray, out worldPos, groundLayerMask))
					{
						GridVector2 g = FloorGridUtil.WoldToGrid(worldPos);
						g += pickUnitGridOffset;

						// Clamps the target to cells 0 to 4 on each axis; continuing the example,
						// a pointer cell of (3,3) plus (1,2) gives (4,5), which clamps to (4,4).
						if ( g.x < 0 ) g.x = 0;
						if (g.x >= 5) g.x = 4;
						if ( g.z < 0 ) g.z = 0;
						if (g.z >= 5) g.z = 4;

						//ユニットの座標移動
						operationalUnit.SetPosition(g.x, g.z);

						beforeGridPosSE.x = operationalUnit.gridX;
						beforeGridPosSE.z = operationalUnit.gridZ;
					}
				}
				break;

			case StateSelect.Exit:
				if (operationalUnit != null)
				{
					// An occupied target cell sends the floor back to its committed desc cell;
					// ApplyPosition also repeats the emptiness check itself.
					if (FloorGridUtil.IsEmptyGrid(operationalUnit.gridX, operationalUnit.gridZ, false, TALDAREN.SingletonMonoBehaviour<DevelopEditMapController>.instance.editFlooMap))
					{
						operationalUnit.ApplyPosition();
					}
					else
					{
						operationalUnit.ResetPosition();
					}
				}
				operationalUnit = null;
				isShopMode_UnitSelect = false;
				fsmSelect.Reset();
				if (selected == null)
					isFloorSelectFinished = true;
				fsm.nextState = MainState.Execute;
				break;
			default:
				break;
			}
		}
		//----------------------------------------------------
	}
}
