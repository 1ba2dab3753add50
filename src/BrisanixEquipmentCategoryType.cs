/// <summary>
/// Equipment slots; Count is the number of slots.
/// </summary>
public enum BrisanixEquipmentCategoryType
{
	WEAPON = 0,
	HELMET = 1,
	BODYARMOR = 2,
	GLOVE = 3,
	BOOTS = 4,
	ACCESSORY = 5,
	SPOOF = 6,
	Count = 7
}
