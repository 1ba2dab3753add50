/*
 * Describes one skill in a job's skill tree: its job, type, order and icon, a per-level cost table
 * and a passive effect. LevelInfo and PassiveSkill are nested serializable records, held in
 * level_info and passive_skill.
 */
using System;

/// <summary>スキル(ジョブのスキルツリー)のマスターデータ</summary>
[Serializable]
public class SkillMaster
{
	/// <summary>レベルごとの情報</summary>
	[Serializable]
	public class LevelInfo
	{
		/// <summary>このレベルに上げるのに使うスキルポイント</summary>
		public int skill_point;
		public uint grade_point;
	}

	/// <summary>パッシブスキルの効果</summary>
	[Serializable]
	public class PassiveSkill
	{
		/// <summary>CommonDefine.PassiveSkillType</summary>
		public int type;
		public float value;
		public int unit;
		public int hang;
		/// <summary>武器の種類(job_type)が合う時だけ効く</summary>
		public bool exclusive;
	}

	public int id;
	public int job_id;
	public int job_type;
	public BrisanixSkillType skill_type;
	/// <summary>スキルツリー内の並び順</summary>
	public int skill_seq_id;
	public string atlas_name;
	public string sprite_name;
	public LevelInfo[] level_info;
	public PassiveSkill passive_skill;
}
