/*
 * Serializable raid boss AI description made of commands, motion sets, level-based state table
 * changes, target scoring and state tables. Motion sets, target scores, states and tables each
 * carry an extends name. A state moves through branch and interrupt lists, and it runs enter,
 * leave and action command lists.
 */
using System;

/// <summary>レイドボスの行動テーブル</summary>
[Serializable]
public class RaidBossAITable
{
	/// <summary>このテーブルを使うAIのID(カンマ区切り)</summary>
	public string id;

	/// <summary>コマンド(SyncroStateSettingData.Command になる)</summary>
	[Serializable]
	public class Command
	{
		public string name;
		public string action;
		public string motion;
		public float time;
	}

	[Serializable]
	public class Motion
	{
		public string id;
		public string kind;
		public string[] motion;
		public string condition;
		public float speed;
	}

	/// <summary>モーション設定(SyncroStateSettingData.MotionSetting になる)</summary>
	[Serializable]
	public class MotionSet
	{
		public string id;
		public string extends;
		public Motion[] motion;
	}

	/// <summary>レベルで使うステートテーブル(SyncroStateSettingData.StateTableChange になる)</summary>
	[Serializable]
	public class TableChange
	{
		/// <summary>
		/// minLv and maxLv bound the boss level band in which state_table applies.
		/// </summary>
		public int minLv;
		public int maxLv;
		public string[] state_table;
	}

	[Serializable]
	public class Score
	{
		/// <summary>
		/// Each score names a parameter with a min, a max and a weight.
		/// </summary>
		public string param;
		public float min;
		public float max;
		public float weight;
	}

	/// <summary>ターゲットの評価(SyncroStateSettingData.TargetScore になる)</summary>
	[Serializable]
	public class TargetScore
	{
		public string name;
		public string extends;
		public Score[] score;
	}

	/// <summary>ステートの移動先. condition は条件IDの後にそのパラメータが続く並び</summary>
	[Serializable]
	public class Branch
	{
		public string target;
		public string[][] condition;
	}

	[Serializable]
	public class Action
	{
		public string command;
		/// <summary>
		/// Parameters stay strings here, and the command that reads them interprets them.
		/// </summary>
		public string[] parameter;
	}

	[Serializable]
	public class State
	{
		public string name;
		public string extends;
		public Branch[] branch;
		public Branch[] interrupt;
		public Action[] enter;
		public Action[] leave;
		public Action[] action;
	}

	/// <summary>ステートテーブル(SyncroStateData になる)</summary>
	[Serializable]
	public class Table
	{
		public string name;
		public string extends;
		public State[] state;
	}

	public Command[] command;
	public MotionSet[] motion_set;
	public TableChange[] table_change;
	public TargetScore[] target_score;
	public Table[] table;
}
