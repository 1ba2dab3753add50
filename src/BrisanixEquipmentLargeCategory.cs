/// <summary>
/// Large equipment categories numbered from 1: weapon, armor, accessory.
/// </summary>
public enum BrisanixEquipmentLargeCategory
{
	Weapon = 1,
	Armor = 2,
	Accessory = 3
}
