/// <summary>
/// A unit's facing on the grid (the int direction of units and unit descs). Facing 0 is the
/// unturned one; NorthWest is turned a quarter, so its footprint swaps width and depth.
/// </summary>
public static class GridDirection
{
	public const int NorthWest = 1;
}
