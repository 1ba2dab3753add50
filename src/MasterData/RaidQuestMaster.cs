/*
 * Links a raid event to a threshold and one present, given by its present type, each_id and
 * amount.
 */
using System;

/// <summary>レイドクエストのマスターデータ</summary>
[Serializable]
public class RaidQuestMaster
{
	public int id;
	public int mst_raid_event_id;
	public int threshold;
	/// <summary>報酬(CommonDefine.PresentType)</summary>
	public int present_type;
	public int each_id;
	public int amount;
}
