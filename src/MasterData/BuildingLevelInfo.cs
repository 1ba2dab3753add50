/*
 * One level row of a building: the cost, time and town-hall level needed to reach it, storage and
 * production, obstacle removal cost, and combat values such as HP, damage and ranges. Many values
 * appear twice, as typed outer fields and as floats in the nested Property.
 */
using System;

/// <summary>施設のレベルごとの情報</summary>
[Serializable]
public class BuildingLevelInfo
{
	/// <summary>旧形式の性能値(値はConvertで読む)</summary>
	[Serializable]
	public class Property
	{
		public float hp;
		public float exp;
		public float capacity;
		public float damage;
		public float damage_per_time;
		public float defence;
		public float durability;
		public float radius;
		public float thunder_num;
		public float effect_last_time;
		public float effect_coefficient;
		public float circle_last_time;
		public float interval_time;
		public float search_range;
		public float max_atk_range;
		public float min_atk_range;
		public float fst_fire_num;
		public float mt_damage;
		public float mt_paralysis_time;
		public float mt_pull_rate;
		public bool monster_atk_flag;
		public bool monster_def_flag;
		public bool monster_attr_flag;
	}

	/// <summary>
	/// BuildingMaster.GetLevelInfo matches rows by this field. The other BuildingMaster helpers
	/// index level_info directly instead.
	/// </summary>
	public int lv;
	/// <summary>このレベルに必要なオブリメ石のレベル</summary>
	public uint townhall_lv;
	public int creation_cost_type;
	public int creation_cost;
	/// <summary>このレベルへの建設時間(秒)</summary>
	public int creation_time;
	public uint boost_cost;
	public uint boost_time;
	public uint capacity;
	public uint legendary_capacity;
	public uint production_rate;
	/// <summary>生産・貯蔵する資源の種類(ResourceType)</summary>
	public int resource_type;
	public uint forge_rate;
	public uint summon_equipment_cost;
	public uint reuse_cost_type;
	public uint reuse_cost;
	public uint build_count;
	/// <summary>撤去の費用と時間(障害物)</summary>
	public uint remove_cost_type;
	public uint remove_cost;
	public uint remove_time;
	public uint hp;
	public uint durability;
	public uint damage_per_sec;
	public float damage;
	/// <summary>
	/// GetEffectMaxRange returns radius for building type 500.
	/// </summary>
	public float radius;
	public uint thunder_num;
	/// <summary>
	/// GetEffectMaxRange returns search_range for building types 103 and 300.
	/// </summary>
	public float search_range;
	/// <summary>
	/// GetEffectMaxRange returns max_atk_range for every other type, and GetEffectMinRange always
	/// returns min_atk_range.
	/// </summary>
	public float max_atk_range;
	public float min_atk_range;
	public float effect_last_time;
	public float effect_coefficient;
	public float circle_last_time;
	public uint fst_fire_num;
	public float mt_paralysis_time;
	public float mt_pull_rate;
	public bool monster_atk_flag;
	public bool monster_def_flag;
	public bool monster_attr_flag;
	public uint grade_point;
	public string inventoryAtlasName;
	public string inventorySpriteName;
	public Property property;
}
