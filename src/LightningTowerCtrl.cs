/*
 * Enemy tower that repeats a three-state cycle. Waiting counts up the interval, Ready shows a
 * warning circle sized to the attack range for 3 seconds, and Injecting strikes the local player
 * once if they come within range during 2 seconds. The switch to Injecting is broadcast to all
 * clients by RPC, while each client checks only its own player. Pooled effects are tracked in
 * three fields, and EffectReset releases them before each new state's effects and on destroy.
 */
using System;
using static CommonDefine;
using UnityEngine;

public class LightningTowerCtrl : EnemyUnitCtrl
{
	private float stateTime;

	[SerializeField]
	private float intervalTime;

	private float readyTime;

	private float injectionTime;

	public int damage;

	public float paralyzeTime;

	private float injectionRange;

	public GameObject readyParticle;

	public EffectCacheElement instanceReadyParticle;

	public GameObject effectTargetCircle;

	[HideInInspector]
	public static GameObject instanceEffectTargetCircle;

	private EffectLoopOnOff targetCircleEffectSwitch;

	public GameObject injectionParticle;

	private EffectLoopOnOff injectionEffectSwitch;

	/// <summary>
	/// Random extra delay from GetRandomRange(0, 2), added only to the first interval; Waiting
	/// zeroes it after use.
	/// </summary>
	private float firstTimeWait;

	private AttackInfo attackInfo;

	private AttackInfo nonParalyzeAttackInfo;

	/// <summary>
	/// Set once the current injection has damaged the local player, limiting it to one hit per
	/// injection; cleared when the cycle returns to Waiting.
	/// </summary>
	private bool hit;

	private bool lightingEnabled;

	private PlayerCtrl myPlayerCtrl;

