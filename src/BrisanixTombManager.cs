using GameServer.Protocol;
using TALDAREN.Logic;

/// <summary>
/// Keeps the graves that the server's unit list holds, in the logic database's tomb table.
/// </summary>
public class BrisanixTombManager
{
	private static BrisanixTombManager m_instance;
	public static BrisanixTombManager instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new BrisanixTombManager();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// The grave's model: the level 1 prefab of its building.
	/// </summary>
	public static string GetPrefabPath(int unitType)
	{
		return new LogicUnitInfo(Worker.WorkerMasterData.instance.buildingMaster[unitType]).GetPrefabName(1);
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
		info.weaponType = weapon != null ? weapon.job_type : 0;
		info.lv = unit.grave.lv;
		info.dropType = unit.grave.drop_type;
		info.dropValue = unit.grave.drop_value;

		var table = LogicDataBase.instance.GetTombInfoTabel();
		table.RemoveAll(t => t.id == info.id);
		table.Add(info);
	}
}
