/*
 * Serializable row for one attack type: combo, damage boost, knock-back, time, MP recovered and an
 * array of conditions.
 */
using System;

/// <summary>攻撃の種類のマスターデータ</summary>
[Serializable]
public class AttackTypeMaster
{
	public int id;
	public int combo;
	public float damage_boost;
	public int knock_back_type;
	public float time;
	public int mp_recover_value;
	/// <summary>付与する状態</summary>
	public int[] consitions;
}
