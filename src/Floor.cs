/*
 * Builds and maintains one placed floor piece. The static Create loads a prefab for a FloorDesc,
 * with a fallback to the default prefab. It then attaches this component and caches the skin
 * model, outer-wall, torch and gate children. While a floor is dragged, SetPosition moves only the
 * transform and gridX/gridZ, and desc keeps the committed cell. ApplyPosition then either commits
 * the move through FloorManager.Move or snaps back through ResetPosition. UpdateParts recomputes
 * gates, walls and torch from the neighbouring floors. In the edit-floor scene, LateUpdate reads
 * FloorController state each frame to hide overlapped models and refresh parts.
 */
using System;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;

/// <summary>
/// 配置されるフロアパーツオブジェクト
/// </summary>
public class Floor : MonoBehaviour
{
	/// <summary>
	/// Child whose name FloorSkinUtility matches to desc.skin in Create; stays null if no child
	/// matches.
	/// </summary>
	private GameObject goFloorModel = null;
	private GameObject outerWall = null;
	/// <summary>
	/// Indexed by OuterWallPosition (Top=0, Left=1, Right=2, Bottom=3); Create fills these slots
	/// from the RL, FL, RR and FR children respectively.
	/// </summary>
	private GameObject[] outerWalls = new GameObject[4]; 
	private GameObject goHideTorch = null;
	/// <summary>
	/// Slot 0 is the Right gate, shown when a floor exists at gridX+1; slot 1 is the Left gate,
	/// shown when one exists at gridZ+1.
	/// </summary>
	private FloorGate[] compFloorGates = new FloorGate[2];

    private bool selected;
    /// <summary>
    /// Set only when this instance hid its own model, so LateUpdate re-enables only what it
    /// disabled.
    /// </summary>
    private bool isFloorModelHidden;

	public enum OuterWallPosition
	{
		Top,
		Left,
		Right,
		Bottom,
	}

	/// <summary>
	/// グリッド座標X
	/// </summary>
	public int gridX { get; private set; }
	/// <summary>
	/// グリッド座標Z
	/// </summary>
	public int gridZ { get; private set; }

	/// <summary>
	/// 編集モードか否か
	/// </summary>
	public bool isFloorEditMode
	{
		get
		{
			if (BrisanixSceneChangeManager.instance.currentScene == Scene.EditFloor)
			{
				return true;
			}

			return false;
		}
	}

    public System.Action OnSelect;
    public System.Action OnDeselect;

    /// <summary>
    /// フロア情報
    /// </summary>
    public FloorDesc desc = new FloorDesc();

	/// <summary>
	/// フロア移動時の状態管理用
	/// </summary>
	private void LateUpdate()
	{
		// Outside the edit-floor scene, none of the drag handling below runs.
		if (!isFloorEditMode)
		{
			return;
		}

        // A floor being dragged onto this cell hides this floor's model, unless this floor is the
        // dragged one.
        if (FloorController.instance.selected != null)
        {
			//選択されてるブロックだけ表示
		    if (FloorController.instance.selected.gridX == gridX &&
		        FloorController.instance.selected.gridZ == gridZ &&
		        !this.selected)
		    {
				this.goFloorModel.SetActive(false);
		        isFloorModelHidden = true;
		    }
			else
			{
		        // Restores the model once the selected floor has moved off this cell.
		        if(isFloorModelHidden)
		        {
					this.goFloorModel.SetActive(true);
		            isFloorModelHidden = false;
		        }
			}
        }

	    // Restores any hidden model when the selection is cleared.
	    if (FloorController.instance.selected == null)
        {
            // ON TO OFF
            if(isFloorModelHidden)
            {
				this.goFloorModel.SetActive(true);
                isFloorModelHidden = false;
            }
        }

		//移動中の処理
		if (FloorController.instance.isFloorSelectFinished)
		{
			// Recomputes gates, walls and torch from live neighbour data every frame while this
			// flag is set.
			UpdateParts();
		}

		//移動開始処理
		if (FloorController.instance.isFloorSelectStart)
		{
			if (FloorController.instance.selected != null)
			{
			    //ゲートはリアルタイム計算させないため更新から除外
				this.RefreshGate(false, false);

				//強制フェンス表示
				bool[] position = new bool[] {true, true,  true, true };
				// At drag start, the gates are switched off and all four walls are forced on,
				// since neighbours are not yet final.
				SetOuterWalls(position);
			}
			return;
		}
	}

