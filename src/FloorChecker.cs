/*
 * Static rules for floor editing. Capacity comes from a master-data row keyed by a unit's max
 * level. Other checks cover whether a floor may be replaced and whether the selected floor may be
 * placed. Connectivity is checked by a recursive flood fill that starts at the boss floor on a
 * FloorGridSizeX × FloorGridSizeZ map, which ConnectInfo builds from floor descs. The
 * parameterless IsAllFloorConnected first overlays the dragged floor's tentative cell onto that
 * map. CanSave is simply that connectivity result.
 */
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

/// <summary>
/// フロア編集の配置できるかどうか等のチェック
/// </summary>
public class FloorChecker
{
    /// <summary>
    /// 現在のフロア数
    /// </summary>
    static public int currentFloorNum
    {
        get
        {
            // Counts every floor desc currently held by FloorDataHelper.
            return FloorDataHelper.GetAlllFloorDesc().Count;
        }
    }

    /// <summary>
    /// 現在配置できるフロアの最大数
    /// </summary>
    static public int currentBuildableMaxNum
    {
        get
        {
            // Looks up the row whose townhall_lv equals this max level; with no matching row, the
            // limit is 1.
            var townhallLv = Singleton<LogicUnitUtility>.instance.GetMaxLevel(100001);
			var maxnum = WorkerMasterData.instance.floorMaster.maxnums.Find(nums => nums.townhall_lv == townhallLv);
			return maxnum != null ? maxnum.maxnum : 1;
        }
    }

	/// <summary>
	/// 配置可能なフロア数の上限
	/// </summary>
	/// <returns>If Get <c>true</c> can build new floor; otherwise, <c>false</c>.</returns>
    static public bool canBuildNewFloor
    {
        get
        {
            // Example: 3 floors against a limit of 4 gives true; 4 floors gives false.
            return currentFloorNum >= currentBuildableMaxNum ? false : true;
        }
    }

	/// <summary>
	/// 編集モードか否か
	/// </summary>
	public static bool isFloorEditMode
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

    /// <summary>
    /// 現在のフロアが完成か否かの判定
    /// </summary>
    /// <returns>If Get <c>true</c> can build new floor; otherwise, <c>false</c>.</returns>
    static public bool isFloorCap
    {
        get
        {
			// True only when this unit is at max level and the floor limit has been reached.
			var tHall = LogicUnitDataHelper.Find(BrisanixUnitTypes.BrisanixStone);
            if (!tHall.isMaxLv)
            {
                return false;
            }

            return canBuildNewFloor ? false : true;
        }
    }

	/// <summary>
	/// 差し替え可能かどうか
	/// </summary>
	/// <returns><c>true</c>, if replaceable was ised, <c>false</c> otherwise.</returns>
	/// <param name="floorID">Floor I.</param>
	public static bool IsReplaceable(int floorID)
	{
		FloorDesc targetFloorDesc = FloorDataHelper.GetFloorDesc(floorID);

		if (FloorGridUtil.ExistsTombOnFloor(targetFloorDesc.id)||		//フロアに墓が乗っている
		   	FloorGridUtil.ExistsObstaclesOnFloor(targetFloorDesc.id) ||//障害物が乗っている時
		   	targetFloorDesc.id == 1 ||//ボスフロア
		   	targetFloorDesc.id == 2)//空きフロア
		{
			//差し替え不可
			return false;
		}
		return true;
	}

	/// <summary>
	/// フロア編集モードからキャンセルして良いかどうか(Ok . Cancel押せるかどうか)
	/// </summary>
	/// <returns><c>true</c>, if save was caned, <c>false</c> otherwise.</returns>
	public static bool CanSave()
	{
		return IsAllFloorConnected();
	}

    /// <summary>
    /// 最後に配置したフロアを配置できるかどうか
    /// </summary>
    static public bool CanPlaceNewFloor()
    {
        // Requires a selection, an empty cell inside the grid, and at least one occupied
        // orthogonal neighbour. Example: at (2,2), if (2,3), (2,1), (3,2) and (1,2) are all empty,
        // it returns false.
        var selectedObject = FloorController.instance.selected;
        if (selectedObject == null) { return false; }

        //直下フロアを持っているかどうか
        if (!FloorGridUtil.IsEmptyGrid(selectedObject.gridX, selectedObject.gridZ)) { return false; }

        //土地内の最大数に収まっているかどうか
        if(!FloorGridUtil.IsInsideGrid(selectedObject.gridX, selectedObject.gridZ)) { return false; }

        //直上フロアを持っているかどうか
        if (FloorGridUtil.IsEmptyGrid(selectedObject.gridX, selectedObject.gridZ + 1, true) &&
            FloorGridUtil.IsEmptyGrid(selectedObject.gridX, selectedObject.gridZ - 1, true) &&
            FloorGridUtil.IsEmptyGrid(selectedObject.gridX + 1, selectedObject.gridZ, true) &&
            FloorGridUtil.IsEmptyGrid(selectedObject.gridX - 1, selectedObject.gridZ, true))
        {
            return false;
        }

		return true;
    }

    /// <summary>
    /// 当たり判定情報
    /// </summary>
    class ConnectInfo
    {
        public int connectCount = 0;
        /// <summary>
        /// A floorID of 0 marks an empty cell; isAlreadyCounted is the flood-fill visited flag.
        /// </summary>
        public ConnectMapInfo[,] checkMap = new ConnectMapInfo[FloorConfig.FloorGridSizeX,FloorConfig.FloorGridSizeZ];
		List<FloorDesc> targetMap;
        /// <summary>
        /// コンストラクタ
        /// </summary>
		public ConnectInfo(List<FloorDesc> targetMap = null)
        {
            //チェックマップの初期化
            for (int x = 0; x < checkMap.GetLength(0); ++x)
            {
                for (int y = 0; y < checkMap.GetLength(1); ++y)
                {
                    checkMap[x, y] = new ConnectMapInfo();
                }
            }

			List<FloorDesc> floorInfoList = targetMap ?? FloorDataHelper.GetAlllFloorDesc();

	        foreach (var desc in floorInfoList)
            {
                // Desc coordinates index the array directly, so they must lie within 0..4 on each
                // axis.
                checkMap[desc.gridX, desc.gridZ].floorID = desc.id;
            }
			// Kept for GetBossGrid; null makes the boss lookup use the global data.
			this.targetMap = targetMap;
        }

