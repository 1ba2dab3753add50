/*
 * Holds one row of raid boss data for one level: combat stats, two skill slots, body-type flags,
 * avoid and stop movement settings, and a give rate and a tolerance rate for each status
 * condition. The class has only public fields and no behavior, so it is read purely as serialized
 * data.
 */
using System;

/// <summary>レイドボスのレベルごとのマスターデータ</summary>
[Serializable]
public class RaidMaster
{
	public uint id;
	public int lv;
	public int skin_id;
	/// <summary>挑戦に使うエネルギー</summary>
	public int energy;
	public uint ai_table_id;
	public string logic_pack_name;
	public float param_rate;
	public float target_circle_size;

	public int hp;
	public int atk;
	public int def;
	/// <summary>属性(CommonDefine.EquipAttribute)</summary>
	public int attr;
	public int attribute_value;
	public int attribute_value_def;
	public float critical_rate;
	public float evasion_rate;
	public float spd;
	public float attack_range;
	public int hate_cool_down;
	public int combo1_rate;
	public int combo2_rate;
	/// <summary>
	/// Each skill slot is an id paired with a level, matching the skill_id and skill_lv fields of
	/// RaidSkillMaster.
	/// </summary>
	public int skill_1_id;
	public int skill_1_skill_lv;
	public int skill_2_id;
	public int skill_2_skill_lv;

	/// <summary>
	/// Independent booleans, so one boss can carry several body-type flags at once.
	/// </summary>
	public bool atr_fly;
	public bool atr_bone;
	public bool atr_dragon;
	public bool atr_fourleg;
	public bool atr_twoleg;

	/// <summary>
	/// Avoid settings sit under one enable flag, and the stop settings that follow sit under
	/// stop_enable.
	/// </summary>
	public bool avoid_enable;
	public float avoid_start_range;
	public float avoid_min_dist;
	public float avoid_max_dist;
	public float avoid_interval;
	public bool stop_enable;
	public bool stop_in_avoid;
	public bool rotate_in_stop;
	/// <summary>
	/// Stop durations and stop intervals are each given as an average plus a range rather than as a
	/// fixed value.
	/// </summary>
	public float stop_time_avg;
	public float stop_time_range;
	public float stop_interval_avg;
	public float stop_interval_range;

	/// <summary>
	/// Eleven give rates, one per status condition, followed by tolerance rates for the same eleven
	/// conditions in the same order.
	/// </summary>
	public float condition_confusion_give_rate;
	public float condition_paralyze_give_rate;
	public float condition_blind_give_rate;
	public float condition_poison_give_rate;
	public float condition_hateup_give_rate;
	public float condition_attackdown_give_rate;
	public float condition_defencedown_give_rate;
	public float condition_speeddown_give_rate;
	public float condition_skillbind_give_rate;
	public float condition_hiv_give_rate;
	public float condition_swoon_give_rate;
	public float condition_confusion_tolerance_rate;
	public float condition_paralyze_tolerance_rate;
	public float condition_blind_tolerance_rate;
	public float condition_poison_tolerance_rate;
	public float condition_hateup_tolerance_rate;
	public float condition_attackdown_tolerance_rate;
	public float condition_defencedown_tolerance_rate;
	public float condition_speeddown_tolerance_rate;
	public float condition_skillbind_tolerance_rate;
	public float condition_hiv_tolerance_rate;
	public float condition_swoon_tolerance_rate;
}
