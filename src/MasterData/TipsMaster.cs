/*
 * Holds the loading-screen tips and their conditions as two arrays. A tip's condition_ids refer to
 * the id field of TipsConditionMaster entries. The scene enum is a ulong flag set, so a single
 * option value can name several scenes at once.
 */
using System;

/// <summary>ロード画面のヒントのマスターデータ</summary>
[Serializable]
public class TipsMaster
{
	/// <summary>シーン(ビット)。条件の option01/option02 はこのビットの組み合わせ</summary>
	[Flags]
	public enum TipsConditionSceneID : ulong
	{
		None = 0,
		/// <summary>
		/// Each scene has its own bit, so masks combine with |: Battle (16) | BattleSingle (32) is
		/// 48, and testing with &amp; still finds each scene. Twenty bits are used out of the 64 a
		/// ulong holds.
		/// </summary>
		Title = 1ul << 0,
		EditRoom = 1ul << 1,
		EditFloor = 1ul << 2,
		ViewRoom = 1ul << 3,
		Battle = 1ul << 4,
		BattleSingle = 1ul << 5,
		BattleCOOP = 1ul << 6,
		BattleTest = 1ul << 7,
		BattleChallange = 1ul << 8,
		TutorialDefence = 1ul << 9,
		TutorialOffence = 1ul << 10,
		Replay = 1ul << 11,
		BattleReplayAttackWin = 1ul << 12,
		BattleReplayDefenseWin = 1ul << 13,
		Result = 1ul << 14,
		ResultSingle = 1ul << 15,
		ResultCOOP = 1ul << 16,
		ResultChallange = 1ul << 17,
		ResultReplayAttackWin = 1ul << 18,
		ResultReplayDefenseWin = 1ul << 19
	}

	/// <summary>チュートリアルの進み具合(条件の option01 の数値)</summary>
	public enum TipsConditionTutorialState
	{
		First = 0,
		Doing = 1,
		Finish = 2
	}

	/// <summary>ヒントを出す条件</summary>
	[Serializable]
	public class TipsConditionMaster
	{
		public uint id;
		/// <summary>条件の種類(1から9)</summary>
		public int type;
		/// <summary>
		/// Both options are strings, so a bitmask or a tutorial state must be parsed into a number
		/// before it is compared.
		/// </summary>
		public string option01;
		public string option02;
	}

	/// <summary>ヒント</summary>
	[Serializable]
	public class LoadingTipsMaster
	{
		public uint id;
		public string description_localize_key;
		/// <summary>選ばれやすさ</summary>
		public int weight;
		/// <summary>すべて満たすと出る条件のID</summary>
		public uint[] condition_ids;
	}

	public LoadingTipsMaster[] mst_loading_tips;
	public TipsConditionMaster[] mst_tips_conditions;
}
