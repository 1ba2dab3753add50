/*
 * Builds a boss enemy from the matched player's server data and runs it through spawn, combat and
 * death. NetworkInit picks a boss level row from that player's level, loads the AI pack (cached
 * under cacheKey), applies weapon-job movement settings and starts ChangeModels. ChangeModels
 * encodes the player's name, equipment, figure and four active skills for model setup, applies
 * passive and equipment bonuses, scales stats by combined balance coefficients and reports them to
 * the master client. LateUpdate keeps the boss hidden until booting is set, then reveals it, rolls
 * condition bonuses and posts an appear message. KillClientSide decodes per-member experience and
 * hands out material drops.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TALDAREN.Network;
using TALDAREN.Network.CommonResponse.SubDescription;

public class BossCtrl : EnemyCtrl
{
	/// <summary>
	/// GetPlayerList keeps only living players whose onFloor equals this value, so players on any
	/// other floor are never offered as targets.
	/// </summary>
	public const int BossFloorId = 1;

	public Color hpColor;

	public Color nameColor;

	/// <summary>
	/// Child object names hidden through statusIconCtrl.VisibleObject before booting and shown
	/// again when the boss is revealed.
	/// </summary>
	private string[] bossSpawnDisableObjectNames = new string[2]
	{
		"BossNameBackground",
		"NamePlate"
	};

	public int useSkillId = 1;

	public bool useAllSkillFlag;

	public int useSkilllv = 1;

	private SkillBase skillbase;

	/// <summary>
	/// Key under which the parsed AI is stored in DataCacher, so later bosses reuse it instead of
	/// parsing the JSON again.
	/// </summary>
	public string cacheKey = "BossAI";

	private HitArea hitArea;

	private Vector2 scrollPosition = Vector2.zero;

	private GameObject bossAura;

	private List<int> skillIDs;

	protected override void NetworkInit()
	{
		// The boss level mirrors the matched player's level, so bossLevelMaster must contain a row
		// for that level.
		int lv = GameInfoBrisanix.instance.matchingInfo.player_status.status.lv;
		BossLevelMaster levelInfo = Worker.WorkerMasterData.instance.bossLevelMaster[lv];
		SetStatus(levelInfo);
		// With no cacher instance, no AI is loaded here and ai keeps whatever value it already
		// had.
		if (DataCacher<EnemyAI.EnemyAIMain>.instance != null)
		{
			ai = DataCacher<EnemyAI.EnemyAIMain>.instance.Get(cacheKey);
			if (ai == null)
			{
				ai = EnemyAI.EnemyAIMain.GrabJsonData(enemyAIJsonName);
				DataCacher<EnemyAI.EnemyAIMain>.instance.Add(cacheKey, ai);
			}
		}
		// Runs after SetStatus, so values from the job master below replace the avoid defaults
		// SetStatus wrote.
		NetworkInitSubCoroutine();
	}

	private void NetworkInitSubCoroutine()
	{
		StartCoroutine(ChangeModels());
		arm.SetFireLocal(flag: true);
		if (Worker.WorkerMasterData.instance.bossJobMaster != null)
		{
			// The weapon category enum, cast to int, is the key into bossJobMaster.
			int weaponCategory = (int)status.weaponCategory;
			BossJobMaster bossJobMaster = Worker.WorkerMasterData.instance.bossJobMaster[weaponCategory];
			// SetStatus turned overwriteAttackRange on; it is turned off again whenever a job
			// master is available.
			avoidParam.overwriteAttackRange = false;
			avoidParam.enable = bossJobMaster.avoid_enable;
			avoidParam.startRange = bossJobMaster.avoid_start_range;
			avoidParam.minDistance = bossJobMaster.avoid_min_dist;
			avoidParam.maxDistance = bossJobMaster.avoid_max_dist;
			avoidParam.avoidInterval = bossJobMaster.avoid_interval;
			stopParam.enable = bossJobMaster.stop_enable;
			stopParam.stopInAvoid = bossJobMaster.stop_in_avoid;
			stopParam.rotateInStop = bossJobMaster.rotate_in_stop;
			stop_time_avg = bossJobMaster.stop_time_avg;
			stop_time_range = bossJobMaster.stop_time_range;
			stop_interval_avg = bossJobMaster.stop_interval_avg;
			stop_interval_range = bossJobMaster.stop_interval_range;
		}
		AttackAreaActivator activator = GetComponent<AttackAreaActivator>();
		AttackArea[] attackAreas = GetComponentsInChildren<AttackArea>();
		foreach (AttackArea attackArea in attackAreas)
		{
			// Each attack area is limited to local effect, moved to the EnemyAttack layer and,
			// when an activator is present, registered with it.
			attackArea.affectOnlyLocal = true;
			attackArea.gameObject.layer = LayerMask.NameToLayer("EnemyAttack");
			if (activator != null)
			{
				activator.Add(attackArea);
			}
		}
		SetSwitchCombo();
		SetCacheAttackCollider();
	}

	protected override void Awake()
	{
		base.Awake();
		// A positive ownerUnitID is what lets KillClientSide report the kill to KilledMonster.
		ownerUnitID = 1;
		isBoss = true;
		hitArea = GetComponentInChildren<HitArea>();
		status = GetComponent<CharacterStatus>();
	}

	protected override void Start()
	{
		// HP starts at 1; it is raised to _MaxHP only when the balance branch in ChangeModels
		// runs.
		status._HP = 1;
		base.Start();
		skillbase = GetComponent<SkillBase>();
		skillIDs = new List<int>();
		SkillBase.SkillKind[] skills = skillbase.skills;
		foreach (SkillBase.SkillKind skillKind in skills)
		{
			// Keeps a skill only if skillMaster has an entry for it and that entry's job_type
			// equals the weapon category; an ID missing from the master is skipped instead of
			// failing the lookup.
			if (Worker.WorkerMasterData.instance.skillMaster.ContainsKey(skillKind.id) && Worker.WorkerMasterData.instance.skillMaster[skillKind.id].job_type == (int)status.weaponCategory)
			{
				skillIDs.Add(skillKind.id);
			}
		}
		// Resurrection values come from level_info[0] of spell 2005 when it exists; otherwise the
		// fields keep their earlier values.
		if (Worker.WorkerMasterData.instance.spellMaster.ContainsKey(2005))
		{
			SpellMaster spellMaster = Worker.WorkerMasterData.instance.spellMaster[2005];
			ressulectionRecovaryValue = spellMaster.level_info[0].recovery_rate;
			ressulectionPrayTime = spellMaster.level_info[0].pray_time;
			ressulectionimmuneTime = spellMaster.level_info[0].immune_time;
		}
	}

	private void SetBonusParameter()
	{
		TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS player_status = GameInfoBrisanix.instance.matchingInfo.player_status;
		Equipments equipments = player_status.equipments;
		// The bonus array is created first, then the six equipment slots add their bonuses, then
		// passives are added on top.
		status.CreateBonusParamArray();
		status.SetBonusParameter(equipments.wpn_info.bonus_params);
		status.SetBonusParameter(equipments.bda_info.bonus_params);
		status.SetBonusParameter(equipments.bts_info.bonus_params);
		status.SetBonusParameter(equipments.acs_info.bonus_params);
		status.SetBonusParameter(equipments.glv_info.bonus_params);
		status.SetBonusParameter(equipments.hlm_info.bonus_params);
		status.SetBonusParameterPlusPassive();
	}

	protected void SetStatus(BossLevelMaster levelInfo)
	{
		status.level = levelInfo.lv;
		status._exp = levelInfo.exp;
		walkRange = levelInfo.walk_range;
		// A null or empty logic_pack_name falls back to a fixed default pack name.
		enemyAIJsonName = ((levelInfo.logic_pack_name != null && !(levelInfo.logic_pack_name == string.Empty)) ? levelInfo.logic_pack_name : "ミノタウロス_01");
		chain1Rate = levelInfo.combo1_rate;
		chain2Rate = levelInfo.combo2_rate;
		// Avoid defaults; while overwriteAttackRange stays on, attack range is scaled by 0.5 and
		// attack distance kept between 0.9 and 1.1 times.
		avoidParam.enable = true;
		avoidParam.overwriteAttackRange = true;
		avoidParam.attackRangeMagnification = 0.5f;
		avoidParam.attackDistanceMinimumMagnification = 0.9f;
		avoidParam.attackDistanceMaximumMagnification = 1.1f;
		hateCoolDownValue = BattleParams.instance.HateDecreaseValue;
	}

	private IEnumerator ChangeModels()
	{
		TALDAREN.Network.CommonResponse.TARGET_PLAYER_STATUS bossInfo = GameInfoBrisanix.instance.matchingInfo.player_status;
		// Without player status the coroutine ends before any setup, so isHpsetup is never set.
		if (bossInfo == null)
		{
			yield break;
		}
		Equipments equip = bossInfo.equipments;
		Figure perts = bossInfo.figure;
		int i = 0;
		// Null skill slots become empty Skills, so the writes of slots 0 to 3 below have an object
		// to call ToSetupInfo on.
		while (i < equip.askl.Length)
		{
			if (equip.askl[i] == null)
			{
				equip.askl[i] = new Skills();
			}
			i++;
		}
		// The write order is the layout the encoded buffer is read back in, so the fields cannot
		// be reordered or dropped on this side alone.
		using (MemoryStream ms = new MemoryStream())
		{
			using (BinaryWriter wr = new BinaryWriter(ms))
			{
				wr.Write(bossInfo.name);
				wr.Write(equip.wpn_info.ToSetupInfo());
				wr.Write(equip.hlm_info.ToSetupInfo());
				wr.Write(equip.bda_info.ToSetupInfo());
				wr.Write(equip.glv_info.ToSetupInfo());
				wr.Write(equip.bts_info.ToSetupInfo());
				wr.Write(equip.acs_info.ToSetupInfo());
				wr.Write(perts.ToSetupInfo());
				wr.Write(equip.askl[0].ToSetupInfo());
				wr.Write(equip.askl[1].ToSetupInfo());
				wr.Write(equip.askl[2].ToSetupInfo());
				wr.Write(equip.askl[3].ToSetupInfo());
				SetupPlayerEncodedClientSide(ms.ToArray());
			}
		}
		// Each yield defers the following step by one frame.
		yield return null;
		status.SetupPassiveSkill(equip.pskl);
		SetBonusParameter();
		// The bonus coroutine is started, not awaited, so it runs alongside the steps below.
		StartCoroutine(status.AddStatusBonusParameter(returnHealthCheck: false));
		yield return null;
		ChangeStatusIconUp();
		int balanceCoefficientBasicID = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if (status != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(balanceCoefficientBasicID))
		{
			BalanceCoefficientMaster basicBCMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[balanceCoefficientBasicID];
			int balanceCoefficientID = GameInfoBrisanix.instance.GetBalanceID();
			BalanceCoefficientMaster leagueBCMaster = (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(balanceCoefficientID) ? Worker.WorkerMasterData.instance.balanceCoefficientMaster[balanceCoefficientID] : new BalanceCoefficientMaster());
			// League coefficients are added to the basic ones; an unknown league ID contributes a
			// fresh, unfilled BalanceCoefficientMaster.
			BalanceCoefficientMaster useBC = basicBCMaster + leagueBCMaster;
			// Worked case: MaxHP 1000 with maxhp_boss 0.2 adds 200, giving 1200, and HP is
			// refilled to that; critical and evasion below are added directly rather than scaled.
			status._MaxHP += (status._MaxHP * useBC.maxhp_boss).ToInt();
			status._HP = status._MaxHP;
			status._Power += (status._Power * useBC.pow_boss).ToInt();
			status._defence += (status._defence * useBC.def_boss).ToInt();
			status.criticalRate += useBC.critical_boss;
			status._evasionRate += useBC.evasion_boss;
			status.weaponAttributeValue += (status.weaponAttributeValue * useBC.attack_attribute_boss).ToInt();
			status.armorAttributeValue += (status.armorAttributeValue * useBC.guade_attribute_boss).ToInt();
		}
		// Marked set up whether or not the balance branch ran.
		isHpsetup = true;
		// Reports level, max HP and max MP to the master client only after a view ID exists and
		// only while setupedEtc is false.
		if (photonView.viewID != 0 && !setupedEtc)
		{
			RPCManager.RPC(photonView, "SetupPlayerEtcClientSide", PhotonTargets.MasterClient, status.level, status._MaxHP, status._maxMp, -1, 0f, 0);
		}
		DamageMemory();
	}

	protected override void DiedInit()
	{
		base.DiedInit();
		BrisanixSoundManager.bgm.Stop();
		BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG07_ToExit);
		// Invoke locates PlayBossDeathEffect by its string name after 1.5 s, so renaming that
		// method stops the effect without a compile error.
		Invoke("PlayBossDeathEffect", 1.5f);
	}

	private void PlayBossDeathEffect()
	{
		effectPlayer.EffectPlay("BossDeath");
	}

	/// <summary>
	/// The summoning effect always plays; the target search starts only once the battle scene has
	/// started.
	/// </summary>
	public void TargetSearchStart(float walkrange)
	{
		effectPlayer.EffectPlay("SummoningEffect");
		if (BattleSceneCtrl.instance.battleSceneStart)
		{
			StartCoroutine(TargetSearchStartCoroutine(walkrange));
		}
	}

	private IEnumerator TargetSearchStartCoroutine(float walkrange)
	{
		yield return new WaitForSeconds(1f);
		// After a one-second wait the walk range is replaced and the attack-target search begins.
		walkRange = walkrange;
		StartCoroutine(SearchAttackTargetCoroutine());
	}

	protected override void Attacking()
	{
		// No attack logic runs while the boss is dead, damaged, paralysed or stunned.
		if (!CheckDied() && !CheckDamaged() && !CheckParalyzing() && !CheckSwoon())
		{
			if (chainAttackNum > 0 && status.comboStage < chainAttackNum && attackTarget != null)
			{
				// The combo continues only while the target stays close: with attackRange 4 and
				// chainCancelAttackRangeRate 1.5 it must be under 6 units away; otherwise
				// chainAttackNum drops to 0 and no further combo step is taken.
				if (Vector3.Distance(attackTarget.position, base.transform.position) < attackRange * arm.chainCancelAttackRangeRate)
				{
					arm.Combo();
				}
				else
				{
					chainAttackNum = 0;
				}
			}
			// When the attack ends, the boss chases if it is avoiding or syncing position and
			// otherwise returns to acting.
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
	}

	public void SetupConditionBonusParam()
	{
		// Any positive always-no-knockback bonus grants permanent knockback immunity before the
		// percentage rolls.
		if (status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackAlways) > 0f)
		{
			status._avoidNockback = true;
			status.AddEternalCondition(CommonDefine.Condition.AvoidNockback);
		}
		float dontKnockbackPercent = status.GetBonusParameter(CommonDefine.BonusParam.DontKnokbackPercent);
		float dontTrapPercent = status.GetBonusParameter(CommonDefine.BonusParam.DontTrapPercent);
		float speedUpPercent = status.GetBonusParameter(CommonDefine.BonusParam.ConditionSpeedUpPercent);
		float reflectionPercent = status.GetBonusParameter(CommonDefine.BonusParam.ReflectionPercent);
		float resurrectionPercent = status.GetBonusParameter(CommonDefine.BonusParam.RessurectionPercent);
		// The bonus values are fractions, so 0.25 means a 25% chance. Each is compared with the
		// ×100 scaling.
		if (dontKnockbackPercent * 100f > Random.Range(0f, 100f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, 17, BattleParams.instance.bonusParamDontNockBackTime, 0f);
		}
		if (dontTrapPercent * 100f > Random.Range(0f, 100f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, 16, BattleParams.instance.bonusParamDontTrapTime, 0f);
		}
		if (speedUpPercent * 100f > Random.Range(0f, 100f))
		{
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, 12, BattleParams.instance.bonusParamSpeedUpTime, BattleParams.instance.bonusParamSpeedUpRate);
		}
		if (reflectionPercent * 100f > Random.Range(0f, 100f))
		{
			// The reflection rate is set locally before the condition is broadcast.
			status.reflectionRate = BattleParams.instance.bonusParamReflectionDamageRate;
			RPCManager.RPC(photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, 19, 100f, 0f);
		}
		if (resurrectionPercent * 100f > Random.Range(0f, 100f))
		{
			// Resurrection is only flagged on the master client.
			RPCManager.RPC(photonView, "SetResurrectionFlag", PhotonTargets.MasterClient, true);
		}
	}

	public override List<ActorCtrl> GetPlayerList()
	{
		// A new list is built on each call, so callers can modify it freely.
		List<ActorCtrl> list = new List<ActorCtrl>();
		List<PlayerCtrl> playerList = PlayerCtrl.GetPlayerList();
		foreach (PlayerCtrl current in playerList)
		{
			if (!current.status.died && current.onFloor == BossFloorId)
			{
				list.Add(current);
			}
		}
		return list;
	}

	public bool IsModelSetupComplate()
	{
		// Reports false until an equipment changer exists.
		if (equipmentChanger != null)
		{
			return equipmentChanger.isCompleteSetup;
		}
		return false;
	}

	public void CreateBossAura()
	{
		// The aura is spawned only while no reference is held, so repeated calls create it once.
		if (bossAura == null)
		{
			bossAura = effectPlayer.EffectPlay("BossAura");
		}
	}

	private void LateUpdate()
	{
		if (!booting)
		{
			// Until booting is set, every renderer (including inactive ones), the hit area and the
			// name plate are forced off each frame.
			Renderer[] renderers = GetComponentsInChildren<Renderer>(includeInactive: true);
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = false;
			}
			hitArea.enabled = false;
			statusIconCtrl.VisibleObject(visibleFlag: false, bossSpawnDisableObjectNames);
		}
		else
		{
			// The reveal runs only while the hit area is off and the boss is alive; enabling the
			// hit area below makes later frames return here.
			if (hitArea.enabled || status.died)
			{
				return;
			}
			Renderer[] renderers = GetComponentsInChildren<Renderer>(includeInactive: true);
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = true;
			}
			hitArea.enabled = true;
			CreateBossAura();
			statusIconCtrl.VisibleObject(visibleFlag: true, bossSpawnDisableObjectNames);
			StartLifeMeterIcon();
			effectSwitch = false;
			SetupConditionBonusParam();
			SimpleChat.instance.ShowPriorityMessageMySelf("Boss_Appear_001", new string[1]
			{
				GetCharacterName()
			}, new bool[1]
			{
				true
			}, SimpleChat.instance.bossMessageTextColor);
		}
	}

	protected override void SetupIcon()
	{
		if (!(statusIconRoot != null))
		{
			return;
		}
		string displayName = characterName;
		// The name is localized only in the tutorial attack mode; other modes show characterName
		// as it is.
		if (GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK)
		{
			displayName = TALDAREN.LocalizeManager.Get(characterName);
		}
		statusIcon = CanvasManager.instance.CreateStatusIcon(statusIconRoot, status, displayName, CanvasManager.IconType.Boss);
		if (!(statusIcon != null))
		{
			return;
		}
		statusIconCtrl = statusIcon.GetComponent<StatusIconCtrl>();
		if (statusIconCtrl != null)
		{
			statusIconCtrl.SetUpRate(statusIconUpRate);
			statusIconCtrl.SetAddFontRebuild(flag: true);
		}
		damageUI = statusIcon.GetComponent<DamageUI>();
		status.damageUI = damageUI;
		// The icon's position is refreshed only while the screen check reports it visible.
		checkViewStatusInfo = BattleSceneCtrl.instance.AddCheckViewScreenObject(statusIconRoot, statusIcon, delegate(BattleSceneCtrl.CheckViewObjectInfo info, bool enable)
		{
			if (enable)
			{
				statusIconCtrl.UpdatePos();
			}
		});
	}

	[PunRPC]
	protected override void KillClientSide(byte[] data, bool material)
	{
		CheckFieldMembers();
		status._HP = 0;
		status.died = true;
		BattleSceneResources battleResources = sceneCtrl.battleResources;
		if (ownerUnitID > 0)
		{
			battleResources.KilledMonster(ownerUnitID, monsterID);
		}
		BattleSceneCtrl.instance.bossKilled = true;
		sceneCtrl.summoningManager.RemoveMonster(startFloorID, this);
		string userID = TALDAREN.UserSetting.userID;
		int gainedExp = 0;
		// The data is read as repeated pairs of user ID string and Int32 experience until the
		// stream ends; a client keeps the value paired with its own ID, so pairs A:120, B:80 give
		// client B 80.
		MemoryStream input = new MemoryStream(data);
		using (BinaryReader binaryReader = new BinaryReader(input))
		{
			while (input.Length > input.Position)
			{
				string memberUserID = binaryReader.ReadString();
				if (userID == memberUserID)
				{
					gainedExp = binaryReader.ReadInt32();
				}
				else
				{
					binaryReader.ReadInt32();
				}
				// Without the material flag, each pair only contributes experience.
				if (!material)
				{
					continue;
				}
				PlayerCtrl playerCtrl = PlayerCtrl.GetPlayerList().Find((PlayerCtrl c) => c.ownerUserId == memberUserID);
				if (playerCtrl != null)
				{
					int materialLimit = sceneCtrl.maxMaterials;
					// bossKilled was set true above, so this check passes here and the limit is
					// maxMaterials + 1.
					if (BattleSceneCtrl.instance.bossKilled)
					{
						materialLimit++;
					}
					if (playerCtrl.materials < materialLimit)
					{
						// The count rises for every listed member, but only the local user gets a
						// drop effect spawned.
						playerCtrl.materials++;
						if (memberUserID == userID)
						{
							GameObject dropRoot = new GameObject(base.gameObject.name + "_material");
							dropRoot.transform.position = base.transform.position;
							dropRoot.transform.rotation = Quaternion.identity;
							GameObject dropEffect = effectPlayer.EffectPlay("MaterialDropEffect");
							dropEffect.transform.parent = dropRoot.transform;
							dropEffect.transform.localRotation = Quaternion.identity;
							dropEffect.AddComponent<MaterialDropEventReceiver>();
						}
					}
				}
			}
		}
		if (GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TESTPLAY)
		{
			bool dropForAll = false;
			// In challenge mode the drop for all happens only while the challenge stage is not
			// cleared; in every other non-test mode it always happens.
			dropForAll = ((GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.CHALLANGE) ? true : (!GameInfoBrisanix.instance.challengeStageCleared));
			if (dropForAll)
			{
				foreach (PlayerCtrl player in PlayerCtrl.GetPlayerList())
				{
					if (!(player != null))
					{
						continue;
					}
					// The same limit applies, so a member already raised above can be stopped
					// here: with maxMaterials 3 and 3 materials, the first pass gives 4 and this
					// pass adds none.
					int materialLimit = sceneCtrl.maxMaterials + 1;
					if (player.materials < materialLimit)
					{
						player.materials++;
						GameObject dropRoot = new GameObject(base.gameObject.name + "_material");
						dropRoot.transform.position = base.transform.position;
						dropRoot.transform.rotation = Quaternion.identity;
						GameObject dropEffect = effectPlayer.EffectPlay("MaterialDropEffect");
						dropEffect.transform.parent = dropRoot.transform;
						dropEffect.transform.localRotation = Quaternion.identity;
						dropEffect.AddComponent<MaterialDropEventReceiver>();
					}
				}
				if (GameInfoBrisanix.instance.IsReplay())
				{
					ReplayLogReader.instance.allPlayerMaterial++;
				}
			}
		}
		// Experience is added once after the loop, and the local player is made to choose a new
		// target.
		battleResources.playerExp += gainedExp;
		GameObject myPlayer = sceneCtrl.myPlayer;
		if (myPlayer != null)
		{
			PlayerCtrl myPlayerCtrl = myPlayer.GetComponent<PlayerCtrl>();
			myPlayerCtrl.ForceTargetChange();
		}
		// Set last, after all kill bookkeeping is done.
		changeToDied = true;
	}
}
