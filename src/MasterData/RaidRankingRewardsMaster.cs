/*
 * Maps a raid event and a rank to one present; each_id is uint here but int in RaidQuestMaster.
 */
using System;

/// <summary>レイドランキング報酬のマスターデータ</summary>
[Serializable]
public class RaidRankingRewardsMaster
{
	public int mst_raid_event_id;
	public int rank;
	public int present_id;
	/// <summary>報酬(CommonDefine.PresentType)</summary>
	public int present_type;
	public uint each_id;
	public int amount;
}
