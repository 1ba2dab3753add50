using System;

/// <summary>スペル(魔法薬)のマスターデータ</summary>
[Serializable]
public class SpellMaster
{
	/// <summary>レベルごとの情報</summary>
	[Serializable]
	public class LevelInfo
	{
		public int lv;
		public float recovery_rate;
		public float pray_time;
		public float immune_time;
	}

	public int spell_id;
	public string name;
	public string atlas;
	public string sprite_name;
	/// <summary>精製にかかる時間(秒)</summary>
	public long refining_time;
	public int housing_cost;
	public LevelInfo[] level_info;
}
