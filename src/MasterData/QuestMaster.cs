using System;

/// <summary>クエストのマスターデータ</summary>
[Serializable]
public class QuestMaster
{
	public uint id;
	public uint story_id;
	/// <summary>達成条件の種類 (GameServer.Protocol.QuestsList.QuestType)</summary>
	public int quest_type;
	/// <summary>条件の対象 (建物・モンスター・魔法・ジョブ・デッキスロットのID)。0 はどれでもよい</summary>
	public int target_id;
	/// <summary>条件の値 (数・レベル・ティア・フロア番号)</summary>
	public int value;
}
