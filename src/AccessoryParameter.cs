/// <summary>
/// Enumerates the accessory parameter kinds: attack, defense and their attribute values, critical
/// and evasion rates, HP, MP, status-affect and resistance entries; None is 0.
/// </summary>
public enum AccessoryParameter
{
	None,
	Atk,
	Atk_Attr_Value,
	Def,
	Def_Attr_Value,
	Critical_Rate,
	Evasion_Rate,
	Hp,
	Mp,
	Affect_Confusion,
	Affect_Paralyze,
	Affect_Blind,
	Affect_Poison,
	Affect_AtkDown,
	Affect_DefDown,
	Affect_SpdDown,
	Affect_SkillBind,
	Resistance_Confusion,
	Resistance_Paralyze,
	Resistance_Blind,
	Resistance_Poison,
	Resistance_AtkDown,
	Resistance_DefDown,
	Resistance_SpdDown,
	Resistance_SkillBind
}
