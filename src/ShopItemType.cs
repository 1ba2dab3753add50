/// <summary>
/// The kind of a shop item as the shop screens show it.
/// </summary>
public enum ShopItemType
{
	Error = 0,
	Building,
	BuildingBuy = Building,
	SpawnBuilder,
	Pixie = SpawnBuilder,
	// An in-app item is gems when its product_type is 1 (ShopItemInfo.isGem), else the bonus pass.
	GEM,
	Gem2 = GEM,
	BonusPass,
	Gem = BonusPass,
	ExchangeResource,
	Shield,
	Floor,
	BuyFloor = Floor,
	ReplaceFloor,
	FloorSkin,
	FloorSkinBuy = FloorSkin,
	ReplaceFloorSkin,
	FloorSkinSelect = ReplaceFloorSkin,
	Orb,
	Material,
	Pouch,
	Item
}
