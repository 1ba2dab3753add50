/*
 * Per-level boss row: experience, walk range, two combo rates and a logic pack name.
 */
using System;

/// <summary>ボスのレベルごとのマスターデータ</summary>
[Serializable]
public class BossLevelMaster
{
	public int lv;
	public int exp;
	public float walk_range;
	public int combo1_rate;
	public int combo2_rate;
	public string logic_pack_name;
}
