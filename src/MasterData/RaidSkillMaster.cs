/*
 * Timing, reach and speed values for one boss skill at one skill level.
 */
using System;

/// <summary>レイドボスのスキルのマスターデータ</summary>
[Serializable]
public class RaidSkillMaster
{
	public int skill_id;
	public int skill_lv;
	public float attack_time;
	public float range;
	public float speed;
	public float time;
}
