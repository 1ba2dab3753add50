using System;

/// <summary>レイドボスの行動テーブル</summary>
[Serializable]
public class RaidBossAITable
{
	/// <summary>このテーブルを使うAIのID(カンマ区切り)</summary>
	public string id;
}