	/// <summary>
	/// GameObjectの生成
	/// </summary>
	public static Floor Create(FloorDesc desc)
	{
		// The parent is chosen by scene: the edit-mode root in the edit-floor scene, otherwise the
		// normal floor root.
		Transform parentDir = null;

		if (GameInfoBrisanix.instance.currentScene == Scene.EditFloor)
		{
			//フロア編集モードでは編集用フロアに配置する
            parentDir = FloorManager.instance.uiDirectory[FloorManager.Directory.EditModeRoot].transform;
		}
		else
		{
			//通常時　HakoniwaScene配下＞Object>Floor＞配置
			parentDir = FloorManager.instance.uiDirectory[FloorManager.Directory.FloorRoot].transform;
		}

		return Create(desc, parentDir);
	}


	/// <summary>
	/// GameObjectの生成
	/// </summary>
	public static Floor Create(FloorDesc desc, Transform parentDir)
	{
		GameObject source = null;
		GameObject self = null;

	    // This writes into the caller's desc object, so the replacement patternID stays on it
	    // after Create returns.
	    if (EditFloorProcess.instance.currentMode == EditFloorMode.Replace &&
	        desc.id == EditFloorProcess.instance.changeFloorID)
	    {
			//フロア差し替えモード差し替え対象がショップの選択フロアだったら差し替える
			desc.patternID = EditFloorProcess.instance.shopItemInfo.floorID;
	    }
        var prefabName = desc.prefabName;
        source = AssetsManager.instance.LoadResourceFromCache<GameObject>(prefabName);
        // Falls back to the default prefab when the named one is not in the cache.
        if (source == null)
        {
            source = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.defaultPrefabName);
        }
        self = GameObject.Instantiate(source) as GameObject;
        self.transform.parent = parentDir;

		// The component is added at runtime, which is why Create assigns its private fields
		// directly.
		Floor compFloor = self.AddComponent<Floor>();
 		self.AddComponent<UnitBlinker>();

		//=======モデルの差し替えを行う=========
		foreach (Transform tran in self.transform)
		{
			//コスチューム変更
			if (FloorSkinUtility.IsFloorSkinModel(desc.skin, tran.name))
			{
				compFloor.goFloorModel = tran.gameObject;
			}
		}

		//フロアを外壁よりも小さくする為,レイヤを外壁よりも下に 
		self.layer = 25;

		//モデルのコライダーに当たらないようにする
		float gridSize = GridUtil.gridSize;
		// With RoomGridSizeX/Z = 19, the trigger is 19·gridSize square and 0.25·gridSize thick;
		// its centre at −0.125·gridSize puts its top face at the floor's local y = 0.
		BoxCollider collider = self.gameObject.AddComponent<BoxCollider>();
		collider.center = new Vector3(0, gridSize * -0.125f, 0f);
		collider.size = new Vector3(FloorConfig.RoomGridSizeX * gridSize, 0.25f * gridSize, FloorConfig.RoomGridSizeZ * gridSize);
		collider.isTrigger = true;

		GameObject hitGameObject = Utility.FindChild(self, "hit");
		hitGameObject.SetActive(false);

		//グリッド座標生成
		compFloor.SetPosition(desc.gridX, desc.gridZ);

		// Assigned after SetPosition, which never reads desc.
		compFloor.desc = desc;

		//============階層内のhide_frakoniwaを非表示にする============
		Transform[] trans = self.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes the root transform and inactive-parent-independent
		// active children it returns.
		for (int i = 0; i < trans.Length; ++i)
		{
			if (trans[i].name.Contains("_hide_hakoniwa"))
			{
				trans[i].gameObject.SetActive(false);
			}
		}

