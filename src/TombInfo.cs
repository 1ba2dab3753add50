/// <summary>
/// A grave (ruin) on the player's floors: where it stands and whose it was.
/// </summary>
public class TombInfo
{
	/// <summary>ユニットID</summary>
	public int id;
	/// <summary>BrisanixUnitTypes.Tomb or HighTomb</summary>
	public int unitType;
	public int floorID;
	/// <summary>床の中での位置</summary>
	public int x;
	public int z;
	public string name;
	/// <summary>武器の種類(1から)</summary>
	public int weaponType;
	public uint lv;
	public int dropType;
	public int dropValue;
}