	/// <summary>
	/// Handle of the looping sound; -1 means none has been started.
	/// </summary>
	private int seHandle = -1;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EffectReset();
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
	}

	protected override void Setup(UnitArguments args)
	{
		base.Setup(args);
		readyTime = 3f;
		injectionTime = 2f;
		intervalTime = unitProperty.interval_time;
		injectionRange = unitProperty.max_atk_range;
		damage = Convert.ToInt32(unitProperty.mt_damage);
		paralyzeTime = unitProperty.mt_paralysis_time;
		firstTimeWait = GetRandomRange(0f, 2f);
		attackInfo = new AttackInfo();
		// Paralysis goes into the first empty condition slot; if no slot is None, the attack
		// carries no paralysis.
		for (int i = 0; i < attackInfo.conditions.Length; i++)
		{
			if (attackInfo.conditions[i] == Condition.None)
			{
				attackInfo.conditions[i] = Condition.Paralyze;
				break;
			}
		}
		attackInfo.time = paralyzeTime;
		attackInfo.attacker = base.transform;
		attackInfo.attackerStatus = status;
		attackInfo.myPhotonView = photonView;
		attackInfo.knockBackType = 1;
		attackInfo.hitConditionRate = 1f;
		// Variant used when lightingEnabled is false; its condition hit rate is 0.
		nonParalyzeAttackInfo = new AttackInfo();
		nonParalyzeAttackInfo.attacker = base.transform;
		nonParalyzeAttackInfo.attackerStatus = status;
		nonParalyzeAttackInfo.myPhotonView = photonView;
		nonParalyzeAttackInfo.hitConditionRate = 0f;
		attackInfo.knockBackType = 1;
		status._Power = damage;
		int balanceCoefficientBasicId = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		// Without a status or a basic balance entry, power stays at the raw damage.
		if (!(status != null) || !Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(balanceCoefficientBasicId))
		{
			return;
		}
		BalanceCoefficientMaster balanceCoefficientMaster = Worker.WorkerMasterData.instance.balanceCoefficientMaster[balanceCoefficientBasicId];
		BalanceCoefficientMaster balanceCoefficientMaster2;
		int balanceID = GameInfoBrisanix.instance.GetBalanceID();
		if (Worker.WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(balanceID))
		{
			balanceCoefficientMaster2 = Worker.WorkerMasterData.instance.balanceCoefficientMaster[balanceID];
		}
		else
		{
			balanceCoefficientMaster2 = new BalanceCoefficientMaster();
		}
		// Power is scaled by one plus the summed defence-building coefficient of the basic and
		// current balance entries, and a missing current entry contributes an empty master. For
		// example, 100 damage with a summed coefficient of 0.5 gives 150.
		BalanceCoefficientMaster balanceCoefficientMaster3 = balanceCoefficientMaster + balanceCoefficientMaster2;
		status._Power = (status._Power * (balanceCoefficientMaster3.pow_defence_building + 1f)).ToInt();
	}

	/// <summary>
	/// Returns each pooled effect to the container and clears its field, so a second call in a row
	/// does nothing.
	/// </summary>
	private void EffectReset()
	{
		if (targetCircleEffectSwitch != null)
		{
			targetCircleEffectSwitch.Off();
			sceneCtrl.effectContainer.ReleaseElement(targetCircleEffectSwitch.gameObject);
			targetCircleEffectSwitch = null;
		}
		if (instanceReadyParticle != null)
		{
			sceneCtrl.effectContainer.ReleaseElement(instanceReadyParticle.gameObject);
			instanceReadyParticle = null;
		}
		if (injectionEffectSwitch != null)
		{
			injectionEffectSwitch.Off();
			sceneCtrl.effectContainer.ReleaseElement(injectionEffectSwitch.gameObject);
			injectionEffectSwitch = null;
		}
	}

	/// <summary>
	/// Broadcast by Ready to every client; the state check keeps a repeated call from restarting an
	/// injection already under way.
	/// </summary>
	[PunRPC]
	public void MTReadyStateClientSide()
	{
		if (!(state == "Injecting"))
		{
			ChangeState("Injecting");
		}
	}

	private void WaitingInit()
	{
		stateTime = 0f;
	}

	/// <summary>
	/// The first cycle waits intervalTime plus the random delay, and later cycles wait intervalTime
	/// alone. Once ready, the tower stays ready until UpdateEnabled allows the move to Ready.
	/// </summary>
	private void Waiting()
	{
		if (!isReady)
		{
			stateTime += Time.deltaTime;
			if (stateTime >= intervalTime + firstTimeWait)
			{
				firstTimeWait = 0f;
				stateTime = 0f;
				isReady = true;
			}
		}
		else if (UpdateEnabled())
		{
			ChangeState("Ready");
		}
	}

	private void ReadyInit()
	{
		stateTime = 0f;
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1163, base.transform.position);
		EffectReset();
		GameObject fromCache = sceneCtrl.effectContainer.GetFromCache(readyParticle, base.transform.position, Quaternion.identity);
		instanceReadyParticle = fromCache.GetComponent<EffectCacheElement>();
		GameObject fromCache2 = sceneCtrl.effectContainer.GetFromCache(effectTargetCircle, base.transform.position, Quaternion.identity);
		targetCircleEffectSwitch = fromCache2.GetComponent<EffectLoopOnOff>();
		ShurikenScaler component = fromCache2.GetComponent<ShurikenScaler>();
		component.SetScale(injectionRange);
		targetCircleEffectSwitch.On();
		isReady = false;
	}

	private void Ready()
	{
		stateTime += Time.deltaTime;
		// After readyTime (3 seconds) the warning effects are released and all clients are told to
		// start injecting.
		if (stateTime >= readyTime)
		{
			stateTime = 0f;
			EffectReset();
			RPCManager.RPC(photonView, "MTReadyStateClientSide", PhotonTargets.All);
		}
	}

	private void InjectingInit()
	{
		stateTime = 0f;
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1164, base.transform.position);
		EffectReset();
		GameObject fromCache = sceneCtrl.effectContainer.GetFromCache(injectionParticle, base.transform.position, Quaternion.identity);
		injectionEffectSwitch = fromCache.GetComponent<EffectLoopOnOff>();
		injectionEffectSwitch.On();
		ShurikenScaler component = fromCache.GetComponent<ShurikenScaler>();
		component.SetScale(injectionRange);
		lightingEnabled = true;
		GameObject myPlayer = BattleSceneCtrl.instance.myPlayer;
		if (myPlayer == null)
		{
			return;
		}
		if (myPlayerCtrl == null)
		{
			myPlayerCtrl = BattleSceneCtrl.instance.myPlayerCtrl;
		}
		// If the local player is alive and the tower itself has the Paralyze condition, this
		// injection uses the attack without paralysis.
		if (!myPlayerCtrl.status.died && status.CheckCondition(Condition.Paralyze))
		{
			lightingEnabled = false;
		}
	}

	private void Injecting()
	{
		if (BattleSceneCtrl.instance.myPlayer != null)
		{
			// myPlayerCtrl is cached once a local player exists, here or in InjectingInit.
			if (myPlayerCtrl == null)
			{
				myPlayerCtrl = BattleSceneCtrl.instance.myPlayerCtrl;
			}
			// The distance must be strictly less than injectionRange, the same max_atk_range value
			// used to scale the effects.
			float num = Vector3.Distance(myPlayerCtrl.transform.position, base.transform.position);
			if (num < injectionRange && !hit)
			{
				AttackInfo info = lightingEnabled ? attackInfo : nonParalyzeAttackInfo;
				hit = true;
				myPlayerCtrl.Damage(info);
			}
		}
		stateTime += Time.deltaTime;
		// The injection effect is only switched off here; its pooled object is released by the
		// next EffectReset.
		if (stateTime >= injectionTime)
		{
			stateTime = 0f;
			ChangeState("Waiting");
			hit = false;
			injectionEffectSwitch.Off();
		}
	}
}
