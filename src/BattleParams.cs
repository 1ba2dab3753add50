/*
 * Holds the battle tuning values in one shared instance: screen fades, damage and hit calculation,
 * knockback, hate, condition timings and bonus durations. Every field keeps its initial value
 * until SetupParam runs. The only value SetupParam takes from the master constants is the swoon
 * division, and only when that constant is positive.
 */
using UnityEngine;

/// <summary>
/// バトルの調整値. 値はここに置き、ゲーム読み込み時 (SetupParam) にマスターデータの定数で上書きする
/// </summary>
public class BattleParams : TALDAREN.Singleton<BattleParams>
{
	// 画面
	public float FadeSpeed = 0.5f;
	public float BattleUIFadeOutTime = 1.0f;
	public Color grayOutColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	// HP ゲージはこの割合より小さく表示しない
	public float gaugeRemainHpRate = 0.05f;
	// 回復表示を更新するフレーム数
	public int recoverMPValueFrame = 10;
	public float DeadAudienceSpeed = 4.0f;
	public float DeadAudienceGradualMoveCentimeter = 0.5f;

	// ダメージ計算
	public float BaseDamagePowerDivision = 1f;
	public float ComboDamageDivision = 100f;
	public float CriticalDamageDivision = 1f;
	public float DefenceValue = 1f;
	public float AttributeValuePlus = 0f;
	public float AttributeProfitableDivision = 1f;
	public float AttributeDisadvantageDivision = 1f;
	public int LastDamageMin = 0;
	public int LastDamageMax = 2;
	public int LastDamageMinCritical = 0;
	public int LastDamageMaxCritical = 2;
	// 命中判定の乱数の上限 (命中率と同じ 0～1)
	public float RandomHitRateMax = 1f;
	// HP の割合がこれ以下で瀕死
	public float DyingValue = 0.2f;
	public float FinishBrowHitRateForRaidBoss = 0.1f;

	// ノックバック
	public float KnockBackType4Distance = 3f;
	public float KnockBackType4Time = 0.3f;

	// ヘイト
	public int HateUpValue = 10;
	public int HateUpValueNormalAttack = 1;
	public int HateDecreaseValue = 1;

	// 状態異常
	public float ConditionEffect = 0.2f;
	public float ConditionConfusionGiveTime = 3f;
	public float ConditionParalyzeGiveTime = 2f;
	public float ConditionBlindGiveTime = 3f;
	public float ConditionPoisonGiveTime = 5f;
	public float ConditionAttackDownGiveTime = 5f;
	public float ConditionDefenseDownGiveTime = 5f;
	public float ConditionSpeedDownGiveTime = 5f;
	public float ConditionSwoonGiveTime = 2f;
	public float ConditionSkillBindTime = 3f;
	public float ConditionStateDownTime = 5f;
	public float ConditionHateTime = 5f;
	// 毒・HP 回復が効く間隔(秒)
	public float ConditionPoisonTime = 1f;
	public float ConditionSpeedDownRate = 0.5f;
	// 状態ごとのループ SE (0 でなし)
	public int[] ConditionSEs = new int[CommonDefine.ConditionNum];
	// ランダム付与で麻痺・凍結・気絶になったときの時間の割る数
	public float RandomConditionDivision = 2f;
	/// <summary>
	/// Lists eight conditions, from Confusion through Swoon.
	/// </summary>
	public CommonDefine.Condition[] randomCondition = new CommonDefine.Condition[]
	{
		CommonDefine.Condition.Confusion, CommonDefine.Condition.Paralyze, CommonDefine.Condition.Blind, CommonDefine.Condition.Poisoning,
		CommonDefine.Condition.AttackDown, CommonDefine.Condition.DefenceDown, CommonDefine.Condition.SpeedDown, CommonDefine.Condition.Swoon,
	};
	// 感染する状態異常
	public CommonDefine.Condition[] infectCondition = new CommonDefine.Condition[] { CommonDefine.Condition.Poisoning, CommonDefine.Condition.InfectionTiny };
	// 敵に付ける状態 (悪い状態) のビット
	public int addConditionBitForEnemy = ConditionBits(CommonDefine.Condition.Confusion, CommonDefine.Condition.Swoon);
	// 味方に付ける状態 (良い状態) のビット
	public int addConditionBitForFriend = ConditionBits(CommonDefine.Condition.AttackUp, CommonDefine.Condition.TempInvincible);
	// 解除できる状態のビット
	public int canselConditionBit = ConditionBits(CommonDefine.Condition.Confusion, CommonDefine.Condition.Swoon);

	// ボーナスパラメータ
	public float bonusParamDontNockBackTime = 10f;
	public float bonusParamDontTrapTime = 10f;
	public float bonusParamReflectionTime = 10f;
	public float bonusParamReflectionDamageRate = 0.2f;
	public float bonusParamSeekTime = 10f;
	public float bonusParamSpeedUpTime = 10f;
	public float bonusParamSpeedUpRate = 0.2f;

	// その他
	public float ChainTime = 3f;
	public float BomberColisionDisableTime = 1f;
	public float ResurrectionWaitTime = 3f;
	public float calcMVPTime = 1f;
	// 入力がこの長さ以上なら攻撃しながら移動する
	public float startAttackMoveVector = 0.5f;

	/// <summary>
	/// Sets every bit from first to last inclusive, by enum value; e.g. values 1 to 3 give binary
	/// 1110, which is 14.
	/// </summary>
	private static int ConditionBits(CommonDefine.Condition first, CommonDefine.Condition last)
	{
		int bits = 0;
		for (int i = (int)first; i <= (int)last; i++)
		{
			// C# uses only the low five bits of an int shift count, so an enum value of 32 or more
			// wraps around onto a low bit.
			bits |= 1 << i;
		}
		return bits;
	}

	/// <summary>
	/// マスターデータの定数を読み込む
	/// </summary>
	public void SetupParam()
	{
		ConstantsMaster constants = Worker.WorkerMasterData.instance.constants;
		// Without loaded constants, every field keeps its default.
		if (constants == null)
		{
			return;
		}
		// A zero or negative constant is ignored, so RandomConditionDivision stays positive,
		// starting from its default of 2.
		if (constants.division_swoon_time > 0f)
		{
			RandomConditionDivision = constants.division_swoon_time;
		}
	}
}
