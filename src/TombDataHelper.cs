using System.Collections.Generic;
using TALDAREN.Logic;

/// <summary>
/// Look-ups in the graves that BrisanixTombManager registered.
/// </summary>
public static class TombDataHelper
{
	public static void Clear()
	{
		LogicDataBase.instance.GetTombInfoTabel().Clear();
	}

	/// <summary>Returns null when no grave has this unit id.</summary>
	public static TombInfo Find(int id)
	{
		return LogicDataBase.instance.GetTombInfoTabel().Find(t => t.id == id);
	}

	public static List<TombInfo> FindAllByFloorID(int floorID)
	{
		return LogicDataBase.instance.GetTombInfoTabel().FindAll(t => t.floorID == floorID);
	}
}
