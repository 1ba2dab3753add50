/// <summary>
/// Effect of buying a treasure-category item under its earlier names; the values are those of
/// ShopItemEventType that the item's event type holds (gems bought in the store, resources
/// exchanged for gems, pouches).
/// </summary>
public enum LegacyShopItemEventType
{
	GemGacha = (int)ShopItemEventType.InAppPurchase,
	ExchangeResource = (int)ShopItemEventType.ExchangeResource,
	Pouch = (int)ShopItemEventType.Pouchi,
}
