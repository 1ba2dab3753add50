/*
 * One spell kind: its display data, refining time and housing cost, with its per-level data in
 * level_info.
 */
using System;

/// <summary>スペル(魔法薬)のマスターデータ</summary>
[Serializable]
public class SpellMaster
{
	public int spell_id;
	public string name;
	public string atlas;
	public string sprite_name;
	/// <summary>精製にかかる時間(秒)</summary>
	public long refining_time;
	public int housing_cost;
	public int disp_order;
	public string description;
	public SpellLevelInfo[] level_info;
}
