/// <summary>
/// Which grid a position is given in: floor cells (one per floor) or logic cells (the cells
/// inside the floors).
/// </summary>
public enum GridType
{
	Floor,
	Logic
}