		//============外壁============
		compFloor.outerWall = Utility.FindChild(self, "outerwall_hide");
		// Wall slots follow OuterWallPosition: RL→Top, FL→Left, RR→Right, FR→Bottom.
		compFloor.outerWalls[0] = Utility.FindChild(self, "outerwall_RL_appear");
		compFloor.outerWalls[2] = Utility.FindChild(self, "outerwall_RR_appear");
		compFloor.outerWalls[1] = Utility.FindChild(self, "outerwall_FL_appear");
		compFloor.outerWalls[3] = Utility.FindChild(self, "outerwall_FR_appear");

		//============ハコニワに最初にある松明のハイド============
		compFloor.goHideTorch = Utility.FindChild(self, "torch_F_hide");

		//============材質の切り替え============
		FloorSkinUtility.SetupFloorMaterial(self, desc.skin, desc.patternID);

		//============外壁============
		bool[] position = new bool[] { true, true, true, true	};
		// Every wall starts visible; a later UpdateParts narrows them to the open sides.
		compFloor.SetOuterWalls(position);

		//============連絡通路============
		compFloor.compFloorGates[0] = FloorGate.Create(compFloor.gameObject, compFloor.desc, FloorGate.Direction.Right);
		compFloor.compFloorGates[1] = FloorGate.Create(compFloor.gameObject, compFloor.desc, FloorGate.Direction.Left);
		// Both gates start hidden until neighbours are evaluated.
		compFloor.RefreshGate(false, false);

