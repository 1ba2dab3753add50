/*
 * Holds one hit's data: the attacker, damage and critical modifiers, the hit chance, up to three
 * status conditions with their strengths, and chain-skill data. An attacker builds it, a skill's
 * Modify adjusts it, and the receiving HitArea or ActorCtrl reads it.
 */
using UnityEngine;

/// <summary>
/// 攻撃情報: 攻撃側が作り、HitArea/ActorCtrl.Damage に渡す一撃分のデータ
/// </summary>
public class AttackInfo
{
	/// <summary>
	/// ヒットエフェクトの種類 (etc の EffectTypeBit に入る 4 bit)
	/// </summary>
	public enum HitEffectType
	{
		None = 0,
		Critical = 1,
	}

	/// <summary>
	/// マスターの攻撃種別 (AttackTypeMaster) から作る攻撃の型
	/// </summary>
	public class AttackType
	{
		public float damageBoost = 1f;
		public int[] conditions;
		public float time;
		public int knockBackType = 1;
		public int mp_recover_value;
		public int combo;
	}

	/// <summary>
	/// チェインスキルの情報
	/// </summary>
	public class ChainInfo
	{
		public int skillKind;
		public int skillLevel;
		public int skillID;
		public int chain_skill_ID;
		public float chainTime;
	}

	// 攻撃者
	public Transform attacker;
	public CharacterStatus attackerStatus;
	public PhotonView myPhotonView;
	// ローカルだけに効く攻撃か
	public bool affectOnlyLocal;

	// ダメージ倍率
	public float damageBoost = 1f;
	public float bonusDamageBoost;
	public float addCriticalRate;
	public float criticalHitBounus;
	public CommonDefine.EquipAttribute attribute = CommonDefine.EquipAttribute.NORMAL;
	public CommonDefine.EnemyKind enemyKind = CommonDefine.EnemyKind.None;
	/// <summary>
	/// The default here is 0, not the 1 that AttackType and AttackArea use, so AOEEffect's
	/// AttackInfo keeps 0 unless the skill's Modify sets it.
	/// </summary>
	public int knockBackType;
	public int combo;
	public int mpRecoverCorrection;
	public int hate;

	// 命中
	public float hitRate = 1f;
	public bool forceHit;

	// 状態異常 (スキルと同じく 3 枠)
	public CommonDefine.Condition[] conditions = new CommonDefine.Condition[] { CommonDefine.Condition.None, CommonDefine.Condition.None, CommonDefine.Condition.None };
	public float[] conditionEffect = new float[3];
	public float time;
	public float hitConditionRate = 1f;
	public float addConditionTime;
	public bool cancelConditionFlag;
	public CommonDefine.LocalCondition localcondition;
	public float localConditionEffect;
	public float infectRate;
	public int infectNum;

	public float resorbHPRate;
	public float finishBrowHPRate;
	public bool explodeFlag;

	public HitEffectType hitEffectType = HitEffectType.None;
	public ChainInfo chainInfo = new ChainInfo();
}
