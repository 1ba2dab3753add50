/// <summary>
/// What buying a shop item does (ShopItem.event_type).
/// </summary>
public enum ShopItemEventType
{
	Building = 1,
	InAppPurchase = 2,
	ExchangeResource = 3,
	Shield = 4,
	Floor = 5,
	Orb = 6,
	Material = 7,
	FloorSkin = 8,
	Pouchi = 9,
	Item = 10
}
