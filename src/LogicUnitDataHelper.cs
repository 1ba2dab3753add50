using System.Collections.Generic;
using TALDAREN.Logic;

/// <summary>
/// Look-ups of the player's units in the logic database by kind.
/// </summary>
public static class LogicUnitDataHelper
{
	/// <summary>The first unit of this kind, or null.</summary>
	public static LogicUnit Find(BrisanixUnitTypes unitType)
	{
		List<LogicUnit> units = LogicDataBase.instance.FindAllLogicUnitsByUnitType((int)unitType);
		return units.Count > 0 ? units[0] : null;
	}

	/// <summary>All units of a building category (BrisanixBuildingTypes).</summary>
	public static List<LogicUnit> FindAll(int buildingType)
	{
		return LogicDataBase.instance.FindAllLogicUnitsByBuildingType(buildingType);
	}
}
