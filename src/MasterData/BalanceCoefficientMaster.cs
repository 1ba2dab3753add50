/*
 * Balance multipliers grouped by target kind: monster, boss, guild, raid, trap and three building
 * kinds. The raid group has no maxhp field. The + operator merges a base set with a league set by
 * summing every float field.
 */
using System;

/// <summary>バランス調整用の係数(割合)</summary>
[Serializable]
public class BalanceCoefficientMaster
{
	public int id;

	public float pow_monster;
	public float def_monster;
	public float maxhp_monster;
	public float critical_monster;
	public float evasion_monster;
	public float attack_attribute_monster;
	public float guade_attribute_monster;

	public float pow_boss;
	public float def_boss;
	public float maxhp_boss;
	public float critical_boss;
	public float evasion_boss;
	public float attack_attribute_boss;
	public float guade_attribute_boss;

	public float pow_guild;
	public float def_guild;
	public float maxhp_guild;
	public float critical_guild;
	public float evasion_guild;
	public float attack_attribute_guild;
	public float guade_attribute_guild;

	public float pow_raid;
	public float def_raid;
	public float critical_raid;
	public float evasion_raid;
	public float attack_attribute_raid;
	public float guade_attribute_raid;

	public float pow_trap;
	public float def_trap;
	public float maxhp_trap;
	public float critical_trap;

	public float pow_defence_building;
	public float def_defence_building;
	public float maxhp_defence_building;
	public float critical_defence_building;
	public float def_product_building;
	public float maxhp_product_building;
	public float def_strength_building;
	public float maxhp_strength_building;

	/// <summary>係数を足し合わせる(基本の係数＋リーグの係数)</summary>
	public static BalanceCoefficientMaster operator +(BalanceCoefficientMaster a, BalanceCoefficientMaster b)
	{
		// Neither operand may be null: reading a.id or calling GetValue on a null object throws.
		BalanceCoefficientMaster r = new BalanceCoefficientMaster();
		r.id = a.id;
		// GetFields returns public fields, so any public float field declared here is summed
		// without being listed.
		foreach (System.Reflection.FieldInfo f in typeof(BalanceCoefficientMaster).GetFields())
		{
			// Only float fields are added. id is copied from a, so (a + b).id equals a.id.
			if (f.FieldType == typeof(float))
			{
				// For example, pow_monster 1.0 in a plus 0.2 in b gives 1.2.
				f.SetValue(r, (float)f.GetValue(a) + (float)f.GetValue(b));
			}
		}
		return r;
	}
}
