/// <summary>
/// 装備強化の成功の種類 (UserEquipmentsReinforce.Response.success_type)。成功レート加算の有無で演出が変わる。
/// </summary>
public enum EquipmentEnhanceSuccessType
{
	Normal = 0,
	Great = 1,
	Excellent = 2,
}
