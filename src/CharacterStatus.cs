/*
 * Holds one combatant's stats and short-lived battle state. CalcParam builds the base values from
 * the level row and six equipment slots; equipment and passive bonuses then add up in bonusParams,
 * and AddStatusBonusParameter applies them once. Conditions are a flag array indexed by
 * CommonDefine.Condition, plus one list of ConditionCtrl per condition that carries effect and
 * time; the flags pack into bit fields for sync. Cool times, chain sources and the combo window
 * only count down when their Update methods are called each frame. Awake must run before the
 * condition lists are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN.Network.CommonResponse.SubDescription;
using Worker;

/// <summary>
/// キャラクター(プレイヤー・敵・施設)のステータス
/// HP・MP・攻撃力などの値、状態異常、クールタイム、チェイン、コンボ、ヘイト、MVPポイントを持つ
/// </summary>
public class CharacterStatus : MonoBehaviour
{
	/// <summary>実行中のスキル</summary>
	public class Skill
	{
		public SkillBase skill;
		public int skillKind;
		public int levelIdx;

		public Skill(SkillBase skill, int skillKind, int levelIdx)
		{
			this.skill = skill;
			this.skillKind = skillKind;
			this.levelIdx = levelIdx;
		}
	}

	/// <summary>状態のビット(名前は CommonDefine.Condition と揃える)</summary>
	[Flags]
	public enum Status : long
	{
		None = 0,
		/// <summary>
		/// The status getter sets bit i for condition index i, so each name here has to sit at the
		/// same index in CommonDefine.Condition; bit 0 is never set.
		/// </summary>
		Confusion = 1L << 1,
		Paralyze = 1L << 2,
		Blind = 1L << 3,
		Poisoning = 1L << 4,
		HateUp = 1L << 5,
		AttackDown = 1L << 6,
		DefenceDown = 1L << 7,
		SpeedDown = 1L << 8,
		SkillBind = 1L << 9,
		StateDown = 1L << 10,
		Swoon = 1L << 11,
		AttackUp = 1L << 12,
		DefenceUp = 1L << 13,
		SpeedUp = 1L << 14,
		CriticalUp = 1L << 15,
		DodgeUp = 1L << 16,
		HPRegen = 1L << 17,
		MPRegen = 1L << 18,
		ElementalUp = 1L << 19,
		ComboUp = 1L << 20,
		AvoidNockback = 1L << 21,
		AvoidTrap = 1L << 22,
		Counter = 1L << 23,
		CriticalDamageUp = 1L << 24,
		DamageGivenHPDrain = 1L << 25,
		DamageTakenAttackUp = 1L << 26,
		Reflection = 1L << 27,
		PersistentReflectDamage = 1L << 28,
		StateImmune = 1L << 29,
		TrapImmune = 1L << 30,
		TempInvincible = 1L << 31,
		/// <summary>
		/// These high bits come from fields outside conditionFlags (died, dying, _immune, _seek),
		/// not from the condition loop.
		/// </summary>
		Died = 1L << 40,
		Dying = 1L << 41,
		Immune = 1L << 42,
		Seek = 1L << 43,
	}

	/// <summary>飛び道具の当たり状態</summary>
	public enum ProjectileStatus
	{
		None,
		HitToActor,
		HitToDefault
	}

	/// <summary>クールタイム</summary>
	public class CoolTime
	{
		public int id;
		public float time;
	}

	/// <summary>チェイン元スキル</summary>
	class ChainSkill
	{
		public int skillID;
		public float time;
		public int targetViewID;
	}

	class PassiveSkillValue
	{
		public int skillID;
		public CommonDefine.PassiveSkillType type;
		public float value;
		public float effect;
	}

	// ---- 基本値
	public int level = 1;
	public int _exp;
	public int leagueID;
	public int orbNum = -1;
	public CommonDefine.UnitType isType;
	public CommonDefine.Gender gender;
	public Figure figure;
	public EquipInfo wpnInfo;
	public EquipInfo hlmInfo;
	public EquipInfo bdaInfo;
	public EquipInfo glvInfo;
	public EquipInfo btsInfo;
	public EquipInfo acsInfo;
	public Skills[] activeSkills = new Skills[0];
	public CommonDefine.WeaponCategory weaponCategory = CommonDefine.WeaponCategory.Sword;
	public CommonDefine.EquipAttribute weaponAttribute;
	public CommonDefine.EquipAttribute bodyAttribute;
	public int weaponAttributeValue;
	public int armorAttributeValue;
	public float criticalRate;
	public float _evasionRate;
	public float _criticalDamageRate;
	public int dps;

	/// <summary>
	/// The backing fields are clamped at zero by the _HP and _mp setters but not at the maximum;
	/// callers such as RecoverHP do that cap.
	/// </summary>
	int hp;
	int mp;
	public int _MaxHP;
	public int _maxMp;
	public int _Power;
	public int _defence;

	public int _HP
	{
		get { return hp; }
		// Example: assigning -15 stores 0; assigning 1200 with _MaxHP 1000 stores 1200.
		set { hp = Mathf.Max(value, 0); }
	}
	public int _mp
	{
		get { return mp; }
		set { mp = Mathf.Max(value, 0); }
	}

	// 表示・同期用の値
	public int _np_HP { get { return hp; } }
	public int _np_MaxHP { get { return _MaxHP; } }
	public int _np_mp { get { return mp; } }
	public int _np_maxMp { get { return _maxMp; } }
	public int _np_Power { get { return _Power; } }
	public int _np_defence { get { return _defence; } }
	public float _np_criticalRate { get { return criticalRate; } }
	public float _np_evasionRate { get { return _evasionRate; } }

	// ---- 状態
	public bool died;
	public bool withdraw;
	public bool angry;
	public bool praying;
	public bool magicImmune;
	public bool hitCritical;
	public bool isReflectionAttack;
	public bool remoteSkillUsing;
	public int damageStage;
	public int appealNumber;
	public int isPullingMagnetUnitID;
	public float mySize = 1.0f;
	public float actorSize = 1.0f;
	public DamageUI damageUI;
	public ActorCtrl actor { get; private set; }

	/// <summary>HPが瀕死ライン(BattleParams.DyingValue)以下</summary>
	public bool dying
	{
		// Example: with _MaxHP 1000 and DyingValue 0.2, dying is true at hp 200 or less. It is
		// always false once died is set or while _MaxHP is 0.
		get { return !died && _MaxHP > 0 && hp <= _MaxHP * BattleParams.instance.DyingValue; }
	}
	public float dyingPower;
	public float dyingDefence;

	// 敵の種類
	public bool plankton;
	public bool bone;
	public bool dragon;
	public bool fourLeg;
	public bool twoLeg;
	public bool bossNPC;
	public bool defenseUnit;
	public bool productionUnit;
	public bool strengthenUnit;

	// 状態異常の付与率・耐性率(CommonDefine.ConditionST の並び)
	public float[] conditionGiveRate = new float[(int)CommonDefine.ConditionST.None];
	public float[] conditionToleranceRate = new float[(int)CommonDefine.ConditionST.None];

	public List<ConditionCtrl>[] conditionCtrl;
	public List<ConditionCtrl>[] localConditionCtrl;
	bool[] conditionFlags = new bool[CommonDefine.ConditionNum];
	/// <summary>
	/// Conditions in this set cannot be switched off by SetCondition(condition, false) or by
	/// SetConditionBitField.
	/// </summary>
	HashSet<CommonDefine.Condition> eternalConditions = new HashSet<CommonDefine.Condition>();

	public bool _confusion { get { return conditionFlags[(int)CommonDefine.Condition.Confusion]; } set { conditionFlags[(int)CommonDefine.Condition.Confusion] = value; } }
	public bool _paralyze { get { return conditionFlags[(int)CommonDefine.Condition.Paralyze]; } set { conditionFlags[(int)CommonDefine.Condition.Paralyze] = value; } }
	public bool _blind { get { return conditionFlags[(int)CommonDefine.Condition.Blind]; } set { conditionFlags[(int)CommonDefine.Condition.Blind] = value; } }
	public bool _poisoning { get { return conditionFlags[(int)CommonDefine.Condition.Poisoning]; } set { conditionFlags[(int)CommonDefine.Condition.Poisoning] = value; } }
	public bool _hateUp { get { return conditionFlags[(int)CommonDefine.Condition.HateUp]; } set { conditionFlags[(int)CommonDefine.Condition.HateUp] = value; } }
	public bool _attackDown { get { return conditionFlags[(int)CommonDefine.Condition.AttackDown]; } set { conditionFlags[(int)CommonDefine.Condition.AttackDown] = value; } }
	public bool _defenceDown { get { return conditionFlags[(int)CommonDefine.Condition.DefenceDown]; } set { conditionFlags[(int)CommonDefine.Condition.DefenceDown] = value; } }
	public bool _speedDown { get { return conditionFlags[(int)CommonDefine.Condition.SpeedDown]; } set { conditionFlags[(int)CommonDefine.Condition.SpeedDown] = value; } }
	public bool _skillBind { get { return conditionFlags[(int)CommonDefine.Condition.SkillBind]; } set { conditionFlags[(int)CommonDefine.Condition.SkillBind] = value; } }
	public bool _stateDown { get { return conditionFlags[(int)CommonDefine.Condition.StateDown]; } set { conditionFlags[(int)CommonDefine.Condition.StateDown] = value; } }
	public bool _swoon { get { return conditionFlags[(int)CommonDefine.Condition.Swoon]; } set { conditionFlags[(int)CommonDefine.Condition.Swoon] = value; } }
	public bool _attackUp { get { return conditionFlags[(int)CommonDefine.Condition.AttackUp]; } set { conditionFlags[(int)CommonDefine.Condition.AttackUp] = value; } }
	public bool _defenceUp { get { return conditionFlags[(int)CommonDefine.Condition.DefenceUp]; } set { conditionFlags[(int)CommonDefine.Condition.DefenceUp] = value; } }
	public bool _speedUp { get { return conditionFlags[(int)CommonDefine.Condition.SpeedUp]; } set { conditionFlags[(int)CommonDefine.Condition.SpeedUp] = value; } }
	public bool _criticalUp { get { return conditionFlags[(int)CommonDefine.Condition.CriticalUp]; } set { conditionFlags[(int)CommonDefine.Condition.CriticalUp] = value; } }
	public bool _dodgeUp { get { return conditionFlags[(int)CommonDefine.Condition.DodgeUp]; } set { conditionFlags[(int)CommonDefine.Condition.DodgeUp] = value; } }
	public bool _hpRegen { get { return conditionFlags[(int)CommonDefine.Condition.HPRegen]; } set { conditionFlags[(int)CommonDefine.Condition.HPRegen] = value; } }
	public bool _mpRegen { get { return conditionFlags[(int)CommonDefine.Condition.MPRegen]; } set { conditionFlags[(int)CommonDefine.Condition.MPRegen] = value; } }
	public bool _elementalUp { get { return conditionFlags[(int)CommonDefine.Condition.ElementalUp]; } set { conditionFlags[(int)CommonDefine.Condition.ElementalUp] = value; } }
	public bool _comboUp { get { return conditionFlags[(int)CommonDefine.Condition.ComboUp]; } set { conditionFlags[(int)CommonDefine.Condition.ComboUp] = value; } }
	public bool _avoidNockback { get { return conditionFlags[(int)CommonDefine.Condition.AvoidNockback]; } set { conditionFlags[(int)CommonDefine.Condition.AvoidNockback] = value; } }
	public bool _counter { get { return conditionFlags[(int)CommonDefine.Condition.Counter]; } set { conditionFlags[(int)CommonDefine.Condition.Counter] = value; } }
	public bool _criticalDamageUp { get { return conditionFlags[(int)CommonDefine.Condition.CriticalDamageUp]; } set { conditionFlags[(int)CommonDefine.Condition.CriticalDamageUp] = value; } }
	public bool _damageGivenHPDrain { get { return conditionFlags[(int)CommonDefine.Condition.DamageGivenHPDrain]; } set { conditionFlags[(int)CommonDefine.Condition.DamageGivenHPDrain] = value; } }
	public bool _damageTakenAttackUp { get { return conditionFlags[(int)CommonDefine.Condition.DamageTakenAttackUp]; } set { conditionFlags[(int)CommonDefine.Condition.DamageTakenAttackUp] = value; } }
	/// <summary>
	/// Reads true when either Reflection or PersistentReflectDamage is set, but writes only
	/// Reflection, so setting it false can still read true.
	/// </summary>
	public bool _reflection { get { return conditionFlags[(int)CommonDefine.Condition.Reflection] || conditionFlags[(int)CommonDefine.Condition.PersistentReflectDamage]; } set { conditionFlags[(int)CommonDefine.Condition.Reflection] = value; } }
	public bool _stateImmune { get { return conditionFlags[(int)CommonDefine.Condition.StateImmune]; } set { conditionFlags[(int)CommonDefine.Condition.StateImmune] = value; } }
	/// <summary>
	/// Same pattern: the getter also counts AvoidTrap, the setter writes only TrapImmune.
	/// </summary>
	public bool _trapImmune { get { return conditionFlags[(int)CommonDefine.Condition.TrapImmune] || conditionFlags[(int)CommonDefine.Condition.AvoidTrap]; } set { conditionFlags[(int)CommonDefine.Condition.TrapImmune] = value; } }
	public bool _tempInvincible { get { return conditionFlags[(int)CommonDefine.Condition.TempInvincible]; } set { conditionFlags[(int)CommonDefine.Condition.TempInvincible] = value; } }

	// その場限りの状態(CommonDefine.LocalCondition)
	public bool _immune;
	public bool _seek;

	// パッシブ・装備由来の能力
	public bool _bowPenetration;
	public bool _bowRangeUp;
	public bool _twbRangeUp;
	public bool _searchRangeUp;
	public bool _elementalIgnore;
	public bool _damageImmune;
	public bool _resurrectionFlag;
	public int projectileNum = 1;
	public Projectile.Stub projectileStub = new Projectile.Stub();
	public ProjectileStatus projectileStatus { get; private set; }
	public float projectileHitTime { get; private set; }

	// スキル関連
	public Skill currentSkillExecuted;
	int skillTriggerValue;
	/// <summary>
	/// Every assignment raises OnUseSkill, even when the value is unchanged.
	/// </summary>
	public int skillTrigger
	{
		get { return skillTriggerValue; }
		set
		{
			skillTriggerValue = value;
			if (OnUseSkill != null)
			{
				OnUseSkill(value);
			}
		}
	}
	public float counterSuccessRate;
	public float counterDamageRate;
	public float damageTakenAttackUpValue;
	public float reflectionRate;
	public float resurrectionRate;
	public List<CoolTime> coolTimeList = new List<CoolTime>();
	List<PassiveSkillValue> passiveSkills = new List<PassiveSkillValue>();
	/// <summary>
	/// Indexed by the CommonDefine.BonusParam value; sums build up across SetBonusParameter calls
	/// until CreateBonusParamArray starts them over.
	/// </summary>
	float[] bonusParams;

	// 攻撃中
	bool attackingValue;
	/// <summary>
	/// Unlike skillTrigger, OnAttacking fires only when the value actually changes.
	/// </summary>
	public bool attacking
	{
		get { return attackingValue; }
		set
		{
			bool changed = attackingValue != value;
			attackingValue = value;
			if (changed && OnAttacking != null)
			{
				OnAttacking(value);
			}
		}
	}
	public event Action<bool> OnAttacking;
	public event Action<int> OnUseSkill;

	// コンボ
	public int combo;
	public int comboStage;
	public float comboKeepTime;
	public float comboDamageRate = 1.0f;
	public bool comboSuccessed;
	public bool comboFailed;

	// チェイン
	public bool chainSuccess;
	public bool chainSuccessed;
	public int keepChainSkillId;
	List<ChainSkill> chainSkills = new List<ChainSkill>();

	// ヘイト・MVP
	public int hate;
	int hatePlusValue;
	public int mvpPoint;
	int mvpSkillKind = -1;
	int mvpSkillLevel;

	/// <summary>
	/// Makes AddStatusBonusParameter apply once; only CreateBonusParamArray clears it.
	/// </summary>
	bool bonusAdded;

	void Awake()
	{
		// One list per Condition index and one per LocalCondition member; condition methods that
		// index these lists fail if they are called before Awake.
		conditionCtrl = new List<ConditionCtrl>[CommonDefine.ConditionNum];
		for (int i = 0; i < conditionCtrl.Length; i++)
		{
			conditionCtrl[i] = new List<ConditionCtrl>();
		}
		int localNum = Enum.GetValues(typeof(CommonDefine.LocalCondition)).Length;
		localConditionCtrl = new List<ConditionCtrl>[localNum];
		for (int i = 0; i < localConditionCtrl.Length; i++)
		{
			localConditionCtrl[i] = new List<ConditionCtrl>();
		}
		CreateBonusParamArray();
	}

	public void SetActorCtrl(ActorCtrl actorCtrl)
	{
		actor = actorCtrl;
	}

	/// <summary>同期用の状態ビット</summary>
	public Status status
	{
		get
		{
			Status s = Status.None;
			// Loops from index 1 up to index 31 at most; CheckCondition routes Reflection through
			// _reflection, so PersistentReflectDamage also sets that bit.
			for (int i = 1; i < conditionFlags.Length && i < 32; i++)
			{
				if (CheckCondition((CommonDefine.Condition)i))
				{
					s |= (Status)(1L << i);
				}
			}
			if (died) s |= Status.Died;
			if (dying) s |= Status.Dying;
			if (_immune) s |= Status.Immune;
			if (_seek) s |= Status.Seek;
			return s;
		}
	}

	// ================================================================ パラメータ

	/// <summary>
	/// レベルと装備(マスターデータ)から能力値を計算する
	/// setupedEtc が立っている時は HP・MP の最大値は同期済みなのでそのまま
	/// </summary>
	public void CalcParam(bool setupedEtc)
	{
		WorkerMasterData master = WorkerMasterData.instance;
		int atk = 0, def = 0, mhp = 0, mmp = 0, atkAttr = 0, defAttr = 0;
		float crit = 0f, eva = 0f;
		// Stats start from the user-level row when one exists for level; a missing row leaves them
		// at the equipment sums alone.
		if (master.userLevelMaster != null && master.userLevelMaster.ContainsKey(level))
		{
			UserLevelMaster lv = master.userLevelMaster[level];
			atk += lv.atk;
			def += lv.def;
			mhp += lv.max_hp;
			mmp += lv.max_mp;
		}
		EquipInfo[] equips = { wpnInfo, hlmInfo, bdaInfo, glvInfo, btsInfo, acsInfo };
		foreach (EquipInfo info in equips)
		{
			EquipmentDescMaster desc = FindEquipment(info);
			if (desc == null)
			{
				continue;
			}
			// t interpolates from the base stat at level 1 to the maximum at max_lv. Example: lv 5
			// and max_lv 9 give t = 4/8 = 0.5, so atk 10 and max_atk 30 add 20. Max() keeps a
			// lower max_atk from pulling the value under the base, and max_lv of 1 or less gives t
			// = 0.
			float t = desc.max_lv > 1 ? Mathf.Clamp01((float)(info.lv - 1) / (desc.max_lv - 1)) : 0f;
			atk += Mathf.RoundToInt(Mathf.Lerp(desc.atk, Mathf.Max(desc.atk, desc.max_atk), t));
			def += Mathf.RoundToInt(Mathf.Lerp(desc.def, Mathf.Max(desc.def, desc.max_def), t));
			// HP and MP use the base value only, not the interpolated one.
			mhp += desc.hp;
			mmp += desc.mp;
			crit += Mathf.Lerp(desc.critical_rate, Mathf.Max(desc.critical_rate, desc.max_critical_rate), t);
			eva += Mathf.Lerp(desc.evasion_rate, Mathf.Max(desc.evasion_rate, desc.max_evasion_rate), t);
			atkAttr += desc.atk_attr_value;
			defAttr += desc.def_attr_value;
		}
		// The weapon is looked up again for its attribute, its category and its interpolated
		// attr_value. With no weapon, weaponAttribute and weaponCategory keep their earlier
		// values, and a job_type missing from WeaponCategory also leaves the category as it was.
		EquipmentDescMaster weapon = FindEquipment(wpnInfo);
		if (weapon != null)
		{
			weaponAttribute = (CommonDefine.EquipAttribute)weapon.attr;
			if (Enum.IsDefined(typeof(CommonDefine.WeaponCategory), weapon.job_type))
			{
				weaponCategory = (CommonDefine.WeaponCategory)weapon.job_type;
			}
			float t = weapon.max_lv > 1 ? Mathf.Clamp01((float)(wpnInfo.lv - 1) / (weapon.max_lv - 1)) : 0f;
			atkAttr += Mathf.RoundToInt(Mathf.Lerp(weapon.attr_value, Mathf.Max(weapon.attr_value, weapon.max_attr_value), t));
		}
		EquipmentDescMaster body = FindEquipment(bdaInfo);
		if (body != null)
		{
			bodyAttribute = (CommonDefine.EquipAttribute)body.attr;
		}
		_Power = atk;
		_defence = def;
		criticalRate = crit;
		_evasionRate = eva;
		weaponAttributeValue = atkAttr;
		armorAttributeValue = defAttr;
		// With setupedEtc false the maxima are replaced and HP and MP refilled to full; with it
		// true the current HP, MP and maxima are left as they are.
		if (!setupedEtc)
		{
			_MaxHP = mhp;
			_maxMp = mmp;
			_HP = _MaxHP;
			_mp = _maxMp;
		}
	}

	static EquipmentDescMaster FindEquipment(EquipInfo info)
	{
		// An id of 0 marks an empty slot. The lookup tries the weapon, armor and accessory masters
		// in that order, and the first table that has the id wins.
		if (info == null || info.id == 0)
		{
			return null;
		}
		WorkerMasterData master = WorkerMasterData.instance;
		if (master.weaponMaster != null && master.weaponMaster.ContainsKey(info.id)) return master.weaponMaster[info.id];
		if (master.armorMaster != null && master.armorMaster.ContainsKey(info.id)) return master.armorMaster[info.id];
		if (master.accessoryMaster != null && master.accessoryMaster.ContainsKey(info.id)) return master.accessoryMaster[info.id];
		return null;
	}

	public void CreateBonusParamArray()
	{
		// One slot per BonusParam member. It also clears bonusAdded, so the next
		// AddStatusBonusParameter applies the bonuses again on top of the current stats.
		bonusParams = new float[Enum.GetValues(typeof(CommonDefine.BonusParam)).Length];
		bonusAdded = false;
	}

	/// <summary>装備のボーナスパラメータを加える</summary>
	public void SetBonusParameter(BonusParam[] param)
	{
		if (param == null)
		{
			return;
		}
		if (bonusParams == null)
		{
			CreateBonusParamArray();
		}
		foreach (BonusParam p in param)
		{
			// Type 0 and out-of-range types are ignored.
			if (p != null && p.type > 0 && p.type < bonusParams.Length)
			{
				bonusParams[p.type] += p.value;
			}
		}
	}

	public float GetBonusParameter(CommonDefine.BonusParam type)
	{
		if (bonusParams == null || (int)type < 0 || (int)type >= bonusParams.Length)
		{
			return 0f;
		}
		return bonusParams[(int)type];
	}

	/// <summary>能力値を上げるパッシブスキルをボーナスパラメータに足す(種別の番号は同じ並び)</summary>
	public void SetBonusParameterPlusPassive()
	{
		if (bonusParams == null)
		{
			CreateBonusParamArray();
		}
		foreach (PassiveSkillValue p in passiveSkills)
		{
			// Only passive types from AttackUp to DefenceAttribiteUp are added, using the same
			// number as the BonusParam index. Each call adds again, so two calls count the
			// passives twice.
			if (p.type >= CommonDefine.PassiveSkillType.AttackUp && p.type <= CommonDefine.PassiveSkillType.DefenceAttribiteUp)
			{
				bonusParams[(int)p.type] += p.value;
			}
		}
	}

	/// <summary>
	/// ボーナスパラメータを能力値に加える(一度だけ)
	/// returnHealthCheck が立っている時は最大HPが変わってもHPの割合を保つ
	/// </summary>
	public IEnumerator AddStatusBonusParameter(bool returnHealthCheck)
	{
		// As an iterator, this body runs only when the enumerator is stepped, for example by
		// StartCoroutine; it never yields, so it finishes on the first step.
		if (bonusAdded || bonusParams == null)
		{
			yield break;
		}
		bonusAdded = true;
		int oldMaxHP = _MaxHP;
		// The percentage is applied before the flat bonus. Example: _Power 100, AttackUp 0.2 and
		// PLUS_ATTACK 15 give 100 × 1.2 + 15 = 135.
		_Power = (_Power * (1f + GetBonusParameter(CommonDefine.BonusParam.AttackUp))).ToInt() + GetBonusParameter(CommonDefine.BonusParam.PLUS_ATTACK).ToInt();
		_defence = (_defence * (1f + GetBonusParameter(CommonDefine.BonusParam.DefenseUp))).ToInt() + GetBonusParameter(CommonDefine.BonusParam.PLUS_DEFENSE).ToInt();
		_MaxHP = (_MaxHP * (1f + GetBonusParameter(CommonDefine.BonusParam.MaxHpUp))).ToInt();
		_maxMp = (_maxMp * (1f + GetBonusParameter(CommonDefine.BonusParam.MaxMpUp))).ToInt();
		criticalRate += GetBonusParameter(CommonDefine.BonusParam.CriticalUp) + GetBonusParameter(CommonDefine.BonusParam.PLUS_CRITICAL_RATE);
		_evasionRate += GetBonusParameter(CommonDefine.BonusParam.EvasionUp) + GetBonusParameter(CommonDefine.BonusParam.PLUS_EVASION_RATE);
		weaponAttributeValue = (weaponAttributeValue * (1f + GetBonusParameter(CommonDefine.BonusParam.AttackAttributeUp))).ToInt();
		armorAttributeValue = (armorAttributeValue * (1f + GetBonusParameter(CommonDefine.BonusParam.DefenseAttributeUp))).ToInt();
		// These are only stored here; GetConditionEffect adds them to AttackUp and DefenceUp while
		// dying is true.
		dyingPower = GetBonusParameter(CommonDefine.BonusParam.DyingAttackUp) + GetPassiveSkillValue(CommonDefine.PassiveSkillType.DyingAttackUp, 0);
		dyingDefence = GetPassiveSkillValue(CommonDefine.PassiveSkillType.DyingDefenseUp, 0);
		AddConditionRates(conditionGiveRate, CommonDefine.BonusParam.ConditionConfusionAttack);
		AddConditionRates(conditionToleranceRate, CommonDefine.BonusParam.ConditionConfusionDefense);
		// Keeps the HP fraction across the max change. Example: 300 of an old 600 with a new max
		// of 900 becomes 450.
		if (returnHealthCheck && oldMaxHP > 0)
		{
			_HP = (_MaxHP * ((float)_HP / oldMaxHP)).ToInt();
		}
		// Both values are capped at the new maxima, even when returnHealthCheck is false.
		_HP = Mathf.Min(_HP, _MaxHP);
		_mp = Mathf.Min(_mp, _maxMp);
	}

	// Condition*Attack / Condition*Defense は 混乱・麻痺・暗闇・毒・攻撃低下・防御低下・速度低下 の順
	void AddConditionRates(float[] rates, CommonDefine.BonusParam first)
	{
		CommonDefine.ConditionST[] order = {
			CommonDefine.ConditionST.Confusion, CommonDefine.ConditionST.Paralyze, CommonDefine.ConditionST.Blind,
			CommonDefine.ConditionST.Poison, CommonDefine.ConditionST.AttackDown, CommonDefine.ConditionST.DefenseDown,
			CommonDefine.ConditionST.SpeedDown };
		for (int i = 0; i < order.Length; i++)
		{
			// first + i assumes seven BonusParam values in a row, starting at first, in the order
			// listed above.
			rates[(int)order[i]] += GetBonusParameter(first + i);
		}
	}

	/// <summary>ドロップ率(ボーナスなし)</summary>
	public float CalcMaterialDropRate()
	{
		return CalcMaterialDropRate(1f);
	}

	/// <summary>素材のドロップ率に補正をかける</summary>
	public float CalcMaterialDropRate(float dropRate)
	{
		// The rate is returned unchanged, so the parameterless overload yields 1.
		return dropRate;
	}

	// ================================================================ パッシブスキル

	public void SetupPassiveSkill(Skills[] pskl)
	{
		SetupPassiveSkill(pskl, true);
	}

	/// <summary>
	/// パッシブスキルを登録する
	/// applyAbility が立っている時は能力系(弓貫通など)もすぐに反映する
	/// </summary>
	public void SetupPassiveSkill(Skills[] pskl, bool applyAbility)
	{
		// The list is replaced, not merged; a null array leaves no passives and skips
		// ApplyPassiveAbility.
		passiveSkills.Clear();
		if (pskl == null)
		{
			return;
		}
		WorkerMasterData master = WorkerMasterData.instance;
		foreach (Skills s in pskl)
		{
			if (s == null || s.id == 0 || master.skillMaster == null || !master.skillMaster.ContainsKey(s.id))
			{
				continue;
			}
			SkillMaster.PassiveSkill ps = master.skillMaster[s.id].passive_skill;
			// Entries with passive type 0 are skipped. value comes from ps.value and effect from
			// ps.unit.
			if (ps == null || ps.type == 0)
			{
				continue;
			}
			passiveSkills.Add(new PassiveSkillValue {
				skillID = s.id,
				type = (CommonDefine.PassiveSkillType)ps.type,
				value = ps.value,
				effect = ps.unit
			});
		}
		if (applyAbility)
		{
			ApplyPassiveAbility();
		}
	}

	void ApplyPassiveAbility()
	{
		// _damageImmune is true whenever any InvalidateDamage passive is registered, whatever its
		// value.
		_damageImmune = TryGetPassiveSkillValue(CommonDefine.PassiveSkillType.InvalidateDamage, 0, out float v);
	}

	public float GetPassiveSkillValue(CommonDefine.PassiveSkillType type)
	{
		return GetPassiveSkillValue(type, 0, 0f);
	}

	public float GetPassiveSkillValue(CommonDefine.PassiveSkillType type, int skillID)
	{
		return GetPassiveSkillValue(type, skillID, 0f);
	}

	/// <summary>種別のパッシブスキルの値の合計(無ければ defaultValue)</summary>
	public float GetPassiveSkillValue(CommonDefine.PassiveSkillType type, int skillID, float defaultValue)
	{
		float value;
		return TryGetPassiveSkillValue(type, skillID, out value) ? value : defaultValue;
	}

	public bool TryGetPassiveSkillValue(CommonDefine.PassiveSkillType type, int skillID, out float value)
	{
		float effect;
		return TryGetPassiveSkillValueAll(type, skillID, out value, out effect);
	}

	/// <summary>
	/// Adds up value and effect over every registered passive of the type. Example: RecoverUp
	/// passives of 0.1 and 0.15 return 0.25. found is false only when none match, which lets
	/// callers use a default.
	/// </summary>
	public bool TryGetPassiveSkillValueAll(CommonDefine.PassiveSkillType type, int skillID, out float value, out float effect)
	{
		value = 0f;
		effect = 0f;
		bool found = false;
		foreach (PassiveSkillValue p in passiveSkills)
		{
			if (p.type == type)
			{
				value += p.value;
				effect += p.effect;
				found = true;
			}
		}
		return found;
	}

	// ================================================================ HP・MP

	/// <summary>HP回復(showUI で回復値を表示)</summary>
	public void RecoverHP(int value, bool showUI = false)
	{
		// Dead characters and non-positive amounts are ignored. The UI shows the gain after the
		// cap: at 950/1000, recovering 100 shows 50.
		if (died || value <= 0)
		{
			return;
		}
		int before = _HP;
		_HP = Mathf.Min(_HP + value, _MaxHP);
		if (showUI && actor != null)
		{
			actor.ShowRecover(_HP - before, DamageUI.RecoverUIType.HP);
		}
	}

	/// <summary>最大HPに対する割合で回復</summary>
	public void MaxHPRecoverRate(float rate)
	{
		// Always shows the recovery UI.
		RecoverHP((_MaxHP * rate).ToInt(), true);
	}

	/// <summary>スキルのHP回復量(パッシブ補正込み)</summary>
	public int CalcRecoverHP(int value, int skillID)
	{
		// Both passive types add to one multiplier. Example: 200 with 0.1 and 0.2 gives 200 × 1.3
		// = 260.
		float rate = 1f + GetPassiveSkillValue(CommonDefine.PassiveSkillType.RecoverUp, skillID)
			+ GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseRecoveryHP, skillID);
		return (value * rate).ToInt();
	}

	public void RecoverMP(int value)
	{
		if (died || value <= 0)
		{
			return;
		}
		_mp = Mathf.Min(_mp + value, _maxMp);
	}

	public void SubMP(int value)
	{
		_mp = Mathf.Max(_mp - value, 0);
	}

	/// <summary>攻撃を当てた時のMP回復(最大MPの1割に補正をかける)</summary>
	public void AttackRecoverMP(float correction)
	{
		// Example: _maxMp 200 with correction 1.5 restores 30.
		RecoverMP((_maxMp * 0.1f * correction).ToInt());
	}

	/// <summary>スキルの消費MP(パッシブで減る)</summary>
	public int CalcConsumeMP(int mp, int skillID)
	{
		// Reads the DecreaseConsumeHP passive type. Example: mp 50 with down 0.3 gives 35; a down
		// of 1 or more gives 0.
		float down = GetPassiveSkillValue(CommonDefine.PassiveSkillType.DecreaseConsumeHP, skillID);
		return Mathf.Max((mp * (1f - down)).ToInt(), 0);
	}

	/// <summary>HPをMPに変換する(現在HPの hpRate を削り、その mpRate 倍をMPに)</summary>
	public void Convert(float hpRate, float mpRate)
	{
		// At least 1 HP is always left. Example: HP 100, hpRate 0.3 and mpRate 2 cost 30 HP and
		// add 60 MP. hpRate 1 costs 99, and at HP 1 nothing changes.
		int hpCost = (_HP * hpRate).ToInt();
		if (hpCost >= _HP)
		{
			hpCost = _HP - 1;
		}
		if (hpCost <= 0)
		{
			return;
		}
		_HP -= hpCost;
		RecoverMP((hpCost * mpRate).ToInt());
	}

	// ================================================================ 状態異常

	public bool CheckCondition(CommonDefine.Condition condition)
	{
		int i = (int)condition;
		// Index 0 and indices past the flag array read as false.
		if (i <= 0 || i >= conditionFlags.Length)
		{
			return false;
		}
		if (condition == CommonDefine.Condition.Reflection) return _reflection;
		return conditionFlags[i];
	}

	public void SetCondition(CommonDefine.Condition condition, bool flag)
	{
		int i = (int)condition;
		if (i <= 0 || i >= conditionFlags.Length)
		{
			return;
		}
		// Switching on always works; switching off is refused for eternal conditions.
		if (!flag && eternalConditions.Contains(condition))
		{
			return;
		}
		conditionFlags[i] = flag;
	}

	public void SetCondition(CommonDefine.Condition condition, ConditionCtrl ctrl)
	{
		// There is no bounds check here, and every call appends, so the same ConditionCtrl can be
		// listed twice.
		conditionCtrl[(int)condition].Add(ctrl);
		SetCondition(condition, true);
	}

	public void SetLocalCondition(CommonDefine.LocalCondition condition, bool flag)
	{
		// Only Immune and Seek are handled; other values are ignored, and localConditionCtrl is
		// not touched.
		switch (condition)
		{
		case CommonDefine.LocalCondition.Immune:
			_immune = flag;
			break;
		case CommonDefine.LocalCondition.Seek:
			_seek = flag;
			break;
		}
	}

	/// <summary>時間で切れない状態</summary>
	public void AddEternalCondition(CommonDefine.Condition condition)
	{
		eternalConditions.Add(condition);
		SetCondition(condition, true);
	}

	public bool CheckEternalCondition(CommonDefine.Condition condition)
	{
		return eternalConditions.Contains(condition);
	}

	/// <summary>状態の効果量(重なっている時は一番大きいもの)</summary>
	public float GetConditionEffect(CommonDefine.Condition condition)
	{
		// Overlapping entries give the largest effect, not their sum, and the floor is 0. Example:
		// AttackUp entries 0.2 and 0.3 give 0.3, or 0.4 while dying with dyingPower 0.1.
		float effect = 0f;
		foreach (ConditionCtrl c in conditionCtrl[(int)condition])
		{
			effect = Mathf.Max(effect, c.effect);
		}
		if (condition == CommonDefine.Condition.AttackUp && dying) effect += dyingPower;
		if (condition == CommonDefine.Condition.DefenceUp && dying) effect += dyingDefence;
		return effect;
	}

	public void AddConditionEffect(CommonDefine.Condition condition, float value)
	{
		List<ConditionCtrl> list = conditionCtrl[(int)condition];
		if (list.Count == 0)
		{
			return;
		}
		// Only the most recently added entry is changed.
		list[list.Count - 1].effect += value;
	}

	/// <summary>状態の残り時間(一番長いもの)</summary>
	public float GetConditionTime(CommonDefine.Condition condition)
	{
		float time = 0f;
		foreach (ConditionCtrl c in conditionCtrl[(int)condition])
		{
			time = Mathf.Max(time, c.time);
		}
		return time;
	}

	public void SetConditionTime(CommonDefine.Condition condition, float time)
	{
		List<ConditionCtrl> list = conditionCtrl[(int)condition];
		if (list.Count == 0)
		{
			// With no entry yet, a new one with effect 0 is created so the timer exists.
			SetCondition(condition, new ConditionCtrl { time = time, effect = 0f, viewID = 0 });
			return;
		}
		foreach (ConditionCtrl c in list)
		{
			c.time = time;
		}
	}

	public void AddConditionTime(CommonDefine.Condition condition, float time)
	{
		List<ConditionCtrl> list = conditionCtrl[(int)condition];
		if (list.Count == 0)
		{
			// Unlike SetConditionTime, the new entry takes BattleParams.ConditionEffect as its
			// effect.
			SetCondition(condition, new ConditionCtrl { time = time, effect = BattleParams.instance.ConditionEffect, viewID = 0 });
			return;
		}
		foreach (ConditionCtrl c in list)
		{
			c.time += time;
		}
	}

	public void CancelCondition(CommonDefine.Condition condition)
	{
		// The list is emptied before the flag is cleared; an eternal condition keeps its flag even
		// with an empty list.
		conditionCtrl[(int)condition].Clear();
		SetCondition(condition, false);
	}

	public void CanselConditionAll()
	{
		// Starts at 1, matching the other loops that never use index 0.
		for (int i = 1; i < conditionCtrl.Length; i++)
		{
			CancelCondition((CommonDefine.Condition)i);
		}
	}

	/// <summary>状態を付けた相手の viewID</summary>
	public List<int> GetViewIDCondition(CommonDefine.Condition condition)
	{
		// One id per entry, so repeats are possible.
		List<int> ids = new List<int>();
		foreach (ConditionCtrl c in conditionCtrl[(int)condition])
		{
			ids.Add(c.viewID);
		}
		return ids;
	}

	/// <summary>状態のビット(1 &lt;&lt; Condition)</summary>
	public int GetConditionBitField()
	{
		int bits = 0;
		// Carries the same low bits as the status getter. 1 << 31 is the int sign bit, so the
		// result is negative when that flag is set.
		for (int i = 1; i < conditionFlags.Length && i < 32; i++)
		{
			if (CheckCondition((CommonDefine.Condition)i))
			{
				bits |= 1 << i;
			}
		}
		return bits;
	}

	/// <summary>同期された状態のビットを反映する</summary>
	public void SetConditionBitField(int bits)
	{
		for (int i = 1; i < conditionFlags.Length && i < 32; i++)
		{
			// Bits that are clear switch flags off too (eternal conditions excepted); the
			// ConditionCtrl lists are not changed.
			SetCondition((CommonDefine.Condition)i, (bits & (1 << i)) != 0);
		}
	}

	/// <summary>状態異常の付与率(装備・パッシブ補正込み)</summary>
	public float CalcConditionGiveRate(AttackInfo attackInfo, CommonDefine.ConditionST condition, int skillID)
	{
		if (condition == CommonDefine.ConditionST.None)
		{
			return 0f;
		}
		// The passive IncreaseHitProbability value is added as a flat amount to the stored rate.
		return conditionGiveRate[(int)condition] + GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseHitProbability, skillID);
	}

	/// <summary>状態異常の耐性率(パッシブ補正込み)</summary>
	public float CalcConditionToleranceRate(CommonDefine.ConditionST condition)
	{
		if (condition == CommonDefine.ConditionST.None)
		{
			return 0f;
		}
		return conditionToleranceRate[(int)condition] + GetPassiveSkillValue(CommonDefine.PassiveSkillType.CondisionEvasionUp, 0);
	}

	public bool IsConditionGive(int index)
	{
		return index >= 0 && index < conditionGiveRate.Length && conditionGiveRate[index] > 0f;
	}

	public bool AnyConditionGive()
	{
		for (int i = 0; i < conditionGiveRate.Length; i++)
		{
			if (conditionGiveRate[i] > 0f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>相手の防具の属性が自分の武器の属性に有利</summary>
	public bool AdvantageOfWeaponAttribute(CharacterStatus target)
	{
		// True exactly when DamageUtil.CheckAttribute rates this weapon against the target's body
		// attribute as Disadvantage.
		return DamageUtil.CheckAttribute(weaponAttribute, target.bodyAttribute) == CommonDefine.AttributeRelevance.Disadvantage;
	}

	/// <summary>相手の武器の属性が自分の防具の属性に有利</summary>
	public bool AdvantageOfBodyAttribute(CharacterStatus target)
	{
		CommonDefine.AttributeRelevance r = DamageUtil.CheckAttribute(target.weaponAttribute, bodyAttribute);
		return r == CommonDefine.AttributeRelevance.Profitable || r == CommonDefine.AttributeRelevance.Special;
	}

	// ================================================================ 飛び道具

	public void SetProjectileHitStatus(ProjectileStatus status)
	{
		projectileStatus = status;
		// The time stamp lets readers judge how recent the hit state is.
		projectileHitTime = Time.time;
	}

	// ================================================================ スキル・クールタイム

	public bool IsSkillUsing()
	{
		// A skill counts as in use when it runs locally or when remoteSkillUsing is set.
		return currentSkillExecuted != null || remoteSkillUsing;
	}

	/// <summary>クールタイムを設定(パッシブで短くなる)</summary>
	public void SetCoolTime(int id, float time)
	{
		// Example: 10 s with CoolTimeDown 0.2 becomes 8 s. A reduction of 1 or more gives 0, which
		// the next UpdateCoolTime removes. Each id keeps a single entry, and a new call overwrites
		// its time.
		time *= Mathf.Max(0f, 1f - GetPassiveSkillValue(CommonDefine.PassiveSkillType.CoolTimeDown, id));
		CoolTime cool = coolTimeList.Find(c => c.id == id);
		if (cool == null)
		{
			coolTimeList.Add(new CoolTime { id = id, time = time });
		}
		else
		{
			cool.time = time;
		}
	}

	public void UpdateCoolTime()
	{
		foreach (CoolTime c in coolTimeList)
		{
			c.time -= Time.deltaTime;
		}
		// Expired entries are removed, which is how CheckCoolTime turns false.
		coolTimeList.RemoveAll(c => c.time <= 0f);
	}

	/// <summary>クールタイム中なら true</summary>
	public bool CheckCoolTime(int id)
	{
		return coolTimeList.Exists(c => c.id == id);
	}

	/// <summary>残りクールタイム(無ければ -1)</summary>
	public float GetCoolTime(int id)
	{
		CoolTime cool = coolTimeList.Find(c => c.id == id);
		// -1 means the id is not cooling down.
		return cool != null ? cool.time : -1f;
	}

	public void CoolTimeDeleteAll()
	{
		coolTimeList.Clear();
	}

	// ================================================================ チェイン

	public void SetChainSkillID(int skillID, float chainTime, int targetViewID)
	{
		// The same skill against the same target is replaced, so the timer restarts instead of
		// adding a second entry.
		chainSkills.RemoveAll(c => c.skillID == skillID && c.targetViewID == targetViewID);
		chainSkills.Add(new ChainSkill { skillID = skillID, time = chainTime, targetViewID = targetViewID });
	}

	/// <summary>同じ相手に対するチェイン元スキルがあるか</summary>
	public bool SearchChainSkillID(int skillID, int targetViewID)
	{
		return chainSkills.Exists(c => c.skillID == skillID && c.targetViewID == targetViewID);
	}

	/// <summary>チェイン元スキルのIDを持っているか(相手は問わない)</summary>
	public bool FindChainSkillID(int skillID)
	{
		return chainSkills.Exists(c => c.skillID == skillID);
	}

	public void CanselChainSkillID()
	{
		chainSkills.Clear();
	}

	public void UpdateChainSkill()
	{
		foreach (ChainSkill c in chainSkills)
		{
			c.time -= Time.deltaTime;
		}
		// Chain sources disappear when their time runs out, after which SearchChainSkillID and
		// FindChainSkillID no longer see them.
		chainSkills.RemoveAll(c => c.time <= 0f);
	}

	public void CancelChainInfo()
	{
		chainSuccess = false;
		chainSuccessed = false;
		keepChainSkillId = 0;
	}

	// ================================================================ コンボ

	public void SetComboKeepTime()
	{
		comboKeepTime = BattleParams.instance.ChainTime;
	}

	public void UpdateComboKeepTime()
	{
		// A window at 0 is inactive. When it runs out the combo drops to 0, and comboFailed is set
		// only if a combo was building; nothing here clears comboFailed.
		if (comboKeepTime <= 0f)
		{
			return;
		}
		comboKeepTime -= Time.deltaTime;
		if (comboKeepTime <= 0f)
		{
			comboKeepTime = 0f;
			if (combo > 0)
			{
				comboFailed = true;
			}
			combo = 0;
		}
	}

	public void ResetCombo()
	{
		// Ends the combo without setting comboFailed.
		combo = 0;
		comboKeepTime = 0f;
	}

	// ================================================================ ヘイト

	public void AddHate(int value)
	{
		hate = Mathf.Max(hate + value, 0);
	}

	/// <summary>ヘイト上昇状態なら効果量だけ増やす</summary>
	public int CalcAddHate(int value)
	{
		if (_hateUp)
		{
			// Example: 100 with a HateUp effect of 0.5 gives 150.
			return (value * (1f + GetConditionEffect(CommonDefine.Condition.HateUp))).ToInt();
		}
		return value;
	}

	public void SetHate(int value)
	{
		hate = Mathf.Max(value, 0);
	}

	/// <summary>ヘイト上昇状態で足した分を覚えておく</summary>
	public void SetHatePlusValue(int value)
	{
		// Overwritten, not added; ResetHate takes off only the last value stored.
		hatePlusValue = value;
	}

	/// <summary>ヘイト上昇状態が切れた時、足した分を戻す</summary>
	public void ResetHate()
	{
		// Hate never goes below 0 when the bonus is removed.
		hate = Mathf.Max(hate - hatePlusValue, 0);
		hatePlusValue = 0;
	}

	// ================================================================ MVP

	public void AddMVPPoint(int value)
	{
		mvpPoint += value;
	}

	public void SetMVPPoint(int value)
	{
		mvpPoint = value;
	}

	/// <summary>与えたダメージのMVPポイント(相手の最大HPを超えた分は数えない)</summary>
	public int CalcMVPPointForDamage(int damage)
	{
		// Clamps to 0 up to the _MaxHP of the instance it is called on. Example: 1500 damage
		// against a max of 1200 counts 1200, and negative damage counts 0.
		return Mathf.Clamp(damage, 0, Mathf.Max(_MaxHP, 0));
	}

	/// <summary>MVPポイントの元になったスキルを覚える</summary>
	public void MVPUpdateSkillParam(int skillKind, int skillLevel)
	{
		mvpSkillKind = skillKind;
		mvpSkillLevel = skillLevel;
	}
}
