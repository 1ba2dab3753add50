#define COM_ANLYZER
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Worker;
using System.IO;
using TALDAREN.Network.CommonResponse;
using TALDAREN.Network.CommonResponse.SubDescription;
using TALDAREN;
#if COM_ANLYZER
#endif

public class GuildEnemyCtrl : EnemyCtrl
{

	public int useSkillId = 1;
	public int useSkilllv = 1;
	public string cacheKey = "BossAI";


	public Color hpColor;
	public Color nameColor;
	public bool useAllSkillFlag;

	private SkillBase skillbase;
	private HitArea hitArea;
	private Collider hitAreaCollider;
	private List<int> skillIDs;
	private TARGET_PLAYER_STATUS equipmentInfo;
	private GameObject bossAura;
	
	string[] guildSpawnDisableObjectNames = { "NamePlate" };

#region 初期化

	protected override void NetworkInit()
	{
		StartCoroutine(NetworkInitSubCoroutine());
	}

	private IEnumerator NetworkInitSubCoroutine()
	{
		while (equipmentInfo == null)
		{
			yield return null;
		}

		if (equipmentInfo != null)
		{
			int level = equipmentInfo.status.lv;

			if (level == 0)
			{
				yield break;
			}

			BossLevelMaster info = WorkerMasterData.instance.bossLevelMaster[level];
			
			SetStatus(info);
		}

		if (DataCacher<EnemyAI.EnemyAIMain>.instance != null)
		{
			ai = DataCacher<EnemyAI.EnemyAIMain>.instance.Get(cacheKey);
			if (ai == null)
			{
				ai = EnemyAI.EnemyAIMain.GrabJsonData(enemyAIJsonName);
				DataCacher<EnemyAI.EnemyAIMain>.instance.Add(cacheKey, ai);
			}
		}
		
		yield return StartCoroutine(ChangeModels());

		if(WorkerMasterData.instance.bossJobMaster != null)
		{
			int job_type = (int)status.weaponCategory;
			BossJobMaster info = WorkerMasterData.instance.bossJobMaster[job_type];
			
			avoidParam.overwriteAttackRange = false;
			avoidParam.enable = info.avoid_enable;
			avoidParam.startRange = info.avoid_start_range;
			avoidParam.minDistance = info.avoid_min_dist;
			avoidParam.maxDistance = info.avoid_max_dist;
			avoidParam.avoidInterval = info.avoid_interval;
			
			stopParam.enable = info.stop_enable;
			stopParam.stopInAvoid = info.stop_in_avoid;
			stopParam.rotateInStop = info.rotate_in_stop;

			stop_time_avg = info.stop_time_avg;
			stop_time_range = info.stop_time_range;
			stop_interval_avg = info.stop_interval_avg;
			stop_interval_range = info.stop_interval_range;
		}

		var attackAreaActivator = GetComponent<AttackAreaActivator>();
		var atackAreas = GetComponentsInChildren<AttackArea>();

		foreach (var aa in atackAreas)
		{
			aa.affectOnlyLocal = true;
			aa.gameObject.layer = LayerMask.NameToLayer("EnemyAttack");
			if (attackAreaActivator != null)
			{
				attackAreaActivator.Add(aa);
			}
		}

		// SwitchComboに対応する
		SetSwitchCombo();
		
		// AttackColliderをキャッシュする
		SetCacheAttackCollider();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void CheckFieldMembers()
	{
		base.CheckFieldMembers();
		if (hitArea == null)
		{
			hitArea = GetComponentInChildren<HitArea>();
			hitAreaCollider = hitArea.GetComponent<Collider>();
		}
	}

#endregion

	protected override void Start()
	{
		status._HP = 1;
		base.Start();
		skillbase = GetComponent<SkillBase>();
		skillIDs = new List<int>();
		foreach (var skill in skillbase.skills)
		{
			if (WorkerMasterData.instance.skillMaster.ContainsKey(skill.id)
				&& WorkerMasterData.instance.skillMaster[skill.id].job_type == (int)status.weaponCategory)
			{
				skillIDs.Add(skill.id);
			}
		}

		if (WorkerMasterData.instance.spellMaster.ContainsKey(2005))
		{
			SpellMaster info = WorkerMasterData.instance.spellMaster[2005];
			ressulectionRecovaryValue = info.level_info[0].recovery_rate;
			ressulectionPrayTime = info.level_info[0].pray_time;
			ressulectionimmuneTime = info.level_info[0].immune_time;
		}
	}
    
	/// <summary>
	/// ステータスにボーナスパラメータを設定
	/// </summary>
	private void SetBonusParameter()
	{
		Equipments equipInfo = equipmentInfo.equipments;

		status.CreateBonusParamArray();

#region bonusparam
//------------------------------------------------------------------------------

		status.SetBonusParameter(equipInfo.wpn_info.bonus_params);// - Weapon
		status.SetBonusParameter(equipInfo.bda_info.bonus_params);// - Armour
		status.SetBonusParameter(equipInfo.bts_info.bonus_params);// - Boots
		status.SetBonusParameter(equipInfo.acs_info.bonus_params);// - Accessory
		status.SetBonusParameter(equipInfo.glv_info.bonus_params);// - Glove
		status.SetBonusParameter(equipInfo.hlm_info.bonus_params);// - Helmet
		
//------------------------------------------------------------------------------
#endregion

#region bonusparam_plus_passive_skill
//------------------------------------------------------------------------------

		status.SetBonusParameterPlusPassive();
		
//------------------------------------------------------------------------------
#endregion
	}

	protected void SetStatus(BossLevelMaster levelInfo)
	{
		status.level = levelInfo.lv;
		status._exp = levelInfo.exp;
		walkRange   = levelInfo.walk_range;

		enemyAIJsonName = levelInfo.logic_pack_name != null && levelInfo.logic_pack_name != string.Empty ? levelInfo.logic_pack_name : "ミノタウロス_01";

		chain1Rate = levelInfo.combo1_rate;
		chain2Rate = levelInfo.combo2_rate;

		avoidParam.enable = true;
		avoidParam.overwriteAttackRange = true;
		avoidParam.attackRangeMagnification = 0.5f;
		avoidParam.attackDistanceMinimumMagnification = 0.9f;
		avoidParam.attackDistanceMaximumMagnification = 1.1f;

		hateCoolDownValue = BattleParams.instance.HateDecreaseValue;
	}
	
#region ヘルパ
//------------------------------------------------------------------------------
	
	private IEnumerator ChangeModels()
	{
		while (equipmentInfo == null)
		{
			yield return null;
		}

		TARGET_PLAYER_STATUS bossInfo = equipmentInfo;

//------------------------------------------------------------------------------
		Equipments equip = bossInfo.equipments;
		Figure figure = bossInfo.figure;

		for (int j = 0; j < equip.askl.Length; j++)
		{
			if (equip.askl[j] == null)
				equip.askl[j] = new Skills();
		}

		using (MemoryStream ms = new MemoryStream())
		using (BinaryWriter wr = new BinaryWriter(ms))
		{
			wr.Write(bossInfo.name);

			wr.Write(equip.wpn_info.ToSetupInfo() );	//weapon
			wr.Write(equip.hlm_info.ToSetupInfo() );	//helm
			wr.Write(equip.bda_info.ToSetupInfo() );	//array
			wr.Write(equip.glv_info.ToSetupInfo() );	//glove
			wr.Write(equip.bts_info.ToSetupInfo() );	//boots
			wr.Write(equip.acs_info.ToSetupInfo() );	//acces

			wr.Write(figure.ToSetupInfo() );			//figure

			wr.Write(equip.askl[0].ToSetupInfo() );	//active skillslot
			wr.Write(equip.askl[1].ToSetupInfo() );	//active skillslot
			wr.Write(equip.askl[2].ToSetupInfo() );	//active skillslot
			wr.Write(equip.askl[3].ToSetupInfo() );	//active skillslot
	
			SetupPlayerEncodedClientSide(ms.ToArray());
		}
		
		// 模擬戦はasklを一つ多くセットアップする処理があるので挙動がおかしくなる。
		// switchSkillCommandSelect とかの判定でおかしくなる→「skillScrollPositionR でIndexOutOfRangeException。
		if (photonView.viewID == 0) {
			yield break;
		}

		
//------------------------------------------------------------------------------
		// 発射位置の初期化
		yield return null;
		arm.SetFireLocal(true);

//------------------------------------------------------------------------------
		// パッシブスキルセットアップ
		status.SetupPassiveSkill(equip.pskl, false);
		// ボーナスパラメータ加算
		SetBonusParameter();
		// ロード前だからそのまま設定
		base.StartCoroutine(status.AddStatusBonusParameter(false));
//------------------------------------------------------------------------------
		yield return null;
		ChangeStatusIconUp();
//------------------------------------------------------------------------------
		// たとりトーナメント用
		int basicBCId = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if(this.status != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(basicBCId))
		{
			BalanceCoefficientMaster basicBCMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[basicBCId];
			BalanceCoefficientMaster leagueBCMaster;
			int leagueBCId = GameInfoBrisanix.instance.GetBalanceID();
			if(Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(leagueBCId))
			{
				leagueBCMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[leagueBCId];
			}
			else
			{
				leagueBCMaster = new BalanceCoefficientMaster();
			}
			BalanceCoefficientMaster useBC = basicBCMaster + leagueBCMaster;
			status._MaxHP = status._MaxHP + (status._MaxHP * useBC.maxhp_guild).ToInt();
			status._HP = status._MaxHP;
			status._Power = status._Power + (status._Power * useBC.pow_guild).ToInt();
			status._defence = status._defence + (status._defence * useBC.def_guild).ToInt();
			status.criticalRate += useBC.critical_guild;
			status._evasionRate += useBC.evasion_guild;
			status.weaponAttributeValue = status.weaponAttributeValue + (status.weaponAttributeValue * useBC.attack_attribute_guild).ToInt();
			status.armorAttributeValue = status.armorAttributeValue + (status.armorAttributeValue * useBC.guade_attribute_guild).ToInt();
		}
		// たとりトーナメント:ここまで

		// protected override void Start() 系の処理を移行するのさ☆
		isHpsetup = true;

		// プレイヤー情報の再設定
		if (photonView.viewID != 0 && !setupedEtc)
		{
			RPCManager.RPC(photonView, "SetupPlayerEtcClientSide", PhotonTargets.MasterClient, status.level, status._MaxHP, status._maxMp, -1, 0.0f, 0);
		}

		DamageMemory();
	}

//------------------------------------------------------------------------------
#endregion

	protected override void Attacking()
	{
		if (CheckDied() || CheckDamaged() || CheckParalyzing() || CheckSwoon())
		{
			return;
		}

		if (chainAttackNum > 0 && status.comboStage < chainAttackNum && attackTarget != null)
		{
			if (Vector3.Distance(attackTarget.position, transform.position) < attackRange * arm.chainCancelAttackRangeRate)
			{
				arm.Combo();
			}
			else
			{
				chainAttackNum = 0;
			}
		}

		if (arm.IsAttackFinished())
		{
			if (avoidFlag || syncPositionFlag)
			{
				ChangeState("Chasing");
			}
			else
			{
				ChangeState("Acting");
			}
		}
	}

	
	Vector2 scrollPosition = Vector2.zero;
	
	public void SetEnemyInfo(TARGET_PLAYER_STATUS info)
	{
		this.equipmentInfo = info;
	}
	
	public void SetupConditionBonusParam()
	{
		if(status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackAlways) > 0)
		{
			status._avoidNockback = true;
			status.AddEternalCondition(CommonDefine.Condition.AvoidNockback);
		}
		
		float dontKnockbackChance = status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackPercent);
		float dontTrapChance = status.GetBonusParameter(CommonDefine.BonusParam.DontTrapPercent);
		float speedUpChance = status.GetBonusParameter(CommonDefine.BonusParam.ConditionSpeedUpPercent);
		float reflectionChance = status.GetBonusParameter(CommonDefine.BonusParam.ReflectionPercent);
		float resurrectionChance = status.GetBonusParameter(CommonDefine.BonusParam.RessurectionPercent);
		
