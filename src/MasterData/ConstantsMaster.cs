/*
 * One table of game-wide tuning constants, grouped by the inline headings. The groups are
 * building, orbs and energy, bag size, battle, matching and rooms, friends and guilds, and the
 * rest. It holds values only; the code that reads them decides their meaning.
 */
using System;

/// <summary>ゲームの定数テーブル</summary>
[Serializable]
public class ConstantsMaster
{
	// 建設
	public uint build_upgrade_free_sec;
	/// <summary>
	/// The cancel and sell return ratios are separate floats, one for each action.
	/// </summary>
	public float building_cancel_return_ratio;
	public float building_sell_return_ratio;

	// オーブ・エネルギー・ポーチ
	public uint orb_interval_sec;
	public uint orb_base_count;
	public uint orb_max_count;
	public uint energy_interval_sec;
	public uint energy_base_count;
	public uint energy_max_count;
	public int pouch_max_count;

	// 所持枠
	public int bag_extend_cost;
	public uint bag_extend_unit;
	public uint bag_extend_limit;

	// 戦闘
	public float battle_second;
	public float battle_second_add;
	public float battle_boss_immune_time;
	public float division_swoon_time;
	public float poison_damage_rate;
	public float sub_mvp_damage_rate;
	public float minotaur_passive_skill_invoke_remain_hp_percent;
	public float monster_summon_interval;
	public int monsters_per_player;
	public float summon_player_grade_point_rate;
	/// <summary>
	/// material_drop_0 to material_drop_4 are five numbered fields, not an array.
	/// </summary>
	public uint material_drop_0;
	public uint material_drop_1;
	public uint material_drop_2;
	public uint material_drop_3;
	public uint material_drop_4;

	// マッチング・ルーム
	public float matching_boss_select_second;
	public float matching_deck_select_second;
	public float lobby_restrain_get_room_list_second;
	public float room_join_time_out_sec_coop;
	public float room_join_time_out_sec_raid;
	public uint room_warning_player_lv;
	public uint room_warning_honor_point_diff;
	/// <summary>
	/// revenge_room_open_second is the only long in the table.
	/// </summary>
	public long revenge_room_open_second;
	public int player_lv_limit_recommended_challenge_stage;

	// フレンド・ギルド
	public int friend_max_count;
	public int friend_apply_max_count;
	public float friend_restrain_get_friend_list_second;
	public int guild_apply_max_count;
	public int guild_member_max;
	public int guild_create_cost;

	// その他
	public int message_box_per_page;
	public int help_title_char_limit;
	/// <summary>
	/// An array of allowed character categories for names.
	/// </summary>
	public int[] permit_name_char_categorys;
	public int pixieshop_reset_cost;
	public int skill_reset_cost_per_point;
	public int skill_reset_cost_limit;
	/// <summary>
	/// spin_gem_1 to spin_gem_6 are likewise six numbered fields.
	/// </summary>
	public int spin_gem_1;
	public int spin_gem_2;
	public int spin_gem_3;
	public int spin_gem_4;
	public int spin_gem_5;
	public int spin_gem_6;
	/// <summary>
	/// announce_date is kept as a string and is not parsed here.
	/// </summary>
	public string announce_date;
	public int announce_visible;
}
