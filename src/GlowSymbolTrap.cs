/*
 * A trap that, once triggered, becomes an attackable symbol with its own CharacterStatus.
 * TrapExecute sizes that status from the level table and the boss balance coefficients. It then
 * registers the trap with GlowSymbolTrapManager and with the battle's targetable units, and starts
 * a looping sound. While the symbol is spawned, GetStatus and DamageBothSide work on the symbol's
 * status. UnitDestroy unregisters the symbol, and OnDestroy calls UnitDestroy if the symbol is
 * still up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Worker;

public class GlowSymbolTrap : TrapBase
{
	public GameObject hitAreaObject;
	public GameObject symbolStatusObject;
	CharacterStatus symbolStatus;
	bool spawnSymbol;
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		statusIcon.SetActive(false);
	}

	protected override void TrapExecute(int viewID)
	{
		hitAreaObject.SetActive(true);
		this.gameObject.tag= "TargetableUnit";
		symbolStatus = symbolStatusObject.GetComponent<CharacterStatus>();
		statusIcon.SetActive(true);
		LifeMeter lm = statusIcon.GetComponentInChildren<LifeMeter>();
		if (lm != null)
		{
			lm.status = symbolStatus;
		}

		// level is 1-based, so level 1 reads level_info[0].
		symbolStatus._MaxHP = Convert.ToInt32(master.level_info[status.level-1].property.durability);
		symbolStatus._HP = symbolStatus._MaxHP;

		// Bossモードの場合には追加パラメータを反映
		var id = BattleSceneCtrl.instance.GetBalanceCoefficientBasicId();
		if (symbolStatus != null && WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(id))
		{
			BalanceCoefficientMaster bcmMain = WorkerMasterData.instance.balanceCoefficientMaster[id];
			BalanceCoefficientMaster bcmSub;
			int subid = GameInfoBrisanix.instance.GetBalanceID();
			if (WorkerMasterData.instance.balanceCoefficientMaster.ContainsKey(subid))
			{
				bcmSub = WorkerMasterData.instance.balanceCoefficientMaster[subid];
			}
			else
			{
				bcmSub = new BalanceCoefficientMaster();
			}

			// When the balance ID has no entry, the sub part is an empty master, so only the main
			// coefficients count. For example, MaxHP 1000 with maxhp_trap 0.5 becomes 1500.
			BalanceCoefficientMaster bcm = bcmMain + bcmSub;
			symbolStatus._MaxHP = CommonMathExtendMethods.ToInt(symbolStatus._MaxHP * (bcm.maxhp_trap + 1.0f));
			symbolStatus._HP = symbolStatus._MaxHP;
			symbolStatus._Power = CommonMathExtendMethods.ToInt(symbolStatus._Power * (bcm.pow_trap + 1.0f));
			symbolStatus._defence = CommonMathExtendMethods.ToInt(symbolStatus._defence * (bcm.def_trap + 1.0f));
			symbolStatus.criticalRate += bcm.critical_trap;
		}
		
		GlowSymbolTrapManager.instance.OnTrapTrigger(this);
		
		this.seHandle = BattleSEPlayer.instance.SETryPlayLoop(1176, this.transform.position);
		
		BattleSceneCtrl.instance.AddTargetableUnit(this, symbolStatus);

		SummoningPortalManager spm = BattleSceneCtrl.instance.summoningManager;
		List<EnemyCtrl> list = spm.GetSpawnedMonsters(this.floorID);
		foreach (EnemyCtrl enm in list)
		{
			if (!enm.isBoss)
			{
				// Only the first non-boss monster on this floor gets the delayed one-shot sound;
				// the break stops the loop after it.
				this.StartCoroutine(GameInfoBrisanix.instance.DelayCountCallbackCoroutine(() =>
				{
					BattleSEPlayer.instance.SETryPlay(1177, enm.transform.position);
				}, 1));
				break;
			}
		}

		spawnSymbol = true;
	}
	protected override void TrapUpdate()
	{
		// apperTime is held at zero on every update while the symbol stands; UnitDestroy sets it
		// to activateTime instead.
		apperTime = 0;
	}
	protected override void UnitDestroy()
	{
		GlowSymbolTrapManager.instance.OnDestroyedSimbol(this);
		apperTime = activateTime;
		BattleSEPlayer.instance.StopSe(this.seHandle);
		spawnSymbol = false;
	}
	protected override void OnDestroy()
	{
		if(spawnSymbol)
		{
			UnitDestroy();
			// The handle is cleared because UnitDestroy already stopped the loop, so the check
			// after base.OnDestroy skips a second stop.
			seHandle = -1;
		}
		base.OnDestroy();
		//### ループ音止める処理
		if (this.seHandle > -1)
		{
			BattleSEPlayer.instance.StopSe(this.seHandle);
		}
	}
	public override CharacterStatus GetStatus()
	{
		if(spawnSymbol)
			return symbolStatus;
		return status;
	}
	
	[PunRPC]
	public override void DamageBothSide(int viewID, int power, int isCritical)
	{
		// status is swapped for the length of the base call so that the damage lands on the
		// symbol's status, and the trap's own status is restored afterwards. symbolStatus is
		// fetched here if TrapExecute has not yet set it on this client.
		CharacterStatus stat = status;
		if(symbolStatus == null)
		{
			symbolStatus = symbolStatusObject.GetComponent<CharacterStatus>();
		}
		status = symbolStatus;
		base.DamageBothSide(viewID, power, isCritical);
		status = stat;
	}
	
	void EffectPlay()
	{
	}
}
