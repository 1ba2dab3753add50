using System.Collections.Generic;
using TALDAREN.Logic;

/// <summary>
/// Look-ups in the equipment table of the logic database (one EquipmentInfo per equipment
/// master row, with whether the player has got one yet).
/// </summary>
public static class EquipmentDataHelper
{
	public static void Clear()
	{
		LogicDataBase.instance.GetEquipmentInfoTabel().Clear();
	}

	public static void Register(EquipmentInfo info)
	{
		LogicDataBase.instance.GetEquipmentInfoTabel()[info.equipmentID.ToString()] = info;
	}

	/// <summary>Returns null for an unknown equipment id.</summary>
	public static EquipmentInfo GetEquipmentInfo(int equipmentID)
	{
		EquipmentInfo info;
		LogicDataBase.instance.GetEquipmentInfoTabel().TryGetValue(equipmentID.ToString(), out info);
		return info;
	}

	/// <summary>Every registered EquipmentInfo, in the order they were registered.</summary>
	public static List<EquipmentInfo> GetAllEquipmentInfo()
	{
		return new List<EquipmentInfo>(LogicDataBase.instance.GetEquipmentInfoTabel().Values);
	}
}
