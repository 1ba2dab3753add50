/*
 * Keeps grave entries in the logic database's tomb table, builds their units in the room and
 * collects them. Register turns each grave unit from the server's list into a table entry,
 * replacing any entry with the same ID. CreateTombUnit places a unit for each entry and links it
 * back through tombID. A tap asks the command manager to collect every grave at once; on success
 * each grave's unit is removed and the table is emptied.
 */
using System.Collections.Generic;
using UnityEngine;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// Keeps the graves that the server's unit list holds, in the logic database's tomb table, places
/// them in the room and collects them all when one is tapped.
/// </summary>
public class BrisanixTombManager : SingletonMonoBehaviour<BrisanixTombManager>
{
	/// <summary>
	/// Set while a collect request is running, so further taps are ignored. The callback clears it
	/// on both success and failure.
	/// </summary>
	private bool isCollecting;

	/// <summary>墓のモデル(墓はマスターにない)</summary>
	public static string GetPrefabPath(int unitType)
	{
		// Only HighTomb uses the high tomb model; every other unit type gets the plain one.
		return unitType == (int)BrisanixUnitTypes.HighTomb ? "Buildings/Bld_high_tomb_prefab" : "Buildings/Bld_tomb_prefab";
	}

	public void Register(UserUnitsList.Unit unit)
	{
		TombInfo info = new TombInfo();
		info.id = unit.unit_id;
		info.unitType = unit.building_id;
		info.floorID = unit.user_floor_id;
		info.x = unit.x;
		info.z = unit.z;
		info.name = unit.grave.name;
		// The weapon's kind is the job that uses it.
		EquipmentDescMaster weapon = Worker.WorkerMasterData.instance.GetEquipmentInfo(unit.grave.weapon_id);
		// An unknown weapon gives weapon type 0.
		info.weaponType = weapon != null ? weapon.job_type : 0;
		info.lv = unit.grave.lv;
		info.dropType = unit.grave.drop_type;
		info.dropValue = unit.grave.drop_value;

		var table = LogicDataBase.instance.GetTombInfoTabel();
		// Removing any entry with this ID first means registering again replaces the entry instead
		// of adding a duplicate.
		table.RemoveAll(t => t.id == info.id);
		table.Add(info);
	}

	/// <summary>登録済みの墓をルームに置く</summary>
	public void CreateTombUnit()
	{
		foreach (TombInfo tomb in LogicDataBase.instance.GetTombInfoTabel())
		{
			// The entry holds floor-relative coordinates, which are turned into logic grid
			// coordinates for the room.
			GridVector2 pos = FloorGridUtil.RelativeGrid2LogicGrid(tomb.floorID, tomb.x, tomb.z);
			UnitManager.Desc desc = new UnitManager.Desc();
			desc.unitID = tomb.id;
			desc.unitType = tomb.unitType;
			desc.x = pos.x;
			desc.z = pos.z;
			desc.lv = (int)tomb.lv;
			desc.direction = 0;
			desc.tombPrefab = GetPrefabPath(tomb.unitType);

			GameObject obj = UnitManager.instance.CreateAndMove(desc);
			// When no unit is made, the entry stays in the table without a unit in the room.
			if (obj != null)
			{
				obj.GetComponent<Unit>().tombID = tomb.id;
			}
		}
	}

	/// <summary>墓をタップした: すべての墓から回収する</summary>
	public void OnTombSelected()
	{
		if (isCollecting)
		{
			return;
		}
		isCollecting = true;
		StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.CollectGraves((bool isSuccess) =>
		{
			isCollecting = false;
			// On failure the table and units are left as they were, so the graves can be tapped
			// again.
			if (!isSuccess)
			{
				return;
			}
			List<TombInfo> table = LogicDataBase.instance.GetTombInfoTabel();
			foreach (TombInfo tomb in table)
			{
				// An entry with no unit in the room is skipped, but it is still removed when the
				// table is cleared below.
				GameObject obj = UnitManager.instance.FindUnit(tomb.id);
				if (obj != null)
				{
					obj.GetComponent<Unit>().CollectTomb();
					UnitManager.instance.DeleteUnit(tomb.id);
				}
			}
			table.Clear();
		}));
	}
}
