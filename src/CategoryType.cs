/// <summary>
/// Shop categories (ShopItem.category) that the shop screens show in their own way.
/// </summary>
public enum CategoryType
{
	Treasure = 1,
	Floor = 2,
	Shield = 3,
	FloorSkin = 4,
	BrisanixOnly = 5
}
