/*
 * Summoning portal that spawns guild member enemies one at a time from a stock filled in Setup.
 * MonsterGenerate asks the master client to generate the first stocked member, and
 * GuildEnemyGenerateOwnerSide generates it there. OnGeneratedMonster adopts the result, removes it
 * from the stock and starts booting. Boot keeps the enemy idle and immune until the transmit
 * effect object is gone, then frees it. CheckClose closes the portal for all clients once the
 * stock is empty and no adopted enemy remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static BattleSceneResources;
using UnityEngine;

public class GuildPortalCtrl : SummoningPortalCtrl
{
	private const int guildBossMonsterID = 2000;

	private const float VisibleTime = 0.5f;

	private GuildEnemyGenerator guildGenerator;
	/// <summary>
	/// Stock of members waiting to be spawned; index 0 is always the next one, and it is removed
	/// only when a generated enemy is adopted.
	/// </summary>
	public List<BattleResourceGuildEnemy> guildMembers = new List<BattleResourceGuildEnemy>();
	private GuildEnemyCtrl guildBoss;
	private EffectEventReciver effecter;
	private GameObject powerEffect;

	protected override void Awake()
	{
		base.Awake();
		genelalteMethod = new Generate(MonsterGenerate);
		onGenelated = OnGeneratedMonster;
		onKilled = new MonsterNotify(OnKilledMonster);
		effecter = GetComponent<EffectEventReciver>();
	}

	protected override void Start()
	{
		base.Start();
		guildGenerator = GetComponent<GuildEnemyGenerator>();
	}

	public List<BattleResourceGuildEnemy> GetGuildEnemyStock()
	{
		return guildMembers;
	}

	/// <summary>
	/// Needs a generator, a non-empty stock and at least one entering player. The enumerator reads
	/// only the first member, whose level is sent together with the player count on this unit's
	/// floor.
	/// </summary>
	public override bool MonsterGenerate(bool legendSpawned)
	{
		if (guildGenerator == null || guildMembers == null || guildMembers.Count <= 0)
		{
			return false;
		}
		if (enterPlayers.Count == 0)
		{
			return false;
		}
		using (List<BattleResourceGuildEnemy>.Enumerator enumerator = guildMembers.GetEnumerator())
		{
			if (enumerator.MoveNext())
			{
				BattleResourceGuildEnemy current = enumerator.Current;
				RPCManager.RPC(photonView, "GuildEnemyGenerateOwnerSide", PhotonTargets.MasterClient, guildGenerator.guildenemyPrefabName, spManager.CountPlayers(floorID), unitID, guildBossMonsterID, current.status.lv);
				return true;
			}
		}
		return false;
	}

	public override bool IsStock()
	{
		if (guildMembers != null && guildMembers.Count > 0)
		{
			return true;
		}
		return false;
	}

	public override void OnGeneratedMonster(EnemyCtrl en)
	{
		// Only enemies owned by this unit and of exactly type GuildEnemyCtrl are adopted; the
		// Contains check keeps the active list free of duplicates.
		if (en.ownerUnitID != unitID || en.GetType() != typeof(GuildEnemyCtrl))
		{
			return;
		}
		if (!activeMonsterList.Contains(en))
		{
			activeMonsterList.Add(en);
		}
		guildBoss = (GuildEnemyCtrl)en;
		guildBoss.SetIdle(true);
		guildMembers.RemoveAt(0);
		ChangeState("GuildBooting");
	}

	public override void OnKilledMonster(EnemyCtrl en)
	{
		base.OnKilledMonster(en);
	}

	protected override void CheckClose()
	{
		// Does nothing once closed; the close RPC is buffered, so clients that join later also see
		// the portal closed.
		if (IsState("Closed"))
		{
			return;
		}
		CleanupActiveMonsterList();
		if (activeMonsterList.Count <= 0)
		{
			if (guildMembers.Count > 0)
			{
				return;
			}
			if (state != "Closed")
			{
				RPCManager.RPC(photonView, "CloseClientSide", PhotonTargets.AllBuffered, TALDAREN.UserSetting.userID);
			}
		}
	}

	[PunRPC]
	private void GuildEnemyGenerateOwnerSide(string prefabname, int playerCount, int unitID, int monsterID, int lv)
	{
		SummoningPortalManager summoningManager = BattleSceneCtrl.instance.summoningManager;
		if (summoningManager.isGeneratable(floorID))
		{
			guildGenerator.Generator(guildMembers[0], unitID);
		}
	}

	protected override void Setup(UnitArguments args)
	{
		base.Setup(args);
		// Stock is filled only for units whose build has finished, with at most one member taken
		// from the battle resources.
		if (unitInfo.is_build_end)
		{
			BattleResourceGuildEnemy guildMembers = BattleSceneCtrl.instance.battleResources.GetGuildMembers(unitID);
			if (guildMembers != null)
			{
				this.guildMembers.Add(guildMembers);
			}
		}
	}

	private void GuildBootingInit()
	{
		effecter.EffectPlay("Transmit01");
		// The second transmit effect is kept in powerEffect because Boot waits on it; level 1
		// places it at height 5.2, other levels at 7.2.
		powerEffect = effecter.EffectPlay("Transmit02");
		if (powerEffect != null)
		{
			Vector3 localPosition = powerEffect.transform.localPosition;
			if (status.level == 1)
			{
				localPosition.y = 5.2f;
			}
			else
			{
				localPosition.y = 7.2f;
			}
			powerEffect.transform.localPosition = localPosition;
		}
		StartCoroutine(Boot());
	}

	private void GuildBooting()
	{
	}

	private IEnumerator Boot()
	{
		guildBoss.status.SetLocalCondition(CommonDefine.LocalCondition.Immune, true);
		// Unity objects compare equal to null once destroyed, so this loop ends when the effect
		// object is destroyed, or at once if EffectPlay returned null. Immunity and idling are
		// lifted only after a further 0.5 seconds with booting set.
		while (powerEffect != null)
		{
			yield return null;
		}
		guildBoss.booting = true;
		yield return new WaitForSeconds(0.5f);
		guildBoss.status.SetLocalCondition(CommonDefine.LocalCondition.Immune, false);
		guildBoss.SetIdle(false);
		ChangeState("GuildEnding");
	}

	private void GuildEndingInit()
	{
	}

	private void GuildEnding()
	{
	}
}
