/// <summary>
/// Mark drawn on a shop item (ShopItem.mark).
/// </summary>
public enum ShopMarkType
{
	None = 0,
	New = 1,
	Hot = 2,
	Sale = 3,
}
