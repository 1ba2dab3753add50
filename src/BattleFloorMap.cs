/*
 * Builds the battle rooms and answers which room a position lies in. Initialize must come before
 * Setup: it sizes floorMapping and empties both dictionaries. Setup places one prefab per room,
 * records its doors, enters the room in floorMapping one cell in from the edge, and gives it an
 * empty cell grid. It then shows only the doors that have a room beyond them. BuildWall,
 * SetupTorch and SetupHideObjects read floorMapping to switch child objects on or off.
 * SetupFloorGrid marks the cells that facilities occupy.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;

/// <summary>
/// バトルの部屋の配置: 部屋を並べ、扉・外壁・松明を付け、部屋ごとのマスの埋まり具合を持つ
/// </summary>
public class BattleFloorMap : MonoBehaviour
{
	// 部屋 ID → 部屋
	public Dictionary<int, BattleFloorInfo> battleFloorInfo = new Dictionary<int, BattleFloorInfo>();
	// [部屋の x + 1, 部屋の z + 1] → 部屋 ID (周りに 1 マスの空きを持つ)
	public int?[,] floorMapping;
	// 部屋 ID の文字列 → [z, x] のマスの状態 (0 で空き)
	public Dictionary<string, int[,]> floorGrid = new Dictionary<string, int[,]>();
	// プレイヤーの出現位置 (最初の部屋の中心)
	public Vector3 spawnPosition;
	// 開始時のカメラの、出現位置からの位置
	public Vector3 cameraOffset = new Vector3(0f, 20f, -20f);

	public void Initialize(int width, int height)
	{
		floorMapping = new int?[width, height];
		battleFloorInfo.Clear();
		floorGrid.Clear();
	}

	/// <summary>
	/// 部屋を並べる
	/// </summary>
	public void Setup(List<TALDAREN.Network.CommonResponse.SubDescription.Floor> floor_list)
	{
		bool first = true;
		foreach (TALDAREN.Network.CommonResponse.SubDescription.Floor floor in floor_list)
		{
			BattleFloorInfo info = new BattleFloorInfo();
			info.floorID = floor.user_floor_id;
			info.gridX = floor.x;
			info.gridZ = floor.z;
			Vector3 center = FloorGridUtil.GetWorldPosition(floor.x, floor.z);
			// Steps back from the centre by half the floor object's width on X and half its height
			// on Z.
			info.pos = center - new Vector3(FloorConfig.GetFloorObjectWidth() * 0.5f, 0f, FloorConfig.GetFloorObjectHeight() * 0.5f);

			FloorDesc desc = new FloorDesc();
			desc.id = floor.user_floor_id;
			desc.patternID = floor.mst_floor_id;
			desc.gridX = floor.x;
			desc.gridZ = floor.z;
			// If the pattern's prefab fails to load, the default prefab is used. If neither loads,
			// the room is still registered but has no object or doors.
			GameObject source = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.prefabName);
			if (source == null)
			{
				source = AssetsManager.instance.LoadResourceFromCache<GameObject>(desc.defaultPrefabName);
			}
			if (source != null)
			{
				info.obj = Instantiate(source, center, Quaternion.identity) as GameObject;
				info.obj.transform.parent = transform;
				FloorGate right = FloorGate.Create(info.obj, desc, FloorGate.Direction.Right);
				FloorGate left = FloorGate.Create(info.obj, desc, FloorGate.Direction.Left);
				SetDoor(info.rDoor, right);
				SetDoor(info.lDoor, left);
			}

			battleFloorInfo[info.floorID] = info;
			// Each grid is indexed [Z, X] under the room ID as a string, and UpdateFloorGrid reads
			// it the same way.
			floorGrid[info.floorID.ToString()] = new int[FloorConfig.FloorObjectSizeZ, FloorConfig.FloorObjectSizeX];
			// A room outside the mapping's bounds is left out of it, so lookups by position never
			// find that room.
			if (InMapping(floor.x + 1, floor.z + 1))
			{
				floorMapping[floor.x + 1, floor.z + 1] = info.floorID;
			}
			// The first room in the list becomes the spawn, whatever its grid position.
			if (first)
			{
				spawnPosition = center;
				first = false;
			}
		}

		// 隣に部屋がある扉だけ残す
		foreach (BattleFloorInfo info in battleFloorInfo.Values)
		{
			if (info.rDoor.obj != null)
			{
				// Mapping indexes are grid + 1, so gridX + 2 is the neighbour on +X; e.g. a room
				// at (0,0) sits at [1,1] and checks [2,1]. Only room IDs above 0 count as a
				// neighbour.
				info.rDoor.obj.SetActive(SearchFloorIdAtGrid(info.gridX + 2, info.gridZ + 1) > 0);
			}
			if (info.lDoor.obj != null)
			{
				info.lDoor.obj.SetActive(SearchFloorIdAtGrid(info.gridX + 1, info.gridZ + 2) > 0);
			}
		}
	}

	private static void SetDoor(BattleFloorInfo.Door door, FloorGate gate)
	{
		if (gate == null)
		{
			return;
		}
		door.obj = gate.gameObject;
		Collider col = gate.GetComponentInChildren<Collider>();
		door.colision = col != null ? col.gameObject : null;
	}

	/// <summary>
	/// 隣に部屋がない辺に外壁を出す (-X:下 +X:上 -Z:右 +Z:左)
	/// </summary>
	public void BuildWall()
	{
		foreach (BattleFloorInfo info in battleFloorInfo.Values)
		{
			if (info.obj == null)
			{
				continue;
			}
			// An outer wall appears on each side whose neighbour lookup gives 0 or less.
			int x = info.gridX + 1;
			int z = info.gridZ + 1;
			SetChildActive(info.obj, "outerwall_FL_appear", SearchFloorIdAtGrid(x + 1, z) <= 0);
			SetChildActive(info.obj, "outerwall_FR_appear", SearchFloorIdAtGrid(x - 1, z) <= 0);
			SetChildActive(info.obj, "outerwall_RR_appear", SearchFloorIdAtGrid(x, z - 1) <= 0);
			SetChildActive(info.obj, "outerwall_RL_appear", SearchFloorIdAtGrid(x, z + 1) <= 0);
		}
	}

	/// <summary>
	/// 部屋にいる間に隠すもの (名前に "_hide" を含むもの) を集める
	/// </summary>
	public void SetupHideObjects()
	{
		foreach (BattleFloorInfo info in battleFloorInfo.Values)
		{
			info.hideObjects.Clear();
			if (info.obj == null)
			{
				continue;
			}
			foreach (Transform t in info.obj.GetComponentsInChildren<Transform>(true))
			{
				// Names containing _hide_hakoniwa and names starting with torch are skipped;
				// SetupTorch handles the torches.
				if (t.name.Contains("_hide") && !t.name.Contains("_hide_hakoniwa") && !t.name.StartsWith("torch"))
				{
					info.hideObjects.Add(t.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// 松明は -X, -X+Z, +Z のどれかが空いているときだけ出す
	/// </summary>
	public void SetupTorch()
	{
		foreach (BattleFloorInfo info in battleFloorInfo.Values)
		{
			if (info.obj == null)
			{
				continue;
			}
			int x = info.gridX + 1;
			int z = info.gridZ + 1;
			// e.g. a room with rooms on -X and +Z but none on the diagonal still shows its torch.
			bool hidden = SearchFloorIdAtGrid(x - 1, z) > 0 && SearchFloorIdAtGrid(x - 1, z + 1) > 0 && SearchFloorIdAtGrid(x, z + 1) > 0;
			SetChildActive(info.obj, "torch_F_hide", !hidden);
		}
	}

	private static void SetChildActive(GameObject parent, string name, bool active)
	{
		GameObject child = Utility.FindChild(parent, name);
		if (child != null)
		{
			child.SetActive(active);
		}
	}

	/// <summary>
	/// プレイヤーが入った部屋の隠すものを隠し、出た部屋のものを戻す
	/// </summary>
	public void ChangeFloorHideObject(int inRoomID, int hideID)
	{
		// hideID is restored first, so when both IDs name the same room, that room ends up hidden.
		BattleFloorInfo info;
		if (battleFloorInfo.TryGetValue(hideID, out info))
		{
			info.hideObjects.ForEach(o => { if (o != null) o.SetActive(true); });
		}
		if (battleFloorInfo.TryGetValue(inRoomID, out info))
		{
			info.hideObjects.ForEach(o => { if (o != null) o.SetActive(false); });
		}
	}

	/// <summary>
	/// 施設の置かれたマスを埋める
	/// </summary>
	public void SetupFloorGrid(MATCHING_USER_INFO matching)
	{
		SetupFloorGrid(matching.unit_list);
		// The skin is set only when player_status is present; the raid overload always sets it.
		if (matching.player_status != null)
		{
			SetSkin((int)matching.player_status.mst_floor_skin_id);
		}
	}

	public void SetupFloorGrid(GameServer.Protocol.RAID_ROOM_BOSS_INFO matching)
	{
		SetupFloorGrid(matching.unit_list);
		SetSkin((int)matching.mst_floor_skin_id);
	}

	private void SetSkin(int skinID)
	{
		foreach (BattleFloorInfo info in battleFloorInfo.Values)
		{
			info.mst_skin_id = skinID;
		}
	}

	private void SetupFloorGrid(List<UnitInfo> units)
	{
		if (units == null)
		{
			return;
		}
		foreach (UnitInfo unit in units)
		{
			BuildingMaster master;
			// Units whose building is missing from the master data are skipped.
			if (!Worker.WorkerMasterData.instance.buildingMaster.TryGetValue(unit.building_id, out master))
			{
				continue;
			}
			// 向きが 0 以外なら縦横が入れ替わる
			int sizeX = unit.direction == 0 ? master.size_x : master.size_z;
			int sizeZ = unit.direction == 0 ? master.size_z : master.size_x;
			for (int lx = 0; lx < sizeX; lx++)
			{
				for (int lz = 0; lz < sizeZ; lz++)
				{
					UpdateFloorGrid(unit.user_floor_id, unit.x + lx, unit.z + lz, 1);
				}
			}
		}
	}

	public void UpdateFloorGrid(int floorID, int floorX, int floorZ, int state)
	{
		int[,] grid;
		if (!floorGrid.TryGetValue(floorID.ToString(), out grid))
		{
			return;
		}
		// Cells outside the grid are ignored. GetLength(0) is Z and GetLength(1) is X.
		if (0 <= floorZ && floorZ < grid.GetLength(0) && 0 <= floorX && floorX < grid.GetLength(1))
		{
			grid[floorZ, floorX] = state;
		}
	}

	public void UpdateRaidBossFloorInfo(int floorID, bool exist)
	{
		BattleFloorInfo info;
		if (battleFloorInfo.TryGetValue(floorID, out info))
		{
			info.raidBoss = exist;
		}
	}

	/// <summary>
	/// カメラを出現位置に向ける
	/// </summary>
	public void StartCamera(Camera camera)
	{
		if (camera == null)
		{
			return;
		}
		// With the default offset the camera sits 20 up and 20 back on Z from the spawn, looking
		// at it.
		camera.transform.position = spawnPosition + cameraOffset;
		camera.transform.LookAt(spawnPosition);
	}

	/// <summary>
	/// ワールド座標のいる部屋の位置. mapping なら floorMapping の添字 (周りの空きの分 +1)
	/// </summary>
	public GridVector2 World2FloorGrid(bool mapping, float x, float z)
	{
		// The +1 matches the one-cell margin that Setup uses in floorMapping.
		GridVector2 grid = FloorGridUtil.WoldToGrid(new Vector3(x, 0f, z));
		if (mapping)
		{
			grid.x += 1;
			grid.z += 1;
		}
		return grid;
	}

	public int SearchFloorIdAtGrid(GridVector2 grid)
	{
		return SearchFloorIdAtGrid(grid.x, grid.z);
	}

	/// <summary>
	/// floorMapping の添字の部屋 ID. 部屋がなければ 0
	/// </summary>
	public int SearchFloorIdAtGrid(int x, int z)
	{
		// Returns 0 for an index out of range, for an empty cell, and before Initialize has run.
		if (!InMapping(x, z) || !floorMapping[x, z].HasValue)
		{
			return 0;
		}
		return floorMapping[x, z].Value;
	}

	/// <summary>
	/// オブジェクトの居る部屋 ID. 部屋がなければ 0
	/// </summary>
	public int SearchFloorId(GameObject obj)
	{
		Vector3 pos = obj.transform.position;
		return SearchFloorIdAtGrid(World2FloorGrid(true, pos.x, pos.z));
	}

	/// <summary>
	/// オブジェクトが user_floor_id の部屋に居るか
	/// </summary>
	public bool IsOnFloor(GameObject obj, int user_floor_id)
	{
		// Asking for ID 0 returns true for an object outside every room, because that lookup also
		// gives 0.
		return obj != null && SearchFloorId(obj) == user_floor_id;
	}

	private bool InMapping(int x, int z)
	{
		return floorMapping != null && 0 <= x && x < floorMapping.GetLength(0) && 0 <= z && z < floorMapping.GetLength(1);
	}
}
