/*
 * Raid event row with start and end times, a boss info dialog name and three announcement picture
 * prefabs.
 */
using System;

/// <summary>レイドイベントのマスターデータ</summary>
[Serializable]
public class RaidEventMaster
{
	public int id;
	public DateTime start_at;
	public DateTime end_at;
	public string boss_info_dialog_name;
	public string annouce_picture_prefab1;
	public string annouce_picture_prefab2;
	public string annouce_picture_prefab3;
}
