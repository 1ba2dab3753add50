/*
 * Controls one networked enemy in battle. It takes hits, tracks HP and conditions, picks targets
 * through an AI query, and moves through string-named states such as Walking, Chasing, Acting,
 * Attacking, SkillUsing, Damaged and Died, each with an ...Init method and a per-frame method.
 * Decisions are made on the Photon owner: OwnerSide and MasterSide RPCs throttle them with timers
 * ticked in Update, then ClientSide RPCs apply them on every copy. Damage computes a hit, packs
 * display data into one int and passes it to DamageBothSide, and a kill goes from DieExp to
 * KillClientSide. SetupInstantiationdata fills status from master data and sets issetup, which
 * Idle waits for.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using EnemyAI;
using UnityEngine.UI;
using static CommonDefine;
using Apex.Common;
using System.IO;

public class EnemyCtrl : ActorCtrl, ITargetCondate
{
	/// <summary>
	/// Slot positions in photonView.instantiationData as read by SetupInstantiationdata. The MaxHp
	/// slot is optional: it is read only when the array is longer than its index, so a
	/// three-element array keeps the HP taken from master data.
	/// </summary>
	private enum EnemyInstantiationDataIndex
	{
		MonsterId,
		OwnerUnitID,
		Level,
		MaxHp,
	}

	/// <summary>
	/// Cooldown in seconds after an owner-side target change or sync-skill target choice. The
	/// destination cooldown uses this value minus 2, so destinations can change at most every 3
	/// seconds. It is also the default for waitBaseTime.
	/// </summary>
	private const float TargetChangingWaitTime = 5f;

	/// <summary>
	/// Both timers are decremented by Time.deltaTime in every Update and are allowed to go
	/// negative; any value at or below zero means the next request is accepted.
	/// </summary>
	private float targetChangingWaitTimer;
	private float syncSkillTargetChangingWaitTimer;

	/// <summary>
	/// Base pause between wander moves in Walking. The real pause is this value plus a random
	/// offset in [-half, +half], so 5 gives a pause of 2.5 to 7.5 seconds.
	/// </summary>
	public float waitBaseTime = TargetChangingWaitTime;
	/// <summary>
	/// Counts down in Walking, and a new random destination is picked on the frame it crosses zero.
	/// Other states set it to half a frame's deltaTime so the next Walking frame picks a
	/// destination right away.
	/// </summary>
	private float waitTime = 2.0f;
	/// <summary>
	/// Radius of the random wander circle in Walking; SetStatus overwrites it with the level's spd
	/// value.
	/// </summary>
	public float walkRange = 5f;
	public float nearDistance = 12f;
	/// <summary>
	/// Distance Chasing treats as in range. ChasingInit resets it to defaultAttackRange each time
	/// and then may replace it with a skill's chaseAttackRange; SetStatus and SetAttackRange set
	/// both fields together.
	/// </summary>
	protected float attackRange = 3f;
	protected float defaultAttackRange = 3f;

	public int chain1Rate = 100;
	public int chain2Rate = 100;

	[NonSerialized]
	public int monsterID = 0;

	[NonSerialized]
	public int ownerUnitID = 0;

	/// <summary>
	/// Index returned by summoningManager.AddMonster. It is mixed into the rng seed and added to
	/// the avoidance slot in StartAvoid, so enemies on one floor get different stop timings and
	/// avoidance positions.
	/// </summary>
	protected int enemyFloorIndex = -1;

	/// <summary>
	/// For a large enemy dying in damage stage 2 or 3, the down animation waits this long and
	/// destruction is pushed back by the same amount, giving 3.45 seconds instead of 3.
	/// </summary>
	private const float delayedDownTime = 0.45f;
	/// <summary>
	/// With a target, the search coroutine waits a random 4 to 8 seconds between searches
	/// (SearchInterval plus up to SearchIntervalRandamRange); without one it retries every second.
	/// </summary>
	private const float SearchInterval = 4f;
	private const float SearchIntervalRandamRange = 4f;

	/// <summary>
	/// Sync-skill RPCs always carry exactly six view ids as separate arguments; slots without a
	/// target hold 0.
	/// </summary>
	protected const int SyncSkillTargetLength = 6;

	[NonSerialized]
	public bool isBoss = false;

	private float destinationChangeWaitTime = 0.0f;
	private const string ModelPrefabFolderPath = "MonsterModels";


	private GameObject effectInstance = null;		// ターゲット効果指示用のインスタンス
	private EffectLoopOnOff effectOnOff = null;
	private Renderer effectRenderer = null;
	private bool effectState = false;
	/// <summary>
	/// Shows or hides only the renderer of the target effect's first child particle system, so the
	/// effect keeps running while hidden. The state is recorded even when no effect exists, which
	/// keeps ToggleTargetEffect's flip consistent once one is created.
	/// </summary>
	protected bool effectSwitch
	{
		get
		{
			return effectState;
		}
		set
		{
			if ( effectOnOff != null )
			{
				if ( value )
				{
					if ( effectRenderer.enabled == false )
					{
						effectRenderer.enabled = true;
					}
				}
				else
				{
					if ( effectRenderer.enabled )
					{
						effectRenderer.enabled = false;
					}
				}
			}
			effectState = value;
		}
	}

	private int _normalAttackHateValue;
	public int normalAttackHateValue
	{
		get { return _normalAttackHateValue; }
		set { _normalAttackHateValue = value; }
	}

	public bool endure { get; set; }

	/// <summary>
	/// Read from GameInfoBrisanix in Start. In replay, poison ticks are not produced and Damage
	/// skips every networked side effect, while DamageBothSide always plays the damage motion.
	/// </summary>
	private bool isReplay = false;

	private float poisonTimeCount = 0.0f;

	//------------------------------------------------------------

	private bool oldConfusionFlag;
	/// <summary>
	/// Realtime of the last poison tick applied by UpdatePoisonWorker; reset in both Awake and
	/// Start so the first tick comes a full period after spawning.
	/// </summary>
	private float poisonTime;
	/// <summary>
	/// Children on the EnemyAttack layer, cached by SetCacheAttackCollider. ConfuseSettings moves
	/// them to ConfuseEnemyAttack and back, so they must be cached before confusion can toggle.
	/// </summary>
	private Collider[] attackAreaColliders;

	/// <summary>
	/// issetup is set at the end of SetupInstantiationdata and Idle does not leave until it is
	/// true. isHpsetup marks that HP came from setup data; until then DamageBothSide also adds
	/// damage to damagedMemory.
	/// </summary>
	protected bool issetup;
	protected bool isHpsetup;
	/// <summary>
	/// Sum of damage taken before HP setup. DamageMemory subtracts it once after setup and clears
	/// it.
	/// </summary>
	protected int damagedMemory;

	[NonSerialized]
	public int conditionAttackerViewID;

	private EffectLoopOnOff glowSymbolEffect;
	private ShurikenScaler glowSymbolScaler;
	private bool glowSymbolEnable;

	protected bool isWaitDiedCall;
	public Action<int, int> onDamage;

	/// <summary>
	/// avoidPosition, avoidTime and avoidFlag are stored by SetAvoid from an RPC. While avoidFlag
	/// is set, Chasing calls Avoid, which runs StartAvoid with these values and then clears the
	/// flag.
	/// </summary>
	private Vector3 avoidPosition;
	private float avoidTime;
	protected bool avoidFlag;
	/// <summary>
	/// Destination received through SetDestinationClientSide. Walking applies it once when its
	/// length is above 0.1 and then resets it to zero, so a destination at the world origin is
	/// never applied.
	/// </summary>
	private Vector3 predestination;

	protected EnemyAIMain ai;
	private EnemyAI.Action action;
	public string enemyAIJsonName;
	public bool currentSkillIsNotAttackSkill;
	public int monsterSkill1Id;
	public int monsterSkill1Lv;
	public int monsterSkill2Id;
	public int monsterSkill2Lv;
	public int chainAttackNum;
	/// <summary>
	/// Six-slot scratch array reused by SetSyncSkillTargetClientSide. It is cleared on each call
	/// and its contents are copied into a new array for every queued SyncSkillParam, so queued
	/// entries never share it.
	/// </summary>
	private int[] syncSkillTargetViewIds;

	/// <summary>
	/// Set when Update or SetAttackTargetClientSide points attackTarget at the floor's dummy; while
	/// it is set, SearchAttackTarget skips AI selection. Update clears it once attackTarget becomes
	/// null.
	/// </summary>
	private bool isTargetingDummy;
	/// <summary>
	/// Set by SetStatus for certain monster ids. While not confused, SetAttackTargetClientSide then
	/// keeps the first living target in immutableAttackTarget and ignores new ones.
	/// </summary>
	private bool targetImmutable;
	protected NavigationUnit navigationUnit;
	protected NavigationObstacle navigationObstacle;
	protected bool aiChoosed;
	protected Vector3 floorCenter;
	protected float floorMoveBoundary;
	protected bool isAvoid;
	protected bool isLargeEnemy;
	protected int layerMove;
	protected int layerLMove;
	protected bool isAdjust;
	protected bool isStep;
	public MonsterPassive monsterPassive;
	protected bool monsterPassiveHpLowerEventDone;
	protected int hateCoolDownValue;
	protected ActorCtrl attackTargetActor;
	protected CharacterStatus attackTargetStatus;
	protected LineOfSight LOS;
	protected GameObject LosObject;
	protected Dictionary<int, BattleSceneCtrl.ColliderInfo> coldic;
	protected List<Collider> movecollist;
	protected List<Collider> loscollist;
	protected List<BattleSceneCtrl.ColliderInfo> losColInfo;
	protected List<BattleSceneCtrl.ColliderInfo> groundColInfo;
	protected List<BattleSceneCtrl.TargetCacheInfo> elist;
	protected List<BattleSceneCtrl.TargetCacheInfo> ulist;
	protected List<EnemyUnitCtrl> unitList;
	protected BattleSceneCtrl.CheckViewObjectInfo checkViewStatusInfo;
	/// <summary>
	/// Set at the end of CreateTargetEffect; a toggle requested before then is deferred by
	/// DelayedToggleTargetEffect until this becomes true.
	/// </summary>
	public bool targetEffectReady;

	[NonSerialized]
	public bool booting;

	[NonSerialized]
	protected bool idling;

	public float waitingStateWaitTime;
	protected float waitingStateElapsedTime;
	protected StepAsideInfo stepAsideInfo;
	private IEnumerator stepAsideTargetPosition;
	/// <summary>
	/// Continuous seconds outside and inside attack range, kept by CheckAttackRange; each resets
	/// the other. Chasing deactivates the line-of-sight check once outerAttackRangeTime exceeds
	/// losInactivateThreshold.
	/// </summary>
	protected float outerAttackRangeTime;
	protected float innerAttackRangeTime;
	protected SphereCollider moveNoticeCollider;
	protected GameObject moveNoticeObject;
	private Vector3 adjustPosition;
	private float sightTime;
	private bool delayedDown;
	private float diedTime;
	public string modelPrefabBaseName;
	private Vector3 syncPositionTarget;
	protected bool syncPositionFlag;

	protected float losActivateThreshold = 0.25f;
	protected float losInactivateThreshold = 1f;
	private float adjustPositionThreashold = 2f;
	/// <summary>
	/// Minimum speed in units per second below which CheckStuckCondition counts the enemy as stuck:
	/// after 0.8 seconds it must have moved at least 0.2 units.
	/// </summary>
	protected float stuckRange = 0.25f;
	protected float stuckObstacleThresholdTime = 0.25f;
	/// <summary>
	/// Chasing stops trying to move once stuckTime exceeds this; below stuckObstacleThresholdTime
	/// the navigation obstacle stays disabled.
	/// </summary>
	protected float stuckThresholdTime = 1f;

	/// <summary>
	/// Returns the thousands digit of a view id: 3004 / 1000 = 3, 3 % 10 = 3; 12345 / 1000 = 12, 12
	/// % 10 = 2.
	/// </summary>
	private int ViewIDToPlayerID(int viewID)
	{
		return viewID / 1000 % 10;
	}

	/// <summary>
	/// Runs on the master client, sent by UpdatePoison from each copy. Ticks are spaced by at least
	/// ConditionPoisonTime minus one second of realtime, so requests arriving inside that window
	/// are dropped.
	/// </summary>
	[PunRPC]
	public void UpdatePoisonWorker(int attackerViewID = 0)
	{
		if(!isReplay){
			// Damage is ceil(MaxHP * poison_damage_rate) but capped at HP - 1, so poison never
			// kills: MaxHP 1000 and rate 0.05 give 50, and with HP 30 the tick becomes 29.
			if (Time.realtimeSinceStartup - poisonTime > BattleParams.instance.ConditionPoisonTime-1.0f)
			{
				//毒ダメージ計算
				int PoisonDamage = Mathf.CeilToInt(status._MaxHP * Worker.WorkerMasterData.instance.constants.poison_damage_rate);
				if(status._HP-PoisonDamage <= 0){
					PoisonDamage = Mathf.Max(status._HP-1, 0);
				}

				poisonTime = Time.realtimeSinceStartup;

				// With no single poisoner known, the damage is credited to this enemy's own view
				// id.
				if(attackerViewID == 0)
				{
					attackerViewID = photonView.viewID;
				}
				RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.All, attackerViewID, PoisonDamage, 0);
				status.ResetCombo();
			}
		}
	}

	/// <summary>
	/// Runs on every client: the owner calls it directly from Damage and other paths send it by
	/// RPC. It applies HP loss, decodes the packed etc value for numbers, sounds and motion, and
	/// reports death from the owner only.
	/// </summary>
	[PunRPC]
	public virtual void DamageBothSide(int viewID, int damageValue, int etc)
	{
		if (status.died) return;

		//ゲーム開始前のダメージを記憶する

		if(isHpsetup == false){
			// Damage that arrives before setup HP is known is also remembered so DamageMemory can
			// subtract it from the HP that setup writes.
			damagedMemory += damageValue;
		}

		if (onDamage != null) onDamage( damageValue, etc );

		status._HP -= damageValue;

		// In multiplay, replay and defence tutorial modes, HP that would drop to zero is held at 1
		// and isWaitDiedCall is set. endure does the same and tells the passive about the
		// overkill. In these cases the death branch below is not reached.
		if(status._HP <= 0)
		{
			if(GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.MULTIPLAY || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.REPLAY || GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE)
			{
				status._HP = 1;
				isWaitDiedCall = true;
			}

			if(endure)
			{
				status._HP = 1;
				monsterPassive.OnOverKilled(this);
			}
		}

		bool isCritical;
		Color damageColor;

		//------------------------------------------------------------
		//クリティカルビットのデコード
		//------------------------------------------------------------
		if(( etc & ActorCtrl.CriticalBit ) != 0)
		{
			// The etc bits are unpacked with the same masks and shifts Damage uses to build them:
			// critical, two explosion sound flags, hit effect type, weapon category for the sound,
			// damage stage and facing.
			isCritical = true;
			damageColor = Color.yellow;
		}
		else
		{
			isCritical = false;
			damageColor = Color.white;
		}

		//------------------------------------------------------------
		//SE発動フラグを抜き出す
		//------------------------------------------------------------
		bool isSeExplodeFlag = ( etc & ActorCtrl.SeExplodeBit ) != 0x00000000;				// 爆発SE用のフラグ
		bool isSeExplosionFlag = ( etc & ActorCtrl.SeExplosionBit ) != 0x00000000;			// 巨大爆発SE用のフラグ

		//------------------------------------------------------------
		//ヒットエフェクトタイプを抜き出す
		//------------------------------------------------------------
		int hitEffectType = ( etc & ActorCtrl.EffectTypeBit ) >> ActorCtrl.hitEffectTypeShiftNum;

		//------------------------------------------------------------
		//ダメージモーションのためのダメージ種別、及びSEを抜き出す
		//------------------------------------------------------------
		int damageSE = ( etc & ActorCtrl.DamageSEBit ) >> ActorCtrl.DamageSEBitNum;

		// The damage-sound field holds the attacker's WeaponCategory as packed by Damage, so it
		// can be cast back directly.
		WeaponCategory damageType = (WeaponCategory)damageSE;


		//------------------------------------------------------------
		//実際にクライアント側でやる処理
		//------------------------------------------------------------

		if ( damageUI != null && damageValue != 0 )
		{
			damageUI.SetDamagePanel( damageValue, isCritical, damageColor,  true);
		}

		//ヒットフラッシュ
		PlayHitFlash();


		//はじめにダメージのエフェクトの方のSEを鳴らすかのチェック
		if(isSeExplodeFlag)
		{
			// 爆発SE
			BattleSEPlayer.instance.SETryPlay( ( int )BattleSEPlayer.SE.DamageExplode, transform.position );
		}
		else if(isSeExplosionFlag)
		{
			// 巨大爆発SE
			BattleSEPlayer.instance.SETryPlay( ( int )BattleSEPlayer.SE.DamageExplosion, transform.position );
		}
		else
		{
			//ダメージSEを鳴らす
			int damageSeIndex;
			int damageSeCriticalIndex;

			//damageSEで判定
			switch ( damageType )
			{
			// Explosion sounds take precedence over weapon sounds, and the regular explode flag
			// over the large one. Each weapon category maps to a normal and a critical sound;
			// Sword, TwoSword, Spear and any unknown value use the slash pair.
			case WeaponCategory.Bow:

				damageSeIndex			= (int)BattleSEPlayer.SE.DamageBow;
				damageSeCriticalIndex	= (int)BattleSEPlayer.SE.DamageBowCritical;

				break;

			case WeaponCategory.Staff:

				damageSeIndex			= (int)BattleSEPlayer.SE.DamageSilk;
				damageSeCriticalIndex	= (int)BattleSEPlayer.SE.DamageSilkCritical;

				break;

			case WeaponCategory.Axe:

				damageSeIndex			= (int)BattleSEPlayer.SE.DamageAxe;
				damageSeCriticalIndex	= (int)BattleSEPlayer.SE.DamageAxeCritical;

				break;

			case WeaponCategory.Knuckles:

				damageSeIndex			= (int)BattleSEPlayer.SE.DamageKnax;
				damageSeCriticalIndex	= (int)BattleSEPlayer.SE.DamageKnaxCritical;

				break;

			case WeaponCategory.Sword:
			case WeaponCategory.TwoSword:
			case WeaponCategory.Spear:
			default:

				damageSeIndex			= (int)BattleSEPlayer.SE.DamageSlash;
				damageSeCriticalIndex	= (int)BattleSEPlayer.SE.DamageSlashCritical;

				break;
			}

			//damageSEIndexで判定
			if ( isCritical == false )
			{
				BattleSEPlayer.instance.SETryPlay( damageSeIndex, transform.position );
			}
			else
			{
				BattleSEPlayer.instance.SETryPlay( damageSeCriticalIndex, transform.position );
			}
		}


		//状態異常など
		if (status._damageTakenAttackUp)
		{
			// The condition added scales with the share of max HP lost: 200 damage on 1000 max HP
			// with damageTakenAttackUpValue 0.5 adds 0.1.
			float damageRate = (float)damageValue / (float)status._MaxHP;
			float condUpValue = status.damageTakenAttackUpValue * damageRate;
			status.AddConditionEffect( Condition.DamageTakenAttackUp, condUpValue );
		}


		// Only the owner reports a death. A pending resurrection flag is consumed first and
		// revives instead; otherwise DieExp sends the kill, with a material drop possible only for
		// non-boss monsters found in monsterMaster.
		if (status._HP <= 0) {
			status._HP = 0;
			//ここで死んだ通知を飛ばす
			if ( photonView.isMine )
			{
				//死亡前の自動蘇生を確認
				if(status._resurrectionFlag)
				{
					status._resurrectionFlag = false;
					ResulectionClientSide( true );//生き返る
				}
				//そうでない場合、ボスでないなら経験値処理
				else if(!isBoss)
				{
					if (Worker.WorkerMasterData.instance.monsterMaster.ContainsKey(monsterID))
					{
						// The master drop rate is adjusted by the local player's
						// CalcMaterialDropRate when that status exists. The roll is uniform in [0,
						// 1] and drops when it is at or below the rate, so a rate of 0.3 drops on
						// about 30 percent of kills.
						float dropRate = Worker.WorkerMasterData.instance.monsterMaster[monsterID].drop_rate;
						dropRate = (sceneCtrl.myPlayerStatus != null) ? sceneCtrl.myPlayerStatus.CalcMaterialDropRate(dropRate) : dropRate;
						float dropRoll = UnityEngine.Random.Range(0, 1.0f);

						DieExp(dropRoll <= dropRate);
					}
					else
					{
						DieExp(false);
					}
				}
				//そうでない場合
				else
				{
					DieExp(false);
				}
			}
		}
		else {
			// The damage motion is applied in replay, or when the hit did not come from the local
			// living player. Damage on the attacking client sets the stage and knockback itself.
			bool damagedFlag = false;
			if ( isReplay ) {
				damagedFlag = true;
			} else if ( sceneCtrl.myPlayerStatus == null || sceneCtrl.myPlayerStatus.died || sceneCtrl.myPlayerPhotonView.viewID != viewID ) {
				damagedFlag = true;
			}

			if ( damagedFlag ) {
				//ダメージステージを抜き出す
				int condtionDamageStage = ( etc & ActorCtrl.DamageStageBit ) >> ActorCtrl.DamageStageShiftNum;

				// A nonzero stage means a damage motion: the enemy turns to the packed facing, and
				// stage 4 becomes a knockback.
				status.damageStage = condtionDamageStage;


				if ( condtionDamageStage != 0 ) {	// ダメージモーションがある場合

					//方向を向く動作をする
					int rotate = ( etc & ActorCtrl.RotateBit ) >> ActorCtrl.RotateShiftNum;
					// The facing was packed as a fraction of a turn in 256 steps: code 64 gives 64
					// / 256 * 360 = 90 degrees around the up axis.
					transform.rotation = Quaternion.AngleAxis( ( rotate / 256.0f ) * 360.0f, Vector3.up );

					if(status.damageStage == 4)
					{	// 大吹き飛び
						// Stage 4 becomes a knockback backward along the new facing, then the
						// stage is lowered to 1 so it is not applied twice.
						CharacterMove.KnockBackParameter knockBackParam = new CharacterMove.KnockBackParameter
						{
							// 後方にBattleParams.instance.KnockBackType4Distanceだけ移動
							length = BattleParams.instance.KnockBackType4Distance * (-transform.forward),
							time = BattleParams.instance.KnockBackType4Time
						};

						status.damageStage = 1;
						characterMove.KnockBack( knockBackParam );
					}
				}
			}
		}

		// The hit effect plays on every client regardless of death or motion.
		if ( hitEffect != null )
		{
			// ダメージによるヒットエフェクト
			hitEffect.DamageEffect( photonView.viewID, hitEffectType );
		}
	}

	/// <summary>
	/// Runs on the owner. A view id equal to this enemy's own means no target and sets
	/// attackTargetViewId to -1. A change is accepted only when the current target can't be found
	/// or the 5-second cooldown has elapsed; an own id always passes because no lookup is made.
	/// </summary>
	[PunRPC]
	protected void SetAttackTargetOwnerSide( int viewId )
	{
		PhotonView pv = null;

		if ( viewId == photonView.viewID )
		{
			attackTargetViewId = -1;
		}
		else if ( attackTargetViewId >= 0 )
		{
			pv = PhotonView.Find( attackTargetViewId );
		}

		// Accepted changes go to the other clients and are applied locally, and the cooldown
		// restarts.
		if ( pv == null || targetChangingWaitTimer <= 0.0f )
		{
			RPCManager.RPC( photonView, "SetAttackTargetClientSide", PhotonTargets.Others, viewId );
			SetAttackTargetClientSide( viewId );

			targetChangingWaitTimer = TargetChangingWaitTime;
		}
	}

	/// <summary>
	/// Runs on the owner. Wander destinations are ignored while the current target view can still
	/// be found, and are accepted at most once per 3 seconds.
	/// </summary>
	[PunRPC]
	protected void SetDestinationOwnerSide( Vector3 pos, int id )
	{
		//プレイヤーをターゲットしていなかったら
		if ( PhotonView.Find( attackTargetViewId ) != null ) 
		{
			return;
		}
		// Because Walking may submit up to three candidate points in one frame, this cooldown
		// keeps only the first one.
		if ( destinationChangeWaitTime <= 0.0f ) 
		{
			destinationChangeWaitTime = TargetChangingWaitTime - 2.0f;
			RPCManager.RPC( photonView, "SetDestinationClientSide", PhotonTargets.Others, pos );
			SetDestinationClientSide( pos );
		}				
	}

	/// <summary>
	/// Only stores the request; Chasing or ChasingInit acts on it through Avoid and StartAvoid.
	/// </summary>
	protected void SetAvoid(Vector3 target, float time)
	{
		avoidPosition = target;
		avoidTime = time;
		avoidFlag = true;
	}

	/// <summary>
	/// Starts a reposition move. With navigation enabled, characterMove is held at the current
	/// position and the navigation unit gets the target; without it, characterMove heads straight
	/// there. The avoid, stuck and stop timers are then reset so the new move is not cut short.
	/// </summary>
	protected void SetAdjustTarget(Vector3 position)
	{
		Vector3 pos = position;
		characterMove.SetDestination(NavigationManager.IsEnable() ? transform.position : pos);

		SetTargetPosition(pos);

		isAvoid = true;
		UpdateAvoidIntervalTimer();
		InitStuckCondition();
		UpdateStopTimer();

		characterMove.ResumeMove();
	}

	/// <summary>
	/// The avoidance slot comes from how many intervals avoidTime spans, modulo 4, plus the floor
	/// index: avoidTime 35 with interval 10 gives 3. avoidTime is the shared network time sent with
	/// the request, so every client picks the same slot. The negative check keeps the added value
	/// in 0 to 3.
	/// </summary>
	protected void StartAvoid()
	{
		int addIndex = ( int)(long)(avoidTime * _avoidIntervalReciprocal) % 4;
		if (addIndex < 0) addIndex += 4;

		int avoidanceIndex = enemyFloorIndex + addIndex;
		Vector3 pos = AvoidanceManager.instance.GetAvoidancePosition(floorCenter, avoidPosition, avoidParam.maxDistance, avoidParam.minDistance, avoidanceIndex);

		SetAdjustTarget(pos);
		avoidFlag = false;
	}

	/// <summary>
	/// Applies the request locally and sends it to the others, then records the position so
	/// CheckAdjustPosition only resends after moving more than adjustPositionThreashold.
	/// </summary>
	protected void SetAdjustPositionTargetSide(Vector3 target, float time, bool avoid)
	{
		SetAdjustPosition(target, time, avoid);
		RPCManager.RPC( photonView, "SetAdjustPosition", PhotonTargets.Others, target, time, avoid );

		this.adjustPosition = target;
		InitSyncPositionTime();
	}

	/// <summary>
	/// Walks toward the last position correction and marks isAdjust, which AffectByCondition uses
	/// to raise walk speed by 1.25.
	/// </summary>
	protected void StartAdjust()
	{
		SetAdjustTarget(syncPositionTarget);
		syncPositionFlag = false;
		isAdjust = true;
	}

	/// <summary>
	/// With avoid set, the target and time become an avoidance request. Otherwise the position is
	/// queued as a correction that Chasing applies through Adjust.
	/// </summary>
	[PunRPC]
	protected void SetAdjustPosition(Vector3 target, float time, bool avoid)
	{
		if (avoid) {
			SetAvoid(target, time);
			return;
		}

		syncPositionFlag = true;
		syncPositionTarget = target;
		return;
	}

	//----------------------------------------------------
	// 誰かの爆発の範囲にいるとき行うダメージ処理
	//----------------------------------------------------
	public void MagicExplosion( int attackerViewID, int power )
	{
		// Damage from being inside an explosion, skipping immune or dead enemies. The owner
		// applies it locally and targets the attacker. Other clients send it to Others and also
		// apply it locally, so each client runs DamageBothSide once. The constant is read by
		// DamageBothSide's masks.
		if ( status._immune || status.died )
		{
			return;
		}

		if ( photonView.isMine )
		{
			//ダメージモーションフラグ
			DamageBothSide( attackerViewID, power,  0x00020000 );

			PhotonView pv = PhotonView.Find( attackerViewID );
			GameObject attackerObj = pv.gameObject;

			PlayerCtrl attackerpc = attackerObj.GetComponent<PlayerCtrl>();

			SetAttackTarget( attackerpc );
		}
		else
		{
			//ダメージモーションフラグ
			RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.Others, attackerViewID, power, 0x00020000 );
			DamageBothSide( attackerViewID, power,  0x00020000 );
		}

	}

	//*******************************************************************
	//特技同期用のターゲットを決める
	//*******************************************************************
	[PunRPC]
	public void ChooseSyncSkillTargetMasterSide( int skillId, int skillLv, float gainRecoverHp, int viewId1, int viewId2, int viewId3, int viewId4, int viewId5, int viewId6 )
	{
		// Runs on the owner, sent by SyncSkillPrepareInit. At most one target set is accepted per
		// 5 seconds; it is broadcast to all clients, this one included.
		int[] viewIds = new int[ SyncSkillTargetLength ] { viewId1, viewId2, viewId3, viewId4, viewId5, viewId6 };

		if ( syncSkillTargetChangingWaitTimer <= 0.0f )
		{
			syncSkillTargetChangingWaitTimer = TargetChangingWaitTime;
			RPCManager.RPC( photonView, "SetSyncSkillTargetClientSide", PhotonTargets.All, skillId, skillLv, gainRecoverHp, viewIds[ 0 ], viewIds[ 1 ], viewIds[ 2 ], viewIds[ 3 ], viewIds[ 4 ], viewIds[ 5 ] );
		}
	}

	//**********************
	// プロパティ
	//**********************
	public string aiDirectionState_afterActing { get; set; }
	/// <summary>
	/// aiDirectionState_afterActing and aiDirectionState_afterChasing name the states entered after
	/// Acting and after reaching the target; SetSyncSkillTargetClientSide and SyncSkillPrepare set
	/// them.
	/// </summary>
	public string aiDirectionState_afterChasing { get; set; }
	public int currentSkillId { get; set; }
	public int currentSkillLv { get; set; }
	/// <summary>
	/// FIFO of sync skills awaiting use. Walking and ChangeAttackState route toward SkillUsing
	/// while it is not empty, and SkillUsingInit dequeues one entry.
	/// </summary>
	public Queue<SyncSkillParam> syncSkillParams;
	private SkillBase[] skillComponents;
	public Transform immutableAttackTarget { get; protected set; }
	public float monsterPassiveEffectiveValue { get; protected set; }

	//----------------------------------------------------
	[PunRPC]
	protected virtual void KillClientSide( byte[] data, bool material )
	{
		// Runs on every client for a reported kill. It marks the enemy dead, updates portal kill
		// records and floor registration, and reads the packed data for experience and materials.
		CheckFieldMembers();

		status._HP = 0;
		status.died = true;

		BattleSceneResources battleResources = sceneCtrl.battleResources;
		if ( ownerUnitID > 0 )
		{
			battleResources.KilledMonster( ownerUnitID, monsterID );
		}

		sceneCtrl.summoningManager.RemoveMonster(startFloorID, this);

		string userID = TALDAREN.UserSetting.userID;
		int getExp = 0;

		// The data is a sequence of string user id and Int32 experience pairs and is read until
		// the stream ends. DieExp writes one pair; a key matching the local user sets the
		// experience, and a later match would replace it.
		using (MemoryStream ms = new MemoryStream (data)) {
			using (BinaryReader br = new BinaryReader (ms)) {
				while (ms.Length > ms.Position) {
					string key = br.ReadString ();
					if (userID == key) {
						getExp = br.ReadInt32();
					} else {
						br.ReadInt32();
					}
					// Every client updates each listed player's material count, so counts stay the
					// same everywhere. Only the local player's own drop spawns the effect.
					if(material)
					{
						PlayerCtrl targetPlayer = PlayerCtrl.GetPlayerList().Find( (PlayerCtrl c) => { return c.ownerUserId == key; } );
						if(targetPlayer != null)
						{
							//----------------------------------------------------
							// ヴォルシアフィールド討伐時の素材数取得変更
							//----------------------------------------------------
							int maxMaterial = sceneCtrl.maxMaterials;
							// The material cap is sceneCtrl.maxMaterials, raised by one after the
							// boss is killed; a player already at the cap gains nothing.
							if ( BattleSceneCtrl.instance.bossKilled )
							{
								maxMaterial += 1;
							}

							if (targetPlayer.materials < maxMaterial)
							{
								targetPlayer.materials += 1;

								//自分に対してのみドロップ演出
								if(key == userID)
								{
									// The effect is parented to a new, unparented object at the
									// enemy's position, so it stays where the enemy was after the
									// enemy is destroyed.
									GameObject obj = new GameObject(gameObject.name + "_material");
									obj.transform.position = transform.position;
									obj.transform.rotation = Quaternion.identity;

									GameObject eff = effectPlayer.EffectPlay("MaterialDropEffect");
									eff.transform.parent = obj.transform;
									eff.transform.localRotation = Quaternion.identity;
									eff.AddComponent<MaterialDropEventReceiver>();
								}
							}
						}
					}
				}
			}
		}

		// Experience is added once after the whole stream is read; it stays 0 when the local user
		// is not listed.
		battleResources.playerExp += getExp;

		GameObject go = sceneCtrl.myPlayer;
		if ( go != null )
		{
			PlayerCtrl pc = go.GetComponent<PlayerCtrl>();
			pc.ForceTargetChange();
		}

		// Setting changeToDied is the only step here that starts the death state.
		changeToDied = true;
	}

	/// <summary>
	/// Death without experience or materials, used through RaidKillClientSide. Only the owner
	/// schedules network destruction, after 3 seconds.
	/// </summary>
	[PunRPC]
	protected void KillClientSideNoData()
	{
		status._HP = 0;
		BattleSceneResources battleResources = sceneCtrl.battleResources;
		if ( ownerUnitID > 0 )
		{
			battleResources.KilledMonster( ownerUnitID, monsterID );
		}

		sceneCtrl.summoningManager.RemoveMonster(startFloorID, this);

		changeToDied = true;

		if ( photonView.isMine )
		{
			Invoke( "SelfDestroy", 3.0f );
		}
	}

	/// <summary>
	/// Owner-side kill report. Materials are never dropped in test play, nor for non-boss monsters
	/// in challenge mode.
	/// </summary>
	private void DieExp(bool dropMaterial)
	{
		if(GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.TESTPLAY)
		{
			dropMaterial = false;
		}
		if(!isBoss && GameInfoBrisanix.instance.battleMode == GameInfoBrisanix.BattleMode.CHALLANGE)
		{
			dropMaterial = false;
		}
		// Writes one pair: the owner's user id as a string and this enemy's experience.
		// KillClientSide reads the same layout.
		using (MemoryStream ms = new MemoryStream ())
		{
			using (BinaryWriter writer = new BinaryWriter (ms))
			{
				writer.Write (Convert.ToString(TALDAREN.UserSetting.userID));
				writer.Write (status._exp);
			}

			byte[] data = ms.ToArray ();
			RPCManager.RPC( photonView, "KillClientSide", PhotonTargets.All, data, dropMaterial );
		}
	}

	/// <summary>
	/// Invoked after a delay by DiedInit and KillClientSideNoData; destruction goes through
	/// RPCManager with the view id so all clients remove the object.
	/// </summary>
	private void SelfDestroy()
	{
		RPCManager.Destroy( photonView.viewID );
	}


	/// <summary>
	/// Seconds after a projectile hit an actor during which CheckLineOfSight skips the check,
	/// letting the enemy keep firing.
	/// </summary>
	private float projectileHitTimeThreshold = 2.0f;

	//----------------------------------------------------
	// ダメージを受ける
	//----------------------------------------------------
	public override void Damage(AttackInfo attackInfo)
	{
		//自分
		if( attackInfo.attacker.root == transform) {
			return;
		}

		// Handles a hit on the client that detected it. Self-hits, dead or magic-immune enemies,
		// disabled damage and invincible skill frames are ignored. The damage is computed, or a
		// miss is shown. Motion and camera swing are chosen, display data is packed into etc,
		// networked side effects run outside replay, and DamageBothSide applies the damage.
		CharacterStatus attackerStatus = attackInfo.attacker.GetComponent<CharacterStatus>();

		DamageInfo damageInfo = null;
		bool isReflectionAttack = false;

		// These early returns happen before anything is sent, so a blocked hit leaves no trace,
		// not even a miss panel.
		if ( status.died || resulectionDied || status.magicImmune ) {
			return;
		}

		if ( damageDisabled )
		{
			return;
		}

		//インヴィンシブル中は攻撃を受けない
		if ( status.currentSkillExecuted != null )
		{
			// Invincibility comes from the parameters of the skill currently executing at its
			// level.
			SkillBase.SkillParam skillParam = status.currentSkillExecuted.skill.GetSkillParamEndKind( status.currentSkillExecuted.skillKind, status.currentSkillExecuted.levelIdx );
			if ( skillParam.invincible )
			{
				return;
			}
		}

		//ボス

		//ボスダメージアップ値の取得（NPC用）
		if(isBoss)
		{
			// Against bosses the attacker's boss damage bonus is added to the boost. An immune
			// boss leaves damageInfo null, which is then handled as a miss.
			float bossDamageRate = attackerStatus.GetBonusParameter(BonusParam.BossNPCDamageUp);

			//ダメージ効果を上げる
			attackInfo.damageBoost += bossDamageRate;

			//ボスは無敵状態じゃないときダメージを受ける
			if( status._immune == false )
			{
				damageInfo = DamageUtil.DamageManager( attackInfo, status );
			}
		}
		//ボス以外
		else
		{
			damageInfo = DamageUtil.DamageManager( attackInfo, status );
		}


		// A null result is treated as a miss: the miss panel shows and the attacker is told with a
		// null damage info.
		if (damageInfo == null)
		{
			//回避
			if(statusIcon != null)
			{
				statusIcon.GetComponent< DamageUI >().SetMissPanel();
			}

			if(attackerStatus.actor != null)
			{
				attackerStatus.actor.InflictDamage( this, attackInfo, null );
			}

			return;
		}

		if ( status._reflection == true )
		{
			isReflectionAttack = true;
		}

		// The enemy turns toward the attacker, flat on the y axis, only when the hit won't kill.
		// Non-boss motions above 2 are lowered to 2, except 4, which is kept for the knockback.
		status.hitCritical = damageInfo.isCritical;

		//------------------------------------------------------------
		int condtionDamageStage = -1;
		//------------------------------------------------------------
		//仰け反る
		if (charaAnimation.enabled && damageInfo.motion != 0) {

			//向きを変える
			if (damageInfo.damage < status._HP) {
				var position = attackInfo.attacker.position;
				Vector3 vc = new Vector3(position.x, base.transform.position.y, attackInfo.attacker.position.z);
				base.transform.LookAt(vc);

				if(!isBoss && damageInfo.motion > 2 && damageInfo.motion != 4 ) {
					damageInfo.motion = 2;
				}
			}


			//攻撃モーションの種類で分岐
			if (status.damageStage == 0 || status.damageStage == 4 || status.damageStage < damageInfo.motion) {
				// The stage is replaced when none is active (0), after a knockback code (4), or
				// when the new motion is stronger; using a skill cancels the motion.
				status.damageStage = damageInfo.motion;
			}

			//スキル使用中にダメージを受けた場合は、ダメージモーションを無効化
			if (arm != null && arm.IsSkillUsing()) {
				status.damageStage = 0;
			}

			// Stage 4 becomes a knockback away from the attacker and is then lowered to 1.
			if(status.damageStage == 4)
			{	// 大吹き飛び
				CharacterMove.KnockBackParameter knockBackParam = new CharacterMove.KnockBackParameter {
					// 後方にBattleParams.instance.KnockBackType4Distanceだけ移動
					length = BattleParams.instance.KnockBackType4Distance * (transform.localPosition-attackInfo.attacker.position).normalized,
					time = BattleParams.instance.KnockBackType4Time
				};

				status.damageStage = 1;
				characterMove.KnockBack( knockBackParam );
			}

			// condtionDamageStage selects the camera swing type; -1 means no swing, and a critical
			// below overrides it with 5.
			if (status.damageStage > 1)	{// ダメージステージのダメージモーションがある場合
				condtionDamageStage = status.damageStage;
			}
		}

		//------------------------------------------------------------
		//送信できる表示のためのフラグを作成する
		//------------------------------------------------------------
		int etc = 0;

		//------------------------------------------------------------
		//クリティカルの場合
		//------------------------------------------------------------
		if ( status.hitCritical )
		{
			//カメラ揺れ
			condtionDamageStage = 5;

			//クリティカルビットを立てる
			etc |= CriticalBit;

			//ヒットエフェクトをクリティカルに
			attackInfo.hitEffectType = AttackInfo.HitEffectType.Critical;
		}

		//------------------------------------------------------------
		//爆発フラグがある場合
		//------------------------------------------------------------
		if ( attackInfo.explodeFlag )
		{
			//SEの爆発ビットを立てる
			etc |= SeExplodeBit;
		}

		//------------------------------------------------------------
		//カメラ揺れプレイヤー同士
		//------------------------------------------------------------
		if (condtionDamageStage != -1 && attackInfo.attacker.root.gameObject == sceneCtrl.myPlayer )
		{
			// The camera swings only when the attacker is the local player.
			ActorCtrl.cameraSwingCtrl.SetCameraSwing( (CameraSwingCtrl.SwingType)condtionDamageStage );
		}

		//------------------------------------------------------------
		//ヒットエフェクトの種類情報
		//------------------------------------------------------------
		int hitEffectType = (int)attackInfo.hitEffectType;
		// The display data is packed into bit fields with ActorCtrl's shifts and masks in the
		// layout DamageBothSide decodes; the stage and facing are masked so they can't spill into
		// other fields.
		etc |= hitEffectType << hitEffectTypeShiftNum;

		//------------------------------------------------------------
		//攻撃種類(ダメージモーション用)
		//------------------------------------------------------------
		int damageSE = 0;

		//------------------------------------------------------------
		//各武器種類での情報
		//------------------------------------------------------------
		damageSE = (int)attackerStatus.weaponCategory;

		damageSE <<= DamageSEBitNum;

		etc |= damageSE;

		//------------------------------------------------------------
		//ダメージモーションステージをエンコードする
		//------------------------------------------------------------
		int condtionDamageStageCode = status.damageStage << DamageStageShiftNum;
		etc |= condtionDamageStageCode & DamageStageBit;

		//------------------------------------------------------------
		//ダメージを受ける方向をエンコードする
		//------------------------------------------------------------
		int rotateCode = ( int )( ( transform.rotation.eulerAngles.y / 360.0f ) * 256.0f ) << RotateShiftNum;
		etc |= rotateCode & RotateBit;


		// Networked side effects and the damage message are skipped in replay. Only the motion and
		// local targeting below still run.
		if (isReplay == false)
		{
			//pvに変更
			PhotonView attackerPV = attackInfo.myPhotonView;

			// Without the attacker's PhotonView nothing is sent or applied, and targeting and
			// passive checks are skipped too.
			if ( attackerPV == null )
			{
				return;
			}

			//攻撃対象
			int viewId = attackerPV.viewID;

			//ヘイト
			attackerStatus.AddHate( attackInfo.hate );

			if ( isReflectionAttack )
			{
				// Reflected damage is the dealt damage times reflectionRate, sent to the
				// attacker's view for all clients.
				int reflectionDamage = ( damageInfo.damage * status.reflectionRate ).ToInt();

				status.isReflectionAttack = true;
				RPCManager.RPC( attackerPV, "DamagePlayerOwnerSide", PhotonTargets.All, reflectionDamage, 0 );
			}

			//反撃チェック
			if ( status._counter )
			{
				// The counter succeeds with probability counterSuccessRate. Its damage is computed
				// from this enemy's status against the attacker, with counterDamageRate as the
				// boost.
				if( UnityEngine.Random.value <= status.counterSuccessRate )
				{
					AttackInfo counterAttackInfo = new AttackInfo();

					counterAttackInfo.attacker = transform;

					counterAttackInfo.affectOnlyLocal = false;
					counterAttackInfo.damageBoost = status.counterDamageRate;

					counterAttackInfo.knockBackType = 1;
					counterAttackInfo.mpRecoverCorrection = 0;

					counterAttackInfo.combo = 1;

					DamageInfo counterDamageInfo = DamageUtil.CalcDamage( counterAttackInfo, status, attackerStatus );

					RPCManager.RPC( attackerPV, "DamagePlayerOwnerSide", PhotonTargets.All, photonView.viewID, counterDamageInfo.damage, 0 );
					BattleSEPlayer.instance.SEPlay( ( int )BattleSEPlayer.SE.CounterSuccess, transform.position, attackerPV.transform.position );
				}
			}

			//HP一撃
			if ( attackInfo.finishBrowHPRate > 0.0f )
			{
				bool doIt = false;

				// Raid bosses only allow the finish blow with probability
				// FinishBrowHitRateForRaidBoss; every other enemy always qualifies.
				if ( status.isType == UnitType.RaidBoss )
				{
					float rand = UnityEngine.Random.value;

					if ( rand <= BattleParams.instance.FinishBrowHitRateForRaidBoss )
					{
						doIt = true;
					}
				}
				else
				{
					doIt = true;
				}

				if ( doIt )
				{
					int hp;
					int maxHP;

					GetFinishBlowInfo( out hp, out maxHP );

					// The finish blow triggers when HP is at most maxHP times the rate: rate 0.1
					// with max 5000 triggers at 500 HP or less. It then sends each AttackUp
					// condition in the attack to the attacking player.
					if ( maxHP * attackInfo.finishBrowHPRate >= hp )
					{
						PlayerCtrl player = attackInfo.attacker.root.GetComponent<PlayerCtrl>();

						if ( player != null )
						{
							for ( int i = 0; i < attackInfo.conditions.Length; ++i )
							{
								if ( attackInfo.conditions[ i ] == Condition.AttackUp )
								{
									RPCManager.RPC( player.photonView, "SetConditionClientSide", PhotonTargets.All, photonView.viewID, ( int )attackInfo.conditions[ i ], attackInfo.time, attackInfo.conditionEffect[ i ] );
									BattleSEPlayer.instance.SETryPlay( ( int )BattleSEPlayer.SE.HP_Ippatu_Effect, transform.position );
								}
							}
						}
					}
				}
			}

			//状態異常を感染(カース)
			if ( attackInfo.infectRate > 0.0f )
			{
				// Infection copies every infect-listed condition this enemy currently has, at its
				// strongest effect, to other monsters on the same floor.
				float infectRand = UnityEngine.Random.value;
				if ( infectRand <= attackInfo.infectRate )
				{
					List<InfectInfo> infectInfoList = new List<InfectInfo>();
					for(int infectConditionIndex = 0; infectConditionIndex < BattleParams.instance.infectCondition.Length; infectConditionIndex++)
					{
						Condition infectCondition = BattleParams.instance.infectCondition[infectConditionIndex];
						if(status.CheckCondition(infectCondition))
						{
							InfectInfo infectInfo = new InfectInfo();
							float effectRate = GetMaxEffectCondition( (int)infectCondition );
							infectInfo.effect = effectRate;
							infectInfo.condition = (int)infectCondition;
							infectInfoList.Add(infectInfo);
						}
					}

					if(infectInfoList.Count > 0)
					{
						List<EnemyCtrl> enemyList = BattleSceneCtrl.instance.summoningManager.GetSpawnedMonsters(startFloorID);
						// Candidates are indices into enemyList, excluding this enemy and null
						// entries. If there are no more than infectNum, all are infected;
						// otherwise the array is shuffled and the first infectNum are used, so 5
						// candidates with infectNum 2 infect 2 random ones.
						int[] infectIndexArray = InfectIndexArray(enemyList);

						if(infectIndexArray.Length <= attackInfo.infectNum)
						{
							for(int infectNumIndex = 0; infectNumIndex < infectIndexArray.Length; infectNumIndex++)
							{
								int enemyIndex = infectIndexArray[infectNumIndex];
								PhotonView infectPV = enemyList[enemyIndex].photonView;
								foreach(InfectInfo infectInfo in infectInfoList)
								{
									RPCManager.RPC( infectPV, "SetConditionClientSide", PhotonTargets.All, viewId, infectInfo.condition, attackInfo.time, infectInfo.effect );
								}
								RPCManager.RPC( infectPV, "CreateEffect", PhotonTargets.All, 0, false, photonView.viewID);//	存命カースエフェクト
							}
						}
						else
						{
							infectIndexArray = InfectShuffle(infectIndexArray);

							for(int infectNumIndex = 0; infectNumIndex < attackInfo.infectNum; infectNumIndex++)
							{
								int enemyIndex = infectIndexArray[infectNumIndex];
								PhotonView infectPV = enemyList[enemyIndex].photonView;
								foreach(InfectInfo infectInfo in infectInfoList)
								{
									RPCManager.RPC( infectPV, "SetConditionClientSide", PhotonTargets.All, viewId, infectInfo.condition, attackInfo.time, infectInfo.effect );
								}
								//	存命カースエフェクト
								RPCManager.RPC( infectPV, "CreateEffect", PhotonTargets.All, 0, false, photonView.viewID );
							}
						}
					}
				}
			}

			if(attackInfo.addConditionTime > 0.0f)
			{	//条件つけてBUFF延長
				int attackerCondition = status.GetConditionBitField();
				// Extends only conditions present in both this enemy's bit field and
				// addConditionBitForEnemy, and only when that masked value is positive.
				int addTimeCondition = BattleParams.instance.addConditionBitForEnemy & attackerCondition;
				if(addTimeCondition > 0 )
				{
					RPCManager.RPC( photonView, "AddConditionTime", PhotonTargets.All, addTimeCondition, attackInfo.addConditionTime );
					RPCManager.RPC( photonView, "CreateEffect", PhotonTargets.All, 1, true, photonView.viewID );	//	カースエフェクト
				}
			}

			//HP再吸収
			if ( attackInfo.resorbHPRate > 0 && attackerStatus != null )
			{
				// The attacker regains dealt damage times resorbHPRate.
				attackerStatus.RecoverHP( ( damageInfo.damage * attackInfo.resorbHPRate ).ToInt(), true );
			}

			//CancelAll
			if ( attackInfo.cancelConditionFlag )
			{
				//条件を消す
				int condition = 0;
				// Builds one bit per condition from Confusion up to, but not including, Num, then
				// cancels them on the other clients and locally.
				for ( int i = (int)Condition.Confusion; i < (int)Condition.Num; ++i )
				{
					condition |= (1 << i);
				}

				RPCManager.RPC( photonView, "CancelCondition", PhotonTargets.Others, condition );
				CancelCondition( condition );
			}

			if(attackerStatus._damageGivenHPDrain){
				if(attackerStatus.isType == UnitType.Player){
					float value = attackerStatus.GetConditionEffect(Condition.DamageGivenHPDrain);
					int val = (damageInfo.damage * value).ToInt();
					attackerStatus.RecoverHP(val, true);
				}
			}

			if(attackerStatus != null)
			{
				// MP is restored only for plain attacks: the attacker runs no skill and the chain
				// skill id is 0.
				if(attackerStatus.currentSkillExecuted == null && attackInfo.chainInfo.skillID == 0){
					attackerStatus.AttackRecoverMP(attackInfo.mpRecoverCorrection);
				}
			}

			// The attacker earns MVP points scaled by this enemy from the dealt damage.
			attackerStatus.AddMVPPoint(status.CalcMVPPointForDamage(damageInfo.damage));
			attackerStatus.MVPUpdateSkillParam(attackInfo.chainInfo.skillKind, attackInfo.chainInfo.skillLevel);

			//ダメージ
			if ( photonView.isMine )
			{
				// On the owner the damage is applied directly; elsewhere it is broadcast to all
				// clients, this one included.
				DamageBothSide( viewId, damageInfo.damage, etc );
			}
			else
			{
				// Non-owners use PhotonTargets.All so their own copy updates through the same RPC.
				RPCManager.RPC( photonView, "DamageBothSide", PhotonTargets.All, viewId, damageInfo.damage, etc );
			}

			if(attackerStatus.actor != null)
			{
				attackerStatus.actor.InflictDamage( this, attackInfo, damageInfo );
			}

			//カースかけたい時用
			if ( damageInfo.conditions != null )
			{
				for ( int i = 0; i < damageInfo.conditions.Length; ++i )
				{
					if ( damageInfo.conditions[ i ] != (int)Condition.None )
					{
						RPCManager.RPC( photonView, "SetConditionClientSide", PhotonTargets.All, viewId, damageInfo.conditions[ i ], damageInfo.time[ i ], damageInfo.effect[ i ] );
					}
				}
			}
		}

		//攻撃対象が設定されていなかったら攻撃対象を設定する
		if(attackTarget == null)
		{
			// With no target yet, the attacking player becomes the target; non-player attackers
			// are ignored.
			PlayerCtrl pc = attackInfo.attacker.root.GetComponent<PlayerCtrl>();
			if(pc != null){
				SetAttackTarget( pc );
			}
		}

		if(monsterPassive != null)
		{
			if(!monsterPassiveHpLowerEventDone)
			{
				// The passive's low-HP event fires at most once per enemy, when the HP fraction
				// falls to the configured threshold.
				if((float)status._HP / (float)status._MaxHP <= Worker.WorkerMasterData.instance.constants.minotaur_passive_skill_invoke_remain_hp_percent)
				{
					monsterPassive.OnHpLower(this);
					monsterPassiveHpLowerEventDone = true;
				}
			}
		}
	}

	/// <summary>
	/// Chooses the target id and routes it to the owner. While not confused, only players are
	/// accepted and anything else maps to this enemy's own id, which the owner reads as no target.
	/// While confused, a random targetable unit on the floor is picked, or the own id when there is
	/// none.
	/// </summary>
	public void SetAttackTarget(ActorCtrl ac)
	{
		int targetViewID = ac.photonView.viewID;

		if ( status._confusion == false )
		{
			// 混乱状態じゃない
			PlayerCtrl targetPlayer = PlayerCtrl.GetPlayerList().Find( p => p.photonView.viewID == targetViewID );
			if ( targetPlayer == null )//プレイヤーでなければ自分をターゲットにする
			{
				targetViewID = photonView.viewID;
			}
		}
		else
		{
			List< EnemyUnitCtrl > unitList = this.unitList;
			if ( unitList.Count > 0 )
			{
				EnemyUnitCtrl u = unitList[ UnityEngine.Random.Range( 0, unitList.Count ) ];
				targetViewID = u.photonView.viewID;
			}
			else
			{
				targetViewID = photonView.viewID;
			}
		}

		// --------

		if ( photonView.isMine )
		{
			// On the owner the choice goes straight into the throttled owner-side check; other
			// clients send it to the owner only.
			SetAttackTargetOwnerSide( targetViewID );
		}
		else
		{
			bool isValid = true;

			if ( photonView == null )
			{
				isValid = false;
			}

			if ( photonView.owner == null )
			{
				isValid = false;
			}

			if ( PhotonNetwork.player == null )
			{
				isValid = false;
			}

			if ( isValid )
			{
				RPCManager.RPC( photonView, "SetAttackTargetOwnerSide", photonView.owner, targetViewID );
			}
		}
	}

	//----------------------------------------------------
	// HPを回復する
	//----------------------------------------------------
	[PunRPC]
	public void RecoverHPBothSide( int point )
	{
		// Clamps at max HP, so 950 + 100 with max 1000 gives 1000.
		status._HP += point;
		if( status._HP > status._MaxHP) {
			status._HP = status._MaxHP;
		}
	}

	//------------------------------------

	public void SetAction( EnemyAI.Action act)
	{
		// Stores the action that Acting runs. Acting replaces it with BasicAttack unless aiChoosed
		// shows the AI just picked it.
		action = act;
	}

	//********************
	[PunRPC]
	public void SetAttackTargetClientSide( int viewId )
	{
		//制限時間を迎えていたらなにもしない
		if(sceneCtrl.is_timeup)
		{
			return;
		}
		// Runs on every client. The id is looked up among players first, then among targetable
		// units. An id that resolves to nothing clears the target only while confused; otherwise
		// nothing changes.
		ActorCtrl target = PlayerCtrl.GetPlayerList().Find( (PlayerCtrl c) => { if(c!=null && c.photonView != null) return c.photonView.viewID == viewId; return false; } );

		if ( target == null )
		{
			target = BattleSceneCtrl.instance.targetableUnits.Find( (EnemyUnitCtrl u) => { if(u!=null && u.photonView != null) return u.photonView.viewID == viewId; return false; } );
		}

		if ( target == null && status._confusion )
		{
			attackTarget = null;
			SetLineOfSightTarget( null );
		}
		else if ( target != null )
		{
			// A target of the wrong kind for the current confusion state (a player while confused,
			// a unit while not) is not taken; the search coroutine restarts instead.
			if ( ( status._confusion && target is PlayerCtrl ) || ( !status._confusion && target is EnemyUnitCtrl ) )
			{
				RestartSearchAttackTargetCoroutine();
			}
			else
			{
				GameObject dummy = sceneCtrl.CheckDummy( startFloorID );
				// With targetImmutable, a confused enemy still follows the new target. Otherwise
				// the first living target is kept, and a different request just snaps attackTarget
				// back to it.
				if ( targetImmutable )
				{
					if ( status._confusion )
					{
						attackTarget = target.transform;
						SetLineOfSightTarget( target );
						attackTargetViewId = viewId;
					}
					else if ( immutableAttackTarget == null || immutableAttackTarget.GetComponent<CharacterStatus>().died )
					{
						immutableAttackTarget = target.transform;
						attackTarget = immutableAttackTarget;
						SetLineOfSightTarget( target );
						attackTargetViewId = viewId;
					}
					else if ( attackTarget != immutableAttackTarget )
					{
						attackTarget = immutableAttackTarget;
						SetLineOfSightTarget( immutableAttackTarget.GetComponent< ActorCtrl >() );
						attackTargetViewId = immutableAttackTarget.gameObject.GetComponent< PhotonView >().viewID;
					}
				}
				else if ( !isTargetingDummy || dummy == null )
				{
					// The new target is taken unless the enemy is already on a floor dummy that
					// still exists, in which case it stays on the dummy.
					attackTarget = target.transform;
					SetLineOfSightTarget( target );
					attackTargetViewId = viewId;
				}
				else
				{
					isTargetingDummy = true;
					attackTarget = dummy.transform;
					SetLineOfSightTarget( dummy.GetComponent< DummyCtrl >() );
					attackTargetViewId = dummy.GetComponent< PhotonView >().viewID;
				}

				// While chasing, the navigation target is refreshed at once instead of waiting for
				// the next arrival.
				if ( state == "Chasing" )
				{
					UpdateTarget();
				}
			}
		}
	}

	/// <summary>
	/// Only stores the point; Walking applies it on its next frame.
	/// </summary>
	[PunRPC]
	protected void SetDestinationClientSide( Vector3 pos )
	{
		predestination = pos;
	}

	//--------------------------------------
	//C  状態異常　どの状態異常か,継続時間をセット
	[PunRPC]
	public override void SetConditionClientSide( int viewID, int flags, float time, float effect )
	{
		// flags is a condition index, not a bit mask. Conditions whose bit is in
		// addConditionBitForFriend get extra time from the passive skill manager; index 5, for
		// example, is checked against 1 << 5.
		Condition newCondition = (Condition)flags;

		if ( ( ( 1 << flags ) & BattleParams.instance.addConditionBitForFriend ) != 0 )
		{
			float addTime = PhoenixPassiveSkillManager.instance.GetPlusTime( this.gameObject );
			time += addTime;
		}

		SetCondition( newCondition, time, effect, viewID );
	}

	//*******************************************************************
	//特技同期用のターゲットを設定する
	//*******************************************************************
	[PunRPC]
	public void SetSyncSkillTargetClientSide( int skillId, int skillLv, float gainRecoverHp, int viewId1, int viewId2, int viewId3, int viewId4, int viewId5, int viewId6 )
	{
		// Only ids of enemies currently on this floor are kept, each in its original slot; every
		// other slot becomes 0, so an id that has left or died is dropped.
		int[] viewIds = new int[ SyncSkillTargetLength ] { viewId1, viewId2, viewId3, viewId4, viewId5, viewId6 };
		int targetLength = syncSkillTargetViewIds.Length;
		Array.Clear( syncSkillTargetViewIds, 0, targetLength );
		List< EnemyCtrl > enemyList = sceneCtrl.summoningManager.GetEnemys( startFloorID );

		foreach( EnemyCtrl enemy in enemyList)
		{
			for ( int index = 0; index < targetLength; index++ )
			{
				if ( enemy.photonView.viewID == viewIds[ index ] )
				{
					syncSkillTargetViewIds[ index ] = viewIds[ index ];
				}
			}
		}

		// A fresh six-element copy is queued so later calls can reuse the scratch array.
		syncSkillParams.Enqueue( new SyncSkillParam( skillId, skillLv, gainRecoverHp, new int[ SyncSkillTargetLength ] { syncSkillTargetViewIds[0], syncSkillTargetViewIds[1], syncSkillTargetViewIds[2], syncSkillTargetViewIds[3], syncSkillTargetViewIds[4], syncSkillTargetViewIds[5] } ) );
		// After acting, the enemy chases and then attacks; ChangeAttackState turns that attack
		// into SkillUsing while the queue holds entries.
		aiDirectionState_afterActing = "Chasing";
		aiDirectionState_afterChasing = "Attacking";
	}

	//---------------------------------------------
	protected override void CheckFieldMembers()
	{
		// Finds the HitFlash on this object, or failing that on a child, only if none is cached
		// yet.
		base.CheckFieldMembers();

		if ( hitFlash == null )
		{
			hitFlash = GetComponent< HitFlash >();

			if ( hitFlash == null )
			{
				hitFlash = GetComponentInChildren< HitFlash >();
			}
		}
	}

	/// <summary>
	/// Runs before any RPC or Start, so the sync-skill array and queue exist before
	/// SetSyncSkillTargetClientSide can use them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		Arm arm = GetComponent< Arm >();

		if ( arm != null )
		{
			arm.SetMotionSet( 0 );
		}


		syncSkillTargetViewIds = new int[ SyncSkillTargetLength ];
		syncSkillParams = new Queue<SyncSkillParam>();

		layerMove = LayerMask.NameToLayer( "Move" );
		layerLMove = LayerMask.NameToLayer( "LMove" );

		// An enemy counts as large when its starting layer is LMove. States then switch it between
		// LMove while moving and Move while attacking or damaged.
		isLargeEnemy = gameObject.layer == layerLMove;

		// Seed 0 is a placeholder; SetupInstantiationdata reseeds from floor and index.
		rng = new RNG( 0 );

		issetup = false;
		isHpsetup = false;

		targetEffectReady = false;

		damagedMemory = 0;

		poisonTime = Time.realtimeSinceStartup;
	}


	/// <summary>
	/// Waits each frame until the navigation manager is done, and gives up if time runs out first.
	/// Then it registers a navigation unit and a dynamic obstacle on the start floor.
	/// </summary>
	private IEnumerator AddNavigationComponent()
	{
		while(!NavigationManager.instance.IsDone && !BattleSceneCtrl.instance.is_timeup)
			yield return null;

		if(BattleSceneCtrl.instance.is_timeup)
			yield break;

		navigationUnit = NavigationManager.instance.AddUnit(startFloorID, gameObject);
		// Sets every attribute bit except those in 11, that is bits 0, 1 and 3.
		navigationUnit.attributes = (AttributeMask)(~11);
		// The obstacle is created and then disabled; standing states such as Waiting, Attacking
		// and SkillUsing enable it and moving states disable it.
		navigationObstacle = NavigationManager.instance.AddDynamicObstacle(startFloorID, gameObject, false);
		DisableNavigationObstacle();
	}

	//---------------------------------------------

	protected override void Start()
	{
		// updateTime is read before base.Start so the interval timers set up later start from
		// current network time.
		updateTime = PhotonNetwork.time;

		base.Start();

		status.SetActorCtrl(this);

		// A set-up non-boss starts walking at once; bosses and enemies not yet set up wait in
		// Idle.
		if ( issetup && !isBoss )
		{
			ChangeState( "Walking", 0 );
		}
		else
		{
			ChangeState( "Idle", 0 );
		}

		// --------

		syncPosition = GetComponent< SyncroState >() == null;

		// Position sync is enabled only when the object has no SyncroState component.
		isReplay = GameInfoBrisanix.instance.IsReplay();

		// Non-bosses start searching immediately if the battle has already begun.
		if(!isBoss && BattleSceneCtrl.instance.battleSceneStart)
		{
			RestartSearchAttackTargetCoroutine();
		}

		// --------
		TALDAREN.SingletonMonoBehaviour<EnemyManager>.instance.enemyList.Add( gameObject );
		skillComponents = GetComponentsInChildren<SkillBase>();

		// --------
		if ( status != null )
		{
			status.isType = UnitType.Enemy;
		}

		SetupIcon();

		// --------

		//ターゲット効果の指示出し用インスタンスを作る
		CreateTargetEffect();
		// ------------------------------------------------------
		SetAvoidInterval(avoidParam.avoidInterval);
		SetStuckInterval(avoidParam.stuckInterval);
		SetStopInterval(stopParam.time, stopParam.interval);

		// ------------------------------
		if(!isBoss)
		{
			BattleSEPlayer.instance.SETryPlay( ( int )BattleSEPlayer.SE.EnemyIdle, transform.position );
		}

		// ------------------------------
		//ヘイト上昇値のセット
		if(!isBoss)
		{
			// The hate value on normal attacks comes from the monster's hate_cool_down, or
			// BattleParams' default for bosses and unknown monsters.
			if( Worker.WorkerMasterData.instance.monsterMaster.ContainsKey(monsterID))
			{
				normalAttackHateValue = Worker.WorkerMasterData.instance.monsterMaster[monsterID].hate_cool_down;
			}
			else
			{
				normalAttackHateValue = BattleParams.instance.HateUpValueNormalAttack;
			}
		}
		else
		{
			normalAttackHateValue = BattleParams.instance.HateUpValueNormalAttack;
		}

		// ------------------------------
		//毒タイマー初期化
		poisonTime = Time.realtimeSinceStartup;



		// ------------------------------

		characterController.enabled = false;

		//========================================
		// 幻影士 幻影陣のエフェクト作成 
		//========================================
		GameObject glowSymbol = EffectResourceManager.instance.GetEffect( EffectResourceManager.EffectResourceIndex.GlowSymbol );
		// The glow symbol effect is created off, as a child at the enemy's origin, and turned on
		// right away if the floor already has an active symbol.
		GameObject effect = GameObject.Instantiate(glowSymbol, Vector3.zero, Quaternion.identity);
		effect.transform.parent = transform;
		effect.transform.localPosition = Vector3.zero;

		glowSymbolEffect = effect.GetComponent< EffectLoopOnOff >();
		glowSymbolScaler = effect.GetComponent< ShurikenScaler >();
		glowSymbolEffect.Off();

		if ( GlowSymbolTrapManager.instance.IsEffectingFloor( startFloorID ) )
		{
			// 陣の足元からなるSE
			BattleSEPlayer.instance.SETryPlay( ( int )BattleSEPlayer.SE.GlowSymbolSweat, transform.position );
			StartGlowSymbolEffect();
		}

		// ------------------------------
		if(isLargeEnemy){
			// Large enemies are made immune to knockback.
			status.SetCondition(Condition.AvoidNockback, true);
		}
	}

	/// <summary>
	/// Plays the target effect, scales it to actorSize and caches the renderer of its first child's
	/// particle system. effectSwitch then hides it, and targetEffectReady lets a pending toggle
	/// run.
	/// </summary>
	protected void CreateTargetEffect()
	{
		//ターゲット効果の指示出し用インスタンスを作る
		effectInstance = effectPlayer.EffectPlay( "TargetEffect" );
		if ( effectInstance != null)
		{
			effectOnOff = effectInstance.GetComponent<EffectLoopOnOff>();
			effectOnOff.On();

			ShurikenScaler scaler = effectInstance.GetComponent<ShurikenScaler>();
			scaler.SetScale( status.actorSize );
			effectRenderer = effectInstance.transform.GetChild( 0 ).gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>();
		}

		effectSwitch = false;
		targetEffectReady = true;
	}

	[PunRPC]
	public void SetResurrectionFlag(bool flag)
	{
		if ( status != null )
		{
			status._resurrectionFlag = flag;
		}
	}

	/// <summary>
	/// Asks each SkillBase component in turn; the first one that does not report ignore for this id
	/// and level answers. With no match it returns false. The three methods below follow the same
	/// rule, with SkillTarget.Enemy as GetSkillTarget's default.
	/// </summary>
	public bool IsNeedChasing( int id, int lv )
	{
		foreach ( SkillBase skill in skillComponents )
		{
			bool ignore;
			bool result = skill.IsNeedChasing( id, lv, out ignore );
			if ( !ignore )
			{
				return result;
			}
		}

		return false;
	}

	public SkillTarget GetSkillTarget( int id, int lv )
	{
		foreach ( SkillBase skill in skillComponents )
		{
			bool ignore;
			SkillTarget result = skill.GetSkillTarget( id, lv, out ignore );
			if ( !ignore )
			{
				return result;
			}
		}

		return SkillTarget.Enemy;
	}

	public bool IsSyncSkill( int id, int lv )
	{
		foreach ( SkillBase skill in skillComponents )
		{
			bool ignore;
			bool result = skill.IsSyncSkill( id, lv, out ignore );

			if ( !ignore )
			{
				return result;
			}
		}

		return false;
	}

	public bool IsNotAttackSkill( int id, int lv )
	{
		foreach ( SkillBase skill in skillComponents )
		{
			bool ignore;
			bool result = skill.IsNotAttackSkill( id, lv, out ignore );

			if ( !ignore )
			{
				return result;
			}
		}

		return false;
	}

	//----------------------------------------------
	//ダメージを無効にするかのパラメーター
	public bool damageDisabled { get; set; }

	//----------------------------------------

	private void Update()
	{
		// characterController is disabled in Start and re-enabled once a state name is set.
		if(state != null && state != "" && characterController.enabled == false){
			characterController.enabled = true;
		}

		updateTime = PhotonNetwork.time;

		// Cooldown timers tick on every client, but only the owner reads them before deciding.
		targetChangingWaitTimer -= Time.deltaTime;
		destinationChangeWaitTime -= Time.deltaTime;
		syncSkillTargetChangingWaitTimer -= Time.deltaTime;

		//ダミーを狙えるように飛ばす
		if ( attackTarget != null )
		{
			// While a dummy exists on the floor, any real target is swapped for it once;
			// UpdateTarget runs if chasing.
			GameObject dummy = sceneCtrl.CheckDummy( startFloorID );

			if ( dummy != null )
			{
				if ( isTargetingDummy == false )
				{
					isTargetingDummy = true;
					attackTarget = dummy.transform;
					SetLineOfSightTarget( dummy.GetComponent< DummyCtrl >() );

					if ( state == "Chasing" )
					{
						UpdateTarget();
					}
				}
			}
		}
		else
		{
			// Clearing the dummy flag when the target is gone lets a later dummy be picked up
			// again.
			if ( isTargetingDummy )
			{
				isTargetingDummy = false;
			}
		}

		// --------

		ExecState();

		// --------------------
		UpdateCondition();
		AffectByCondition();

		// --------------------
		if ( status._HP <= 0 && status._resurrectionFlag == false && !status.died )
		{
			// HP at or below zero without a pending resurrection marks the status dead.
			status.died = true;
		}

		//-------
		if ( ai != null && ai.isTestData )
		{
			// When the loaded data is marked as test data, Debug_SetProbability forces 100 for
			// EnemyAIDebug.aiIndex and 0 for every other index.
			for ( int index = 0; index < EnemyAIDebug.aiNames.Length; index++ )
			{
				int percentage = 0;

				if ( index == EnemyAIDebug.aiIndex )
				{
					percentage = 100;
				}

				ai.Debug_SetProbability( 0, index, percentage );
			}
		}

		// --------
		UpdatePoison();
		status.UpdateCoolTime();
		CheckOffsetCondition();
		CheckDyingCondition();
		status.UpdateChainSkill();

		// --

		//時間切れになったら
		if (sceneCtrl.is_timeup && attackTarget != null)
		{
			// At time up the target is dropped, movement and navigation stop, and the search
			// coroutine ends.
			attackTarget = null;
			SetLineOfSightTarget(null);
			attackTargetViewId = -1;
			characterMove.StopRotate();
			characterMove.StopMove();

			if (NavigationManager.IsEnable())
			{
				navigationUnit.Stop();
				navigationUnit.Wait();
			}

			StopCoroutine("SearchAttackTargetCoroutine");
		}

		//残り時間が０:００になったらオブジェクト削除
		if(BattleSceneCtrl.instance.IsResutlVisible)
		{
			// Once results are visible, this copy destroys its own object locally.
			GameObject.Destroy(gameObject);
		}

		// oldConfusionFlag tracks confusion edges. On entering confusion the settings switch at
		// once. On leaving, they switch back only after the current attack finishes, and until
		// then the old flag is kept so the exit is retried next frame.
		bool changeValue = true;

		if ( oldConfusionFlag == false && status._confusion == true )
		{
			ConfuseSettings( true );
		}
		else if ( oldConfusionFlag == true && status._confusion == false )
		{
			if ( arm.IsAttackFinished() )
			{
				ConfuseSettings( false );
			}
			else
			{
				changeValue = false;
			}
		}

		if ( changeValue )
		{
			oldConfusionFlag = status._confusion;
		}
	}

	/// <summary>
	/// Moves attack colliders to the confused or normal layer, clears the condition attacker when
	/// confusion ends, drops the target, and calls SetAttackTarget(this). That picks a random unit
	/// while confused or the own id (no target) otherwise.
	/// </summary>
	private void ConfuseSettings( bool confuse )
	{
		foreach ( Collider collider in attackAreaColliders )
		{
			if ( confuse )
			{
				collider.gameObject.layer = LayerMask.NameToLayer( "ConfuseEnemyAttack" );
			}
			else
			{
				collider.gameObject.layer = LayerMask.NameToLayer( "EnemyAttack" );
			}
		}

		if ( !confuse )
		{
			conditionAttackerViewID = 0;
		}

		attackTarget = null;
		SetLineOfSightTarget( null );

		SetAttackTarget( this );
	}

	protected bool CheckIdle()
	{
		if ( idling )
		{
			ChangeState( "Idle", 0 );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true while confused and not paralyzed. On the first frame of confusion, or the first
	/// after it ends, the lambda drops the target, stops movement and returns to Walking with a
	/// half-frame wait so a new destination comes next frame. Paralysis makes it return false
	/// without changes.
	/// </summary>
	private bool ConfusionPrepare()
	{
		EnemyAI.Action changeTargetToSelf = () =>
		{
			if ( attackTarget != null )
			{
				attackTarget = null;

				SetAttackTarget( this );
			}

			SetLineOfSightTarget( null );
			attackTargetViewId = -1;

			if ( state != "Walking" )
			{
				waitTime = Time.deltaTime / 2;
				characterMove.StopRotate();
				characterMove.StopMove();

				if (NavigationManager.IsEnable())
				{
					navigationUnit.Stop();
					navigationUnit.Wait();
				}

				ChangeState( "Walking", 0 );
			}
		};

		if ( status.CheckCondition( Condition.Paralyze ) == false )
		{
			if ( status.CheckCondition( Condition.Confusion ) )
			{
				if ( oldConfusionFlag == false )
				{
					changeTargetToSelf();
				}

				return true;
			}
			else
			{
				if ( oldConfusionFlag )
				{
					changeTargetToSelf();
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Every copy accumulates poison time, and each ConditionPoisonTime seconds asks the master
	/// client to apply a tick. The accumulator resets whenever poison ends.
	/// </summary>
	private void UpdatePoison()
	{
		if ( status._poisoning )
		{
			//ここに２秒（秒数はパラメーターから取得）ごとにダメージ処理が来るようにする
			poisonTimeCount += Time.deltaTime;

			//２秒超えたらリセット
			if ( poisonTimeCount >= BattleParams.instance.ConditionPoisonTime )
			{
				poisonTimeCount = 0;

				//どこに反映させるか見つける
				int attackerViewID = 0;
				// Damage is credited to the poisoner only when exactly one view id holds the
				// condition; otherwise 0 is sent and the worker uses the enemy's own id.
				List< int > ids = status.GetViewIDCondition( Condition.Poisoning );
				if ( ids != null && ids.Count == 1 )
				{
					attackerViewID = ids[ 0 ];
				}
				RPCManager.RPC( photonView, "UpdatePoisonWorker", PhotonTargets.MasterClient, attackerViewID );
			}
		}
		else
		{
			poisonTimeCount = 0;
		}
	}

	private void OnDestroy()
	{
		// Unregisters from EnemyManager only while the battle managers object still exists.
		if ( GameObject.Find( "BattleGameSceneManagers" ) != null)
		{
			TALDAREN.SingletonMonoBehaviour<EnemyManager>.instance.enemyList.Remove( gameObject );
		}

		if ( statusIcon != null && checkViewStatusInfo != null )
		{
			checkViewStatusInfo.Remove();
			checkViewStatusInfo = null;
		}

		if ( statusIcon != null )
		{
			if ( statusIconCtrl != null )
			{
				statusIconCtrl.ResetGameObject();
			}
		}
	}

	#region state function
	protected virtual void IdleInit()
	{
		StateStartCommon();
		characterMove.StopMove();
		waitTime = 0.5f;
	}

	/// <summary>
	/// Idle ends only after setup; a boss also needs booting set.
	/// </summary>
	protected virtual void Idle()
	{
		if(idling){
			return;
		}
		if( CheckDied() ) {
			return;
		}
		if ( issetup ) {
			//ボスの場合待機かどうかの設定が必要かも
			if ( isBoss && !booting )
			{
				return;
			}

			ChangeState( "Walking", 0 );
		}
	}

	/// <summary>
	/// Moving states resume navigation, use the LMove layer for large enemies, turn off the
	/// line-of-sight check and disable the obstacle, and cancel any step-aside search.
	/// </summary>
	protected virtual void WalkingInit()
	{
		StateStartCommon();
		
		if(navigationUnit != null){
			navigationUnit.Resume();
		}

		if(isLargeEnemy){
			gameObject.layer = layerLMove;
		}

		if (LOS != null) {
			LOS.Inactivate();
		}

		DisableNavigationObstacle();

		StopStepAsideTargetPosition();
	}

	/// <summary>
	/// The notice object follows the enemy. Then death, damage, paralysis, idle and swoon checks
	/// take priority, and confusion edges return early.
	/// </summary>
	protected virtual void Walking()
	{
		if (moveNoticeObject != null)
		{
			moveNoticeObject.transform.position = transform.position;
		}
		if( CheckDied() || CheckDamaged() || CheckParalyzing() || CheckIdle() || CheckSwoon() ) {
			return;
		}

		if(status.died || resulectionDied){ 
			navigationUnit.Stop();
			return;
		}

		if ( ( status._confusion && oldConfusionFlag == false ) || ( status._confusion == false && oldConfusionFlag && ConfusionPrepare() ) )
		{
			return;
		}

		if ( waitTime > 0.0f )
		{
			waitTime -= Time.deltaTime;
			if ( waitTime <= 0.0f )
			{
				// Tries three random points within walkRange, clamps each to the floor square
				// around floorCenter, and keeps it only if a ray from one unit up hits no ground
				// collider on the way. Each kept point is submitted, and the owner's 3-second
				// cooldown lets only the first through.
				for ( int cnt = 0; cnt < 3; ++cnt )
				{
					Vector2 len = UnityEngine.Random.insideUnitCircle * walkRange;
					Vector3 pos = transform.position + new Vector3(len.x, 0, len.y);

					Vector3 pos2 = pos - floorCenter;
					// The clamp keeps the point inside floorCenter plus or minus
					// floorMoveBoundary, half the floor size minus the controller radius; a
					// 20-unit floor with radius 0.5 gives 9.5.
					pos2.x = Mathf.Clamp( pos2.x, -floorMoveBoundary, floorMoveBoundary );
					pos2.z = Mathf.Clamp( pos2.z, -floorMoveBoundary, floorMoveBoundary );
					pos = floorCenter+pos2;

					var origin = transform.position;
					var dir = pos - transform.position;
					var distance = dir.magnitude;

					if ( distance > float.Epsilon)
					{
						dir /= distance;

						origin.y += 1.0f;

						var ray = new Ray(origin, dir);
						RaycastHit ignore;

						if (!BattleSceneCtrl.instance.RayCastToFloorAny(groundColInfo, ray, out ignore, distance))
						{
							ConformDestination(pos);
						}
					}
				}
			}
		}
		else
		{
			if (navigationUnit != null && navigationUnit.saveArrive)
			{
				// A new pause is drawn only after the navigation unit reports arrival.
				waitTime = waitBaseTime + UnityEngine.Random.Range(-waitBaseTime/2, waitBaseTime/2);
			}
		}

		if (predestination.magnitude > 0.1 )
		{
			SendMessage( "SetDestination", predestination );
			SetTargetPosition(predestination);
			predestination = Vector3.zero;
		}

		// --------

		if ( sceneCtrl.is_timeup )
		{
			return;
		}
		else if ( syncSkillParams.Count > 0 )
		{
			// A queued sync skill takes priority over normal acting; a target or a non-attack
			// skill sends the enemy to Acting.
			ChangeState( "Chasing", 0 );
		}
		else if ( attackTarget || currentSkillIsNotAttackSkill )
		{
			ChangeState( "Acting", 0 );
		}
	}

	protected virtual void WaitingInit()
	{
		StateStartCommon();
		waitingStateElapsedTime = 0.0f;
		if (LOS)
		{
			LOS.Inactivate();
		}

		EnableNavigationObstacle();

		StopStepAsideTargetPosition();
	}

	protected virtual void Waiting()
	{
		if( CheckDied() ) {
			return;
		}

		// Leaves for Walking after waitingStateWaitTime, with a half-frame wait so a destination
		// is picked at once.
		if( ( waitingStateElapsedTime += Time.deltaTime ) >= waitingStateWaitTime ) {
			waitTime = Time.deltaTime / 2;
			ChangeState( "Walking", 0 );
		}
	}

	protected bool CheckParalyzing()
	{
		if( status.CheckCondition( Condition.Paralyze ) ) {
			ChangeState( "Paralyzing", 0 );
			return true;
		}

		return false;
	}

	protected void ParalyzingInit()
	{
		StateStartCommon();
		if (LOS)
		{
			LOS.Inactivate();
		}

		EnableNavigationObstacle();

		StopStepAsideTargetPosition();
	}

	protected void Paralyzing()
	{
		if( CheckDied() || CheckDamaged() || CheckIdle() ) {
			return;
		}

		// When paralysis ends, a pending avoid or position correction goes to Chasing so it is
		// carried out; otherwise the enemy walks. Swoon, SkillUsing and Damaged leave the same
		// way.
		if( !status.CheckCondition( Condition.Paralyze ) )
		{
			if ( avoidFlag || syncPositionFlag )
			{
				ChangeState( "Chasing", 0 );
			}
			else
			{
				ChangeState( "Walking", 0 );
			}
		}
	}

	protected bool CheckSwoon()
	{
		if( status.CheckCondition( Condition.Swoon ) ) {
			ChangeState( "Swoon", 0 );
			return true;
		}

		return false;
	}

	protected void SwoonInit()
	{
		StateStartCommon();
		if (LOS)
		{
			LOS.Inactivate();
		}

		EnableNavigationObstacle();

		StopStepAsideTargetPosition();
	}

	protected void Swoon()
	{
		if( CheckDied() || CheckDamaged() || CheckIdle() ) {
			return;
		}

		if( !status.CheckCondition( Condition.Swoon ) )
		{
			if ( avoidFlag || syncPositionFlag )
			{
				ChangeState( "Chasing", 0 );
			}
			else
			{
				ChangeState( "Walking", 0 );
			}
		}
	}

	protected virtual void ActingInit()
	{
		StateStartCommon();

		if (LOS)
		{
			LOS.Inactivate();
		}
	}

	protected virtual void Acting()
	{
		if( CheckDied() || CheckDamaged() || CheckParalyzing() || CheckIdle() || CheckSwoon() ) {
			return;
		}

		ActionDDB.SetDDBUserInfo( this );

		// A dead target is dropped through SetAttackTarget(this), navigation stops and the enemy
		// walks.
		if( attackTarget != null && attackTarget.GetComponent<CharacterStatus>().died )
		{
			attackTarget = null;
			SetAttackTarget( this ) ;
			SetLineOfSightTarget( null );

			if (NavigationManager.IsEnable())
			{
				navigationUnit.Stop();
				navigationUnit.Wait();
			}

			ChangeState("Walking", 0);
		}
		else if (action != null)
		{
			if ( attackTarget == null )
			{
				ChangeState( "Walking", 0 );
				return;
			}

			// An action set from outside, without a fresh AI choice, is replaced by BasicAttack;
			// aiChoosed is consumed so the next pass falls back again.
			if ( aiChoosed )
			{
				aiChoosed = false;
			}
			else
			{
				// 外部指定のアクションをキャンセル
				SetAction( new EnemyAI.Action( ActionDDB.BasicAttack ) );
			}

			action();

			// An empty follow-up state leaves the enemy in Acting, which runs the action again
			// next frame.
			if ( !String.IsNullOrEmpty( aiDirectionState_afterActing ) )
			{
				ChangeState( aiDirectionState_afterActing, 0 );
			}
		}
		else
		{
			ChangeState("Walking", 0);
		}
	}

	private void SkillUsingInit()
	{
		// skillTrigger is read before StateStartCommon and written back after it, so the value
		// survives that call.
		int skillTrigger = status.skillTrigger;
		StateStartCommon();
		if (LOS)
		{
			LOS.Inactivate();
		}

		EnableNavigationObstacle();

		StopStepAsideTargetPosition();

		status.skillTrigger = skillTrigger;
		characterMove.StopMove();

		if (NavigationManager.IsEnable())
		{
			navigationUnit.Stop();
			navigationUnit.Wait();
			isAvoid = false;
		}

		// A queued sync skill is dequeued and used with its target ids; otherwise the current AI
		// skill is used.
		if ( syncSkillParams.Count > 0 )
		{
			SyncSkillParam syncSkillParam = syncSkillParams.Dequeue();
			arm.UseSkill(syncSkillParam.skillId, syncSkillParam.skillLv, syncSkillParam.viewIds);
		}
		else
		{
			arm.UseSkill( currentSkillId, currentSkillLv );
		}

		// The enemy turns toward its target only if the skill actually started.
		if ( status.currentSkillExecuted != null )
		{
			arm.TurnTowardTargetForSkill();
		}
	}

	private void SkillUsing()
	{
		if( CheckDied() ) {
			return;
		}
		if( arm.IsSkillUsing() == false ) {
			status.skillTrigger = 0;
			if ( avoidFlag || syncPositionFlag )
			{
				ChangeState( "Chasing", 0 );
			}
			else
			{
				ChangeState( "Acting", 0 );
			}
		}
	}

	/// <summary>
	/// Picks targets for a sync skill and sends them to the owner. OwnerOnly sends this enemy's id.
	/// Enemy sends one zero slot, which still counts and lets the RPC go out. Any other target type
	/// shuffles the other enemies on the floor and sends up to six.
	/// </summary>
	protected virtual void SyncSkillPrepareInit()
	{
		StateStartCommon();

		if (LOS)
		{
			LOS.Inactivate();
		}

		SkillBase.SkillParam skillParam = arm.skill.GetSkillParam( currentSkillId, currentSkillLv );
		// Without skill parameters the recovery is 0 and the target type comes from the skill
		// components.
		float gainRecoverHp = skillParam != null ? skillParam.supportGainRecoverHp : 0.0f;
		SkillTarget skillTarget = skillParam != null ? skillParam.target : GetSkillTarget( currentSkillId, currentSkillLv );
		int[] targetViewIds = new int[ SyncSkillTargetLength ] { 0, 0, 0, 0, 0, 0 };
		int length = 0;

		//自分だけのとき
		if(skillTarget == SkillTarget.OwnerOnly)
		{
			targetViewIds[ length++ ] = photonView.viewID;
		}
		//敵の時
		else if(skillTarget == SkillTarget.Enemy)
		{
			targetViewIds[ length++ ] = 0;
		}
		//味方をシャッフル処理する
		else
		{
			List< EnemyCtrl > targets = new List< EnemyCtrl >();
			List< EnemyCtrl > enemyList = sceneCtrl.summoningManager.GetEnemys( startFloorID );
			foreach ( EnemyCtrl enemy in enemyList )
			{
				if ( enemy != this )
				{
					targets.Add( enemy );
				}
			}

			//シャッフル
			for ( int limit = targets.Count, count = 0; count < limit; count++ )
			{
				// Each slot is swapped with a random index across the whole list.
				int random = UnityEngine.Random.Range( 0, limit );
				EnemyCtrl swap = targets[ count ];
				targets[ count ] = targets[ random ];
				targets[ random ] = swap;
			}

			for ( int targetIndex = 0; targetIndex < targetViewIds.Length; targetIndex++ )
			{
				if(targetIndex < targets.Count)
				{
					targetViewIds[length++] = targets[targetIndex].photonView.viewID;
				}
			}
		}

		// Nothing is sent only when the ally list was empty.
		if( length > 0 )
		{
			RPCManager.RPC( photonView, "ChooseSyncSkillTargetMasterSide", photonView.owner, currentSkillId, currentSkillLv, gainRecoverHp, targetViewIds[ 0 ], targetViewIds[ 1 ], targetViewIds[ 2 ], targetViewIds[ 3 ], targetViewIds[ 4 ], targetViewIds[ 5 ] );
		}
	}

	/// <summary>
	/// Sets the follow-up to attack with BasicAttack, then chases; ChangeAttackState turns the
	/// attack into SkillUsing while the queue is not empty.
	/// </summary>
	private void SyncSkillPrepare()
	{
		aiDirectionState_afterChasing = "Attacking";
		action = ActionDDB.BasicAttack;
		ChangeState( "Chasing", 0 );
	}

	/// <summary>
	/// Looks up the head of the queue; callers check that it is not empty first. A skill marked
	/// chase returns true with its chaseAttackRange. Otherwise it returns false with the default
	/// range. Level n uses element n - 1.
	/// </summary>
	private bool SyncSkillChaseRange( out float range )
	{
		range = defaultAttackRange;

		SyncSkillParam syncSkillParam = syncSkillParams.Peek();

		foreach ( SkillBase.SkillKind skillKind in arm.skill.skills )
		{
			if ( skillKind.id == syncSkillParam.skillId )
			{
				if ( skillKind.level[ syncSkillParam.skillLv - 1 ].chase )
				{
					range = skillKind.level[ syncSkillParam.skillLv - 1 ].chaseAttackRange;
					return true;
				}
			}
		}

		return false;
	}

	protected virtual void ChasingInit()
	{
		StateStartCommon();

		if (LOS!=null) {
			LOS.Inactivate();
		}

		StopStepAsideTargetPosition();

		isAvoid = false;
		isAdjust = false;
		isStep = false;

		if ( attackTarget != null )
		{
			// The range starts from the default, then takes the current skill's chase range when
			// chasing for SkillUsing, or the queued sync skill's range.
			attackRange = defaultAttackRange;

			if ( aiDirectionState_afterChasing == "SkillUsing" )
			{
				foreach ( SkillBase.SkillKind skillKind in arm.skill.skills )
				{
					if ( skillKind.id == currentSkillId )
					{
						if ( skillKind.level[ currentSkillLv - 1 ].chase )
						{
							attackRange = skillKind.level[ currentSkillLv - 1 ].chaseAttackRange;
						}

						break;
					}
				}
			}
			else
			{
				float syncRange;
				if ( syncSkillParams.Count > 0 && SyncSkillChaseRange( out syncRange ) )
				{
					attackRange = syncRange;
				}
			}

			if ( LOS != null ) 
			{
				LOS.SetRange( attackRange );
			}

			// When enabled, avoid distances follow the attack range: with the default factors,
			// range 3 gives startRange 1.5, minDistance 2.7 and maxDistance 3.3.
			if ( avoidParam.enable && avoidParam.overwriteAttackRange )
			{
				avoidParam.startRange = attackRange * avoidParam.attackRangeMagnification;
				avoidParam.minDistance = attackRange * avoidParam.attackDistanceMinimumMagnification;
				avoidParam.maxDistance = attackRange * avoidParam.attackDistanceMaximumMagnification;
			}

			// On entry the enemy avoids if due, otherwise corrects a synced position, otherwise
			// chases the target directly.
			if (IsAvoidCondition())
			{
				Avoid();
			}
			else if (syncPositionFlag)
			{
				Adjust();
			}
			else
			{
				Chase();
			}
		}

		if (navigationUnit != null)
		{
			navigationUnit.Resume();
		}

		if (isLargeEnemy)
		{
			gameObject.layer = layerLMove;
		}
	}

	/// <summary>
	/// Result callback of the step-aside coroutine. The side controlling the target broadcasts the
	/// move as a position correction; others move only locally. The coroutine handle is cleared
	/// either way so a new search can start.
	/// </summary>
	private void SetStepAsideTargetPositionResult(bool result, Vector3 target)
	{
		if (result)
		{
			stepAsideInfo.stepAsideTarget = target;

			if (AttackTargetIsMine())
			{
				SetAdjustPositionTargetSide(stepAsideInfo.stepAsideTarget, (float)updateTime, false);
			}
			else
			{
				SetAdjustTarget(stepAsideInfo.stepAsideTarget);
			}

			if (characterMove.IsSuspended())
			{
				navigationUnit.Resume();
			}
			isStep = true;
		}
		stepAsideTargetPosition = null;
	}

	protected void StopStepAsideTargetPosition()
	{
		if (stepAsideTargetPosition != null)
		{
			StopCoroutine(stepAsideTargetPosition);
			stepAsideTargetPosition = null;
		}
	}

	/// <summary>
	/// Runs each chasing frame. After the usual checks it handles sync skills, time up, lost
	/// targets and floor changes, and pending avoid or adjust moves. It then checks stuck time,
	/// range and line of sight, stop timing and arrival, in that order.
	/// </summary>
	protected virtual void Chasing()
	{
		if (!isStep && moveNoticeObject != null)
		{
			moveNoticeObject.transform.position = transform.position;
		}

		if( CheckDied() || CheckDamaged() || CheckParalyzing() || CheckIdle() || CheckSwoon() )
		{
			navigationUnit.Stop();
			return;
		}

		if ( ( status._confusion && oldConfusionFlag == false ) || ( status._confusion == false && oldConfusionFlag && ConfusionPrepare() ) )
		{
			return;
		}

		// --------

		// 追跡しない同期特技ならSkillUsingに変更する
		float syncRange;
		// A queued sync skill that doesn't require chasing is used on the spot.
		if ( syncSkillParams.Count > 0 && !SyncSkillChaseRange( out syncRange ) )
		{
			ChangeState( "SkillUsing", 0 );
			return;
		}

		if ( sceneCtrl.is_timeup )
		{
			ChangeState( "Walking", 0 );
			return;
		}
		else if ( attackTarget == null )
		{
			ChangeState( "Walking", 0 );
			return;
		}

		if ( syncSkillParams.Count == 0 )
		{
			// Skill binding cancels a chase aimed at SkillUsing when no sync skill is queued.
			if ( status._skillBind && aiDirectionState_afterChasing == "SkillUsing" )
			{
				ChangeState( "Walking", 0 );
				return;
			}
		}

		//攻撃ターゲットがいないフロアだった場合ArriveしてWalkingに変更する
		if (!CheckTargetFloor())
		{
			// A target on another floor, dead or missing stops navigation and ends the chase.
			ChangeState("Walking", 0);
			return;
		}

		// ------
		if (avoidFlag)
		{
			// Pending avoid and correction moves take priority over closing in, and keep the
			// obstacle off while moving.
			Avoid();
			DisableNavigationObstacle();
			return;
		}

		if (syncPositionFlag)
		{
			Adjust();
			DisableNavigationObstacle();
			return;
		}

		CheckStuckCondition();
		if ( stuckTime > stuckThresholdTime )
		{
			//ステップすら効かない、どうしようもない状態になったら立ち止まる
			InitStuckCondition();
			// Stuck for more than stuckThresholdTime: all step, avoid and adjust modes are dropped
			// and navigation is told it has arrived.
			isAvoid = false;
			isAdjust = false;
			isStep = false;
			navigationUnit.SetArrive( true );
		}

		if ( !isAvoid && !isAdjust )
		{
			// toTarget points from the target to this enemy on the flat plane, normalized; at zero
			// distance it falls back to the forward vector.
			Vector3 toTarget = transform.position - attackTarget.position;
			toTarget.y = 0.0f;
			float distance = toTarget.magnitude;
			toTarget = distance > float.Epsilon ? toTarget / distance : transform.forward;

			// In range with a clear line of sight moves to the attack state. If the line is
			// blocked, the check is activated, and once it reports no hit on the target a single
			// step-aside search starts; the frame returns while it runs.
			if ( CheckAttackRange( toTarget, distance, attackRange ) )
			{
				//攻撃範囲にいる
				if ( CheckLineOfSight( 0 ) )
				{
					ChangeState( ChangeAttackState(), 0 );
					return;
				}
				//射線にダメージオブジェクトが挟まっている場合
				else
				{
					//他のプレイヤーにかぶる場合はステップする
					if ( LOS )
					{
						if ( !LOS.activated )
						{
							LOS.Activate();
							sightTime = 0f;
						}

						if ( LOS.isChecked )
						{
							if ( !LOS.hitToTarget )
							{
								if ( stepAsideTargetPosition == null )
								{
									stepAsideInfo.position = transform.position;
									stepAsideInfo.target = attackTarget.position;

									stepAsideInfo.targetTo = toTarget;
									stepAsideInfo.range = attackRange;

									// The search steps by one controller radius along the arc and
									// requires a clear ray from each candidate.
									stepAsideTargetPosition = StepAsideTargetPosition( characterController.radius * 1.0f, true, SetStepAsideTargetPositionResult );
									StartCoroutine( stepAsideTargetPosition );
								}

								return;
							}
						}
					}
				}
			}
			else {
				if (LOS && LOS.activated)
				{
					// Out of range for longer than losInactivateThreshold turns the line-of-sight
					// check off again.
					if (outerAttackRangeTime > losInactivateThreshold)
					{
						LOS.Inactivate();
					}
				}
			}
		}

		// The obstacle is turned off while not stuck long enough.
		if ( stuckTime < stuckObstacleThresholdTime )
		{
			DisableNavigationObstacle();
		}

		// A due stop is skipped during a correction move and only reschedules the timer.
		if ( IsStopCondition() )
		{
			if ( isAdjust )
			{
				UpdateStopTimer();
			}
			else
			{
				Stop();
			}
		}


		// While movement is suspended the enemy may turn toward its destination, and skips the
		// arrival handling.
		if (characterMove.IsSuspended())
		{
			if (stopParam.rotateInStop)
			{
				Vector3 dv = characterMove.destination-transform.position;
				dv.y = 0.0f;
				if (dv.sqrMagnitude > float.Epsilon)
				{
					characterMove.SetDirection(dv, false);
				}
			}
			return;
		}

		//NavigationMeshでのアライブ判定追加
		if (navigationUnit.saveArrive)
		{
			// On arrival, every step and avoid mode resets and the navigation target is set to the
			// enemy again.
			InitStuckCondition();
			isStep = false;
			isAvoid = false;
			isAdjust = false;

			characterMove.SetDestination(NavigationManager.IsEnable() ? transform.position : attackTarget.position);
			UpdateTarget();
			UpdateStopTimer();

			if (LOS)
			{
				LOS.Inactivate();
			}
		}
	}

	protected void EnableNavigationObstacle()
	{
		if (navigationObstacle && !navigationObstacle.enabled)
		{
			navigationObstacle.enabled = true;
		}
	}

	protected void DisableNavigationObstacle()
	{
		if (navigationObstacle && navigationObstacle.enabled)
		{
			navigationObstacle.enabled = false;
		}
	}

	/// <summary>
	/// Returns whether distance is within range and updates the in-range and out-of-range timers.
	/// </summary>
	protected bool CheckAttackRange(Vector3 dir, float distance, float range)
	{
		// A confused enemy with no target collider gets 1.5 times the range: 3 becomes 4.5.
		float immutable = LOS.targetCollider == null && status._confusion ? 1.5f : 1.0f;
		bool inRange = distance < range * immutable;

		if (!inRange && LOS.targetCollider != null)
		{
			var position = transform.position;
			// With a target collider, a ray from this enemy at world height 1 toward the target
			// tests its collider within the range, so large targets count by their surface rather
			// than their center.
			position.y = 1.0f;
			Ray ray = new Ray(position, -dir);
			RaycastHit hit;

			inRange = LOS.targetCollider.Raycast(ray, out hit, range);
		}

		if (inRange)
		{
			innerAttackRangeTime += Time.deltaTime;
			outerAttackRangeTime = 0f;

			return true;
		}

		innerAttackRangeTime = 0f;
		outerAttackRangeTime += Time.deltaTime;

		return false;
	}

	/// <summary>
	/// Resends this enemy's position as a correction once it has moved more than
	/// adjustPositionThreashold from the last one sent.
	/// </summary>
	private void CheckAdjustPosition()
	{
		Vector3 distV = transform.position - this.adjustPosition;
		float dist = distV.magnitude;

		if (dist > adjustPositionThreashold)
		{
			RPCManager.RPC(photonView, "SetAdjustPosition", PhotonTargets.Others, transform.position, (float)updateTime, false);
			this.adjustPosition = transform.position;
			InitSyncPositionTime();
		}
	}

	/// <summary>
	/// Returns true when the line of sight doesn't matter: a boss without bow or staff, no
	/// projectiles, no line-of-sight object, the manager disabled, or a projectile that hit an
	/// actor in the last 2 seconds. Otherwise a hit on the target must persist longer than
	/// thresholdTime; with 0, the first hit frame passes.
	/// </summary>
	private bool CheckLineOfSight(float thresholdTime)
	{
		// ボスモンスターで、飛び道具を持っていない場合は射線チェックをしない
		if ( isBoss && status.weaponCategory != WeaponCategory.Bow && status.weaponCategory != WeaponCategory.Staff )
		{
			return true;
		}

		//飛び道具が無い場合は射線チェックをしない
		//また、LOSチェックが設定されていない場合、LOSチェックOFFの場合もLOSチェックをしない
		if (arm.projectileInfos.Length == 0 || !LOS ||
			!LineOfSightManager.instance.enabled ||
			(Time.time - status.projectileHitTime < projectileHitTimeThreshold && status.projectileStatus == CharacterStatus.ProjectileStatus.HitToActor))
		{
			return true;
		}
		else if (LOS.hitToTarget)
		{
			sightTime += Time.deltaTime;

			if (sightTime > thresholdTime)
			{
				return true;
			}
		}
		else
		{
			sightTime = 0f;
		}

		return false;
	}

	private void SetLineOfSightTarget(ActorCtrl target)
	{
		attackTargetActor = target;
		attackTargetStatus = target != null ? target.GetComponent<CharacterStatus>() : null;
		
		if (LOS != null)
		{
			LOS.SetTarget(target);
		}
	}

	/// <summary>
	/// A queued sync skill forces SkillUsing, then the AI's follow-up state, and Walking if there
	/// is none.
	/// </summary>
	protected string ChangeAttackState()
	{
		if ( syncSkillParams.Count > 0 )
		{
			return "SkillUsing";
		}
		else if ( !string.IsNullOrEmpty( aiDirectionState_afterChasing ) )
		{
			return aiDirectionState_afterChasing;
		}

		return "Walking";
	}

	/// <summary>
	/// Faces the target, stops moving and navigating, enables the obstacle and, for large enemies,
	/// switches to the Move layer.
	/// </summary>
	protected override void AttackingInit()
	{
		//死亡時に呼ばれる場合はtransformは参照出来ない。
		if(transform == null) {
			return;
		}

		base.AttackingInit();
	
		if (LOS)
		{
			LOS.Inactivate();
		}

		EnableNavigationObstacle();

		if (attackTarget != null) {
			var dir = (attackTarget.position - transform.position).normalized;
			characterMove.SetDirection(dir, false);
		}

		characterMove.StopMove();

		if (NavigationManager.IsEnable())
		{
			navigationUnit.Stop();
			navigationUnit.Wait();
			isAvoid = false;
		}

		if (isLargeEnemy) {
			gameObject.layer = layerMove;
		}
	}

	protected override void Attacking()
	{
		if( CheckDied() || CheckDamaged() || CheckParalyzing() || CheckIdle() || CheckSwoon() ) {
			return;
		}

		// Keeps requesting combo hits until comboStage reaches chainAttackNum; 0 disables
		// chaining.
		if ( chainAttackNum > 0 )
		{
			if ( status.comboStage < chainAttackNum )
			{
				arm.Combo();
			}
		}

		if (arm.IsAttackFinished())
		{
			if ( ( status._confusion && oldConfusionFlag == false ) || ( status._confusion == false && oldConfusionFlag && ConfusionPrepare() ) )
			{
				return;
			}

			// After the attack, a pending avoid or correction leads to Chasing; otherwise the
			// enemy goes back to Acting for its next decision.
			if (avoidFlag || syncPositionFlag)
			{
				ChangeState("Chasing", 0);
			}
			else
			{
				ChangeState("Acting", 0);
			}		
		}
	}

	protected virtual void DiedInit()
	{
		StateStartCommon();
		StopStepAsideTargetPosition();

		if (characterMove != null) {
			characterMove.StopRotate();
			characterMove.CancelKnockBack();
			characterMove.SetCharaRatate( false );
		}

		// Clears every condition, marks the enemy dead, and removes its line of sight, collider
		// list entries, notice object, obstacle, hit area and colliders so nothing can target or
		// hit it.
		status.CanselConditionAll();

		status.died = true;
		dropItem();

		if (LOS != null) {
			LOS.Inactivate();
			GameObject.Destroy(LosObject);
		}

		if (movecollist != null) {
			movecollist.Remove(characterController.GetComponent<Collider>());
		}

		if (loscollist != null) {
			loscollist.Remove(moveNoticeCollider);
		}

		if (moveNoticeObject)
		{
			GameObject.Destroy(moveNoticeObject);
		}

		if(navigationObstacle != null)
		{
			GameObject.Destroy(navigationObstacle);
		}

		RemoveHitArea();

		ChangeLayer();
		RemoveAllColliders();
		
		SendMessage( "SEPlayStr", "die");

		if (characterMove != null)
		{
			characterMove.StopMove();
		}

		if (NavigationManager.IsEnable() && navigationUnit != null)
		{
			navigationUnit.Stop();
			navigationUnit.Wait();
		}

		// 死亡した時のパッシブ処理
		if( monsterPassive != null )
		{
			monsterPassive.OnDied( this );
		}

		// Destruction comes 3 seconds after death, or 3.45 for a large enemy downed in stage 2 or
		// 3.
		float limit = 3.0f;

		if(isLargeEnemy){
			if(status.damageStage == 2 || status.damageStage == 3){
				delayedDown = true;
				diedTime = delayedDownTime;
				limit += delayedDownTime;
			}
		}
		effectPlayer.DiedEffect();

		StopCoroutine("SearchAttackTargetCoroutine");
		Invoke( "SelfDestroy", limit ); 
	}

	/// <summary>
	/// Counts down the delayed down animation for large enemies and plays it once.
	/// </summary>
	protected virtual void Died()
	{
		if(delayedDown){
			diedTime -= Time.deltaTime;
			if(diedTime < 0){
				charaAnimation.Down();
				delayedDown = false;
			}
		}
	}

	protected virtual void DamagedInit()
	{
		StateStartCommon();
		StopStepAsideTargetPosition();

		characterMove.StopRotate();
		characterMove.StopMove();

		if (NavigationManager.IsEnable())
		{
			navigationUnit.Stop();
			navigationUnit.Wait();
		}

		if (LOS) {
			LOS.Inactivate();
		}
		if (isLargeEnemy) {
			gameObject.layer = layerMove;
		}
	}

	/// <summary>
	/// Returns once the damage stage has cleared and the enemy is neither paralyzed nor swooned.
	/// </summary>
	protected virtual void Damaged()
	{
		if( CheckDied() || CheckParalyzing() || CheckSwoon()) {
			return;
		}

		if ( status.damageStage == 0 && !status._paralyze && !status._swoon )
		{
			if ( avoidFlag || syncPositionFlag )
			{
				ChangeState("Chasing", 0);
			}
			else
			{
				ChangeState("Walking", 0);
			}
		}
	}

	#endregion// state function

	//----------------------------------------------------


	//----------------------------------------------

	private void dropItem()
	{
	}

	/// <summary>
	/// Runs the AI selection only if a living player exists and the enemy isn't locked onto a
	/// dummy.
	/// </summary>
	public void SearchAttackTarget()
	{
		// ターゲット検索
		List< PlayerCtrl > playerList = PlayerCtrl.GetPlayerList().FindAll( c => c.status.died != true );

		// 生きたプレイヤーがいなかったら帰る
		if ( playerList == null || playerList.Count <= 0 )
		{
			return;
		}

		if ( !isTargetingDummy )
		{
			AIChoose();
		}

	}

	/// <summary>
	/// Registers this enemy as the user for the condition, filter and selector tables before
	/// querying the AI. On success it stores the action, sets the target and marks aiChoosed so
	/// Acting runs this action.
	/// </summary>
	private void AIChoose()
	{
		EnemyAI.Action retAction;
		ActorCtrl retTarget;

		// ----------------------
		ImplicitCondition.SetUserInfo( this );
		LogicConditionDDB.SetDDBUserInfo( this );
		TargetFilterDDB.SetDDBUserInfo( this );

		TargetSelector.instance.targetCondate = this;

		if ( ai != null && ai.getActionAndTarget(
			// out
			out retAction,
			out retTarget ) )
		{
			SetAction( retAction );
			SetAttackTarget( retTarget );
			aiChoosed = true;
		}
	}

	/// <summary>
	/// Candidate lists for target selection: living players on this floor, enemies on this floor
	/// (this one included), only this enemy, and floor enemies without this one.
	/// </summary>
	public virtual List<ActorCtrl> GetPlayerList() {
		List<ActorCtrl> retList = new List<ActorCtrl>();
		List<PlayerCtrl> plist = PlayerCtrl.GetPlayerList();

		foreach(PlayerCtrl pc in plist) {
			if(!pc.status.died && pc.onFloor == startFloorID) {
				retList.Add (pc);
			}
		}

		return retList;
	}

	public List<ActorCtrl> GetEnemyList() {
		List<ActorCtrl> retList = new List<ActorCtrl>();
		List<GameObject> list = TALDAREN.SingletonMonoBehaviour<EnemyManager>.instance.enemyList;

		foreach(GameObject go in list) {
			EnemyCtrl ec = go.GetComponent<EnemyCtrl>();

			if ( ec != null &&
				 ec.startFloorID == startFloorID ) {
				retList.Add ( ec );
			}
		}

		return retList;
	}

	public List<ActorCtrl> GetOwnerList() {
		List<ActorCtrl> retList = new List<ActorCtrl>();

		retList.Add(this);

		return retList;
	}

	public List<ActorCtrl> GetFellowWithoutOwnerList() {
		List<ActorCtrl> retList = new List<ActorCtrl>();
		List<GameObject> list = TALDAREN.SingletonMonoBehaviour<EnemyManager>.instance.enemyList;

		foreach(GameObject go in list) {
			EnemyCtrl ec = go.GetComponent<EnemyCtrl>();

			if ( ec != null &&
				 ec != this &&
				 ec.startFloorID == startFloorID ) {
				retList.Add ( ec );
			}
		}

		return retList;
	}

	/// <summary>
	/// The owner checks the destination directly; others send it to the owner with their player id.
	/// </summary>
	private void ConformDestination(Vector3 pos) {
		if ( photonView.isMine )
		{
			SetDestinationOwnerSide( pos, PhotonNetwork.player.ID );
		}
		else
		{
			RPCManager.RPC(photonView, "SetDestinationOwnerSide", photonView.owner, pos, PhotonNetwork.player.ID);
		}
	}

	/// <summary>
	/// Stopping by name first keeps only one search loop running.
	/// </summary>
	protected void RestartSearchAttackTargetCoroutine()
	{
		StopCoroutine("SearchAttackTargetCoroutine");
		StartCoroutine("SearchAttackTargetCoroutine");
	}

	protected IEnumerator SearchAttackTargetCoroutine()
	{
		// The first search runs one frame after the coroutine starts.
		yield return null;

		while(true) {
			SearchAttackTarget();

			if (attackTarget != null) {
				yield return new WaitForSeconds( UnityEngine.Random.Range(SearchInterval, SearchInterval+SearchIntervalRandamRange));
			} else {
				yield return new WaitForSeconds( 1.0f );
			}
		}
	}

	//ネットワーク化
	protected virtual void SetupInstantiationdata()
	{
		// Reads spawn data, registers the enemy on its floor and sets up floor geometry, random
		// stop timing and step direction. It loads status from master data, applies early damage
		// and creates line-of-sight and navigation helpers.
		if (photonView.instantiationData == null)
		{
			return;
		}

		if (photonView.instantiationData.Length >= 1)
		{
			monsterID = Convert.ToInt32( photonView.instantiationData.GetValue( (int)EnemyInstantiationDataIndex.MonsterId ) );

			// The owner unit id is read only when a monster id is present.
			if (monsterID != 0)
			{
				ownerUnitID = Convert.ToInt32(photonView.instantiationData.GetValue( (int)EnemyInstantiationDataIndex.OwnerUnitID ) );
			}
		}

		// --------

		int floorId = -1;
		// Bosses are always placed on floor 1; others look up their floor from their position,
		// which may give -1.
		if (!isBoss)
		{
			floorId = GameInfoBrisanix.instance.SearchFloorID( gameObject );
		}
		else
		{
			floorId = 1;
		}

		enemyFloorIndex = sceneCtrl.summoningManager.AddMonster( floorId, this );

		if (floorId != -1)
		{
			BattleFloorMap floorMap = sceneCtrl.floorMap;
			BattleFloorInfo fieldFloorInfo = floorMap.battleFloorInfo[floorId];
			floorCenter = fieldFloorInfo.obj.transform.position;
			// The usable area is a square around floorCenter, shrunk by the controller radius so
			// the body stays inside.
			floorMoveBoundary = AvoidanceManager.instance.floorSize*0.5f-characterController.radius;

			//停止パラメータからランダムで停止時間と停止時間インターバルをセットする
			rng.init(floorId*257+enemyFloorIndex);
			// The rng seed is floorId * 257 + enemyFloorIndex, so floor 2 index 3 gives 517 on
			// every client. getFloat3 lies in [-1, 1], so the stop time falls in average plus or
			// minus range.
			stopParam.time = stop_time_avg+stop_time_range*rng.getFloat3();
			stopParam.interval = stop_interval_avg+stop_interval_range*rng.getFloat3();

			//ステップ方向もランダムで決める
			stepAsideInfo.direction = rng.getFloat3()>=0.0f ? StepAsideDirection.CW : StepAsideDirection.CCW;

			// The step direction was just chosen from the same sequence: clockwise for a draw at
			// or above 0.
			startFloorID = floorId;
		}


		// Master stats are applied only for monsters in monsterMaster with enemy_category 1.
		if ( photonView.instantiationData.Length >= 1 && monsterID != 0 && Worker.WorkerMasterData.instance.monsterMaster.ContainsKey( monsterID ) && Worker.WorkerMasterData.instance.monsterMaster[ monsterID ].enemy_category == 1 )
		{
			MonsterMaster info = Worker.WorkerMasterData.instance.monsterMaster[ monsterID ];
			SetStatus( info, Convert.ToInt32(photonView.instantiationData.GetValue( (int)EnemyInstantiationDataIndex.Level ) ) );
			//ボス以外の場合はHPを上書きする
			if(!isBoss)
			{
				// Non-bosses take max HP from the optional spawn slot when present, which
				// overrides the scaled master value.
				if ( photonView.instantiationData.Length > (int)EnemyInstantiationDataIndex.MaxHp )
				{
					status._MaxHP = Convert.ToInt32(photonView.instantiationData.GetValue( (int)EnemyInstantiationDataIndex.MaxHp ) );
					status._HP = status._MaxHP;
				}
			}

			ai = EnemyAIMain.GrabJsonData( enemyAIJsonName );
		}

		// --------

		issetup = true;

		// Only non-bosses apply early damage here.
		if ( !isBoss )
		{
			isHpsetup = true;
			DamageMemory();
		}

		// Line of sight, navigation and colliders need startFloorID set above.
		SetupLOS();
		unitList = BattleSceneCtrl.instance.GetOrAddTargetableUnitList( startFloorID );
	}

	/// <summary>
	/// Subtracts damage taken before setup once, and never kills: HP 100 with 150 remembered
	/// becomes 1.
	/// </summary>
	protected virtual void DamageMemory()
	{
		if(damagedMemory > 0 && !status.died)
		{
			status._HP -= damagedMemory;
			damagedMemory = 0;
			if(status._HP <= 0)
			{
				status._HP = 1;
			}
		}
	}

	//ネットワーク化
	protected override void NetworkInit()
	{
		// Loads the model, limits attack areas to local effect, runs the passive's summon hook,
		// and hooks combo turning and caches attack colliders.
		ChangeModels();

		AttackArea[] attackAreas = GetComponentsInChildren<AttackArea>();
		foreach(AttackArea aa in attackAreas) {
			aa.affectOnlyLocal = true;
		}

		if( monsterPassive != null )
		{
			monsterPassive.OnSummonedFloor( this );
		}

		SetSwitchCombo();
		SetCacheAttackCollider();
	}

	//派生クラスで、モンスターごとでの処理が変わる可能性があるので virtual にしておく
	protected virtual void ChangeModels()
	{
		// The model name joins the base name and the two-digit level: base X at level 3 becomes
		// X_03_prefab, loaded from MonsterModels.
		EquipmentChanger2 ec = GetComponent<EquipmentChanger2>();

		if (ec != null) {
			ec.body.path = ModelPrefabFolderPath;
			ec.body.name = modelPrefabBaseName + "_" + status.level.ToString("00") + "_prefab";
			StartCoroutine( ec.SetupAsync() );
		}
	}

	/// <summary>
	/// Same naming for a given level, but loaded through SetupAsyncUI without a coroutine.
	/// </summary>
	public virtual void ChangeModels( int level )
	{
		EquipmentChanger2 ec = GetComponent<EquipmentChanger2>();

		if (ec != null) {
			ec.body.path = ModelPrefabFolderPath;
			ec.body.name = modelPrefabBaseName + "_" + level.ToString("00") + "_prefab";
			ec.SetupAsyncUI();
		}
	}
	
	/// <summary>
	/// Copies the level's base stats from master data, then adds up percentage bonuses from boss
	/// rewards, balance tables and the owning portal. Each sum is applied as a multiplier of 1 plus
	/// the sum, so max HP 1000 with bonuses totalling 0.2 becomes 1200.
	/// </summary>
	private void SetStatus( MonsterMaster info, int level)
	{
		CharacterStatus s = GetComponent<CharacterStatus>();

		attackRange = info.attack_range;
		defaultAttackRange = attackRange;

		monsterPassiveEffectiveValue = info.passive_skill_effective_value;

		// The passive is the first one registered for this portal and monster.
		if ( sceneCtrl.monsterPassivesEachPortal.ContainsKey( ownerUnitID ) )
		{
			if ( sceneCtrl.monsterPassivesEachPortal[ ownerUnitID ].ContainsKey( monsterID ) )
			{
				monsterPassive = sceneCtrl.monsterPassivesEachPortal[ ownerUnitID ][ monsterID ][ 0 ];
			}
		}


		// Level n uses element n - 1 of level_info.
		MonsterLevelInfo levelInfo = info.level_info[ level - 1 ];
		s.level = levelInfo.lv;
		s._MaxHP = levelInfo.hp;
		s._HP = s._MaxHP;
		s._Power = levelInfo.atk;
		s._defence = levelInfo.def;
		s.weaponAttribute = (EquipAttribute)levelInfo.attr;
		s.bodyAttribute = (EquipAttribute)levelInfo.attr;
		s.weaponAttributeValue = levelInfo.attribute_value;
		s.armorAttributeValue = levelInfo.attribute_value_def;
		s.criticalRate = levelInfo.critical_rate;
		s._evasionRate = levelInfo.evasion_rate;
		s._exp = levelInfo.exp;

		//状態異常用記録
		float[] tmpRate = new float[]
		{ 
			levelInfo.condition_confusion_give_rate,
			levelInfo.condition_paralyze_give_rate,
			levelInfo.condition_blind_give_rate,
			levelInfo.condition_poison_give_rate,
			levelInfo.condition_hateup_give_rate,
			levelInfo.condition_attackdown_give_rate,
			levelInfo.condition_defencedown_give_rate,
			levelInfo.condition_speeddown_give_rate,
			levelInfo.condition_skillbind_give_rate,
			levelInfo.condition_hiv_give_rate,
			levelInfo.condition_swoon_give_rate
		};
		// Copies as many rates as both arrays hold; extra entries on either side are left alone.
		for(int i = 0; i < s.conditionGiveRate.Length; i++)
		{
			if(i < tmpRate.Length)
			{
				s.conditionGiveRate[i] = tmpRate[i];
			}
		}

		float[] tmpTolRate = new float[]
		{ 
			levelInfo.condition_confusion_tolerance_rate,
			levelInfo.condition_paralyze_tolerance_rate,
			levelInfo.condition_blind_tolerance_rate,
			levelInfo.condition_poison_tolerance_rate,
			levelInfo.condition_hateup_tolerance_rate,
			levelInfo.condition_attackdown_tolerance_rate,
			levelInfo.condition_defencedown_tolerance_rate,
			levelInfo.condition_speeddown_tolerance_rate,
			levelInfo.condition_skillbind_tolerance_rate,
			levelInfo.condition_hiv_tolerance_rate,
			levelInfo.condition_swoon_tolerance_rate
		};
		for(int i = 0; i < s.conditionToleranceRate.Length; i++)
		{
			if(i < tmpTolRate.Length)
			{
				s.conditionToleranceRate[i] = tmpTolRate[i];
			}
		}

		// --------
		walkRange = levelInfo.spd;

		// 使用AI
		enemyAIJsonName = levelInfo.logic_pack_name != null && levelInfo.logic_pack_name != string.Empty ? levelInfo.logic_pack_name : "ミノタウロス_01";

		// Skills, combo rates, avoid and stop settings come from the level and monster records.
		// Stop averages and ranges are stored here and drawn per enemy in SetupInstantiationdata.
		monsterSkill1Id = levelInfo.skill_1_id;
		monsterSkill1Lv = levelInfo.skill_1_skill_lv;
		monsterSkill2Id = levelInfo.skill_2_id;
		monsterSkill2Lv = levelInfo.skill_2_skill_lv;
		chain1Rate = levelInfo.combo1_rate;
		chain2Rate = levelInfo.combo2_rate;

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

		hateCoolDownValue = info.hate_cool_down;

		s.plankton = info.atr_fly;
		s.bone = info.atr_bone;
		s.dragon = info.atr_dragon;
		s.fourLeg = info.atr_fourleg;
		s.twoLeg = info.atr_twoleg;

		float criticalDamageRate = 0.0f; // クリティカルダメージ

		float hp = 0.0f;
		float attack = 0.0f;
		float defence = 0.0f; // 防御

		float critical = 0.0f; // クリティカル率
		float evasion = 0.0f; // 回避率

		float weaponAttributeValue = 0.0f; // 武器属性値
		float bodyAttributeValue = 0.0f; // 防具属性値

		// Boss reward bonuses apply only to non-boss monsters.
		if ( !isBoss && s != null )
		{
			attack += sceneCtrl.GetBossBonusParameter(BonusParam.MonsterAttackUp) + sceneCtrl.GetBossBonusParameter(BonusParam.MonsterParamAllUp);
			defence += sceneCtrl.GetBossBonusParameter( BonusParam.MonsterDefenseUp ) + sceneCtrl.GetBossBonusParameter( BonusParam.MonsterParamAllUp );
			hp += sceneCtrl.GetBossBonusParameter( BonusParam.MonsterMaxHpUp ) + sceneCtrl.GetBossBonusParameter( BonusParam.MonsterParamAllUp );

			weaponAttributeValue += sceneCtrl.GetBossBonusParameter(BonusParam.MonsterAttributeAttack);
			bodyAttributeValue += sceneCtrl.GetBossBonusParameter(BonusParam.MonsterAttributeDefense);
			critical += sceneCtrl.GetBossBonusParameter(BonusParam.MonsterCriticalUp);

			float commonBonus = sceneCtrl.GetBossBonusParameter( BonusParam.StrengthenDefenceMonsters );
			attack += commonBonus;
			defence += commonBonus;
		}

		// --
		int basicId = sceneCtrl.GetBalanceCoefficientBasicId();
		if ( s != null && Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey( basicId ) )
		{
			BalanceCoefficientMaster waveEnemyFix = Worker.WorkerMasterData.instance.balanceCoefficientMaster[ basicId ];
			BalanceCoefficientMaster challangeEnemyFix;
			
			int challangeId = GameInfoBrisanix.instance.GetBalanceID();

			if ( Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey( challangeId ) )
			{
				challangeEnemyFix = Worker.WorkerMasterData.instance.balanceCoefficientMaster[ challangeId ];
			}
			else
			{
				challangeEnemyFix = new BalanceCoefficientMaster();
			}

			// The wave and challenge balance records are added together; a missing challenge id
			// uses an empty record.
			BalanceCoefficientMaster balance = waveEnemyFix + challangeEnemyFix;

			hp += balance.maxhp_monster;
			attack += balance.pow_monster;
			defence += balance.def_monster;
			critical += balance.critical_monster;
			evasion += balance.evasion_monster;
			weaponAttributeValue += balance.attack_attribute_monster;
			bodyAttributeValue += balance.guade_attribute_monster;
		}

		// --
		List< SummoningPortalCtrl > portals = sceneCtrl.summoningManager.GetSummoningPortals( startFloorID );

		// Only the first portal whose unit id matches contributes, including its extra power for
		// the weapon attribute.
		foreach ( SummoningPortalCtrl portal in portals )
		{
			if ( portal.GetUnitID() != ownerUnitID )
			{
				continue;
			}

			MonsterPassiveEffect effect = portal.monsterPassiveEffect;

			evasion += effect.eternalEvasion;
			critical += effect.eternalCritical;

			criticalDamageRate += effect.eternalCriticalDamage;

			defence += effect.eternalDefence;
			attack += effect.eternalPower;
			hp += effect.eternalMaxHp;

			if ( s.weaponAttribute == EquipAttribute.Forest )
			{
				attack += effect.eternalForestPower;
			}
			if ( s.weaponAttribute == EquipAttribute.Fire )
			{
				attack += effect.eternalFirePower;
			}
			if ( s.weaponAttribute == EquipAttribute.Water )
			{
				attack += effect.eternalWaterPower;
			}
			if ( s.weaponAttribute == EquipAttribute.Light )
			{
				attack += effect.eternalLightPower;
			}
			if ( s.weaponAttribute == EquipAttribute.Dark )
			{
				attack += effect.eternalDarkPower;
			}

			break;
		}

		// --

		s._MaxHP = (s._MaxHP * ( hp + 1.0f ) ).ToInt();
		// Power and defence scale like HP. Critical, critical damage and evasion bonuses are added
		// directly rather than multiplied.
		s._Power = (s._Power * ( attack + 1.0f ) ).ToInt();
		s._defence = (s._defence * ( defence + 1.0f ) ).ToInt();

		s.criticalRate = s.criticalRate + critical;
		s._criticalDamageRate = s._criticalDamageRate + criticalDamageRate;
		s._evasionRate = s._evasionRate + evasion;

		s.weaponAttributeValue = ( s.weaponAttributeValue * ( weaponAttributeValue + 1.0f ) ).ToInt() ;
		s.armorAttributeValue = ( s.armorAttributeValue * ( bodyAttributeValue + 1.0f ) ).ToInt();

		// HP is refilled to the scaled maximum.
		s._HP = s._MaxHP;

		// These monster ids fix their first target; the next one holds HP at 1 in DamageBothSide.
		if ( monsterID == 1002 || monsterID == 1009 )
		{
			targetImmutable = true;
		}

		if ( monsterID == 1011 )
		{
			endure = true;
		}
	}

	/// <summary>
	/// Flips the target effect when it exists. Otherwise the first request waits in a coroutine
	/// until the effect is ready, and a second request before then cancels the first, so two early
	/// toggles cancel out.
	/// </summary>
	private void ToggleTargetEffect()
	{
		if ( effectInstance != null && effectOnOff != null )
		{
			if ( delayedToggleTargetEffect != null )
			{
				StopCoroutine( delayedToggleTargetEffect );
				delayedToggleTargetEffect = null;
			}
			if ( effectSwitch == true )
			{
				effectSwitch = false;
			}
			else
			{
				effectSwitch = true;
			}
		}
		else if ( delayedToggleTargetEffect != null )
		{
			StopCoroutine( delayedToggleTargetEffect );
			delayedToggleTargetEffect = null;
		}
		else
		{
			delayedToggleTargetEffect = DelayedToggleTargetEffect();
			StartCoroutine( delayedToggleTargetEffect );
		}
	}
	private IEnumerator delayedToggleTargetEffect = null;
	private IEnumerator DelayedToggleTargetEffect()
	{
		while ( !targetEffectReady )
		{
			yield return null;
		}
		ToggleTargetEffect();
	}

	public void SetAttackRange( float range )
	{
		attackRange = range;
		defaultAttackRange = range;
	}

	/// <summary>
	/// Returns false, stopping navigation, when the target actor is missing, dead, or on another
	/// floor.
	/// </summary>
	public bool CheckTargetFloor()
	{
		if (attackTargetActor == null || attackTargetActor.GetFloorID() != startFloorID || attackTargetStatus == null || attackTargetStatus.died)
		{
			if (NavigationManager.IsEnable())
			{
				navigationUnit.Stop();
				navigationUnit.Wait();
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Points navigation at the target unless an avoid move is active.
	/// </summary>
	public void UpdateTarget()
	{
		if (!NavigationManager.IsEnable() || navigationUnit == null)
		{
			return;
		}
		if (!isAvoid && attackTarget!=null)
		{
			navigationUnit.SetTarget(attackTarget);
		}
	}

	public void SetTargetPosition(Vector3 position)
	{
		if (!NavigationManager.IsEnable() || navigationUnit == null)
		{
			return;
		}
		navigationUnit.SetTargetPosition(position);
	}

	/// <summary>
	/// Lets the base reject the sync first. Corrections over 15 units return true; closer ones
	/// return false and are queued as a walk to the position through syncPositionFlag.
	/// </summary>
	protected override bool CheckSyncPosition(Vector3 position, Quaternion rotation, float distance)
	{
		if ( !base.CheckSyncPosition( position, rotation, distance ) )
		{
			return false;
		}

		if (distance > 15.0f)
		{
			return true;
		}

		syncPositionFlag = true;
		syncPositionTarget = position;

		return false;
	}

	private void OnSwitchCombo() {
		if (attackTarget != null) {
			arm.TurnTowardTarget(false);
		}
	}

	/// <summary>
	/// Subscribes OnSwitchCombo so the enemy turns to its target between combo hits.
	/// </summary>
	protected void SetSwitchCombo() {
		if (arm != null) {
			arm.onSwitchCombo += OnSwitchCombo;
		}
	}

	//----------------------------------
	//回避・ステップ
	public EnemyCtrl.AvoidParam avoidParam;

	/// <summary>
	/// The interval and its reciprocal are kept together so timer updates can multiply instead of
	/// divide.
	/// </summary>
	protected double _avoidInterval;
	protected double _avoidIntervalReciprocal;

	public void SetAvoidInterval(double interval)
	{
		_avoidInterval = interval;
		_avoidIntervalReciprocal = 1.0 / interval;

		UpdateAvoidIntervalTimer();
	}

	//スタック状況把握用
	protected Vector3? stuckPosition;
	/// <summary>
	/// stuckPosition is null until CheckStuckCondition takes its first sample.
	/// </summary>
	protected float stuckStartTime;
	protected float stuckTime;
	protected double _stuckInterval;
	protected double _stuckIntervalReciprocal;

	/// <summary>
	/// Copied from PhotonNetwork.time in Start and in each Update; the avoid, stuck and stop timers
	/// round it to their interval grids.
	/// </summary>
	protected double updateTime;
	protected double avoidNextTime;
	protected double stuckNextTime;

	/// <summary>
	/// Step-aside candidates tried by FindStepAsidePosition, with their ray results.
	/// </summary>
	protected List<TargetInfo> targetList;

	//停止用
	public StopParam stopParam;
	/// <summary>
	/// Per-monster stop averages and ranges from master data; SetupInstantiationdata draws
	/// stopParam values from them.
	/// </summary>
	protected float stop_time_avg;
	protected float stop_time_range;
	protected float stop_interval_avg;
	protected float stop_interval_range;
	protected double stopNextTime;
	protected float _stopTime;
	protected double _stopInterval;
	protected double _stopIntervalReciprocal;

	/// <summary>
	/// Seeded per enemy so draws are identical on every client.
	/// </summary>
	protected RNG rng;

	protected void SetStuckInterval(double interval)
	{
		_stuckInterval = interval;
		_stuckIntervalReciprocal = 1.0 / interval;

		UpdateStuckTimer();
	}

	/// <summary>
	/// Avoid when a request is pending, or when this side controls the target, the interval has
	/// elapsed and the target is closer than startRange.
	/// </summary>
	private bool IsAvoidCondition()
	{
		return avoidParam.enable &&
			AvoidanceManager.instance != null &&
			(avoidFlag || (AttackTargetIsMine() && IsElapsedAvoidInterval() && Vector3.Distance(attackTarget.position, transform.position) < avoidParam.startRange));
	}

	/// <summary>
	/// A pending request runs now. Otherwise a new one around the target's position is sent to
	/// everyone and applied locally, which sets avoidFlag for the next Chasing frame.
	/// </summary>
	protected void Avoid()
	{
		if (avoidFlag)
		{
			StartAvoid();
		}
		else
		{
			SetAdjustPositionTargetSide(attackTarget.position, (float)updateTime, true);
		}
		isAdjust = false;
	}

	protected void Adjust()
	{
		if (syncPositionFlag)
		{
			StartAdjust();
		}
	}

	/// <summary>
	/// Heads for the target. The avoid, stuck and stop timers restart so none fires right after the
	/// chase begins.
	/// </summary>
	protected void Chase()
	{
		characterMove.SetDestination(NavigationManager.IsEnable() ? transform.position : attackTarget.position);

		if (CheckTargetFloor())
		{
			UpdateTarget();
		}

		isAvoid = false;
		isAdjust = false;

		UpdateAvoidIntervalTimer();
		InitStuckCondition();
		UpdateStopTimer();

		characterMove.ResumeMove();
	}

	/// <summary>
	/// Tries points on an arc around the target at curveRadius, starting from dir turned by
	/// firstAngle and stepping by stepAngle. Points outside the floor square or overlapping the
	/// layer mask are skipped. The first free point wins, or with checkRay the first one with a
	/// clear line to the target. It pauses a frame every yieldCount blocked rays and reports false
	/// after all steps.
	/// </summary>
	protected IEnumerator FindStepAsidePosition(Collider[] cols, Vector3 targetPosition, Vector3 dir, float curveRadius, float stepAngle, float firstAngle, int stepCount, float characterRadius, int layerMask, bool checkRay, int yieldCount, Action<bool, Vector3> action)
	{
		// Positions are worked out relative to floorCenter so the floor bounds check is a simple
		// per-axis compare.
		Vector3 toTarget = targetPosition-floorCenter;
		float angle = firstAngle;
		Vector3 position = Vector3.zero;

		int count = yieldCount;

		for (int i=0; i<stepCount; i++, angle+=stepAngle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);
			Vector3 v = q*dir;
			Vector3 t = toTarget+v*curveRadius;

			if (Mathf.Abs(t.x)>floorMoveBoundary || Mathf.Abs(t.z)>floorMoveBoundary)
			{
				continue;
			}
			position = floorCenter+t;

			if (Physics.CheckSphere(position, characterRadius, layerMask))
			{
				continue;
			}

			if (!checkRay)
			{
				action(true, position);
				yield break;
			}

			RaycastHit hit;

			// A missing line-of-sight target or no target colliders also accepts the point.
			if (!checkRay || cols.Length==0 || LOS.targetTransform==null || LineOfSightManager.instance.CheckRay(LOS, cols, position, out hit))
			{
				targetList.Add(new TargetInfo {ishit = false, target = position});

				action(true, position);
				yield break;
			}

			targetList.Add(new TargetInfo {ishit = true, target = position, hit = hit});

			// Pausing every few ray checks spreads the search over several frames.
			if (--count<=0)
			{
				count = yieldCount;
				yield return null;
			}
		}

		action(false, Vector3.zero);
	}

	/// <summary>
	/// Searches a half circle around the target for a spot with a clear line of sight. It tries the
	/// current direction first; if that fails it flips direction and searches the other way, then
	/// reports through action.
	/// </summary>
	protected IEnumerator StepAsideTargetPosition(float stepRange, bool checkRay, Action<bool, Vector3> action)
	{
		targetList = new List<TargetInfo>();

		// Candidates must not overlap the Default, KeepOutArea, Obstacle or LineOfSight layers.
		int layermask = 1<<LayerMask.NameToLayer("Default") |
			1<<LayerMask.NameToLayer("KeepOutArea") |
			1<<LayerMask.NameToLayer("Obstacle") |
			1<<LayerMask.NameToLayer("LineOfSight");
		float colliderRadius = characterController.radius;

		Collider[] cols = LineOfSightManager.instance.GetColliders(LOS.targetTransform);

		if (cols==null)
		{
			action(false, Vector3.zero);
			yield break;
		}

		Vector3 targetPosition = stepAsideInfo.target;
		Vector3 position = stepAsideInfo.position;
		// The radius is the attack range minus a small margin, but at least 1.
		float curveRadius = Mathf.Max(1.0f, stepAsideInfo.range-0.0125f);
		float range = curveRadius;
		float semiCircleRange = range*Mathf.PI;
		// The angle step matches an arc length of stepRange: with radius 3 and step 0.5 it is
		// about 9.55 degrees, and ceil(3 * pi / 0.5) = 19 steps cover the half circle.
		float stepAngle = stepRange/range*180.0f/Mathf.PI;

		stepAngle = stepAsideInfo.direction==StepAsideDirection.CW ? stepAngle : -stepAngle;

		int stepCount = Mathf.CeilToInt(semiCircleRange/stepRange);

		targetPosition.y = 0.0f;
		position.y = 0.0f;

		bool firstResult = false;

		// dir is stepAsideInfo.targetTo, pointing from the target to the enemy, so angle 0 is the
		// enemy's current side.
		yield return StartCoroutine(FindStepAsidePosition(cols, targetPosition, stepAsideInfo.targetTo, range, stepAngle, 0.0f, stepCount, colliderRadius, layermask, checkRay, 4, (bool result, Vector3 t) => {firstResult=result;position=t;}));

		if (!firstResult)
		{
			// The second pass flips the stored direction and starts one step to the other side, so
			// angle 0 is not tried twice.
			StepTurn();
			yield return StartCoroutine(FindStepAsidePosition(cols, targetPosition, stepAsideInfo.targetTo, range, -stepAngle, -stepAngle, stepCount, colliderRadius, layermask, checkRay, 4, (bool result, Vector3 t) => {firstResult=result;position=t;}));

			if (!firstResult)
			{
				action(false, Vector3.zero);
				yield break;
			}
		}

		// The found point is put back at the enemy's height, and the notice object marks it.
		position.y = transform.position.y;

		if (checkRay && moveNoticeObject != null)
		{
			moveNoticeObject.transform.position = position;
		}

		InitStuckCondition();
		action(true, position);
	}

	protected void StepTurn()
	{
		stepAsideInfo.direction = stepAsideInfo.direction==StepAsideDirection.CW ? StepAsideDirection.CCW : StepAsideDirection.CW;
	}

	/// <summary>
	/// Re-syncs the interval if avoidParam was changed at runtime.
	/// </summary>
	private bool IsElapsedAvoidInterval()
	{
		if (avoidParam.avoidInterval != _avoidInterval)
		{
			SetAvoidInterval(avoidParam.avoidInterval);
		}
		return updateTime>avoidNextTime;
	}

	/// <summary>
	/// Schedules the next check at the next multiple of the interval: updateTime 23.4 with interval
	/// 10 gives 30.
	/// </summary>
	private void UpdateAvoidIntervalTimer()
	{
		avoidNextTime = (((long)(updateTime*_avoidIntervalReciprocal))+1)*_avoidInterval;
	}

	private void InitStuckCondition()
	{
		stuckTime = 0.0f;
		stuckPosition = null;
		stuckStartTime = Time.time;
	}

	/// <summary>
	/// Checks only on this side's own target, when the interval has elapsed and movement isn't
	/// suspended. It counts as stuck when movement since the last sample is under stuckRange times
	/// the elapsed time; otherwise it takes a new sample.
	/// </summary>
	protected bool CheckStuckCondition()
	{
		if (AvoidanceManager.instance==null || !IsElpsedStuckInterval() || !AttackTargetIsMine())
		{
			return false;
		}

		if (characterMove.IsSuspended())
		{
			return false;
		}

		float t = Time.time-stuckStartTime;
		float d= stuckPosition==null ? 0.0f : Vector3.Distance(stuckPosition.Value, transform.position);

		if (stuckPosition!=null && d<stuckRange*t)
		{
			stuckTime = t;

			return true;
		}

		stuckTime = 0.0f;
		stuckPosition = transform.position;
		stuckStartTime = Time.time;

		return false;
	}

	protected bool IsElpsedStuckInterval()
	{
		if (avoidParam.stuckInterval != _stuckInterval)
		{
			SetStuckInterval(avoidParam.stuckInterval);
		}
		return updateTime>stuckNextTime;
	}

	protected void UpdateStuckTimer()
	{
		stuckNextTime = (((long)(updateTime*_stuckIntervalReciprocal))+1)*_stuckInterval;
	}

	/// <summary>
	/// One cycle is the stop time plus the interval: time 1 and interval 0.5 give a 1.5-second
	/// period, and Stop waits 1 second of it.
	/// </summary>
	protected void SetStopInterval(float time, float interval)
	{
		_stopTime = time;
		_stopInterval = interval+time;
		_stopIntervalReciprocal = 1.0 / _stopInterval;

		UpdateStopTimer();
	}

	/// <summary>
	/// Rebuilds the period when stopParam changes at runtime.
	/// </summary>
	protected bool IsElapsedStopInterval()
	{
		if (stopParam.time != _stopTime || stopParam.time+stopParam.interval != _stopInterval)
		{
			SetStopInterval(stopParam.time, stopParam.interval);
		}
		return updateTime>stopNextTime;
	}

	/// <summary>
	/// Stops only when enabled with a positive stop time, not during an avoid move unless
	/// stopInAvoid is set, and once the period has elapsed.
	/// </summary>
	protected bool IsStopCondition()
	{
		return stopParam.enable && _stopTime > 0.0f && (stopParam.stopInAvoid || !isAvoid) && IsElapsedStopInterval();
	}

	protected void UpdateStopTimer()
	{
		stopNextTime = (((long)(updateTime*_stopIntervalReciprocal))+1)*_stopInterval;
	}

	/// <summary>
	/// Holds navigation for the stop time and schedules the next stop.
	/// </summary>
	protected void Stop()
	{
		if (!NavigationManager.IsEnable() || navigationUnit == null)
		{
			return;
		}
		navigationUnit.Wait(_stopTime);
		UpdateStopTimer();
	}

	protected float RouteDistance()
	{
		return navigationUnit.RouteDistance(transform.position);
	}

	protected Vector3 MovebackRoute(float distance)
	{
		return navigationUnit.MovebackRoute(transform.position, distance);
	}

	protected bool IsPathFinding()
	{
		return navigationUnit.currentRequest!=null;
	}

	protected bool IsPathFounded()
	{
		return navigationUnit.currentPath!=null;
	}

	protected IEnumerable EnumPath(float startDistance)
	{
		return navigationUnit.EnumPath(transform.position, startDistance);
	}

	/// <summary>
	/// Yields the navigation path up to maxDistance; minDistance is not used.
	/// </summary>
	protected IEnumerable EnumPosition(float minDistance, float maxDistance)
	{
		foreach (var v in navigationUnit.EnumPath(transform.position, maxDistance))
		{
			yield return v;
		}
	}

	//---------------------------------------------
	[Serializable]
	public class AvoidParam
	{
		/// <summary>
		/// Avoid settings come from master data in SetStatus. The magnification fields apply only
		/// with overwriteAttackRange, where ChasingInit derives distances from the attack range.
		/// </summary>
		public bool overwriteAttackRange;
		public bool enable = true;
		public float startRange = 1.5f;
		public float minDistance = 3.0f;
		public float maxDistance = 4.0f;
		public double avoidInterval = 10.0;
		public float attackRangeMagnification = 0.5f;
		public float attackDistanceMinimumMagnification = 0.9f;
		public float attackDistanceMaximumMagnification = 1.1f;
		public double stuckInterval = 0.25;
	}

	/// <summary>
	/// One step-aside candidate: its position and whether a ray check hit something, with the hit.
	/// </summary>
	protected class TargetInfo
	{
		public bool ishit;
		public Vector3 target;
		public RaycastHit hit;
	}

	/// <summary>
	/// Walk speed is raised by 1.25 during correction moves so the enemy catches up with its synced
	/// position.
	/// </summary>
	protected override void AffectByCondition()
	{
		base.AffectByCondition();

		//位置調整中は歩行速度を上げる
		if ((characterMove.walkSpeed > 0.0f) && isAdjust)
			characterMove.ChangeWalkSpeed(1.25f);
	}

	//---------------------------------------------
	[Serializable]
	public class StopParam
	{
		/// <summary>
		/// time is the pause length and interval the moving time between pauses.
		/// </summary>
		public bool stopInAvoid;
		public bool rotateInStop;
		public bool enable = true;
		public float interval = 0.5f;
		public float time = 1.0f;
	}

	//ステップ状態用情報構造体
	protected struct StepAsideInfo
	{
		/// <summary>
		/// Step-aside input and result: start position, target, direction from target to enemy,
		/// range, turning direction and chosen target.
		/// </summary>
		public bool setting;
		public Vector3 position;
		public Vector3 target;
		public Vector3 targetTo;
		public StepAsideDirection direction;
		public float range;
		public Vector3 stepAsideTarget;
	}

	/// <summary>
	/// Turning direction for step-aside searches; StepTurn swaps it when one side is blocked.
	/// </summary>
	public enum StepAsideDirection : byte
	{
		CW = 0,
		CCW,
	}

	/// <summary>
	/// Disables the hit area's collider and component so a dead enemy can't be hit.
	/// </summary>
	protected void RemoveHitArea() {
		HitArea ha = GetComponentInChildren<HitArea>();

		if (ha != null) {
			Collider c = ha.GetComponent<Collider>();
			c.enabled = false;
			ha.enabled = false;
		}
	}

	public void SetIdle( bool idle )
	{
		idling = idle;
	}

	//-----------------------------------------------------
	protected void SetupLOS()
	{
		// Starts navigation registration, creates this enemy's line-of-sight object turned off,
		// and registers its colliders in the floor's dynamic collider lists by layer.
		if (NavigationManager.instance)
		{
			StartCoroutine(AddNavigationComponent());
		}

		LOS = LineOfSightManager.AddLineOfSight(this.transform, 32f, 0.5f, startFloorID);
		LosObject = LOS.gameObject;
		LOS.Inactivate();

		coldic = BattleSceneCtrl.instance.GetOrAddColliderDictionary( startFloorID );
		movecollist = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(coldic, gameObject.layer);
		if (movecollist!=null)
		{
			movecollist.Add(characterController.GetComponent<Collider>());
		}

		// The notice object is a child sphere with the controller's radius, moved with the enemy
		// or to a step-aside target; DiedInit removes its collider and destroys it.
		GameObject go = AssetsManager.instance.LoadResourceFromCache( "AI/NavigationNotice" ) as GameObject;
		moveNoticeObject = GameObject.Instantiate(go, transform.position, transform.rotation);
		moveNoticeObject.transform.parent = this.gameObject.transform;
		moveNoticeCollider = moveNoticeObject.GetComponent<SphereCollider>();
		moveNoticeCollider.radius = characterController.radius;
		loscollist = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(coldic, moveNoticeObject.layer);
		loscollist.Add(moveNoticeCollider);

		// Cached floor colliders: Default for line-of-sight checks and Ground for Walking's
		// destination rays.
		losColInfo = BattleSceneCtrl.instance.GetFloorColliderInfo(coldic, 1 << LayerMask.NameToLayer("Default"));
		groundColInfo = BattleSceneCtrl.instance.GetFloorColliderInfo(coldic, 1 << LayerMask.NameToLayer("Ground"));
	}

	//------------------------------------------------------
	protected void SetCacheAttackCollider() {
		// Collects every child collider on the EnemyAttack layer for ConfuseSettings.
		List< Collider > retList = new List< Collider >();

		Collider[] colliders = GetComponentsInChildren< Collider >();

		foreach ( Collider c in colliders ) {
			if(c!=null && c.gameObject.layer == LayerMask.NameToLayer("EnemyAttack")) {
				retList.Add( c );
			}
		}

		attackAreaColliders = retList.ToArray ();
	}

	/// <summary>
	/// Creates the status icon, hooks its damage UI into status, and updates the icon's position
	/// only while it is on screen. Its text is hidden and the life meter starts.
	/// </summary>
	protected virtual void SetupIcon() {
		if ( statusIconRoot != null ) {
			statusIcon = CanvasManager.instance.CreateStatusIcon( statusIconRoot, status, characterName, CanvasManager.IconType.Enemy );

			if ( statusIcon != null ) {
				statusIconCtrl = statusIcon.GetComponent<StatusIconCtrl>();
				if ( statusIconCtrl != null ) {
					statusIconCtrl.SetUpRate( statusIconUpRate );
					if(isBoss)
					{
						statusIconCtrl.SetAddFontRebuild(true);
					}
				}
				damageUI = statusIcon.GetComponent<DamageUI>();
				status.damageUI = damageUI;
				checkViewStatusInfo = BattleSceneCtrl.instance.AddCheckViewScreenObject( statusIconRoot, statusIcon, (info, enable ) => {
						if ( enable ) {
							statusIconCtrl.UpdatePos();
						}
					});
			}
		}

		// --------

		if ( statusIcon != null )
		{
			Text text = statusIcon.GetComponentInChildren<Text>();
			if ( text != null ) text.enabled = false;

			StartLifeMeterIcon();
		}
	}
	/// <summary>
	/// Only in raid battles; otherwise the call does nothing.
	/// </summary>
	internal void RaidKillClientSide() {
		if(GameInfoBrisanix.instance.isRaid) {
			KillClientSideNoData();
		}
	}

	// 幻影士 幻影陣のエフェクト開始
	public void StartGlowSymbolEffect()
	{
		// Turning on or off twice does nothing; the scale follows actorSize each time it turns on.
		if ( glowSymbolEnable == false )
		{
			glowSymbolEffect.On();
			glowSymbolScaler.SetScale( status.actorSize );
		}
		glowSymbolEnable = true;
	}

	// 幻影士 幻影陣のエフェクト終了
	public void StopGlowSymbolEffect()
	{
		if ( glowSymbolEnable  == true )
		{
			glowSymbolEffect.Off();
		}
		glowSymbolEnable = false;
	}

	//感染させるインデックスを作る
	private int[] InfectIndexArray(List<EnemyCtrl> enemyList)
	{
		// Stores indices into enemyList, not enemies, so later lookups use the same list.
		List<int> retList = new List<int>();
		for(int i = 0; i < enemyList.Count; i++)
		{
			if(enemyList[i] != null && enemyList[i] != this)
			{
				retList.Add(i);
			}
		}
		return retList.ToArray();
	}

	//感染させるインデックスをシャッフルする
	private int[] InfectShuffle(int[] indexArray)
	{
		// Shuffles the array in place from the end, swapping each slot with a random one at or
		// before it, and returns the same array.
		System.Random random = new System.Random();
		int length = indexArray.Length;
		while (length > 1)
		{
			length--;
			int random_i = random.Next(length + 1);
			int value = indexArray[random_i];
			indexArray[random_i] = indexArray[length];
			indexArray[length] = value;
		}
		return indexArray;
	}

	//-----------------------------------------
	public class RNG
	{
		/// <summary>
		/// Small deterministic generator on four 32-bit words: the same seed gives the same
		/// sequence on every client. Arithmetic wraps as unsigned integers.
		/// </summary>
		uint x;
		uint y;
		uint z;
		uint w;

		/// <summary>
		/// Copies the state so the new generator continues the same sequence independently.
		/// </summary>
		public RNG(RNG copy)
		{
			this.x = copy.x;
			this.y = copy.y;
			this.z = copy.z;
			this.w = copy.w;
		}

		public RNG(int seed)
		{
			init(seed);
		}

		/// <summary>
		/// Derives all four words from the seed in a chain, so nearby seeds still give different
		/// states.
		/// </summary>
		public void init(int seed)
		{
			x = (uint)(123456789*seed+123456789);
			y = 362436069 * x+362436069;
			z = 521288629 * y+521288629;
			w = 88675123 * z+88675123;
		}

		/// <summary>
		/// Each call shifts the words along and mixes the oldest into the newest with shifts and
		/// xors, returning the new word.
		/// </summary>
		public uint value()
		{
			uint t = x ^ (x << 1);
			x = y;
			y = z;
			z = w;
			return w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
		}

		/// <summary>
		/// getFloat1 maps a draw to [0, 1]; getFloat2 divides by one less.
		/// </summary>
		public float getFloat1()
		{
			uint value = this.value();
			return (float)value / 0xffffffff;
		}

		public float getFloat2()
		{
			uint value = this.value();
			return (float)value / 0xfffffffe;
		}

		/// <summary>
		/// Maps getFloat2 to about [-1, 1], as used for the stop offsets and step direction.
		/// </summary>
		public float getFloat3()
		{
			return this.getFloat2()*2.0f-1.0f;
		}
	}

	/// <summary>
	/// Virtual so derived enemies can report different HP values for the finish blow check.
	/// </summary>
	protected virtual void GetFinishBlowInfo( out int hp, out int maxHP )
	{
		hp = status._HP;
		maxHP = status._MaxHP;
	}
}
