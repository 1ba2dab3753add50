using System;

/// <summary>クエストのマスターデータ</summary>
[Serializable]
public class QuestMaster
{
	public uint id;
	public uint story_id;
}
