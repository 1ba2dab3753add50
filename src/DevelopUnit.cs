/*
 * Adds what the floor editor needs to an editor unit: setup and type changes, following its floor
 * when that floor moves, is replaced or is destroyed, and a table of monsters keyed by monster ID.
 * Raid portal units take a running order from the controller at setup and report it back when
 * their floor is destroyed. OnChangeStart frees the footprint held in fixedPosition, and OnChanged
 * places viewPosition again.
 */
using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// A building of the map editor, with the raid portal order of a watch tower and the monsters a
/// raid unit summons.
/// </summary>
public class DevelopUnit : DevelopUnitBase
{
	private const int RaidPortalUnitType = 900001;

	public int raidPortalOrder;
	public Dictionary<int, DevelopEditMapMonsterDesc> monsterTable = new Dictionary<int, DevelopEditMapMonsterDesc>();

	public void Initialize(int unitID, int unitType, int lv, int x, int z, int direction)
	{
		this.unitID = unitID;
		ChangeInitialize(unitType, lv, x, z, direction);
	}

	public void ChangeInitialize(int unitType, int lv, int x, int z, int direction)
	{
		this.unitType = unitType;
		this.lv = lv;
		if (unitType == RaidPortalUnitType)
		{
			// Each call takes the next order from the counter, so calling ChangeInitialize again
			// on a raid portal gives it a new order.
			raidPortalOrder = DevelopEditMapController.instance.raidPortalOrderCounter++;
		}
		SetupPosition(x, z, direction);
		changedOrientation = true;
	}

	public void OnChangeStart()
	{
		// 配置済みの場所から外し、変更後の種類で置き直す.
		DevelopEditMapController.instance.logicGrid.Free(fixedPosition.grid.x, fixedPosition.grid.z, fixedPosition.sizeX, fixedPosition.sizeZ, unitID);
	}

	public void OnChanged()
	{
		ApplyPosition();
	}

	public void OnFloorMoved(int newFloorGridX, int newFloorGridZ)
	{
		GridVector2 origin = FloorGridUtil.FloorGrid2LogicGrid(newFloorGridX, newFloorGridZ);
		int floorID = fixedPosition.floorID;
		// The unit keeps its offset within the room: its new logic grid is the floor's new origin
		// plus roomGrid.
		SetGridPosition(origin.x + fixedPosition.roomGrid.x, origin.z + fixedPosition.roomGrid.z);
		// 移動中のフロアはまだ元の場所に登録されているので、乗っているフロアは変えない.
		viewPosition.floorID = floorID;
		fixedPosition = viewPosition.Clone();
	}

	public void OnFloorReplaced()
	{
		// 床の入れ替えで論理グリッドが書き直されたので、配置済みの場所に置き直す.
		appliedPosition = DevelopEditMapController.instance.logicGrid.PlaceUnit(unitID, new UnitPosition(), fixedPosition);
	}

	public void OnFloorDestroyed()
	{
		if (unitType == RaidPortalUnitType)
		{
			DevelopEditMapController.instance.OnRaidPortalDestroyed(raidPortalOrder);
		}
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		// フロア削除の列挙中に消されるので、一覧からは破棄の時に外す.
		if (DevelopEditMapController.isInstanciated)
		{
			DevelopEditMapController.instance.units.Remove(this);
		}
	}

	public void SetupMonster(int monsterID, int lv, int num, bool? isSummonable = null, bool forceEditUpdate = false)
	{
		DevelopEditMapMonsterDesc desc;
		if (!monsterTable.TryGetValue(monsterID, out desc))
		{
			desc = new DevelopEditMapMonsterDesc() { monster_id = monsterID };
			monsterTable.Add(monsterID, desc);
		}
		desc.lv = lv;
		desc.num = num;
		// An explicit value wins. Otherwise forceEditUpdate marks the monster summonable, and with
		// neither the old flag stays, which is false for a new entry.
		if (isSummonable.HasValue)
		{
			desc.isSummonable = isSummonable.Value;
		}
		else if (forceEditUpdate)
		{
			// 保存データから読んだモンスターは召喚するもの.
			desc.isSummonable = true;
		}
	}

	/// <summary>
	/// Only summonable entries count, so a table whose entries are all unsummonable is treated as
	/// empty.
	/// </summary>
	public bool IsMonsterEmpty()
	{
		foreach (var desc in monsterTable.Values)
		{
			if (desc.isSummonable)
			{
				return false;
			}
		}
		return true;
	}
}
