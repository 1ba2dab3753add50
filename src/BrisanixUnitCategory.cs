/// <summary>
/// Building categories (BuildingMaster.building_type_id): the building id divided by 1000.
/// </summary>
public enum BrisanixUnitCategory
{
	SummonPortal = 300,
	DefenseBuildings = 400,
	Traps = 500,
	Decoration = 600,
	Obstacles = 700
}
