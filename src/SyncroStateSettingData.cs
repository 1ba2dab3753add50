/*
 * Holds the settings tables that AI actions name. Command maps an action command name to an action
 * key, a motion id and a time. MotionSetting groups Motion entries that map a motion id to clip
 * names and a condition key. TargetScore lists weighted parameters, and StateTableChange maps
 * level ranges to state table ids. The types are plain field containers with no behaviour, filled
 * only through object initializers in CreateTestData. Every Command.motion value matches a
 * Motion.id in the DEFAULT setting, and the command names cover all Action.command strings used in
 * SyncroStateData's test tables.
 */
using UnityEngine;

/// <summary>
/// All four arrays are null on a new instance until something assigns them.
/// </summary>
public class SyncroStateSettingData
{
	public SyncroStateSettingData.MotionSetting[] motionSetting;
	public SyncroStateSettingData.TargetScore[] targetScore;
	public SyncroStateSettingData.Command[] command;
	/// <summary>
	/// Holds StateTableChange rows in level order within the test data.
	/// </summary>
	public SyncroStateSettingData.StateTableChange[] state_table_change;

	#region CreateTestData
	/// <summary>
	/// Builds a fresh instance on every call and fills the four arrays in turn: command, motion
	/// setting, target score, then state table change. No cross-reference between them is checked.
	/// </summary>
	public static SyncroStateSettingData CreateTestData()
	{
		var setting = new SyncroStateSettingData();

		// Holds 27 commands. cATK0 and cATK1 share action "ATK", and cWAIT and cEMOTE share
		// "WAIT", so these pairs differ only in motion. Only cDAMAGE and cEMOTE have a nonzero
		// time (1).
		setting.command = new SyncroStateSettingData.Command[] {
			new SyncroStateSettingData.Command { name="cYIELD", action="YIELD", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cDESTROY", action="DESTROY", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_TARGET", action="SET_TARGET", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_TARGET_SCORE", action="SET_TARGET_SCORE", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_MOTION", action="SET_MOTION", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSTAY", action="STAY", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSYNC", action="SYNC", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cDAMAGE", action="DAMAGE", motion="mDAMAGE", time=1, },
			new SyncroStateSettingData.Command { name="cDOWN", action="DOWN", motion="mDOWN", time=0 },
			new SyncroStateSettingData.Command { name="cWITHDRAW", action="WITHDRAW", motion="mWITHDRAW", time=0 },
			new SyncroStateSettingData.Command { name="cWAKEUP", action="WAKEUP", motion="mWAKEUP", time=0 },
			new SyncroStateSettingData.Command { name="cWAIT", action="WAIT", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cEMOTE", action="WAIT", motion="mEMOTE", time=1, },
			new SyncroStateSettingData.Command { name="cLOCATE", action="LOCATE", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cTURN_TO_TARGET", action="TURN_TO_TARGET", motion="mTURN", time=0 },
			new SyncroStateSettingData.Command { name="cMOVE_TO_TARGET", action="MOVE_TO_TARGET", motion="mMOVE", time=0 },
			new SyncroStateSettingData.Command { name="cWARP_TO_TARGET", action="WARP_TO_TARGET", motion="mWARP", time=0 },
			new SyncroStateSettingData.Command { name="cATK0", action="ATK", motion="mATK0", time=0 },
			new SyncroStateSettingData.Command { name="cATK1", action="ATK", motion="mATK1", time=0 },
			new SyncroStateSettingData.Command { name="cSKL0", action="SKL", motion="mSKL0", time=0 },
			new SyncroStateSettingData.Command { name="cPATHFIND", action="PATHFIND", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cNAVIGATE", action="NAVIGATE", motion="mNAVIGATE", time=0 },
			new SyncroStateSettingData.Command { name="cEFFECT", action="EFFECT", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cFORCE_DAMAGE", action="FORCE_DAMAGE", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_ATK_EFFECT", action="SET_ATK_EFFECT", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_RANGE", action="SET_RANGE", motion="mIDLE", time=0 },
			new SyncroStateSettingData.Command { name="cSET_SPEED", action="SET_SPEED", motion="mIDLE", time=0 },
		};

		// DEFAULT defines 13 motions covering every Command.motion above. ANGRY and SLEEP name
		// DEFAULT in extends and redefine only mIDLE. Multi-clip entries carry a condition key,
		// e.g. mDAMAGE with three clips and "DAMAGE", while single-clip entries leave condition
		// null. mATK0 and mATK1 are identical except for speed, 1 versus 2.
		setting.motionSetting = new SyncroStateSettingData.MotionSetting[] {
			new SyncroStateSettingData.MotionSetting {
				// Same string passed as the cSET_MOTION parameter in the SyncroStateData test
				// tables.
				id = "DEFAULT",
				motion = new SyncroStateSettingData.Motion[] {
					new SyncroStateSettingData.Motion {id="mDOWN", kind="Down", motion=new string[]{"@down"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mWITHDRAW", kind="Down", motion=new string[]{"@warp"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mWAKEUP", kind="WakeUp", motion=new string[]{"@wakeup"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mIDLE", kind="Wait", motion=new string[]{"@stay"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mEMOTE", kind="Wait", motion=new string[]{"@provocations[0]"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mDAMAGE", kind="Damage", motion=new string[]{"@damageS", "@damageL", "@damageLL"}, condition="DAMAGE", speed=1 },
					new SyncroStateSettingData.Motion {id="mATK0", kind="ComboA", motion=new string[]{"@comboA1", "@comboB1", "@comboC1"}, condition="ATKNO", speed=1 },
					new SyncroStateSettingData.Motion {id="mATK1", kind="ComboA", motion=new string[]{"@comboA1", "@comboB1", "@comboC1"}, condition="ATKNO", speed=2 },
					new SyncroStateSettingData.Motion {id="mTURN", kind="Run", motion=new string[]{"@turn[0]", "@turn[1]"}, condition="DIR", speed=1 },
					new SyncroStateSettingData.Motion {id="mMOVE", kind="Run", motion=new string[]{"@move[0]", "@move[1]"}, condition="SPEED", speed=1 },
					new SyncroStateSettingData.Motion {id="mWARP", kind="Wait", motion=new string[]{"@stay"}, speed=1 },
					new SyncroStateSettingData.Motion {id="mSKL0", kind="Skill", motion=new string[]{"@skills[0]", "@skills[1]", "@skills[2]", "@skills[3]"}, condition="SKLNO", speed=1 },
					new SyncroStateSettingData.Motion {id="mNAVIGATE", kind="Run", motion=new string[]{"@move[0]", "@move[1]", "@turn[0]", "@turn[1]"}, condition="NAVIGATE", speed=1 },
				}
			},
			new SyncroStateSettingData.MotionSetting {
				id = "ANGRY",
				extends = "DEFAULT",
				motion = new SyncroStateSettingData.Motion[] {
					new SyncroStateSettingData.Motion {id="mIDLE", kind="Wait", motion=new string[]{"@provocations[0]"}, speed=1 },
				}
			},
			new SyncroStateSettingData.MotionSetting {
				id = "SLEEP",
				extends = "DEFAULT",
				motion = new SyncroStateSettingData.Motion[] {
					new SyncroStateSettingData.Motion {id="mIDLE", kind="Wait", motion=new string[]{"@down"}, speed=1 },
				}
			},
		};

		// In DEFAULT, HP (1000 and 100) and DISTANCE (16 and 2) have min greater than max, while
		// MP, ATK and HATE have min below max, so min and max are not low/high bounds throughout.
		// HATE weighs 10 against 1 for the rest. HATEONLY repeats just the HATE entry. Neither
		// entry sets extends.
		setting.targetScore = new SyncroStateSettingData.TargetScore[] {
			new SyncroStateSettingData.TargetScore {
				// Matches the cSET_TARGET_SCORE parameter "DEFAULT"; "HATEONLY" below is the one
				// used by ai_table_0002.
				name = "DEFAULT",
				score = new SyncroStateSettingData.TargetScoreParameter[] {
					new SyncroStateSettingData.TargetScoreParameter { param="HP", min=1000, max=100, weight=1 },
					new SyncroStateSettingData.TargetScoreParameter { param="MP", min=100, max=1000, weight=1 },
					new SyncroStateSettingData.TargetScoreParameter { param="ATK", min=000, max=1000, weight=1 },
					new SyncroStateSettingData.TargetScoreParameter { param="DISTANCE", min=16, max=2, weight=1 },
					new SyncroStateSettingData.TargetScoreParameter { param="HATE", min=0, max=999, weight=10 },
				}
			},
			new SyncroStateSettingData.TargetScore {
				name = "HATEONLY",
				score = new SyncroStateSettingData.TargetScoreParameter[] {
					new SyncroStateSettingData.TargetScoreParameter { param="HATE", min=0, max=999, weight=10 },
				}
			}
		};

		// Six rows of five levels each, running 1–5 through 26–30 without gaps or overlap, so a
		// level of 0 or above 30 falls in no row. Rows list two or three tables. Only the 1–5 row
		// names tables that SyncroStateData.CreateTestData builds.
		setting.state_table_change = new SyncroStateSettingData.StateTableChange[] {
			new SyncroStateSettingData.StateTableChange {
				minLv = 1,
				maxLv = 5,
				state_table = new string[] { "ai_table_0001", "ai_table_0002" },
			},
			new SyncroStateSettingData.StateTableChange {
				minLv = 6,
				maxLv = 10,
				state_table = new string[] { "ai_table_0003", "ai_table_0004" },
			},
			new SyncroStateSettingData.StateTableChange {
				minLv = 11,
				maxLv = 15,
				state_table = new string[] { "ai_table_0005", "ai_table_0006", "ai_table_0007" },
			},
			new SyncroStateSettingData.StateTableChange {
				minLv = 16,
				maxLv = 20,
				state_table = new string[] { "ai_table_0008", "ai_table_0009", "ai_table_0010" },
			},
			new SyncroStateSettingData.StateTableChange {
				minLv = 21,
				maxLv = 25,
				state_table = new string[] { "ai_table_0011", "ai_table_0012", "ai_table_0013" },
			},
			new SyncroStateSettingData.StateTableChange {
				minLv = 26,
				maxLv = 30,
				state_table = new string[] { "ai_table_0014", "ai_table_0015", "ai_table_0016" },
			},
		};

		return setting;
	}

	#endregion

	/// <summary>
	/// Links an action command name to the action key and motion it uses.
	/// </summary>
	public class Command
	{
		/// <summary>
		/// Compared against SyncroStateData.Action.command strings such as "cSKL0".
		/// </summary>
		public string name;		// コマンド名
		/// <summary>
		/// Not unique: several commands point to the same action key.
		/// </summary>
		public string action;	// 使用するアクション名
		/// <summary>
		/// Matches a Motion.id, e.g. "mIDLE".
		/// </summary>
		public string motion;	// 使用するモーション名
		/// <summary>
		/// Only 0 or 1 in the test data.
		/// </summary>
		public float time;		// 発動にかかる時間
	}

	/// <summary>
	/// Resolved by id within a MotionSetting.
	/// </summary>
	public class Motion
	{
		public string id;		// モーションＩＤ
		public string kind;		// モーション種別名
		public string[] motion;	// 使用するアニメーションクリップ名
		/// <summary>
		/// Set only where several clips are listed, e.g. "ATKNO" with three combo clips.
		/// </summary>
		public string condition;// 条件に使用するパラメータ
		/// <summary>
		/// The only field that differs between mATK0 (1) and mATK1 (2).
		/// </summary>
		public float speed;		// アニメーションの速度
	}

	/// <summary>
	/// A named set of Motion overrides, possibly layered on another set.
	/// </summary>
	public class MotionSetting
	{
		public string id;			// モーション設定番号
		/// <summary>
		/// Id of another MotionSetting, e.g. "DEFAULT"; left null on DEFAULT itself.
		/// </summary>
		public string extends;		// 残りの部分は継承する
		/// <summary>
		/// Under extends, this may hold only the overridden motions, as ANGRY and SLEEP hold just
		/// mIDLE.
		/// </summary>
		public SyncroStateSettingData.Motion[] motion;	// 個別設定
	}

	/// <summary>
	/// target score parameter
	/// </summary>
	public class TargetScoreParameter
	{
		/// <summary>
		/// Names such as "HP", "DISTANCE" or "HATE".
		/// </summary>
		public string param;		// parameter name
		public float min;			// 最小値
		public float max;			// 最大値
		/// <summary>
		/// 10 for HATE and 1 for every other test parameter.
		/// </summary>
		public float weight;		// balance weight
	}

	/// <summary>
	/// target score
	/// </summary>
	public class TargetScore
	{
		/// <summary>
		/// The string cSET_TARGET_SCORE passes as its first parameter.
		/// </summary>
		public string name;							// target score name
		/// <summary>
		/// Unset, and so null, on both test entries.
		/// </summary>
		public string extends;						// 残りの部分は継承する
		/// <summary>
		/// Order as declared; HATEONLY has a single entry.
		/// </summary>
		public SyncroStateSettingData.TargetScoreParameter[] score;	// parameter
	}

	/// <summary>
	/// レベル別ＩＤテーブル
	/// </summary>
	public class StateTableChange
	{
		/// <summary>
		/// The test rows step by five: 1, 6, 11, 16, 21, 26.
		/// </summary>
		public int minLv;			// 最小レベル
		/// <summary>
		/// Paired with minLv as 5, 10, 15, 20, 25, 30.
		/// </summary>
		public int maxLv;			// 最大レベル
		/// <summary>
		/// Ids in the form of SyncroStateData.id, e.g. "ai_table_0001".
		/// </summary>
		public string[] state_table;	// 使用するステートテーブル
	}
}
