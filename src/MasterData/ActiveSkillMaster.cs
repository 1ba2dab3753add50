/*
 * One serializable row per skill and skill level. It covers MP cost, cool time, damage and hit
 * tuning, chase behaviour, status changes with their time and hit rate, hate, sync and target
 * settings, and grouping flags. It holds no logic, and rows are told apart by skill_id together
 * with skill_lv.
 */
using System;

/// <summary>アクティブスキルのレベルごとのマスターデータ</summary>
[Serializable]
public class ActiveSkillMaster
{
	public int skill_id;
	public int skill_lv;
	public int consum_mp;
	public float cool_time;
	public float damage_boost;
	public float hit_rate;
	public int knock_back_type;
	public int chain_skill_id;
	public bool chase;
	public float chase_near_distance;
	/// <summary>付与する状態(ビット)</summary>
	public int change_status;
	public int change_status_1;
	public int change_status_2;
	public int change_status_3;
	public float change_status_time;
	public float condition_hit_rate;
	public float effect_1;
	public float effect_2;
	public float effect_3;
	public int local_change_status;
	public float local_effect;
	public int free_param_type_1;
	public float free_param_value_1;
	public int free_param_type_2;
	public float free_param_value_2;
	public int skill_hate;
	public int skill_hate_target;
	public bool skill_move;
	public uint skill_sync;
	public int skill_target;
	public int mvp_add_count;
	public float mvp_point;
	public bool is_chat_send;
	public bool skill_boss_use;
	public int skill_type_info;
	public int skill_distance_info;
	public int skill_range_info;
	/// <summary>
	/// The skill_group flags are separate booleans, so one skill can belong to several groups at
	/// once.
	/// </summary>
	public bool skill_group_all;
	public bool skill_group_attack;
	public bool skill_group_except_attack;
	public bool skill_group_close_range_attack;
	public bool skill_group_middle_range_attack;
	public bool skill_group_long_range_attack;
	public bool skill_group_perimeter_attack;
	public bool skill_group_bad_status;
	public bool skill_group_good_status;
	public bool skill_group_good_status_power;
	public bool skill_group_good_status_defence;
}
