/// <summary>
/// 装備のレベルごとのパラメータ (BrisanixGameCalc.CalcEquipmentLvParam の結果)
/// </summary>
public struct EquipmentLvParam
{
	public int atk;
	public int def;
	public float critical_rate;
	public float evasion_rate;
	public int attr_value;
}
