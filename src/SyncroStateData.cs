/*
 * Holds AI behaviour tables as plain data. Each SyncroStateData is a named table of State entries,
 * and each State carries Branch arrays for normal and interrupt transitions plus Action arrays for
 * action, enter and leave. A Branch's targets are guarded by groups of Condition values. The
 * nested classes hold no logic beyond constructors and one implicit string-to-Condition
 * conversion, so everything here is field values read elsewhere. CreateTestData builds two
 * hard-coded tables with object initializers, and the second names the first in extends and
 * declares only some states. Command strings and parameters such as cSET_TARGET_SCORE "DEFAULT"
 * match names in SyncroStateSettingData's test data.
 */
using System;
using UnityEngine;

/// <summary>
/// One AI table, identified by id, whose states are held as a flat array rather than a lookup by
/// name.
/// </summary>
public class SyncroStateData
{
	/// <summary>
	/// Test ids such as "ai_table_0001" are the same strings listed in
	/// SyncroStateSettingData.StateTableChange.state_table.
	/// </summary>
	public string id;
	/// <summary>
	/// Id of another table, e.g. "ai_table_0001" for ai_table_0002; null when the constructor's
	/// default is used.
	/// </summary>
	public string extends;
	/// <summary>
	/// Stays null until an object initializer assigns it; neither constructor sets it.
	/// </summary>
	public SyncroStateData.State[] state;

	/// <summary>
	/// Leaves id, extends and state all null.
	/// </summary>
	public SyncroStateData()
	{
	}

	/// <summary>
	/// Sets only the two names; the state array must be supplied afterwards, as CreateTestData does
	/// with an initializer.
	/// </summary>
	public SyncroStateData( string id, string extends = null)
	{
		this.id = id;
		this.extends = extends;
	}

	#region CreateTestData
	/// <summary>
	/// Allocates a new object graph on every call and caches nothing. Nothing checks that branch
	/// targets or extends names resolve to declared states.
	/// </summary>
	public static SyncroStateData[] CreateTestData()
	{
		#region setting

		// ai_table_0001 comes first and ai_table_0002 second. The second table lists only start,
		// terminate, three FloorMove states and chase, and its chase branch goes to "search",
		// which only ai_table_0001 declares.
		var parsed = new SyncroStateData[] {
			new SyncroStateData("ai_table_0001") {
				// Declares 13 states. chase, attack, skill0, skill2, skill3_exec and skill3_cancel
				// pass "act" as extends and set only action, so their own branch arrays stay null.
				// terminate is built from its name alone, so every array on it is null. Branch
				// targets such as "skill0:1" and condition ids such as "TARGET_DISTANCE:GT" carry
				// a colon suffix after the base name. died and withdraw use target-less interrupt
				// branches with one string-converted condition each.
				state = new SyncroStateData.State[] {
					// START
					new SyncroStateData.State( "start")
					{
						// The single branch has no condition (null). In the enter list, numbers
						// are kept as strings, e.g. "4.0", and cSET_ATK_EFFECT appears twice,
						// first with one parameter and then with three.
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "chase"),
						},
						enter = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET_SCORE", "DEFAULT"),
							new SyncroStateData.Action( "cSET_MOTION", "DEFAULT"),
							new SyncroStateData.Action( "cSET_RANGE", "4.0"),
							new SyncroStateData.Action( "cSET_SPEED", "0.0", "5.0"),
							new SyncroStateData.Action( "cSET_ATK_EFFECT", "10001"),
							new SyncroStateData.Action( "cSET_ATK_EFFECT", "10301", "AllPlayers", "Ggn_S03_Atk"),			// スキル３攻撃カット演出テスト
						},
					},

					// TERMINATE
					new SyncroStateData.State( "terminate"),

					// SEARCH
					new SyncroStateData.State( "search")
					{
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "search") { condition = new Condition[][] {
								new Condition[] { "ALONE" },
							}},
							new SyncroStateData.Branch( "chase"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cWAIT", "2"),
						},
					},

					// ACT
					new SyncroStateData.State( "act")
					{
						branch = new SyncroStateData.Branch[] {
							// スキル１：複数標的攻撃
							new SyncroStateData.Branch( "skill0:1") { condition = new Condition[][] {
								new Condition[] { new Condition("TARGET_DISTANCE", "3" ) },
							}},
							// 通常攻撃
							new SyncroStateData.Branch( "attack:1") { condition = new Condition[][] {
								new Condition[] { new Condition("TARGET_DISTANCE", "3" ) },
							}},
							// スキル２：強攻撃
							new SyncroStateData.Branch( "skill2:1") { condition = new Condition[][] {
								new Condition[] { new Condition("TARGET_DISTANCE:GT", "12" ) },
							}},
							// スキル３：割り込み不可攻撃
							new SyncroStateData.Branch( "skill3:1") { condition = new Condition[][] {
								new Condition[] { new Condition("TARGET_DISTANCE:GT", "12" ) },
							}},
							new SyncroStateData.Branch( "search") { condition = new Condition[][] {
								new Condition[] { "ALONE" },
							}},
							new SyncroStateData.Branch( "chase"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
						},
					},

					// CHASE
					new SyncroStateData.State( "chase", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
							new SyncroStateData.Action( "cPATHFIND" ),
							new SyncroStateData.Action( "cNAVIGATE", "180", "4", "1" ),
						},
					},