        /// <summary>
        /// ボスフロアのグリッド位置を取得する
        /// </summary>
        public GridVector2 GetBossGrid()
        {
			GridVector2 boss;
			boss = new GridVector2();

			FloorDesc bossFloor = FloorDataHelper.FindFloorDesc(FloorPatternType.Boss, targetMap);
            // If no cell carries the boss ID, the default GridVector2 value is returned.
            for (int x = 0; x < checkMap.GetLength(0); ++x)
            {
                for (int y = 0; y < checkMap.GetLength(1); ++y)
                {
                    if (checkMap[x,y].floorID == bossFloor.id)
                    {
                        boss.x = x;
                        boss.z = y;
                        break;
                    }
                }
            }
            return boss;
        }
    }

    /// <summary>
    /// フロアグリッドの情報
    /// </summary>
    class ConnectMapInfo
    {
        public int floorID;
        public bool isAlreadyCounted;
    }

    /// <summary>
    /// 接続情報をチックする
    /// </summary>
    static private void CheckConnection(ref ConnectInfo info, int x, int z)
    {
        // Together with Check, this forms a recursive depth-first fill; each newly reached
        // occupied cell is counted once.
        Check(ref info, x, z + 1);//縦
        Check(ref info, x, z - 1);//縦
        Check(ref info, x + 1, z);//右
        Check(ref info, x - 1, z);//左
    }

    /// <summary>
    /// 接続情報をチックする
    /// </summary>
    static private void Check(ref ConnectInfo info, int floorGridX, int floorGridZ)
    {
        // The bounds test comes first, so out-of-range neighbours never index checkMap.
        if (FloorGridUtil.IsInsideGrid(floorGridX, floorGridZ)
            && !info.checkMap[floorGridX, floorGridZ].isAlreadyCounted
            && info.checkMap[floorGridX, floorGridZ].floorID != 0)
        {
            info.checkMap[floorGridX, floorGridZ].isAlreadyCounted = true;
            info.connectCount += 1;
            CheckConnection(ref info, floorGridX, floorGridZ);
        }
    }

    /// <summary>
    /// 全てのフロアが繋がっているかどうかをチェックする
    /// </summary>
    /// <returns></returns>
    static public bool IsAllFloorConnected()
    {
        //現在のフロア情報チェックマップ生成
		ConnectInfo info = new ConnectInfo();

		//フロア編集中以降にレイアウト確定で完成度のチェック
		if (FloorController.instance.selected != null)
	    {
		    //移動中のフロア情報を現在の情報に変換する
			if(EditFloorProcess.instance.currentMode == EditFloorMode.Edit || EditFloorProcess.instance.isTutorialEditFloorMode)
			{
				//現在のFloorPieceの再配置位置を取得
				FloorDesc prevFloor = FloorDataHelper.GetFloorDesc(FloorController.instance.selected.desc.id);
				var prevX = prevFloor.gridX;
				var prevZ = prevFloor.gridZ;
				//移動していない場合は何もしない
				if (FloorController.instance.selected.gridX == prevX && FloorController.instance.selected.gridZ == prevZ)
				{
				}
				//移動している場合はチェックマップを現在の情報に変換
				else if (FloorGridUtil.IsEmptyGrid(FloorController.instance.selected.gridX, FloorController.instance.selected.gridZ))
				{
					// Example: selected desc committed at (1,1) and dragged to an empty (3,1)
					// gives checkMap[3,1] = id and checkMap[1,1] = 0.
					info.checkMap[FloorController.instance.selected.gridX, FloorController.instance.selected.gridZ].floorID
						= FloorController.instance.selected.desc.id;
					info.checkMap[prevX, prevZ].floorID = 0;
				}
				//グリッド外に移動している場合は確定不可
				else
				{
					return false;
				}
			}
	    }

        // The fill starts from the boss cell's neighbours, and the boss cell is counted when a
        // neighbour reaches back to it.
        GridVector2 bossGrid = info.GetBossGrid();

        //接続チェック開始
        CheckConnection(ref info, bossGrid.x, bossGrid.z);

        //全てをカウントしていなかったら繋がっていないフロアがある
        var currentFloorCount = currentFloorNum;
        // Compares against the global floor count, not the number of occupied cells in the map.
        if (info.connectCount < currentFloorCount)
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// フロアが繋がっているかどうかをチェックする(targetMap あり)
	/// </summary>
	/// <returns><c>true</c>, if all floor connected was ised, <c>false</c> otherwise.</returns>
	/// <param name="targetMap">Target map.</param>
	static public bool IsAllFloorConnected(List<FloorDesc> targetMap)
	{
		//現在のフロア情報チェックマップ生成
		ConnectInfo info = new ConnectInfo(targetMap);

		// Compares against targetMap.Count, so targetMap must be non-null in this overload.
		GridVector2 bossGrid = info.GetBossGrid();

		//接続チェック開始
		CheckConnection(ref info, bossGrid.x, bossGrid.z);

		//全てをカウントしていなかったら繋がっていないフロアがある
		if (info.connectCount < targetMap.Count)
		{
			return false;
		}

		return true;
	}
}
