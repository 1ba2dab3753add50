/// <summary>
/// The kind of a shop item as the shop screens show it.
/// </summary>
public enum ShopItemType
{
	Error = 0,
	Building,
	BuildingBuy,
	SpawnBuilder,
	Pixie,
	Gem,
	Gem2,
	GEM,
	BonusPass,
	ExchangeResource,
	Shield,
	Floor,
	BuyFloor,
	ReplaceFloor,
	FloorSkin,
	FloorSkinBuy,
	FloorSkinSelect,
	ReplaceFloorSkin,
	Orb,
	Material,
	Pouch,
	Item
}