					// ATTACK
					new SyncroStateData.State( "attack", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "180" ),
							new SyncroStateData.Action( "cATK0", "0", "1", "2" ),
						},
					},

					// SKILL0
					new SyncroStateData.State( "skill0", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "180" ),
							new SyncroStateData.Action( "cSKL0", "0", "1000101", "1" ),	// マスタードラゴンの「スタンプ」
						},
					},

					// SKILL2
					new SyncroStateData.State( "skill2", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "180" ),
							new SyncroStateData.Action( "cSKL0", "1", "1000102", "1" ),	// マスタードラゴンの「スマッシュ」
						},
					},

					// SKILL3
					new SyncroStateData.State( "skill3")
					{
						branch = new SyncroStateData.Branch[] {
							// ダメージ / 麻痺/気絶
							new SyncroStateData.Branch( "skill3_cancel") { condition = new Condition[][] {
								new Condition[] { new Condition("STATE_DAMAGE", "5" ) },
								new Condition[] { new Condition("CONDITION", "Paralyze|Swoon" ) },
							}},
							// 無條件
							new SyncroStateData.Branch( "skill3_exec"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSKL0", "2", "1000103", "1" ),	// スキル３　溜め
						},
					},

					// SKILL3 EXEC
					new SyncroStateData.State( "skill3_exec", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSKL0", "3", "1000103", "1" ),	// スキル３　発動
						},
					},

					// SKILL3 CANCEL
					new SyncroStateData.State( "skill3_cancel", "act")
					{
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cDAMAGE", "S" ),
							new SyncroStateData.Action( "cWAIT", "3" ),
						},
					},

					// DIED
					new SyncroStateData.State( "died")
					{
						interrupt = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch() { condition = new Condition[][] { new Condition[] { "DIED"	}} ,},
						},
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "terminate"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cDOWN"),
						},
					},

					// WITHDRAW
					new SyncroStateData.State( "withdraw")
					{
						interrupt = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch() { condition = new Condition[][] { new Condition[] { "WITHDRAW"	}} ,},
						},
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "terminate"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cWITHDRAW"),
						},
					},
				}
			},
			new SyncroStateData("ai_table_0002", "ai_table_0001") {
				state = new SyncroStateData.State[] {
					// START
					new SyncroStateData.State( "start")
					{
						// Branches unconditionally to FloorMove1, while FloorMove1 and FloorMove2
						// branch only to each other. Both extend FloorMove, whose single chase
						// branch carries two one-condition groups. Each FloorMove action list is
						// split by cYIELD into two locate/turn/move runs with mirrored
						// coordinates: "14","0" then "0","14" in FloorMove1, and "-14","0" then
						// "0","-14" in FloorMove2.
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "FloorMove1"),
						},
						enter = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET_SCORE", "HATEONLY"),
							new SyncroStateData.Action( "cSET_MOTION", "DEFAULT"),
							new SyncroStateData.Action( "cSET_SPEED", "0.0", "5.0"),
							new SyncroStateData.Action( "cSET_ATK_EFFECT", "10001"),
							new SyncroStateData.Action( "cSET_ATK_EFFECT", "10301", "AllPlayers", "Ggn_S03_Atk"),			// スキル３攻撃カット演出テスト
						},
					},

					// TERMINATE
					new SyncroStateData.State( "terminate"),

					// FLOOR MOVE
					new SyncroStateData.State( "FloorMove")
					{
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "chase") { condition = new Condition[][] {
								new Condition[] { new Condition("STATE_DAMAGE%", "1" ) },
								new Condition[] { new Condition("CONDITION", "Paralyze|Swoon" ) },
							}},
						},
					},

					// FLOOR MOVE1
					new SyncroStateData.State( "FloorMove1", "FloorMove")
					{
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "FloorMove2"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cLOCATE", "14", "0" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "90" ),
							new SyncroStateData.Action( "cMOVE_TO_TARGET", "10" ),

							new SyncroStateData.Action( "cYIELD"),

							new SyncroStateData.Action( "cLOCATE", "0", "14" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "90" ),
							new SyncroStateData.Action( "cMOVE_TO_TARGET", "10" ),
						},
					},

					// FLOOR MOVE2
					new SyncroStateData.State( "FloorMove2", "FloorMove")
					{
						branch = new SyncroStateData.Branch[] {
							new SyncroStateData.Branch( "FloorMove1"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cLOCATE", "-14", "0" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "90" ),
							new SyncroStateData.Action( "cMOVE_TO_TARGET", "10" ),

							new SyncroStateData.Action( "cYIELD"),

							new SyncroStateData.Action( "cLOCATE", "0", "-14" ),
							new SyncroStateData.Action( "cTURN_TO_TARGET", "90" ),
							new SyncroStateData.Action( "cMOVE_TO_TARGET", "10" ),
						},
					},

					// CHASE
					new SyncroStateData.State( "chase")
					{
						branch = new SyncroStateData.Branch[] {
							// 無視
							new SyncroStateData.Branch( "search") { condition = new Condition[][] {
								new Condition[] { "ALONE" },
							}},
							// 追いかけ続ける
							new SyncroStateData.Branch( "chase"),
						},
						action = new SyncroStateData.Action[] {
							new SyncroStateData.Action( "cSET_TARGET", "0" ),
							new SyncroStateData.Action( "cPATHFIND" ),							// ゴールを更新
							new SyncroStateData.Action( "cNAVIGATE", "180", "4", "1" ),		// ゴールまでの移動
						},
					},

				}
			},
		};

		#endregion
		return parsed;
	}
	#endregion

	/// <summary>
	/// ステート
	/// </summary>
	public class State
	{
		/// <summary>
		/// The string Branch.target and State.extends values refer to, e.g. "act".
		/// </summary>
		public string name;				// ステート名
		/// <summary>
		/// In the test data this holds the name of another state in the same table ("act",
		/// "FloorMove").
		/// </summary>
		public string extends;			// 残りのブランチは継承する
		/// <summary>
		/// Null when not assigned, as on terminate and on states that only extend "act".
		/// </summary>
		public SyncroStateData.Branch[] branch;	// 移動先のリスト
		/// <summary>
		/// Set only on died and withdraw in the test data, whose entries have a null target and one
		/// condition group.
		/// </summary>
		public SyncroStateData.Branch[] interrupt;	// 割り込み行動
		public SyncroStateData.Action[] action;	// 実行アクションのリスト
		/// <summary>
		/// Assigned only on the start states in the test data.
		/// </summary>
		public SyncroStateData.Action[] enter;		// 次ステートの入り口から実行するアクション
		/// <summary>
		/// Never assigned in the test data, so it is always null there.
		/// </summary>
		public SyncroStateData.Action[] leave;		// 次ステートの出口から実行するアクション

		/// <summary>
		/// Leaves every field null.
		/// </summary>
		public State()
		{
		}

		/// <summary>
		/// Sets only the two names; all Branch and Action arrays stay null until an initializer
		/// fills them.
		/// </summary>
		public State(string name, string extends = null)
		{
			this.name = name;
			this.extends = extends;
		}
	}

	/// <summary>
	/// 進行条件
	/// </summary>
	public class Condition
	{
		public string id;				// 条件名
		/// <summary>
		/// The params constructor called with no extra arguments leaves this as an empty array;
		/// only the parameterless constructor leaves it null.
		/// </summary>
		public string[] parameter;		// パラメータのリスト

		public Condition()
		{
		}

		/// <summary>
		/// Condition("TARGET_DISTANCE", "3") gives id "TARGET_DISTANCE" and parameter {"3"}.
		/// </summary>
		public Condition(string id, params string[] parameter)
		{
			this.id = id;
			this.parameter = parameter;
		}

		/// <summary>
		/// Lets bare string literals sit in Condition arrays: { "ALONE" } becomes one Condition
		/// with id "ALONE" and an empty parameter array. A null string still yields a new Condition
		/// whose id is null, not a null reference.
		/// </summary>
		public static implicit operator SyncroStateData.Condition(string id)
		{
			return new SyncroStateData.Condition(id);
		}
	}

	/// <summary>
	/// 進行制御
	/// </summary>
	public class Branch
	{
		/// <summary>
		/// Null for interrupt branches built with the parameterless constructor.
		/// </summary>
		public string target;			// 次ステートのターゲット名
		/// <summary>
		/// Outer array of groups, each group an inner array of Conditions; null when no condition
		/// is given.
		/// </summary>
		public SyncroStateData.Condition[][] condition;	// 進行条件の配列 {cond0+cond1} , {cond0+cond2}

		public Branch()
		{
		}

		/// <summary>
		/// The test data never passes condition here; it assigns the field through an object
		/// initializer instead.
		/// </summary>
		public Branch(string target, SyncroStateData.Condition[][] condition = null)
		{
			this.target = target;
			this.condition = condition;
		}
	}

	/// <summary>
	/// 実行アクション
	/// </summary>
	public class Action
	{
		/// <summary>
		/// Matches a SyncroStateSettingData.Command.name, e.g. "cWAIT".
		/// </summary>
		public string command;			// アクションのコマンド名
		/// <summary>
		/// Always strings, numbers included (e.g. "180"); an empty array when only the command is
		/// given, as with cPATHFIND.
		/// </summary>
		public string[] parameter;		// アクションのパラメータ

		public Action()
		{
		}

		public Action(string command, params string[] parameter)
		{
			this.command = command;
			this.parameter = parameter;
		}
	}


}
