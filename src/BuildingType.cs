/// <summary>
/// Raid building kinds (BuildingMaster.building_type_id) of the raid map editor: one entrance (900) a floor,
/// and boss buildings (901) that hold monsters and stand on a floor with an entrance (DevelopEditMapList.Verify).
/// </summary>
public enum BuildingType
{
	RaidEntranceBuilding = 900,
	RaidBossBuilding = 901
}