		return compFloor;
	}

    /// <summary>
    /// OnSelect fires only on the unselected-to-selected transition, whereas Deselect fires
    /// OnDeselect every time.
    /// </summary>
    public void Select()
    {
        if (!selected)
        {
            selected = true;

            if (OnSelect != null)
            {
                OnSelect();
            }
        }
    }

    public void Deselect()
    {
        selected = false;

        if (OnDeselect != null)
        {
            OnDeselect();
        }
    }

	/// <summary>
	/// 位置座標を設定する
	/// </summary>
	public bool SetPosition(int x, int z)
	{
		//座標と上下左右の判定
		this.transform.position = FloorGridUtil.GetWorldPosition(x, z);

		//コントローラーと連動させるためにグリッド情報保存
		this.gridX = x;
		this.gridZ = z;

		// Always returns true; desc still holds the committed cell, so ResetPosition can return to
		// it.
		return true;
	}

	/// <summary>
	/// 絶対に置きたいとき(移動処理使わない)
	/// </summary>
	public void SetFixedPosition(int x, int z)
	{
		//座標と上下左右の判定
		this.transform.position = FloorGridUtil.GetWorldPosition(x, z);

		//コントローラーと連動させるためにグリッド情報保存
		this.gridX = x;
		// Unlike SetPosition, this also writes desc, committing the cell without going through
		// FloorManager.Move.
		this.gridZ = z;

		//登録
		desc.gridX = this.gridX;
		desc.gridZ = this.gridZ;
	}

	/// <summary>
	/// 変更された位置座標を適用する
	/// </summary>
	public bool ApplyPosition()
	{
		// An unmoved floor only refreshes its parts.
		if (desc.gridX == gridX && desc.gridZ == gridZ)
		{
			UpdateParts();
			return true;
		}

        // Example: desc at (1,2) dragged to (2,2) calls Move(desc,1,2,2,2); on success, desc
        // becomes (2,2).
        if (FloorManager.instance.Move(desc, desc.gridX, desc.gridZ, gridX, gridZ))
		{
			desc.gridX = gridX;
			desc.gridZ = gridZ;
			UpdateParts();
			return true;
		}

		// A rejected move snaps the transform back to desc's cell.
		ResetPosition();
		return false;
	}

	/// <summary>
	/// 位置座標を元に戻す
	/// </summary>
	public void ResetPosition()
	{
		SetPosition(desc.gridX, desc.gridZ);
	}

	/// <summary>
	/// ゲートと外壁と松明をまとめて更新する(存在しているものを正とする)
	/// </summary>
	public void UpdateParts(List<FloorDesc> targetMap = null)
	{
		// Each refresh reads targetMap when one is supplied; null lets the helpers use their
		// default data.
		RefreshGate(targetMap);
		RefreshOuterWalls(targetMap);
		RefreshTorch(targetMap);
	}

	/// <summary>
	/// ゲートを更新する（強制的に表示）
	/// </summary>
	public void RefreshGate(bool? showGateX, bool? showGateZ)
	{
		// A null argument leaves that gate's active state unchanged.
		if (showGateX != null && compFloorGates[0] != null)
		{
			compFloorGates[0].gameObject.SetActive(showGateX.GetValueOrDefault());
		}
		if (showGateZ != null && compFloorGates[1] != null)
		{
			compFloorGates[1].gameObject.SetActive(showGateZ.GetValueOrDefault());
		}
	}

	public void RefreshGate(List<FloorDesc> targetMap = null)
	{
		// A floor ID of 0 means the neighbouring cell is empty.
		compFloorGates[0].gameObject.SetActive(FloorGridUtil.GetFloorID(gridX + 1, gridZ, targetMap) != 0);
		compFloorGates[1].gameObject.SetActive(FloorGridUtil.GetFloorID(gridX, gridZ + 1, targetMap) != 0);
	}

	/// <summary>
	/// 外壁を更新する
	/// </summary>
	public void RefreshOuterWalls(List<FloorDesc> targetMap = null)
	{
		var outerWallPosition = new bool[4];
		// A missing neighbour at gridX−1 shows Bottom, at gridX+1 Top, at gridZ−1 Right, and at
		// gridZ+1 Left. Example: at (0,0) with only (1,0) occupied, Top is hidden and the other
		// three walls are shown.
		if (FloorDataHelper.FindFloorDesc(GridType.Floor, gridX - 1, gridZ, targetMap) == null)
		{
			outerWallPosition[(int)OuterWallPosition.Bottom] = true;
		}
 
		if (FloorDataHelper.FindFloorDesc(GridType.Floor, gridX + 1, gridZ, targetMap) == null)
		{
			outerWallPosition[(int)OuterWallPosition.Top] = true;
		}
		if (FloorDataHelper.FindFloorDesc(GridType.Floor, gridX, gridZ - 1, targetMap) == null)
		{
			outerWallPosition[(int)OuterWallPosition.Right] = true;
		}

		if (FloorDataHelper.FindFloorDesc(GridType.Floor, gridX, gridZ + 1, targetMap) == null)
		{
			outerWallPosition[(int)OuterWallPosition.Left] = true;
		}

		SetOuterWalls(outerWallPosition);
	}

	/// <summary>
	/// 外壁を各方向位置指定して表示非表示を指定する
	/// </summary>
	public void SetOuterWalls(bool[] position)
	{
		// position must have at least four entries, in OuterWallPosition order.
		for (int i = 0; i < outerWalls.Length; i++)
		{
			if (outerWalls[i] != null)
			{
				outerWalls[i].SetActive(position[i]);
			}
		}
	}

	/// <summary>
	/// 松明の表示/非表示を切り替える
	/// </summary>
	public void RefreshTorch(List<FloorDesc> targetMap = null)
	{
		// The torch is hidden only when all three cells (x−1,z), (x−1,z+1) and (x,z+1) hold
		// floors. Example: at (2,2), these are (1,2), (1,3) and (2,3).
		var id = FloorGridUtil.GetFloorID(gridX - 1, gridZ, null);
		var leftOrTopId = FloorGridUtil.GetFloorID(gridX - 1, gridZ + 1, null);
		var topId = FloorGridUtil.GetFloorID(gridX, gridZ + 1, null);
		if (id != 0 && leftOrTopId != 0 && topId != 0)
		{
			RefreshTorch(false);
		}
		else
		{
			RefreshTorch(true);
		}
	}

	public void RefreshTorch(bool isShow)
	{
		if(goHideTorch != null)
		{
			//ダンジョンたちの穴皮と古びた回廊はなぜか見えてはならない
			if (desc.patternID == 1 || desc.patternID == 2 || desc.patternID == 3)
			{
				goHideTorch.SetActive(true);
			}
			else
			{
				goHideTorch.SetActive(isShow);
			}
		}
	}
}
