/*
 * One player level row: the experience needed for the next level, plus the base stats and total
 * skill points at that level.
 */
using System;

/// <summary>プレイヤーレベルのマスターデータ</summary>
[Serializable]
public class UserLevelMaster
{
	public int lv;
	/// <summary>次のレベルまでに必要な経験値</summary>
	public int need_exp;
	public int max_hp;
	public int max_mp;
	public int atk;
	public int def;
	public int total_skill_point;
}
