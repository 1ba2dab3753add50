/// <summary>
/// 防具の種類 (EquipmentDescMaster.armor_type)
/// </summary>
public enum BrisanixEquipmentArmorCategory
{
	Shield = 4,
}
