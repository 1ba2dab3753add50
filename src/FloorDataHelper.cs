using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// Look-ups in the player's floors and floor skins kept in the logic database. The methods that
/// take a targetMap look in that list of floors instead when it is given.
/// </summary>
public static class FloorDataHelper
{
	public static void ClearFloorDesc()
	{
		LogicDataBase.instance.GetFloorDescTabel().Clear();
	}

	public static void RegisterFloorDesc(FloorDesc desc)
	{
		LogicDataBase.instance.GetFloorDescTabel()[desc.id.ToString()] = desc;
	}

	public static List<FloorDesc> GetAlllFloorDesc()
	{
		return new List<FloorDesc>(LogicDataBase.instance.GetFloorDescTabel().Values);
	}

	/// <summary>Returns null for an unknown floor id.</summary>
	public static FloorDesc GetFloorDesc(int floorID)
	{
		FloorDesc desc;
		LogicDataBase.instance.GetFloorDescTabel().TryGetValue(floorID.ToString(), out desc);
		return desc;
	}

	public static FloorDesc GetFloorDesc(int floorID, List<FloorDesc> targetMap)
	{
		if (targetMap == null)
		{
			return GetFloorDesc(floorID);
		}
		return targetMap.Find(desc => desc.id == floorID);
	}

	/// <summary>The first floor of this pattern, or null.</summary>
	public static FloorDesc FindFloorDesc(FloorPatternType pattern, List<FloorDesc> targetMap = null)
	{
		List<FloorDesc> floors = targetMap != null ? targetMap : GetAlllFloorDesc();
		return floors.Find(desc => desc.patternID == (int)pattern);
	}

	/// <summary>
	/// The floor at (x, z), given in floor cells or in logic cells; null where there is no floor.
	/// </summary>
	public static FloorDesc FindFloorDesc(GridType gridType, int x, int z, List<FloorDesc> targetMap = null)
	{
		if (gridType == GridType.Logic)
		{
			GridVector2 floorGrid = FloorGridUtil.LogicGrid2FloorGrid(x, z);
			x = floorGrid.x;
			z = floorGrid.z;
		}
		List<FloorDesc> floors = targetMap != null ? targetMap : GetAlllFloorDesc();
		return floors.Find(desc => desc.gridX == x && desc.gridZ == z);
	}

	public static void RegisterSkin(FloorSkinInfo skin)
	{
		LogicDataBase.instance.GetFloorSkinTabel()[skin.skinID.ToString()] = skin;
	}

	/// <summary>Returns null for an unknown skin id.</summary>
	public static FloorSkinInfo GetFloorSkinInfo(int skinID)
	{
		FloorSkinInfo skin;
		LogicDataBase.instance.GetFloorSkinTabel().TryGetValue(skinID.ToString(), out skin);
		return skin;
	}
}
