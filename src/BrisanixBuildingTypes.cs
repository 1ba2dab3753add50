/// <summary>
/// Building categories as the int that LogicUnit.buildingType holds.
/// </summary>
public static class BrisanixBuildingTypes
{
	public const int Hospital = 300;
	public const int Traps = 500;
}