		if(dontKnockbackChance * 100.0f > Random.Range(0.0f, 100.0f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)CommonDefine.Condition.AvoidNockback, BattleParams.instance.bonusParamDontNockBackTime, 0);
		}
		if(dontTrapChance * 100.0f > Random.Range(0.0f, 100.0f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)CommonDefine.Condition.AvoidTrap, BattleParams.instance.bonusParamDontTrapTime, 0);
		}
		if(speedUpChance * 100.0f > Random.Range(0.0f, 100.0f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)(CommonDefine.Condition.SpeedUp), BattleParams.instance.bonusParamSpeedUpTime, BattleParams.instance.bonusParamSpeedUpRate);
		}
		if(reflectionChance * 100.0f > Random.Range(0.0f, 100.0f))
		{
			status.reflectionRate = BattleParams.instance.bonusParamReflectionDamageRate;

			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, (int)(CommonDefine.Condition.PersistentReflectDamage), 100f, 0);
		}
		if(resurrectionChance * 100.0f > Random.Range(0.0f, 100.0f))
		{
			RPCManager.RPC(photonView, "SetResurrectionFlag", PhotonTargets.MasterClient, true);
		}
	}

	private void LateUpdate()
	{
		if(!booting)
		{
			Renderer[] renderList = GetComponentsInChildren<Renderer>(true);
			foreach (Renderer render in renderList)
			{
				render.enabled = false;
			}
			statusIconCtrl.VisibleObject(false, guildSpawnDisableObjectNames);
			hitArea.enabled = false;
			hitAreaCollider.enabled = false;
		}
		else if(!hitArea.enabled)
		{
			Renderer[] renderList = GetComponentsInChildren<Renderer>(true);
			foreach (Renderer render in renderList)
			{
				render.enabled = true;
			}
			hitArea.enabled = true;
			statusIconCtrl.VisibleObject(true, guildSpawnDisableObjectNames);
			StartLifeMeterIcon();
			hitAreaCollider.enabled = true;
			CreateEffect();
			effectSwitch = false;
			SetupConditionBonusParam();
		}
	}
	
	public void CreateEffect()
	{
		if(bossAura == null)
		{
			bossAura = effectPlayer.EffectPlay("BossAura");
		}

		effectPlayer.EffectPlay("Summon");
	}

	public bool IsModelSetupComplate()
	{
		if(equipmentChanger != null)
		{
			return equipmentChanger.isCompleteSetup;
		}
		return false;
	}
	
	protected override void SetupIcon()
	{
		if(statusIconRoot != null)
		{
			statusIcon = CanvasManager.instance.CreateStatusIcon(statusIconRoot, status, characterName, CanvasManager.IconType.GuildBoss);
			if(statusIcon != null)
			{
				statusIconCtrl = statusIcon.GetComponent<StatusIconCtrl>();
				if(statusIconCtrl != null)
				{
					statusIconCtrl.SetUpRate(statusIconUpRate);
					statusIconCtrl.SetAddFontRebuild(true);
				}
				damageUI = statusIcon.GetComponent<DamageUI>();
				
				status.damageUI = damageUI;
				
				checkViewStatusInfo = BattleSceneCtrl.instance.AddCheckViewScreenObject(
					statusIconRoot,
					statusIcon,
					(BattleSceneCtrl.CheckViewObjectInfo info, bool enable)
					=>
					{
						if(enable)
						{
							statusIconCtrl.UpdatePos();
						}
					});
			}
		}
	}
}
