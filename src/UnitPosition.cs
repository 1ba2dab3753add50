using TALDAREN;

/// <summary>
/// Where a develop unit stands: its logic grid cell, the floor under it and the cell inside that
/// floor, its footprint and its direction.
/// </summary>
public class UnitPosition
{
	public int floorID;
	public GridVector2 grid;
	public GridVector2 roomGrid;
	public int sizeX;
	public int sizeZ;
	public int direction;

	public UnitPosition Clone()
	{
		return (UnitPosition)this.MemberwiseClone();
	}
}
