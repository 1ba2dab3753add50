/*
 * One spin reward. bonus_type holds a BonusType value as a plain int, so it must be cast to
 * compare it with the enum.
 */
using System;

/// <summary>スピンの報酬のマスターデータ</summary>
[Serializable]
public class SpinRewardsMaster
{
	/// <summary>報酬の種類(bonus_type)</summary>
	public enum BonusType
	{
		Resource = 1,
		Material = 2,
		Orb = 3,
		Pouch = 4,
		Item = 5
	}

	public int id;
	public int bonus_type;
	public int bonus_num;
	public int resource_type;
	public int material_tier;
	public uint mst_item_id;
	/// <summary>2なら当たりの演出</summary>
	public int direction_type;
}
