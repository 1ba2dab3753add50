/*
 * Runs a raid boss enemy that is built from the Photon instantiation data the master client sends.
 * Its combat stats come from the raid master, looked up by the Level slot and scaled by raid
 * count, balance coefficients and the owning portal's passive effects. It keeps two HP pools: the
 * per-instance status HP, and a raid-wide allHP/allMaxHP pair that UpdateHP pushes to the top HP
 * bar. Damage RPCs lower allHP but never below 1; only the kill path sets it to 0. The kill and
 * floor-move RPCs both take the boss off the EnemyManager raid list, clear the floor map raid
 * flag, retarget the local player and post a chat notice. When syncroState is nonzero, a
 * SyncroState component delays activation and drives the angry effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TALDAREN;
using Worker;
using System;

public class RaidBossCtrl : EnemyCtrl
{
	/// <summary>
	/// Name text under the status icon; SetupIcon finds it and hides it.
	/// </summary>
	private UnityEngine.UI.Text raidBossName;

	/// <summary>
	/// Raid-wide HP shown on the top bar, kept apart from status._HP; taken from the AllHp slot and
	/// lowered by DamageBothSide and DamageMemory.
	/// </summary>
	private int allHP;
	private int allMaxHP;
	/// <summary>
	/// Value from the Level slot, used as the key into raidMaster and raidSkinMaster lookups.
	/// </summary>
	private int paramLv;
	private int myRaidID;
	private GameObject angryObject;
	EffectLoopOnOff angryLoop;
	ShurikenScaler angryScale;
	Coroutine angryCorotuine;

	/// <summary>
	/// Objects hidden and shown together with the skinned mesh by DisabledRenderer and
	/// EnabledRenderer; null entries are skipped.
	/// </summary>
	[SerializeField] GameObject[] warpDisabledObjects;

	/// <summary>
	/// Each member's value is the index of its slot in photonView.instantiationData, so reordering
	/// members changes which slot each value is read from.
	/// </summary>
	private enum RaidBossInstantiationDataIndex : int
	{
		MonsterId,
		OwnerUnitID,
		Level,
		LieMaxHp,
		CurrentHp,
		RaidID,
		AllHp,
		AllMaxHp,
		RaidCount,
		MaxRaidCount
	}

	/// <summary>
	/// When syncroState is nonzero, the boss is parked out of play with its controller and script
	/// disabled. The SyncroState's onSyncStart callback restores the captured position and
	/// re-enables both. The component fetched here is the one SetupInstantiationdata adds under the
	/// same condition.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		status.SetCondition(CommonDefine.Condition.AvoidNockback, true);

        if (GameInfoBrisanix.instance.syncroState != 0)
        {
            SyncroState syncState = gameObject.GetComponent<SyncroState>();
            var defaultPos = transform.position;
            // Keeps x and z but moves the boss to y = -100 until sync starts.
            transform.position = new Vector3(defaultPos.x, -100, defaultPos.z);
            characterController.enabled = false;
            enabled = false;
            syncState.onSyncStart += () =>
                {
                    transform.position = defaultPos;
                    characterController.enabled = true;
                    enabled = true;
                };
        }
        

		// RaidBossリストへ追加
		SingletonMonoBehaviour<EnemyManager>.instance.AddRaidList(this.gameObject);

		// バトル上部HPバーの更新
		UpdateHP();

		// Set after base.Start so the unit type ends as RaidBoss.
		this.status.isType = CommonDefine.UnitType.RaidBoss;

		// エネミーステータスをHPバー上部に反映
		NGUIStatusIcon view =
			PadInputController.instance.GetStatusIcon();

		// Shows this boss's status in the icon view above the HP bar.
		view.SetMyInfo(this.status);
	}

	// MasterClientがインスタンス化した直後に実行される
	protected override void SetupInstantiationdata()
	{
		// Reads the owner and monster ids first, because AddMonster and the rng seed below depend
		// on the floor and on this registration.
		int monsterId = Convert.ToInt32(photonView.instantiationData[(int)RaidBossInstantiationDataIndex.MonsterId]);
		this.monsterID = monsterId;
		int ownerUnitID =
			Convert.ToInt32(photonView.instantiationData[(int)RaidBossInstantiationDataIndex.OwnerUnitID]);
		this.ownerUnitID = ownerUnitID;
		int floorId = GameInfoBrisanix.instance.SearchFloorID(this.gameObject);

		// The index AddMonster returns feeds the rng seed below.
		this.enemyFloorIndex = sceneCtrl.summoningManager.AddMonster(floorId, this);
		BattleFloorMap floorMap = sceneCtrl.floorMap;
		BattleFloorInfo floorInfo = floorMap.battleFloorInfo[floorId];
		this.floorCenter = floorInfo.obj.transform.position;

		// モンスターの動き回る距離はフロアの大きさにのみ依存している。
		this.floorMoveBoundary = (AvoidanceManager.instance.floorSize * 0.5f) - characterController.radius;

		// Seed is floorId × 257 + enemyFloorIndex, for example floor 2 and index 3 give 517, so
		// clients with the same inputs draw the same stop timings and step-aside direction. The
		// sign of the third draw picks CW or CCW.
		rng.init((floorId * 257) + enemyFloorIndex);
		this.stopParam.time = this.stop_time_avg + (this.stop_time_range * rng.getFloat3());
		this.stopParam.interval = this.stop_interval_avg + (this.stop_interval_range * rng.getFloat3());
		this.stepAsideInfo.direction = (rng.getFloat3() >= 0.0f) ? StepAsideDirection.CW : StepAsideDirection.CCW;
		this.startFloorID = floorId;

		// The status HP pair comes from the CurrentHp and LieMaxHp slots, and the raid-wide pair
		// from the AllHp and AllMaxHp slots.
		int currentHP = Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.CurrentHp]);
		int maxHP = Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.LieMaxHp]);
		this.myRaidID =
			Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.RaidID]);
		int paramRate = Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.AllHp]);
		int allMaxHp = Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.AllMaxHp]);
		int raidCount = Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.RaidCount]);
		this.paramLv =
			Convert.ToInt32(this.photonView.instantiationData[(int)RaidBossInstantiationDataIndex.Level]);

		// paramLv serves as the raid master key here, in SetStatus and below.
		this.status.level = WorkerMasterData.instance.GetRaidSkinLv(this.paramLv);

		// モンスターの内容はマスターデータから検索してきて初期化する。
		this.SetStatus(this.paramLv, raidCount);

		// Written after SetStatus, so the HP values always come from the instantiation data, not
		// from the raid master.
		this.status._MaxHP = maxHP;
		this.status._HP = currentHP;
		allHP = paramRate;
		allMaxHP = allMaxHp;

		this.issetup = true;
		this.isHpsetup = true;

		// Applies any damage buffered before setup to both HP pools.
		this.DamageMemory();
		this.SetupLOS();

		unitList = BattleSceneCtrl.instance.GetOrAddTargetableUnitList(startFloorID);

        if (GameInfoBrisanix.instance.syncroState != 0)
        {
            SyncroState syncState = gameObject.AddComponent<SyncroState>();
            SyncroStateTable table = null;
            // Picks the table by raidCount and clamps to the last entry. For example, with 3
            // tables, raidCount 1 uses index 1 and raidCount 5 uses index 2. A missing table only
            // logs an error; the Angry handler is still registered.
            if (BattleSceneCtrl.instance.stateTable == null)
                table = null;
            else if (BattleSceneCtrl.instance.stateTable.Length > raidCount)
                table = BattleSceneCtrl.instance.stateTable[raidCount];
            else
                table = BattleSceneCtrl.instance.stateTable[BattleSceneCtrl.instance.stateTable.Length - 1];
            if (table != null)
            {
                syncState.Setup(BattleSceneCtrl.instance.stateSetting, table);

            }
            else
            {
                Debug.LogError("SyncroStateTable is null");
            }
            // The synced "Angry" status drives the angry effect through SetAngry.
            syncState.RegisterStatusChange("Angry", (f) =>
                {
                    SetAngry(f);
                });
        }

        

        // Target circle size and the localized display name both come from the raid master row for
        // paramLv.
        this.status.actorSize = Worker.WorkerMasterData.instance.raidMaster[(uint)this.paramLv].target_circle_size;

        int skinID = Worker.WorkerMasterData.instance.raidMaster[(uint)this.paramLv].skin_id;
        characterName = TALDAREN.LocalizeManager.Get(Worker.WorkerMasterData.instance.raidSkinMaster[skinID].name);
	}

	[PunRPC]
	protected override void KillClientSide(byte[] data, bool material)
	{ 
		// Marks the boss died first, so DamageBothSide ignores any damage that arrives afterwards.
		CheckFieldMembers();

		this.status.died = true;

		// HPが残り1でアタックヒットした時は0にして帰還させる
		if (this.status._HP <= 1) {
			this.status._HP = 0;
			allHP = 0;

			UpdateHP();
		}

		// フロアマップ情報更新
		BattleSceneCtrl.instance.floorMap.UpdateRaidBossFloorInfo(startFloorID, false);

		// RaidBossリストから削除
		SingletonMonoBehaviour<EnemyManager>.instance.RemoveRaidList(gameObject);

		// 選択対象をレイドターゲットから次の敵を選択
		GameObject player = sceneCtrl.myPlayer;

		if (player != null) {
			PlayerCtrl ctrl = player.GetComponent<PlayerCtrl>();
			ctrl.ForceTargetChange();
		}

		SimpleChat.instance.ShowPriorityMessageMySelf(
				"Defeat_Notice_002_002",
				new string[]{GetCharacterName()},
				new bool[]{true},
				SimpleChat.instance.raidDieMessageTextColor);

		// Flag read outside this class once the kill handling above has finished.
		changeToDied = true;

	}

	[PunRPC]
	public void FloorMoveClientSide()
	{
		// Zeroes only the instance HP; allHP is unchanged, so the raid bar keeps the remaining
		// raid-wide HP.
		this.status._HP = 0;

		UpdateHP();

		// モンスターの総数を減らす
		BattleSceneResources res = sceneCtrl.battleResources;

		// The monster total is lowered only when the boss has a positive owner unit id.
		if (ownerUnitID > 0) {
			res.KilledMonster(ownerUnitID, this.monsterID);
		}

		// Removal from the summoning manager waits 3 seconds instead of happening at once.
		StartCoroutine(GameInfoBrisanix.instance.TimeoutCallbackCoroutine(() =>
		{
			sceneCtrl.summoningManager.RemoveMonster(startFloorID, this);
		}, 3.0f));

		BattleSceneCtrl.instance.floorMap.UpdateRaidBossFloorInfo(startFloorID, false);

		// After this flag is set, DamageBothSide drops every later damage message.
		this.status.withdraw = true;

		// 選択対象をレイドターゲットから次の敵を選択
		GameObject player = sceneCtrl.myPlayer;
		if (player != null) {
			PlayerCtrl playerCtrl = player.GetComponent<PlayerCtrl>();
			playerCtrl.ForceTargetChange();
		}
		// RaidBossリストから削除
		SingletonMonoBehaviour<EnemyManager>.instance.RemoveRaidList(this.gameObject);

		this.ChangeState("WithDraw", 0);

		SimpleChat.instance.ShowPriorityMessageMySelf(
				"Defeat_Notice_002_001",
				new string[]{GetCharacterName()},
				new bool[]{true},
				SimpleChat.instance.raidWarpTextColor);
	}

	[PunRPC]
	public override void DamageBothSide(int viewID, int damageValue, int etc)
	{
		if (this.status.died || this.status.withdraw)
			return; // 既に死んでたり、撤退した後は通信を受け取らない

		// 討伐通知を貰った後はHP計算を行わない
		if (!this.isWaitDiedCall) {
			// Clamped to 1: with allHP 500 and damage 800 the bar shows 1, so only KillClientSide
			// can empty it.
			allHP = Mathf.Max (1, allHP - damageValue);
		}

		base.DamageBothSide(viewID, damageValue, etc);

		UpdateHP();
	}

	protected override void SetupIcon()
	{
		// 親クラスの呼び出し
		base.SetupIcon();

		// Hides the name text, the abnormal-state icon and the life meter of the status icon
		// inherited from the base setup.
		raidBossName = statusIcon.GetComponentInChildren<UnityEngine.UI.Text>();

		if (raidBossName != null)
			raidBossName.gameObject.SetActive(false);

		// 各画像を非表示
		UnityEngine.UI.Image statusIconMetal
			= Utility.FindComponentAll<UnityEngine.UI.Image>(statusIcon, "icon_ijyou");
		statusIconMetal.gameObject.SetActive(false);

		// ライフゲージを隠します。
		LifeMeter lifeMeter = statusIcon.GetComponentInChildren<LifeMeter>();
		lifeMeter.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sends the raid-wide pair, not status._HP, to the top HP bar.
	/// </summary>
	void UpdateHP()
	{
		PadInputController.instance.UpdateRaidHP(
				allHP,
				allMaxHP);
	}

	// ステータスをソースへ反映
	private void SetStatus(int raidID, int raidFloorCount)
	{
		// レイドマスターから情報を取得
		int id = raidID;

		// raidID here is the paramLv value passed from SetupInstantiationdata.
		RaidMaster raidMaster = Worker.WorkerMasterData.instance.raidMaster[(uint)id];

		this.attackRange = raidMaster.attack_range;
		defaultAttackRange = attackRange;
		this.status._Power = raidMaster.atk;               		// 攻撃力
		this.status._defence = raidMaster.def;                    // 防御力
		this.status.weaponAttribute = (CommonDefine.EquipAttribute)raidMaster.attr;       // 武器属性
		this.status.bodyAttribute = (CommonDefine.EquipAttribute)raidMaster.attr;         // 防具属性
		this.status.weaponAttributeValue = raidMaster.attribute_value;  // 武器属性値
		this.status.armorAttributeValue = raidMaster.attribute_value_def;   // 防具属性値
		this.status.criticalRate = raidMaster.critical_rate;   // クリティカル率
		this.status._evasionRate = raidMaster.evasion_rate;       // 回避率

		// 状態異常付与率
		float[] giveRate = new float[]{
			raidMaster.condition_confusion_give_rate,
			raidMaster.condition_paralyze_give_rate,
			raidMaster.condition_blind_give_rate,
			raidMaster.condition_poison_give_rate,
			raidMaster.condition_hateup_give_rate,
			raidMaster.condition_attackdown_give_rate,
			raidMaster.condition_defencedown_give_rate,
			raidMaster.condition_speeddown_give_rate,
			raidMaster.condition_skillbind_give_rate,
			raidMaster.condition_hiv_give_rate,
			raidMaster.condition_swoon_give_rate
		};

		// Copies only indices present in both arrays. With 11 rates and a longer status array, the
		// extra entries keep their earlier values; with a shorter one, the surplus rates are
		// dropped.
		for (int i = 0; i < status.conditionGiveRate.Length; i++)
			if (i < giveRate.Length)
				this.status.conditionGiveRate[i] = giveRate[i];

		// 状態異常抵抗率
		float[] toleranceRate = new float[]{
			raidMaster.condition_confusion_tolerance_rate,
			raidMaster.condition_paralyze_tolerance_rate,
			raidMaster.condition_blind_tolerance_rate,
			raidMaster.condition_poison_tolerance_rate,
			raidMaster.condition_hateup_tolerance_rate,
			raidMaster.condition_attackdown_tolerance_rate,
			raidMaster.condition_defencedown_tolerance_rate,
			raidMaster.condition_speeddown_tolerance_rate,
			raidMaster.condition_skillbind_tolerance_rate,
			raidMaster.condition_hiv_tolerance_rate,
			raidMaster.condition_swoon_tolerance_rate
		};

		for (int i = 0; i < status.conditionToleranceRate.Length; i++)
			if (i < toleranceRate.Length)
				this.status.conditionToleranceRate[i] = toleranceRate[i];

		// モンスター移動速度
		walkRange = raidMaster.spd;

		// AIファイル名
		this.enemyAIJsonName = raidMaster.logic_pack_name;

		// モンスタースキルID	
		this.monsterSkill1Id = raidMaster.skill_1_id;
		this.monsterSkill1Lv = raidMaster.skill_1_skill_lv;
		this.monsterSkill2Id = raidMaster.skill_2_id;        
		this.monsterSkill2Lv = raidMaster.skill_2_skill_lv;

		// 通常スキル3連激発生率[0,1,2]
		this.chain1Rate = raidMaster.combo1_rate;
		this.chain2Rate = raidMaster.combo2_rate;

		// 足さばき情報
		this.avoidParam.enable = raidMaster.avoid_enable;  // 足選ばき有効？
		this.avoidParam.startRange = raidMaster.avoid_start_range;
		this.avoidParam.minDistance = raidMaster.avoid_min_dist;
		this.avoidParam.maxDistance = raidMaster.avoid_max_dist;
		this.avoidParam.avoidInterval = raidMaster.avoid_interval;     // 足さばきのインターバル

		this.stopParam.enable = raidMaster.stop_enable;  // 足止めを行うか？
		this.stopParam.stopInAvoid = raidMaster.stop_in_avoid; // 回避中にストップさせるか？
		this.stopParam.rotateInStop = raidMaster.rotate_in_stop; // 足止め中も振り向きを行うか？
		this.stop_time_avg = raidMaster.stop_time_avg;
		this.stop_time_range = raidMaster.stop_time_range;
		this.stop_interval_avg = raidMaster.stop_interval_avg;
		this.stop_interval_range = raidMaster.stop_interval_range;

		// 索敵強制解除値
		hateCoolDownValue = raidMaster.hate_cool_down;

		// モンスター属性情報
		this.status.plankton = raidMaster.atr_fly;
		this.status.bone     = raidMaster.atr_bone;
		this.status.dragon   = raidMaster.atr_dragon;
		this.status.fourLeg  = raidMaster.atr_fourleg;
		this.status.twoLeg   = raidMaster.atr_twoleg;
		// 行動パターン情報の取得
		this.ai = EnemyAI.EnemyAIMain.GrabJsonData(enemyAIJsonName);

		// Example: param_rate 0.1 and raidFloorCount 3 give 0.3, which is added to every rate
		// below except critical damage.
		float rateValue = raidMaster.param_rate * raidFloorCount;
		float baseNumber = 0.0f;
		float critical_damage_rate = baseNumber;
		float pow_rate = baseNumber;
		float def_rate = baseNumber;
		float critical_rate = baseNumber;
		float evasion_rate = baseNumber;
		float attack_atattribute_rate = baseNumber;
		float defence_atattribute_rate = baseNumber;

		pow_rate += rateValue;
		def_rate += rateValue;
		critical_rate += rateValue;
		evasion_rate += rateValue;
		attack_atattribute_rate += rateValue;
		defence_atattribute_rate += rateValue;

		// バランス係数適用
		int nextID = sceneCtrl.GetBalanceCoefficientBasicId();
		// Adds the raid fields of the basic balance row combined with the dungeon row. A missing
		// dungeon id falls back to a fresh BalanceCoefficientMaster.
		if(status!=null &&
			WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(nextID))
		{
			var masterParam = WorkerMasterData.instance.balanceCoefficientMaster[nextID];
			int dungeonBalanceID = GameInfoBrisanix.instance.GetBalanceID();
			var dungeonParam = WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(dungeonBalanceID) ?
				WorkerMasterData.instance.balanceCoefficientMaster[ dungeonBalanceID ] :
				new BalanceCoefficientMaster();

			var param = masterParam + dungeonParam;

			pow_rate += param.pow_raid;
			def_rate += param.def_raid;
			critical_rate += param.critical_raid;
			evasion_rate += param.evasion_raid;
			attack_atattribute_rate += param.attack_attribute_raid;
			defence_atattribute_rate += param.guade_attribute_raid;
		}

		// 永続召喚ゲートのパッシブ効果
		List<SummoningPortalCtrl> portalList
			= sceneCtrl.summoningManager.GetSummoningPortals(this.startFloorID);

		// Only the first portal whose unit id matches ownerUnitID contributes; the break skips the
		// rest. Its attribute power bonus is picked by the boss's weapon attribute.
		foreach (var portal in portalList)
		{
			if (portal.GetUnitID() != this.ownerUnitID)
				continue;

			MonsterPassiveEffect mpe
				= portal.monsterPassiveEffect;

			evasion_rate += mpe.eternalEvasion;
			critical_rate += mpe.eternalCritical;
			critical_damage_rate += mpe.eternalCriticalDamage;
			def_rate += mpe.eternalDefence;
			pow_rate += mpe.eternalPower;

			if (status.weaponAttribute == CommonDefine.EquipAttribute.Forest)
				pow_rate += mpe.eternalForestPower;
			if (status.weaponAttribute == CommonDefine.EquipAttribute.Fire)
				pow_rate += mpe.eternalFirePower;
			if (status.weaponAttribute == CommonDefine.EquipAttribute.Water)
				pow_rate += mpe.eternalWaterPower;
			if (status.weaponAttribute == CommonDefine.EquipAttribute.Light)
				pow_rate += mpe.eternalLightPower;
			if (status.weaponAttribute == CommonDefine.EquipAttribute.Dark)
				pow_rate += mpe.eternalDarkPower;

			break;
		}

		// ステータスの各値に倍率を掛ける
		this.status._Power = (this.status._Power * (pow_rate + 1.0f)).ToInt();
		this.status._defence = (this.status._defence * (def_rate + 1.0f)).ToInt();
		this.status.criticalRate += critical_rate;
		this.status._criticalDamageRate += critical_damage_rate;
		this.status._evasionRate += evasion_rate;
		this.status.weaponAttributeValue = (this.status.weaponAttributeValue * (attack_atattribute_rate + 1.0f)).ToInt();
		this.status.armorAttributeValue = (this.status.armorAttributeValue * (defence_atattribute_rate + 1.0f)).ToInt();
	}

	/**
	 * 通信ラグ中の攻撃
	 * 通信ラグの間にダメージをメモって、通信を受け取ったクライアントで引いてあげる。
	 */
	protected override void DamageMemory()
	{
		// Subtracts the buffered damage from both pools, then clamps to 1. For example, _HP 50
		// with 80 buffered gives −30, so both _HP and allHP become 1.
		if (damagedMemory > 0 && status.died == false) {
			this.status._HP -= damagedMemory;
			allHP -= damagedMemory;	// 討伐回数に反映しないと見た目0になって、攻撃抜けて倒れる
			this.damagedMemory = 0;
			if (this.status._HP <= 0)
			{
				this.status._HP = 1;
				allHP = 1;
			}
		}
	}

	// 通常待機モード移行
	void SkipStart()
	{ ; }

	// 索敵移行
	void SkipEnd()
	{ ; }

	// 位置ワープ中
	protected void WithDrawInit()
	{
		// 移動制御ステートでないこの状態では動かない
		this.StateStartCommon();
		// Tears down movement, sight, collision and navigation so the withdrawing boss can neither
		// act nor be hit.
		this.StopStepAsideTargetPosition();
		if (characterMove != null)
		{
			characterMove.StopRotate();
			characterMove.CancelKnockBack();
		}

		// 状態異常キャンセル
		this.status.CanselConditionAll();

		// リストやオブジェクトの削除
		if (LOS != null)
		{			
			this.LOS.Inactivate();    
			GameObject.Destroy(this.LosObject);
		}

		// 移動判定事前通知リストから削除
		if (this.movecollist != null) 
		{
			this.movecollist.Remove(this.characterController.GetComponent<Collider>());
		}

		// 索敵リストから削除
		if (this.loscollist != null)
		{
			this.loscollist.Remove(this.moveNoticeCollider);
		}

		// 当たり判定オブジェクト
		if (this.moveNoticeObject)
		{
			GameObject.Destroy(this.moveNoticeObject);
		}

		if (navigationObstacle != null) {
			GameObject.Destroy(navigationObstacle);
		}

		this.RemoveHitArea();
		this.ChangeLayer();
		this.RemoveAllColliders();
		this.SendMessage("SEPlayStr", "die");

		if (characterMove != null) {
			characterMove.StopMove();
		}

		if (NavigationManager.IsEnable() && navigationUnit != null) {
			navigationUnit.Stop();
			navigationUnit.Wait();
		}
			

		// Turns off the angry effect so it does not outlive the withdrawal.
		if (status.angry) {
			StopAngry();
		}
	}

	// 位置ワープ中
	protected void WithDraw()
	{ }

	protected override void DiedInit()
	{
		base.DiedInit();
		if(status.angry)
		{
			StopAngry();
		}
	}

	public int GetRaidID()
	{
		return myRaidID;
	}

	/// <summary>
	/// Finish-blow info reports the raid-wide HP pair instead of this instance's HP.
	/// </summary>
	protected override void GetFinishBlowInfo(out int hp, out int maxHP)
	{
		hp = allHP;
		maxHP = allMaxHP;
	}

	/// <summary>
	/// Acts only when the flag changes. Turning it on plays the effect and keeps its scaler and
	/// loop components; turning it off goes through StopAngry.
	/// </summary>
	public void SetAngry(bool flag)
	{
		if (status.angry != flag)
		{
			status.angry = flag;
			if (status.angry)
			{
				this.angryObject = this.effectPlayer.EffectPlay("AngryEffect");
				if(this.angryObject!=null)
				{
					this.angryScale = angryObject.GetComponent<ShurikenScaler>();
					this.angryLoop = angryObject.GetComponent<EffectLoopOnOff>();
				}
			}
			else
			{
				StopAngry();
			}
		}
	}

	private void StopAngry()
	{
		if(angryCorotuine!=null)
		{
			StopCoroutine(angryCorotuine);
			angryCorotuine = null;
		}
		status.angry = false;
		angryLoop.Off();
	}

	/// <summary>
	/// Hides the first SkinnedMeshRenderer found in the children, along with every non-null warp
	/// object; EnabledRenderer reverses both.
	/// </summary>
	public void DisabledRenderer()
	{
		SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
		smr.enabled = false;

		if (warpDisabledObjects != null) {
			for (int i = 0; i < warpDisabledObjects.Length; i++) {
				if (warpDisabledObjects[i] != null) {
					warpDisabledObjects[i].SetActive(false);
				}
			}
		}
	}

	public void EnabledRenderer()
	{
		SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
		smr.enabled = true;

		if (warpDisabledObjects != null) {
			for (int i = 0; i < warpDisabledObjects.Length; i++) {
				if (warpDisabledObjects[i] != null) {
					warpDisabledObjects[i].SetActive(true);
				}
			}
		}
	}
}
