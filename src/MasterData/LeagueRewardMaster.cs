/*
 * Reward row per league, period and rank, giving gold, mana and gems.
 */
using System;

/// <summary>リーグ報酬のマスターデータ</summary>
[Serializable]
public class LeagueRewardMaster
{
	public int league_id;
	/// <summary>期(0なら全期共通)</summary>
	public int league_period_id;
	public int rank;
	public int gold;
	public int mana;
	public int gem;
}
