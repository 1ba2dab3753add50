/*
 * Drives a boss-summoning stone through four named states. It waits with its spawn trigger armed
 * and asks the master client to generate the boss when a player walks in. While a transmit effect
 * plays it holds the new boss immune and in place, then releases it to search for targets. When
 * the boss dies the stone model is hidden, a gate effect is shown and the gate trigger is enabled
 * half a second later. BrisanixStoneSpawnCtrl and BrisanixStoneGateCtrl own the two colliders and
 * call back here, and IsStock reads calledBossGenerate together with both colliders' enabled
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static CommonDefine;
using Brisanix;
using UnityEngine;
using Worker;

[RequireComponent(typeof(EffectEventReciver))]
public class BrisanixStoneCtrl : SummoningPortalCtrl
{
	private EnemyGenerator1 bossGenerator;

	private EffectLoopOnOff gateSwitch;

	public BrisanixStoneGateCtrl gateCollider;

	public BrisanixStoneSpawnCtrl spawnCollider;

	public EffectEventReciver effecter;

	private EffectLoopOnOff powerEffect;

	private BossCtrl bossCtrl;

	private float bossWalkRangeStore;

	private bool calledBossGenerate;

	private float elapseTime;

	/// <summary>
	/// Set once the boss finishes booting; nothing in this class clears it.
	/// </summary>
	public bool booted { get; set; }

	/// <summary>
	/// True as soon as a spawn was requested locally or the generator reports a made enemy; the
	/// setter ignores assignments.
	/// </summary>
	public bool bossGenerateStarted
	{
		get
		{
			return calledBossGenerate || bossGenerator.isMade;
		}
		private set
		{
		}
	}

	/// <summary>
	/// Replaces the base generation and notification delegates with this class's methods. The rank
	/// watcher's boss-kill handler is added to the kill notification only if that watcher exists at
	/// Awake time.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		genelalteMethod = new Generate(MonsterGenerate);
		onGenelated = OnGeneratedMonster;
		onKilled = new MonsterNotify(OnKilledMonster);
		if (BattleRankWatcher.instance != null)
		{
			onKilled = (MonsterNotify)Delegate.Combine(onKilled, new MonsterNotify(BattleRankWatcher.instance.OnBossKilled));
		}
		ChangeState("BrisanixWaiting");
	}

	protected override void SetupInstantiationdata()
	{
		base.SetupInstantiationdata();
	}

	protected override void Start()
	{
		base.Start();
		bossGenerator = GetComponent<EnemyGenerator1>();
	}

	/// <summary>
	/// Always returns false and generates nothing itself. It only re-arms the spawn trigger while
	/// waiting with no live monsters, so the real spawn starts when a player enters that trigger.
	/// </summary>
	public override bool MonsterGenerate(bool legendSpawned)
	{
		if (activeMonsterList.Count == 0 && state == "BrisanixWaiting")
		{
			spawnCollider.GetComponent<Collider>().enabled = true;
		}
		return false;
	}

	public override bool IsClosed()
	{
		if (state == "BrisanixSilent")
		{
			return true;
		}
		return false;
	}

	public void BossGenerate()
	{
		// The flag is set before the null check, so bossGenerateStarted and IsStock report a
		// pending spawn even if no generator was found.
		calledBossGenerate = true;
		if (bossGenerator != null)
		{
			RPCManager.RPC(photonView, "BossGenerateMasterSide", PhotonTargets.MasterClient, bossGenerator.enemyPrefabName);
		}
	}

	/// <summary>
	/// Reports stock while the spawn trigger is armed, or while both triggers are off after a spawn
	/// request, which covers a pending or living boss. Once the gate trigger turns on after the
	/// boss's death, this returns false.
	/// </summary>
	public override bool IsStock()
	{
		if (spawnCollider != null && gateCollider != null)
		{
			return spawnCollider.GetComponent<Collider>().enabled || (!spawnCollider.GetComponent<Collider>().enabled && !gateCollider.GetComponent<Collider>().enabled && calledBossGenerate);
		}
		return false;
	}

	/// <summary>
	/// Accepts only objects whose exact runtime type is BossCtrl, so subclasses are ignored as
	/// well.
	/// </summary>
	public override void OnGeneratedMonster(EnemyCtrl en)
	{
		if (en.GetType() != typeof(BossCtrl))
		{
			return;
		}
		base.OnGeneratedMonster(en);
		// The gate effect is created only for the first boss and is switched off at once; it stays
		// off until OpenGate shows it.
		if (gateSwitch == null)
		{
			EffectEventReciver effectEventReciver = GetComponent<EffectEventReciver>();
			GameObject gameObject = effectEventReciver.EffectPlay("GateEffect");
			if (gameObject != null)
			{
				gateSwitch = gameObject.GetComponent<EffectLoopOnOff>();
			}
			HideGate();
		}
		spawnCollider.GetComponent<Collider>().enabled = false;
		ChangeState("BrisanixBooting");
		bossCtrl = (BossCtrl)en;
		bossCtrl.booting = false;
		// walkRange is saved and zeroed so the boss stays put while booting; BrisanixAttackingInit
		// passes the saved value to TargetSearchStart.
		bossWalkRangeStore = bossCtrl.walkRange;
		bossCtrl.walkRange = 0f;
		CharacterStatus component = bossCtrl.gameObject.GetComponent<CharacterStatus>();
		if (component != null)
		{
			component.SetLocalCondition(LocalCondition.Immune, true);
		}
	}

	public override void OnKilledMonster(EnemyCtrl en)
	{
		base.OnKilledMonster(en);
		if (en.isBoss)
		{
			HideBrisanixStone();
			OpenGate();
			ChangeState("BrisanixSilent");
			// The break button is hidden only when a pad controller exists and the battle is
			// neither a test play nor a replay.
			if (PadInputController.instance != null && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.TESTPLAY && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.REPLAY)
			{
				PadInputController.instance.HideBreakButton();
			}
		}
	}

	private void OpenGate()
	{
		ShowGate();
		StartCoroutine(OpenGateCoroutine());
	}

	/// <summary>
	/// Until this collider is enabled, BrisanixStoneGateCtrl cannot report arrivals even though the
	/// gate effect is already shown.
	/// </summary>
	private IEnumerator OpenGateCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		gateCollider.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// The power effect is destroyed and its field cleared, not just switched off, so
	/// ShowBrisanixStone can only turn it on again if ShowPowerEffect has created a new one.
	/// </summary>
	private void HideBrisanixStone()
	{
		modelObject.SetActive(false);
		if (checkViewModelInfo != null)
		{
			checkViewModelInfo.Disable();
		}
		if (powerEffect != null)
		{
			UnityEngine.Object.Destroy(powerEffect.gameObject);
			powerEffect = null;
		}
	}

	private void ShowBrisanixStone()
	{
		modelObject.SetActive(true);
		if (powerEffect != null)
		{
			powerEffect.On();
		}
	}

	private void ShowGate()
	{
		if (!(gateSwitch == null))
		{
			gateSwitch.On();
		}
	}

	/// <summary>
	/// Plays the effect one frame after being started, switches it off, then turns it on a frame
	/// later; the stored reference is what HideBrisanixStone destroys.
	/// </summary>
	private IEnumerator ShowPowerEffect()
	{
		yield return null;
		GameObject effect = effecter.EffectPlay("PowerEffect");
		powerEffect = effect.GetComponent<EffectLoopOnOff>();
		powerEffect.Off();
		yield return null;
		powerEffect.On();
	}

	private void HideGate()
	{
		if (!(gateSwitch == null))
		{
			gateSwitch.Off();
		}
	}

	/// <summary>
	/// Overridden empty, so closing is not decided here; IsClosed is true only in BrisanixSilent.
	/// </summary>
	protected override void CheckClose()
	{
	}

	private void BrisanixWaitingInit()
	{
		// The power effect is shown only for stones above level 2.
		if (status.level > 2)
		{
			StartCoroutine(ShowPowerEffect());
		}
	}

	private void BrisanixWaiting()
	{
	}

	private void BrisanixBootingInit()
	{
		spawnCollider.GetComponent<Collider>().enabled = false;
		effecter.EffectPlay("Transmit01");
		GameObject gameObject = effecter.EffectPlay("Transmit02");
		if (gameObject != null)
		{
			Vector3 localPosition = gameObject.transform.localPosition;
			// Level 1 stones place the second transmit effect at height 5.2, all other levels at
			// 7.2.
			if (status.level == 1)
			{
				localPosition.y = 5.2f;
			}
			else
			{
				localPosition.y = 7.2f;
			}
			gameObject.transform.localPosition = localPosition;
		}
		elapseTime = 0f;
		BrisanixSoundManager.bgm.Stop();
		BrisanixSoundManager.bgm.Play(BGM.BG06_Boss);
	}

	/// <summary>
	/// Runs each frame while booting. After more than 1.67 seconds it lets the boss act, applies
	/// immunity for the master-data battle_boss_immune_time converted to float, and moves to
	/// attacking.
	/// </summary>
	private void BrisanixBooting()
	{
		elapseTime += Time.deltaTime;
		if (!(elapseTime > 1.67f))
		{
			return;
		}
		bossCtrl.booting = true;
		booted = true;
		object battle_boss_immune_time = Worker.WorkerMasterData.instance.constants.battle_boss_immune_time;
		bossCtrl.SetLocalCondition(LocalCondition.Immune, Convert.ToSingle(battle_boss_immune_time), 0f);
		HideBrisanixStone();
		ChangeState("BrisanixAttacking");
	}

	private void BrisanixAttackingInit()
	{
		bossCtrl.TargetSearchStart(bossWalkRangeStore);
	}

	private void BrisanixAttacking()
	{
	}

	private void BrisanixSilentInit()
	{
	}

	private void BrisanixSilent()
	{
	}
}
