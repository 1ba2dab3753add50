/*
 * Loads per-level skill parameters for one fighter, starts skills, and turns them into condition
 * effects and attack modifiers. Awake fills the inspector-configured skills from master data or
 * from a keyed shared cache, and Start adds the fighter's passive bonuses on top. UseSkill
 * resolves an id and 1-based level into skillKind and levelIdx, records them in
 * CharacterStatus.currentSkillExecuted and applies costs and cooldown. OnSkillAnimationFinished
 * later applies the effects through OnEffect and clears that record, while ModifyData copies the
 * chosen level's values into each AttackInfo. skillKind, skillID and levelIdx are shared state
 * that SetSkillKind overwrites on every lookup, GetSkillParam included.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillBase : Photon.MonoBehaviour
{
	/// <summary>
	/// Reads the low 29 bits from least significant upward and emits Condition i for every set bit
	/// i. Example: 0b1010 gives [1, 3]. Bits 29 to 31 are never read, and zero gives an empty
	/// array.
	/// </summary>
	protected CommonDefine.Condition[] ConditionBitToArray(int conditionBitField){
		List<CommonDefine.Condition> conditionList = new List<CommonDefine.Condition>();
		for (int i = 0, len = 29; i < len; i++) {
			if ((conditionBitField & 0x1) != 0) {
				conditionList.Add ((CommonDefine.Condition)i);
			}
			// Shifting right each pass brings bit i into position 0 for the test above.
			conditionBitField >>= 0x1;
		}

		return conditionList.ToArray ();
	}

	/// <summary>
	/// Casts each value straight to a Condition with no filtering, so each slot keeps its index
	/// from the input. GetSkillParamFromMasterData relies on that to keep conditions aligned with
	/// conditionEffect. Null input gives an empty array.
	/// </summary>
	protected CommonDefine.Condition[] ConditionBitToArray(int[] conditionArray){
		List<CommonDefine.Condition> conditionList = new List<CommonDefine.Condition>();
		if (conditionArray != null) {
			foreach(int condition in conditionArray){
				conditionList.Add ((CommonDefine.Condition)condition);
			}
		}
		return conditionList.ToArray ();
	}

	/// <summary>
	/// Builds a mask with bit n set for each value n. Negatives are skipped and n is masked to
	/// 0–31, so 32 maps to bit 0. Example: [3, 5, -1] gives 8 | 32 = 0x28. Null or empty input
	/// gives 0.
	/// </summary>
	protected int ConditionToBit(int[] conditionArray){
		int bit = 0;
		if (conditionArray != null) {
			foreach (int condition in conditionArray) {
				if(condition > -1)
					bit |= 0x1 << (condition & 0x1F);
			}
		}

		return bit;
	}
	
	/// <summary>
	/// Treats the value as a single LocalCondition enum value, not a mask; any negative value maps
	/// to None.
	/// </summary>
	protected CommonDefine.LocalCondition LocalConditionBitToArray(int conditionBitField){
		if (conditionBitField > -1) {
			return (CommonDefine.LocalCondition)conditionBitField;
		} 
		return CommonDefine.LocalCondition.None;
	}

///////////////inspecter/////////////////
	public SkillKind[] skills;
///////////////asset/////////////////////
	public bool shareSkillParams;
	/// <summary>
	/// useShareSkillParams makes Awake read skills from the cache under skillParamsKey;
	/// shareSkillParams makes it publish them under the same key.
	/// </summary>
	public bool useShareSkillParams;
	public string skillParamsKey;

	/// <summary>
	/// skillKind and levelIdx index into skills and its level array, and skillID is the requested
	/// id; -1 means nothing selected. SetSkillKind overwrites them on every lookup, and
	/// OnSkillFinish resets skillKind and skillID but leaves levelIdx.
	/// </summary>
	protected int skillKind = -1;
	protected int skillID = -1;
	protected int levelIdx = -1;

	/// <summary>
	/// Replaced on every Use call. ExecEnemy reads it when a supporter effect fires, and null there
	/// means every enemy on the floor.
	/// </summary>
	protected int[] targetViewID;
	
	/// <summary>
	/// Both are fetched in Start, before PassiveSkillPlus reads passive values from status.
	/// </summary>
	protected CharacterStatus status;
	protected ClipChanger clipChanger;

	/// <summary>
	/// One level of one skill. Awake overwrites most fields from master data, Start adjusts a few
	/// with passive bonuses, and UseSkill, OnEffect and ModifyData read it. mvpAddCount is
	/// decremented during play.
	/// </summary>
	[System.Serializable]
	public class SkillParam
	{
		
		public int skillClipNo = 0;
		public int gainHpPerUse = 0;
		public CommonDefine.EquipAttribute overrideAttribute = CommonDefine.EquipAttribute.NORMAL;
		
		/// <summary>
		/// conditions and conditionEffect are parallel, so slot i's strength is conditionEffect[i].
		/// conditionsBit holds the same conditions as a mask for the bit tests in SpecialSkillFunc.
		/// </summary>
		public CommonDefine.Condition[] conditions = null;
		public CommonDefine.LocalCondition localconditions;
		public int conditionsBit = 0;
		public int localConditionsBit = 0;
		
		public float time = 0;
		public float criticalHitBounus = 0;

		public bool isChatSend = false;

		//hitType
		public int gainHpPerHit = 0;
		public GameObject extra = null;

		public float bonusDamageBoost = 0;
		
		public float hpConvertRate;//hpをmpに変換
		public float mpConvertRate;//mpをhpに変換
		public bool RandomCondition = false;

		//アイテム、もしくはスキル発動時に減らす
		public int mp = 0;
		/// <summary>
		/// Plain wrappers over serialized fields, so the inspector edits m_chase and
		/// m_chaseAttackRange while code goes through the properties.
		/// </summary>
		public bool chase 
		{
			get{ return m_chase; }
			set
			{
				m_chase = value;
			}
		}
		
		[SerializeField]
		private bool m_chase = true;

		public float chaseAttackRange 
		{
			get{ return m_chaseAttackRange; }
			set
			{
				m_chaseAttackRange = value;
			}
		}
		
		[SerializeField]
		private float m_chaseAttackRange = 3.0f;
		public float coolTime = 5.0f;
		public float supportGainRecoverHp = 0f;
		/// <summary>
		/// Only bit 0 is tested, in ExecEnemy and IsSyncSkill.
		/// </summary>
		public uint sync;

		//技選択後に移動するかどうか。
		public bool move;

		public int hate = 0;
		/// <summary>
		/// Chooses when hate and MVP points are granted. EndMotion grants them in ExecPlayer and
		/// UseSkill, Hit grants them in ModifyData and UpdateMVP.
		/// </summary>
		public CommonDefine.SkillParamUpTiming paramUPTiming;
		public float consumeHP = 0f;
		public float infectRate = 0f;
		public float resorbHPRate = 0f;
		public bool conditionResetFlag = false;

		//パッシブスキルは以下
		public float noConsumeMPProbability = 0f;
		public int increaseHitCount = 0;
		public float elementRate = 0.0f;

		//使用時に消費するHP
		public float reductionConsumeHP = 0.0f;
		public float reductionCoolTime = 0.0f;

		public float increaseConditionTime = 0.0f;

		public float increaseHPrecovery = 0.0f;

		public float chainLimitTime = 0.0f;

		public int chain_skill_id;

		public float finishBrowHPRate = 0f;

		public float addConditionTime = 0f;

		public float counterSuccessRate = 0f;
		public float counterDamageRate = 0f;

		public float damageBoost = 1f;

		public float damageTakenAttackUpValue;

		public bool penetration = false;

		public bool invincible = false;

		public bool coolTimeReset = false;

		public float hateDecreaseRate;
		public float addCriticalRate = 0f;

		public float dummyAttackInterval = 0f;
		public CommonDefine.EnemyKind enemyKind = CommonDefine.EnemyKind.None;
		public CommonDefine.SkillTarget target = CommonDefine.SkillTarget.Enemy;
		public int projectileNum = 1;
		public float angle = 35.0f;
		public int hitNum = 1;
		public float mvpPointRate = 0;
		/// <summary>
		/// Remaining number of MVP awards; each award decrements it on this fighter's own copy.
		/// </summary>
		public int mvpAddCount = 0;

		public float[] conditionEffect;
		public float localConditionEffect;
		public float hitRate = 1.0f;
		public float condtionHitRate = 1.0f;
		public float randomConditionEffect = 0;
		public int knockBackType = 1;
		public int infectNum = 0;

		/// <summary>
		/// A copy with its own conditionEffect, the one array the passive bonuses add into.
		/// </summary>
		public SkillParam Copy()
		{
			// MemberwiseClone copies every field shallowly, so conditions and the extra reference
			// stay shared with the source.
			SkillParam copy = (SkillParam)MemberwiseClone ();
			copy.conditionEffect = (float[])conditionEffect?.Clone ();
			return copy;
		}
	}

	[System.Serializable]
	public class SkillKind
	{
		/// <summary>
		/// level[n] holds level n + 1, which is why master data is looked up with level + 1.
		/// </summary>
		public int id;
		public SkillParam[] level;
	}

	void Awake()
	{
		// Without a shared cache, or when sharing is off, values come from master data. When the
		// cache lacks the key, master data is loaded once here and again in the next block. A
		// cache hit replaces the whole skills array with a copy of the cached one, so each fighter
		// adds its own passive bonuses in Start to its own SkillParam objects.
		if (!useShareSkillParams || DataCacher<SkillKind[]>.instance == null) {
			GetSkillParamFromMasterData ();
		}

		if (useShareSkillParams && DataCacher<SkillKind[]>.instance != null) {
			var param = DataCacher<SkillKind[]>.instance.Get (skillParamsKey);
			if (param != null) {
				skills = CopySkills (param);
			} else {
				GetSkillParamFromMasterData ();
			}
		}

		// Publishing happens after loading, so later fighters with the same key get these already
		// loaded params, as a copy that this fighter's passive bonuses do not reach.
		if (shareSkillParams && DataCacher<SkillKind[]>.instance != null) {
			DataCacher<SkillKind[]>.instance.Add (skillParamsKey, CopySkills (skills));
		}
	}

	/// <summary>
	/// Copies the outer array, each SkillKind, its level array and each SkillParam through Copy.
	/// Writes to conditionEffect, hitNum, consumeHP or mvpAddCount on one copy therefore do not
	/// reach another.
	/// </summary>
	private static SkillKind[] CopySkills(SkillKind[] kinds){
		return System.Array.ConvertAll (kinds, kind => new SkillKind { id = kind.id, level = System.Array.ConvertAll (kind.level, param => param.Copy ()) });
	}

	protected void Start()
	{
		status = GetComponent<CharacterStatus>();
		clipChanger = GetComponent<ClipChanger>();

		// Passive bonuses are added on top of the master values in Start, after Awake has loaded
		// them. They need status, so the GetComponent calls must come first. Shared params are
		// copied for each fighter in Awake, so the bonuses stay with this fighter.
		PassiveSkillPlus ();
	}

	/// <summary>
	/// Overwrites inspector values for each level that has a master row keyed by kind id and level
	/// + 1; levels without a row keep their inspector values. change_status_1..3 feed conditions,
	/// conditionsBit and conditionEffect in the same order, keeping the slots aligned.
	/// </summary>
	private void GetSkillParamFromMasterData(){
		foreach (SkillKind kind in skills) {
			for (int level = 0; level < kind.level.Length; level++) {
				ActiveSkillMaster activeSkill = Worker.WorkerMasterData.instance.GetActiveSkill (kind.id, level + 1);
				if (activeSkill == null) {
					continue;
				}
				SkillParam param = kind.level [level];
				param.chase = activeSkill.chase;
				param.coolTime = activeSkill.cool_time;
				param.damageBoost = activeSkill.damage_boost;
				param.time = activeSkill.change_status_time;
				param.conditions = ConditionBitToArray (new int[]{activeSkill.change_status_1, activeSkill.change_status_2, activeSkill.change_status_3});
				// local_change_status is used twice, as a plain enum value here and as a mask for
				// localConditionsBit. A value of 2 gives localconditions 2 but localConditionsBit
				// 4.
				param.localconditions = LocalConditionBitToArray (activeSkill.local_change_status);
				param.conditionsBit = ConditionToBit (new int[]{activeSkill.change_status_1, activeSkill.change_status_2, activeSkill.change_status_3});
				param.localConditionsBit = ConditionToBit (new int[]{activeSkill.local_change_status});
				param.conditionEffect = new float[]{activeSkill.effect_1, activeSkill.effect_2, activeSkill.effect_3};
				param.localConditionEffect = activeSkill.local_effect;
				param.knockBackType = activeSkill.knock_back_type;
				param.chaseAttackRange = activeSkill.chase_near_distance;
				param.mp = activeSkill.consum_mp;
				param.sync = activeSkill.skill_sync;
				param.hitRate = activeSkill.hit_rate;
				param.condtionHitRate = activeSkill.condition_hit_rate;
				param.chain_skill_id = activeSkill.chain_skill_id;
				param.hate = activeSkill.skill_hate;
				param.paramUPTiming = (CommonDefine.SkillParamUpTiming)activeSkill.skill_hate_target;
				param.target = (CommonDefine.SkillTarget)activeSkill.skill_target;
				param.move = activeSkill.skill_move;
				param.mvpPointRate = activeSkill.mvp_point;
				param.isChatSend = activeSkill.is_chat_send;
				param.mvpAddCount = activeSkill.mvp_add_count;
				// Free params run last, so a HitNum free param replaces the default hitNum.
				FreeParamCalc (ref param, activeSkill);
			}
		}
	}

	/// <summary>
	/// Uses the same master lookups as the load, so it touches only levels that have a row, and
	/// those have conditions and conditionEffect filled. Values are added, not assigned, so running
	/// it twice on the same params would add the bonuses twice.
	/// </summary>
	private void PassiveSkillPlus(){
		foreach (SkillKind kind in skills) {
			for (int level = 0; level < kind.level.Length; level++) {
				ActiveSkillMaster activeSkill = Worker.WorkerMasterData.instance.GetActiveSkill (kind.id, level + 1);
				if (activeSkill == null) {
					continue;
				}
				SkillParam param = kind.level [level];

				FreeParamCalcPassive(ref param,activeSkill);
				
				// hitNum already includes any HitNum free param from the load. The passive count
				// is truncated to int before being added.
				param.hitNum += (int)status.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseHitCount, activeSkill.skill_id);
				float recoveryHP = status.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseRecoveryHP, activeSkill.skill_id);
				float increaseAttribute = status.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseAttribute, activeSkill.skill_id);
				// These bonuses land only in slots whose condition is HPRegen or ElementalUp. A
				// skill without such a condition gets nothing from them.
				AddEffect(ref param, CommonDefine.Condition.HPRegen, recoveryHP);
				AddEffect(ref param, CommonDefine.Condition.ElementalUp, increaseAttribute);
	
			}
		}
	}

	/// <summary>
	/// Each master row has two free slots that go through the same switch, so if both name the same
	/// type the second value wins.
	/// </summary>
	private void FreeParamCalc(ref SkillParam skillParam, ActiveSkillMaster activeSkillMaster){
		
		
		FreeParamType (ref skillParam, activeSkillMaster.free_param_type_1, activeSkillMaster.free_param_value_1, activeSkillMaster.skill_id);
		FreeParamType (ref skillParam, activeSkillMaster.free_param_type_2, activeSkillMaster.free_param_value_2, activeSkillMaster.skill_id);
	}
	
	/// <summary>
	/// Maps a free-param type number to one SkillParam field. None and unknown types leave the
	/// param unchanged. HitNum, ArrowNum and InfectNum are truncated to int, so 2.9 becomes 2.
	/// </summary>
	private void FreeParamType(ref SkillParam skillParam, int type, float value, int skillID){
		CommonDefine.ActiveSkillFreeParamType freeParamType = (CommonDefine.ActiveSkillFreeParamType)type;
		switch (freeParamType) {
		case CommonDefine.ActiveSkillFreeParamType.ConvertHPRate:{
			skillParam.hpConvertRate = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.ConvertMPRate:{
			skillParam.mpConvertRate = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.ConsumeHP:{
			skillParam.consumeHP = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.InfectRate:{
			skillParam.infectRate = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.ResorbHPRate:{
			skillParam.resorbHPRate = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.HitNum:{
			skillParam.hitNum = (int)value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.RandomConditionEffect:{
			skillParam.randomConditionEffect = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.AddDamageBoost:{
			
			skillParam.bonusDamageBoost = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.SupportHpRecover:{
			skillParam.supportGainRecoverHp = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.ArrowNum:{
			
			skillParam.projectileNum = (int)value;
			break;

		}case CommonDefine.ActiveSkillFreeParamType.ChainLimitTime:{
			
			skillParam.chainLimitTime = value;
			break;
				
		}case CommonDefine.ActiveSkillFreeParamType.CounterSuccessRate:{
			skillParam.counterSuccessRate = value;
			break;
				
		}case CommonDefine.ActiveSkillFreeParamType.CounterDamageRate:{
			skillParam.counterDamageRate = value;
			break;
				
		}case CommonDefine.ActiveSkillFreeParamType.FinishBrowHPRate:{
			skillParam.finishBrowHPRate = value;
			break;
				
		}case CommonDefine.ActiveSkillFreeParamType.AddConditonTime:{
			skillParam.addConditionTime = value;
			break;
				
		}case CommonDefine.ActiveSkillFreeParamType.DamageTakenAttackUp:{
			skillParam.damageTakenAttackUpValue = value;
			break;
			
		}case CommonDefine.ActiveSkillFreeParamType.HateDecreaseRate:{
			skillParam.hateDecreaseRate = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.DummyAttackInterval:{
			skillParam.dummyAttackInterval = value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.InfectNum:{
			skillParam.infectNum = (int)value;
			break;
		}case CommonDefine.ActiveSkillFreeParamType.None:{
			break;
		}default:{
			break;
		}
		}
	}

	/// <summary>
	/// Runs on values already stored by FreeParamType in Awake, adjusting only what the load set.
	/// </summary>
	private void FreeParamCalcPassive(ref SkillParam skillParam, ActiveSkillMaster activeSkillMaster){
		
		
		FreeParamTypePassive (ref skillParam, activeSkillMaster.free_param_type_1, activeSkillMaster.free_param_value_1, activeSkillMaster.skill_id);
		FreeParamTypePassive (ref skillParam, activeSkillMaster.free_param_type_2, activeSkillMaster.free_param_value_2, activeSkillMaster.skill_id);
	}
	
	/// <summary>
	/// Only ConvertHPRate and ConsumeHP respond to passives; every other type stays as loaded.
	/// </summary>
	private void FreeParamTypePassive(ref SkillParam skillParam, int type, float value, int skillID){
		CommonDefine.ActiveSkillFreeParamType freeParamType = (CommonDefine.ActiveSkillFreeParamType)type;
		switch (freeParamType) {
		case CommonDefine.ActiveSkillFreeParamType.ConvertHPRate:{
			// Subtracts the passive value directly and floors at 0. Example: 0.3 with a 0.1
			// passive gives 0.2.
			skillParam.hpConvertRate = Mathf.Max (0, skillParam.hpConvertRate - status.GetPassiveSkillValue (CommonDefine.PassiveSkillType.DecreaseConsumeHP, skillID));
			break;
		}
		case CommonDefine.ActiveSkillFreeParamType.ConsumeHP:{
			// Reduces proportionally by the sum of both passives and floors at 0. Example: 0.2
			// with passives 0.25 and 0.25 gives 0.2 − 0.2 × 0.5 = 0.1, and a sum above 1 gives 0.
			skillParam.consumeHP = Mathf.Max(0, skillParam.consumeHP - skillParam.consumeHP * (status.GetPassiveSkillValue (CommonDefine.PassiveSkillType.DecreaseConsumeHP, skillID) + status.GetPassiveSkillValue (CommonDefine.PassiveSkillType.DecreaseConsumeHPAndIncreaseDamage, skillID)));
			
			break;
		}
		}
	}

	/// <summary>
	/// Adds to every slot holding the condition, not just the first. It indexes conditionEffect
	/// with the conditions index, so conditionEffect must be at least as long as conditions.
	/// </summary>
	private void AddEffect(ref SkillParam param, CommonDefine.Condition TargetCondition, float AddEffect){
		for (int i = 0; i < param.conditions.Length; i++) {
			if (param.conditions [i] == TargetCondition) {
				param.conditionEffect [i] += AddEffect;
			}
		}
	}

	/// <summary>
	/// Returns the first matching slot's strength, or 0 when the condition is absent.
	/// </summary>
	public float GetEffect(SkillParam param, CommonDefine.Condition targetCondition){
		for (int i = 0; i < param.conditions.Length; i++) {
			if (param.conditions [i] == targetCondition) {
				return param.conditionEffect [i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Both overloads set targetViewID before UseSkill, so a call without targets clears those left
	/// from the previous use.
	/// </summary>
	public virtual void Use(int id, int lv)
	{
		SetTargetViewID (null);
		UseSkill (id, lv);
	}

	public virtual void Use(int id, int lv, int[] viewID){
		SetTargetViewID (viewID);
		UseSkill (id, lv);
	}

	/// <summary>
	/// id is a skill id and lv a 1-based level. An id not in skills returns here, after
	/// SetSkillKind has already changed the selection fields.
	/// </summary>
	public void UseSkill(int id, int lv){

		SetSkillKind (id, lv);
		if (skillKind < 0) {
			return;
		}
		
		SkillParam skillParam = skills [skillKind].level [levelIdx];
		if (status != null && skillParam != null) {
			
			if(this.gameObject == BattleSceneCtrl.instance.myPlayer) {
				// Carries this object's view id with the skill id and 1-based level, and is sent
				// only from the instance that is the local player.
				RPCManager.RPC(RPCManager.instance.photonView, "UseSkill", PhotonTargets.MasterClient, photonView.viewID, id, lv);
				
			}
			// currentSkillExecuted pins skillKind and levelIdx for OnEffect, which runs later and
			// reads them from there rather than from fields SetSkillKind may overwrite meanwhile.
			status.skillTrigger = skillParam.skillClipNo + 1;
			status.currentSkillExecuted = new CharacterStatus.Skill(this, skillKind, levelIdx);
	
			SpecialSkillFunc(skillParam, id.ToString(), id);
	
			// EndMotion MVP award at use time: bossHP × mvpPointRate, truncated. For example,
			// 20000 × 0.005 gives 100 points. The count drops by one, so only mvpAddCount uses pay
			// out.
			if (skillParam.paramUPTiming == CommonDefine.SkillParamUpTiming.EndMotion) {
				if (skillParam.mvpAddCount > 0) {
					status.AddMVPPoint ((int)(GameInfoBrisanix.instance.bossHP * skillParam.mvpPointRate));
					skillParam.mvpAddCount--;
				}
			}

			if (skillParam.isChatSend) {
				PlayerCtrl player = status.GetComponent<PlayerCtrl> ();
				if (player != null) {
					SimpleChat.instance.PrioritySend ("Player_Used_Skill_001", new string[]{player.GetCharacterName (),"Skill_Name_" + id}, new bool[]{false,true}, SimpleChat.instance.skillMessageTextColor, 0);
				}
			}
		
			// The cooldown is set before the free-MP roll, so a lucky roll still starts the
			// cooldown.
			if(BattleSceneCtrl.instance != null){
				status.SetCoolTime (id, skillParam.coolTime);
				
				
				float value;
				
				if(status.TryGetPassiveSkillValue(CommonDefine.PassiveSkillType.NoConsumeMP, id, out value)){
					
					// Random.value lies in [0, 1], so a passive value of 0.2 skips the MP cost
					// about one use in five, and a value above 1 always skips it.
					if (Random.value < value) {
						return;
					}
				}
				status.SubMP (status.CalcConsumeMP (skillParam.mp, id));
			} 
		}
	}

	/// <summary>
	/// &lt;&lt; binds tighter than &amp;, so each test is conditionsBit &amp; (1 &lt;&lt; n). It is
	/// true when ConditionToBit saw condition value n among the skill's conditions, and the
	/// matching values are then copied onto status.
	/// </summary>
	void SpecialSkillFunc(SkillParam skillParam, string id, int skillid){
		if ((skillParam.conditionsBit & 1 << 20) != 0) {
			// The success rate adds an IncreaseTriggerPercentage passive for this skill; the
			// damage rate is taken as is.
			status.counterSuccessRate = skillParam.counterSuccessRate + status.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseTriggerPercentage, skillid, 0);
			status.counterDamageRate = skillParam.counterDamageRate;
		}

		if (skillParam.coolTimeReset) {
			status.CoolTimeDeleteAll ();
		}

		if ((skillParam.conditionsBit & 1 << 26) != 0) {
			status.damageTakenAttackUpValue = skillParam.damageTakenAttackUpValue;
		}

		// consumeHP is a fraction of max HP, truncated: 1200 × 0.15 gives 180 damage. Only players
		// pay it, applied directly here and sent to other clients by RPC, since
		// PhotonTargets.Others excludes the sender.
		if (skillParam.consumeHP > 0) {
			int damage = (int)(status._MaxHP * skillParam.consumeHP);
			
			if(status.isType == CommonDefine.UnitType.Player){
				PlayerCtrl playerCtrl = status.GetComponent<PlayerCtrl>();
				if(playerCtrl != null){
					playerCtrl.DamagePlayerOwnerSide(playerCtrl.photonView.viewID, damage, 0);
					RPCManager.RPC(playerCtrl.photonView, "DamagePlayerOwnerSide", PhotonTargets.Others, playerCtrl.photonView.viewID, damage, 0);
				}
			}
		}
	}

	/// <summary>
	/// Reads the skill from currentSkillExecuted rather than skillKind and does nothing when no
	/// skill is recorded. ExecEffect gets usedRPC true only for player supporter skills; every
	/// other case applies conditions on this instance.
	/// </summary>
	public void OnEffect()
	{
		SkillParam skillParam = null;
		
    	if(status.currentSkillExecuted != null) {
    		skillParam = GetSkillParamEndKind(status.currentSkillExecuted.skillKind, status.currentSkillExecuted.levelIdx);
    	}
		
		
		if (skillParam != null) {
			
			ActorCtrl actorCtrl = status.GetComponent<ActorCtrl>();
			
			if(status.isType == CommonDefine.UnitType.Player){
				ExecPlayer(skillParam, actorCtrl);
			}else {
				ExecEnemy(skillParam, actorCtrl);
			}
			
			

			// Any non-Enemy target clears a pending chain skill id after its effects.
			if(skillParam.target != CommonDefine.SkillTarget.Enemy){
				status.CanselChainSkillID();
				
			}
		}
	}

	/// <summary>
	/// For Enemy-target skills, actorCtrl is this object's own actor, so the listed conditions and
	/// recoveries go on the caster, applied locally.
	/// </summary>
	private void ExecPlayer(SkillParam skillParam, ActorCtrl actorCtrl){
		if (skillParam.target == CommonDefine.SkillTarget.Enemy) {
			if (skillParam.gainHpPerUse > 0) {
				
				status.RecoverHP (status.CalcRecoverHP (skillParam.gainHpPerUse, GetCurrentSkillID ()));
			}
			
			if (skillParam.addConditionTime > 0) {
				AddConditionTime (skillParam.addConditionTime, new ActorCtrl[]{actorCtrl});
			}
			
			// The HP/MP conversion needs both rates positive; one alone does nothing here.
			if (skillParam.hpConvertRate > 0 && skillParam.mpConvertRate > 0) {
				status.Convert (skillParam.hpConvertRate, skillParam.mpConvertRate);
			}
			
			
			if (skillParam.paramUPTiming == CommonDefine.SkillParamUpTiming.EndMotion) {
				status.AddHate (status.CalcAddHate (skillParam.hate));
			}

			ExecEffect(skillParam, new ActorCtrl[]{actorCtrl},false);
			
			
			
		} else if (skillParam.target == CommonDefine.SkillTarget.Supporter) {
			// Supporter skills reach every player SearchPlayerAll returns for the caster's floor,
			// and their conditions are broadcast by RPC.
			PlayerCtrl[] players = BattleSceneCtrl.instance.SearchPlayerAll(((PlayerCtrl)actorCtrl).onFloor);
			
			if (skillParam.addConditionTime > 0) {
				AddConditionTime (skillParam.addConditionTime, players);
			}

			if(skillParam.hateDecreaseRate > 0){
				foreach(PlayerCtrl player in players){
					// The local player's own object is left out of the hate decrease.
					if(player.gameObject != BattleSceneCtrl.instance.myPlayer){
						RPCManager.RPC(player.photonView, "HateDecrease", PhotonTargets.All, skillParam.hateDecreaseRate);
					}
				}
			}

			if (skillParam.conditionResetFlag) {
				CanselCondition (players, true);
			}
			ExecEffect(skillParam, players, true);
		}
	}
	
	/// <summary>
	/// Bit 0 of sync gates the extra effects: condition time, conversion, recovery or condition
	/// reset. ExecEffect runs in both cases.
	/// </summary>
	private void ExecEnemy(SkillParam skillParam, ActorCtrl actorCtrl){
		
		if (skillParam.target == CommonDefine.SkillTarget.Enemy) {
			if ((skillParam.sync & 0x01) == 0x01) {
				
				
				if (skillParam.addConditionTime > 0) {
					AddConditionTime (skillParam.addConditionTime, new ActorCtrl[]{actorCtrl});
				}
				if (skillParam.hpConvertRate > 0 && skillParam.mpConvertRate > 0) {
					status.Convert (skillParam.hpConvertRate, skillParam.mpConvertRate);
				}
				if(skillParam.supportGainRecoverHp > 0){
					status.MaxHPRecoverRate(skillParam.supportGainRecoverHp);
				}
			}
			ExecEffect(skillParam, new ActorCtrl[]{actorCtrl},false);
		} else if (skillParam.target == CommonDefine.SkillTarget.Supporter) {
			// Enemy supporter skills reach the enemies the summoning manager lists for the
			// caster's starting floor.
			int floorId = ((EnemyCtrl)actorCtrl).startFloorID;
			EnemyCtrl[] enemys = BattleSceneCtrl.instance.summoningManager.GetEnemys(floorId).ToArray();
			if ((skillParam.sync & 0x01) == 0x01) {
				
				
				if (skillParam.addConditionTime > 0) {
					
					AddConditionTime (skillParam.addConditionTime, enemys);
				}
				if (skillParam.conditionResetFlag) {
					
					CanselCondition (enemys, true);
				}
				
				// With target view ids, only listed enemies on that floor get the recovery and
				// conditions, one ExecEffect per match. Ids of 0 or less are ignored, and a
				// repeated id applies twice.
				if(targetViewID != null){
					foreach(int viewID in targetViewID){
						if(viewID > 0){
							foreach(EnemyCtrl enemy in enemys){
								if(enemy.photonView.viewID == viewID){
									if(skillParam.supportGainRecoverHp > 0){
										enemy.status.MaxHPRecoverRate(skillParam.supportGainRecoverHp);													
									}
									
									ExecEffect(skillParam, new ActorCtrl[]{enemy},false);
								}
							}
						}
					}
				}else {
					// Without targets, every enemy on the floor gets the max-HP recovery call and
					// the conditions in one ExecEffect.
					foreach(EnemyCtrl enemy in enemys){
						enemy.status.MaxHPRecoverRate(skillParam.supportGainRecoverHp);
					}
					ExecEffect(skillParam, enemys,false);
				}
			}else {
				// Same targeting as the synced branch, minus condition time and condition reset.
				if(targetViewID != null){
					foreach(int viewID in targetViewID){
						if(viewID > 0){
							foreach(EnemyCtrl enemy in enemys){
								if(enemy.photonView.viewID == viewID){
									if(skillParam.supportGainRecoverHp > 0){
										enemy.status.MaxHPRecoverRate(skillParam.supportGainRecoverHp);
																	
									}
									
									ExecEffect(skillParam, new ActorCtrl[]{enemy},false);
								}
							}
						}
					}
				}else {
					foreach(EnemyCtrl enemy in enemys){
						enemy.status.MaxHPRecoverRate(skillParam.supportGainRecoverHp);
					}
					ExecEffect(skillParam, enemys,false);
				}
			}
		}
	}

	/// <summary>
	/// usedRPC chooses between broadcasting the cancel mask to all clients and cancelling on this
	/// instance only. The mask always comes from BattleParams.canselConditionBit.
	/// </summary>
	private void CanselCondition(ActorCtrl[] skillTarget, bool usedRPC)
	{
		foreach (ActorCtrl actorCtrl in skillTarget) {
			if (usedRPC) {
				RPCManager.RPC (actorCtrl.photonView, "CancelCondition", PhotonTargets.All, BattleParams.instance.canselConditionBit);
			}else{
				actorCtrl.CancelCondition(BattleParams.instance.canselConditionBit);
			}
		}
	}
	
	/// <summary>
	/// Always broadcast to all clients, with BattleParams.addConditionBitForFriend and the time.
	/// </summary>
	private void AddConditionTime(float time, ActorCtrl[] skillTarget){
		foreach (ActorCtrl actorCtrl in skillTarget) 
		{
			RPCManager.RPC (actorCtrl.photonView, "AddConditionTime", PhotonTargets.All, BattleParams.instance.addConditionBitForFriend, time);
		}
	}

	/// <summary>
	/// Walks the condition slots in step with conditionEffect, all sharing the one duration
	/// param.time. A slot is skipped only when both it and the local condition are None. Otherwise
	/// each target gets the local condition, then the slot's condition by RPC or by direct call
	/// according to usedRPC.
	/// </summary>
	private void ExecEffect(SkillParam skillParam, ActorCtrl[] skillTarget, bool usedRPC){
		
		
		float localConditionEffect = skillParam.localConditionEffect;
		CommonDefine.LocalCondition localCondition = skillParam.localconditions;
		
		for (int i = 0; i < skillParam.conditions.Length; i++) {
			float effect = skillParam.conditionEffect[i];
			float time = skillParam.time;
			CommonDefine.Condition condition = skillParam.conditions [i];
			int conditionBit = (int)condition;
			if (localCondition == CommonDefine.LocalCondition.None && condition == CommonDefine.Condition.None) {
				continue;
			}
			foreach (ActorCtrl actorCtrl in skillTarget) {
				if(localCondition != CommonDefine.LocalCondition.None)
					actorCtrl.SetLocalCondition(localCondition, time, localConditionEffect);
				
				if (condition != CommonDefine.Condition.None) {
					if(usedRPC){
						RPCManager.RPC(actorCtrl.photonView, "SetConditionClientSide", PhotonTargets.All, actorCtrl.photonView.viewID, conditionBit, time, effect);
					}else {
						actorCtrl.SetConditionClientSide(actorCtrl.photonView.viewID, conditionBit, time, effect);
					}
				}
			}
			
		}
	}

	/// <summary>
	/// Goes through SetSkillKind, so a plain lookup also overwrites skillID, skillKind and
	/// levelIdx, changing what IsExecuting and GetCurrentSkillID report.
	/// </summary>
	public virtual SkillParam GetSkillParam(int id, int lv) {
		SetSkillKind (id, lv);
		if (skillKind < 0) {
			return null;
		}
		return skills [skillKind].level [levelIdx];
	}

	/// <summary>
	/// No search or bounds check; callers pass indexes already resolved, such as those in
	/// currentSkillExecuted.
	/// </summary>
	public virtual SkillParam GetSkillParamEndKind(int skillKind, int levelIdx) {
		return skills [skillKind].level [levelIdx];
	}
	/// <summary>
	/// lv arrives 1-based and is turned into an index. An id and index both at or below zero leave
	/// skillKind at -1 and levelIdx unchanged, and so does a null kind or null level met during the
	/// scan.
	/// </summary>
	protected void SetSkillKind(int id, int lv) {
		skillID = id; lv--;
		skillKind = -1;
		if (skillID <= 0 && lv <= 0) {
			return;
		}
		for (int i = 0; i < skills.Length; i++) {
			if (skills[i] == null) {
				return;
			}
			// A level past the end of a visited kind is cut to that kind's last index before the
			// null check.
			if (skills [i].level.Length <= lv) {
				lv = skills [i].level.Length - 1;
			}
			if (skills [i].level [lv] == null) {
				return;
			}
			if (skills [i].id == id) {
				skillKind = i;
				break;
			}
		}
		// levelIdx is set even when no id matched; skillKind -1 then marks the failure.
		levelIdx = lv;
	}

	protected void SetTargetViewID(int[] viewID){
		targetViewID = viewID;
	}

	/// <summary>
	/// Clears the selection so IsExecuting turns false. levelIdx survives, so GetCurrentLevel still
	/// reports the last level.
	/// </summary>
	public void OnSkillFinish()
	{
		skillID = -1;
		skillKind = -1;
		status.currentSkillExecuted = null;

		if (status.chainSuccessed) {
			
			status.CancelChainInfo ();
		}
	}

	/// <summary>
	/// True whenever skillKind holds an index, which any successful SetSkillKind sets, including
	/// one from GetSkillParam.
	/// </summary>
	public bool IsExecuting()
	{
		if (skillKind
			< 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Converts the stored index back to 1-based; with nothing ever selected it gives 0.
	/// </summary>
	public int GetCurrentLevel()
	{
		return levelIdx + 1;
	}

	public int GetCurrentSkillID()
	{
		return skillID;
	}

	/// <summary>
	/// Uses the first kind with the id and falls back to level 0 when the 1-based lv is past the
	/// end or its entry is null. An unknown id sets notFound and returns false. Unlike
	/// SetSkillKind, it leaves the selection fields alone.
	/// </summary>
	public bool IsNeedChasing(int id, int lv, out bool notFound)
	{
		notFound = false;
		foreach(SkillKind kind in skills){
			
			if (kind.id == id) {
				
				int levelIdx = lv -1;
				if(levelIdx < kind.level.Length && kind.level[levelIdx] != null){
				
					return kind.level[levelIdx].chase;
				}
				return kind.level[0].chase;
			}
		}
		notFound = true;
		return false;
	}

	/// <summary>
	/// Same lookup and fallback as IsNeedChasing; true when bit 0 of sync is set.
	/// </summary>
	public bool IsSyncSkill(int id, int lv, out bool notFound)
	{
		notFound = false;
		foreach(SkillKind kind in skills){
			if (kind.id == id) {
				int levelIdx = lv -1;
				if(levelIdx < kind.level.Length && kind.level[levelIdx] != null){
					
					return (kind.level[levelIdx].sync & 0x01) == 0x01;
				}
				return (kind.level[0].sync & 0x01) == 0x01;
			}
		}
		notFound = true;
		return false;
	}

	/// <summary>
	/// Same lookup; any target other than Enemy counts as a non-attack skill.
	/// </summary>
	public bool IsNotAttackSkill(int id, int lv, out bool notFound)
	{
		notFound = false;
		foreach(SkillKind kind in skills){
			if (kind.id == id) {
				int levelIdx = lv -1;
				if(levelIdx < kind.level.Length && kind.level[levelIdx] != null){
					
					return kind.level[levelIdx].target != CommonDefine.SkillTarget.Enemy;
				}
				return kind.level[0].target != CommonDefine.SkillTarget.Enemy;
			}
		}
		notFound = true;
		return false;
	}

	/// <summary>
	/// Same lookup; an unknown id reports Enemy with notFound set.
	/// </summary>
	public CommonDefine.SkillTarget GetSkillTarget(int id, int lv, out bool notFound){
		notFound = false;
		foreach(SkillKind kind in skills){
			if (kind.id == id) {
				int levelIdx = lv -1;
				if(levelIdx < kind.level.Length && kind.level[levelIdx] != null){
					
					return kind.level[levelIdx].target;
				}
				return kind.level[0].target;
			}
		}
		notFound = true;
		return CommonDefine.SkillTarget.Enemy;
	}

	/// <summary>
	/// Forwards to ModifyData with indexes the caller has already resolved.
	/// </summary>
	public void Modify(AttackInfo attackInfo, int skillKind, int levelIdx)
	{
		ModifyData(attackInfo, skillKind, levelIdx);
	}

	/// <summary>
	/// Fills attackInfo from one level's params. damageBoost and criticalHitBounus are added to
	/// what attackInfo holds, knockBackType keeps the larger value, and most other fields are
	/// assigned outright.
	/// </summary>
	public void ModifyData(AttackInfo attackInfo, int skillKind, int levelIdx){
		
		SkillParam param = skills[skillKind].level[levelIdx];
		
		if (status != null) {
			// Each call heals the caster by gainHpPerHit.
			status.RecoverHP(param.gainHpPerHit);
		}
		
		attackInfo.damageBoost += param.damageBoost;

		if (param.overrideAttribute != CommonDefine.EquipAttribute.NORMAL) {
			attackInfo.attribute = param.overrideAttribute;
		}

		// The random condition goes into the first None slot of attackInfo's existing arrays; if
		// none is free, only the duration changes. Paralyze, Freeze and Swoon get a shorter time:
		// 6 with a division of 2 becomes 3.
		if (param.RandomCondition) {
			// Integer Random.Range excludes the upper bound, so the index stays inside
			// randomCondition.
			int rand = Random.Range (0, BattleParams.instance.randomCondition.Length);
			CommonDefine.Condition condition = BattleParams.instance.randomCondition[rand];
			for (int i = 0; i < attackInfo.conditions.Length; i++) {
				if (attackInfo.conditions [i] == CommonDefine.Condition.None) {
					attackInfo.conditions [i] = condition;
					attackInfo.conditionEffect [i] = param.randomConditionEffect;
					break;
				}
			}

			if(condition == CommonDefine.Condition.Paralyze || condition == CommonDefine.Condition.Freeze || condition == CommonDefine.Condition.Swoon){
				attackInfo.time =  param.time / BattleParams.instance.RandomConditionDivision;
			}else {
				attackInfo.time = param.time;
			}

		} else {
			// The attack gets copies of this param's conditions and conditionEffect arrays, so a
			// later write to a None slot, such as the Swoon passive below, stays on this attack.
			attackInfo.conditions = (CommonDefine.Condition[])param.conditions.Clone();
			attackInfo.time = param.time;
			attackInfo.conditionEffect = (float[])param.conditionEffect.Clone();
			attackInfo.localConditionEffect = param.localConditionEffect;
		}
		
		attackInfo.hitConditionRate = param.condtionHitRate;
		
		// knockBackType only rises: an attack already at 2 stays at 2 for a skill value of 1.
		if (attackInfo.knockBackType < param.knockBackType) {
			attackInfo.knockBackType = param.knockBackType;
		}
		attackInfo.hitRate = param.hitRate;
		attackInfo.criticalHitBounus += param.criticalHitBounus;
		attackInfo.enemyKind = param.enemyKind;
		attackInfo.bonusDamageBoost = param.bonusDamageBoost;
		
		attackInfo.localcondition = param.localconditions;
		attackInfo.chainInfo.skillKind = skillKind;
		attackInfo.chainInfo.skillLevel = levelIdx;
		attackInfo.chainInfo.skillID = skills [skillKind].id;
		attackInfo.chainInfo.chainTime = param.chainLimitTime;
		attackInfo.chainInfo.chain_skill_ID = param.chain_skill_id;
		// One specific skill id also marks the attack as exploding.
		if (attackInfo.chainInfo.skillID == 120404) {
			attackInfo.explodeFlag = true;
		}
		attackInfo.finishBrowHPRate = param.finishBrowHPRate;

		// Players add hate per hit only at Hit timing, since EndMotion hate is added in
		// ExecPlayer. Enemies add it on every hit regardless of timing.
		if (status.isType == CommonDefine.UnitType.Player) {
			
			if(param.paramUPTiming == CommonDefine.SkillParamUpTiming.Hit){
				attackInfo.hate += param.hate;
			}
			
		} else if (status.isType == CommonDefine.UnitType.Enemy) {
			attackInfo.hate += param.hate;
		}
		attackInfo.infectRate = param.infectRate;
		attackInfo.infectNum = param.infectNum;
		

		// Condition time and condition reset ride on the attack only for Enemy-target skills;
		// supporter skills apply them in OnEffect.
		if(param.target == CommonDefine.SkillTarget.Enemy){
			attackInfo.addConditionTime = param.addConditionTime;
			attackInfo.cancelConditionFlag = param.conditionResetFlag;
		}
		attackInfo.resorbHPRate = param.resorbHPRate;
		attackInfo.addCriticalRate = param.addCriticalRate;
		
		float swoonProbability = 0;
		float swoonEffect = 0;
		//一定確率でスタン付与
		if (status.TryGetPassiveSkillValueAll(CommonDefine.PassiveSkillType.SwoonAtHit, skills[skillKind].id, out swoonProbability, out swoonEffect)) {
			attackInfo.hitConditionRate = swoonProbability;
			
			for (int i = 0; i < attackInfo.conditions.Length; i++) {
				if (attackInfo.conditions [i] == CommonDefine.Condition.None) {
					attackInfo.conditions [i] = CommonDefine.Condition.Swoon;
					attackInfo.conditionEffect [i] = swoonEffect;
					break;
				}
			}
		}
	}

	/// <summary>
	/// OnEffect must come first, because OnSkillFinish clears currentSkillExecuted, which OnEffect
	/// reads.
	/// </summary>
	public void OnSkillAnimationFinished()
	{
		OnEffect();
		OnSkillFinish();
	}

	public int GetSkillKind(){
		return skillKind;
	}

	public int GetLevelIndex(){
		return levelIdx;
	}

	/// <summary>
	/// Hit-timing counterpart of the EndMotion award in UseSkill, with the same formula and the
	/// same per-param countdown. lv is used as a level index, not a 1-based level.
	/// </summary>
	public void UpdateMVP(int skillKind, int lv)
	{
		SkillParam skillParam = GetSkillParamEndKind(skillKind, lv);
		if (skillParam.paramUPTiming == CommonDefine.SkillParamUpTiming.Hit) {
			if (skillParam.mvpAddCount > 0) {
				status.AddMVPPoint ((int)(GameInfoBrisanix.instance.bossHP * skillParam.mvpPointRate));
				skillParam.mvpAddCount--;
			}
		}
	}
}
