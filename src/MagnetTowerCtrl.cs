/*
 * Enemy tower that cycles through Waiting, Ready and Pulling. After its interval it shows a
 * warning circle sized to the pull range for 3 seconds, then for 5 seconds drags the local player
 * toward itself while the player is in range. The switch to Pulling is sent to all clients by RPC,
 * and each client moves only its own player. A player is pulled by at most one tower at a time,
 * tracked in the status field isPullingMagnetUnitID where 0 means free; leaving range, the end of
 * a pull and destroying the tower all give the claim back.
 */
using System.Collections.Generic;
using static CommonDefine;
using UnityEngine;

public class MagnetTowerCtrl : EnemyUnitCtrl
{
	private float stateTime;

	[SerializeField]
	private float intervalTime;

	private float readyTime;

	private float pullTime;

	/// <summary>
	/// Multiplier on the player's walk speed that gives the pull speed.
	/// </summary>
	public float pullRate;

	private float pullRange;

	public GameObject readyParticle;

	private EffectCacheElement instanceReadyParticle;

	public GameObject effectTargetCircle;

	[HideInInspector]
	public static GameObject instanceEffectTargetCircle;

	private EffectLoopOnOff targetCircleEffectSwitch;

	public GameObject pullParticle;

	private EffectLoopOnOff pullEffectSwitch;

	private float firstTimeWait;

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
		// Clears the player's pull claim only if this tower holds it, so a claim held by another
		// tower is kept.
		if (BattleSceneCtrl.instance.myPlayer != null)
		{
			PlayerCtrl component = BattleSceneCtrl.instance.myPlayer.GetComponent<PlayerCtrl>();
			if (component.status.isPullingMagnetUnitID == unitID)
			{
				component.status.isPullingMagnetUnitID = 0;
			}
		}
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
	}

	protected override void Setup(UnitArguments args)
	{
		base.Setup(args);
		readyTime = 3f;
		pullTime = 5f;
		intervalTime = unitProperty.interval_time;
		pullRange = unitProperty.max_atk_range;
		pullRate = unitProperty.mt_pull_rate;
		firstTimeWait = GetRandomRange(0f, 2f);
	}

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
		if (pullEffectSwitch != null)
		{
			pullEffectSwitch.Off();
			sceneCtrl.effectContainer.ReleaseElement(pullEffectSwitch.gameObject);
			pullEffectSwitch = null;
		}
	}

	[PunRPC]
	public void MTReadyStateClientSide()
	{
		if (!(state == "Pulling"))
		{
			ChangeState("Pulling");
		}
	}

	private void WaitingInit()
	{
		stateTime = 0f;
		// Unlike the lightning tower's Waiting, this also releases leftover effects, including the
		// pull effect switched on during Pulling.
		EffectReset();
	}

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
		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1161, base.transform.position);
		EffectReset();
		// The ready particle sits 2.6 above the tower below level 4 and 3.6 from level 4 upward.
		float y = ((status.level < 4) ? 2.6f : 3.6f);
		GameObject fromCache = sceneCtrl.effectContainer.GetFromCache(readyParticle, base.transform.position + new Vector3(0f, y, 0f), Quaternion.identity);
		instanceReadyParticle = fromCache.GetComponent<EffectCacheElement>();
		GameObject fromCache2 = sceneCtrl.effectContainer.GetFromCache(effectTargetCircle, base.transform.position, Quaternion.identity);
		ShurikenScaler component = fromCache2.GetComponent<ShurikenScaler>();
		component.SetScale(pullRange);
		targetCircleEffectSwitch = fromCache2.GetComponent<EffectLoopOnOff>();
		targetCircleEffectSwitch.On();
		isReady = false;
	}

	private void Ready()
	{
		stateTime += Time.deltaTime;
		if (stateTime >= readyTime)
		{
			stateTime = 0f;
			EffectReset();
			RPCManager.RPC(photonView, "MTReadyStateClientSide", PhotonTargets.All);
		}
	}

	private void PullingInit()
	{
		stateTime = 0f;
		if (seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(seHandle);
		}
		seHandle = BattleSEPlayer.instance.SETryPlayLoop(1162, base.transform.position);
		EffectReset();
		GameObject fromCache = sceneCtrl.effectContainer.GetFromCache(pullParticle, base.transform.position, Quaternion.identity);
		pullEffectSwitch = fromCache.GetComponent<EffectLoopOnOff>();
		pullEffectSwitch.On();
		ShurikenScaler component = fromCache.GetComponent<ShurikenScaler>();
		component.SetScale(pullRange);
	}

	private void Pulling()
	{
		GameObject myPlayer = BattleSceneCtrl.instance.myPlayer;
		// A dead or missing local player is not pulled, but the timer below still runs so the
		// cycle continues.
		if (myPlayer != null && !myPlayer.GetComponent<CharacterStatus>().died)
		{
			PlayerCtrl playerCtrl = myPlayer.GetComponent<PlayerCtrl>();
			List<ActorCtrl> needPullObjs = new List<ActorCtrl>();
			needPullObjs.Add(playerCtrl);
			foreach (ActorCtrl needPullObj in needPullObjs)
			{
				float num = Vector3.Distance(needPullObj.transform.position, base.transform.position);
				if (num < pullRange)
				{
					// A free player is claimed by the first tower to find them in range; another
					// tower in range leaves them alone until the claim is released.
					if (needPullObj.status.isPullingMagnetUnitID == 0)
					{
						needPullObj.status.isPullingMagnetUnitID = unitID;
					}
					if (needPullObj.status.isPullingMagnetUnitID == unitID)
					{
						CharacterMove characterMove = needPullObj.GetComponent<CharacterMove>();
						// The pull is applied each frame as a displacement toward the tower; with
						// walkSpeed 4 and pullRate 0.5 this gives 2 units per second.
						float pullSpeed = characterMove.walkSpeed * pullRate;
						Vector3 normalized = (base.transform.position - needPullObj.transform.position).normalized;
						Vector3 magnetMove = normalized * pullSpeed * Time.deltaTime;
						characterMove.AddMove(magnetMove);
					}
				}
				else if (needPullObj.status.isPullingMagnetUnitID == unitID)
				{
					needPullObj.status.isPullingMagnetUnitID = 0;
				}
			}
		}
		stateTime += Time.deltaTime;
		// After pullTime the claim is released even if the player is still in range, then the
		// tower returns to Waiting.
		if (stateTime >= pullTime)
		{
			stateTime = 0f;
			if (myPlayer != null)
			{
				PlayerCtrl component = myPlayer.GetComponent<PlayerCtrl>();
				if (component.status.isPullingMagnetUnitID == unitID)
				{
					component.status.isPullingMagnetUnitID = 0;
				}
			}
			ChangeState("Waiting");
		}
	}
}
