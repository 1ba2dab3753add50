/*
 * Keeps, per floor ID, the summoning portals and the monsters they have produced, and drives
 * spawning each frame. Update calls Monitoring, which recounts players per floor, checks the
 * floor's monster cap with isGeneratable, waits out the summon interval and asks the portals,
 * fewest active monsters first, to summon. AddMonster and RemoveMonster keep the monster lists in
 * step and pass each event to the floor's portals and to the onAddMonster and onRemoveMonster
 * delegates. Removals that arrive before their monster is listed are cached and replayed by
 * UpdateMonsterList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 召喚ポータルマネージャ。
/// リザルト画面遷移時にモンスターが生成される場合があるが、画面遷移時の挙動は対応しない。
/// </summary>
public class SummoningPortalManager : MonoBehaviour
{

	public delegate void OnAddMonster(int floorID, EnemyCtrl ec);
	public OnAddMonster onAddMonster;

	public delegate void OnRemoveMonster(int floorID, EnemyCtrl ec);
	public OnRemoveMonster onRemoveMonster;

	private DictionaryList2<int, SummoningPortalCtrl> groupe = new DictionaryList2<int, SummoningPortalCtrl>();
	private DictionaryList2<int, EnemyCtrl> enemyGroupe = new DictionaryList2<int, EnemyCtrl>();
	private DictionaryList2<int, GameObject> enterPlayers = new DictionaryList2<int, GameObject>();
	private Dictionary<int, int> playerCountByFloorID = new Dictionary<int, int>();
	private List<int> portalFloorList = new List<int>();
	/// <summary>
	/// Per-floor counter behind AddMonster's return value; it only grows and is emptied only by
	/// Initialize.
	/// </summary>
	private Dictionary<int, int> enemyIndex = new Dictionary<int, int>();

	//前回召喚処理をおこなった時間
	private Dictionary<int, float> lastGenerateTime = new Dictionary<int, float>();

	/// <summary>
	/// One removal that could not be matched yet: the floor plus the network view ID, so
	/// UpdateMonsterList can find the monster later by view ID.
	/// </summary>
	private class RemoveMonsterArgs
	{
		public int viewId;
		public int floorId;

		public RemoveMonsterArgs(int floorId, int viewId)
		{
			this.floorId = floorId;
			this.viewId = viewId;
		}
	}

	//ゲームスタート前にRemoveMonsterを呼ばれた場合のキャッシュ
	private List<RemoveMonsterArgs> removedMonsterViewIDsBeforeGameStart = new List<RemoveMonsterArgs>();

	//ポータル生成の間隔(秒)
	private float intervalGenerateTime = 0.2f;

	/// <summary>
	/// Sum of portal stock sizes taken at the moment each portal is added; killedMonsterCount
	/// counts only non-boss removals.
	/// </summary>
	public int allMonsterCount { get; private set; }
	public int killedMonsterCount { get; private set; }

	public List<EnemyCtrl> GetSpawnedMonsters(int floorId)
	{
		if (this.enemyGroupe.ContainsKey(floorId))
		{
			return this.enemyGroupe[floorId];
		}
		else
		{
			// A floor with no entry yields a new empty list, so callers can iterate without a key
			// check.
			return new List<EnemyCtrl>();
		}
	}

	public int createdPortalAmount { get; private set; }

	void Awake()
	{
		Initialize();
	}

	void Update()
	{
		Monitoring();
	}

	// 初期化
	public void Initialize()
	{
		groupe.Clear();
		enemyGroupe.Clear();
		enterPlayers.Clear();
		playerCountByFloorID.Clear();
		portalFloorList.Clear();

		enemyIndex.Clear();
		lastGenerateTime.Clear();

		allMonsterCount = 0;
		killedMonsterCount = 0;

		// Replaces the 0.2 second default with the master constant; Monitoring compares it with
		// the time since the floor's last summon.
		intervalGenerateTime = System.Convert.ToSingle(Worker.WorkerMasterData.instance.constants.monster_summon_interval);
	}

	// フロアごとのポータル量を取得
	public List<SummoningPortalCtrl> GetSummoningPortals(int floorID)
	{
		if (groupe.ContainsKey(floorID))
		{
			return groupe[floorID];
		}
		else
		{
			return new List<SummoningPortalCtrl>();
		}
	}

	public DictionaryList2<int, SummoningPortalCtrl> getGroup()
	{
		return groupe;
	}

	// フロアで湧いているモンスターを取得
	public List<EnemyCtrl> GetEnemys(int floorID)
	{
		if (enemyGroupe.ContainsKey(floorID))
		{
			return enemyGroupe[floorID];
		}
		else
		{
			return new List<EnemyCtrl>();
		}
	}

	// 全てのフロアで湧いているモンスターを取得
	public List<EnemyCtrl> GetAllEnemys()
	{
		var list = new List<EnemyCtrl>();
		var keys = enemyGroupe.GetKeys();
		foreach (var key in keys)
		{
			foreach (var player in enemyGroupe[key])
			{
				list.Add(player);
			}
		}

		return list;
	}

	// フロア内にポータルを追加
	public void AddCtrl(int floorID, SummoningPortalCtrl ctrl)
	{
		groupe.Add(floorID, ctrl);

		List<BattleSceneResources.BattleResourceMonster> tempList = ctrl.getStock();
		allMonsterCount += tempList.Count;
		// Exact type match: only a GuildPortalCtrl itself, not a subclass, adds its guild enemy
		// stock to the total.
		if (ctrl.GetType() == typeof(GuildPortalCtrl))
		{
			var p = (GuildPortalCtrl)ctrl;
			List<BattleSceneResources.BattleResourceGuildEnemy> guildList = p.GetGuildEnemyStock();
			allMonsterCount += guildList.Count;
		}

		createdPortalAmount++;

		// Both branches zero the floor's player count; the next UpdatePlayerCounts fills in the
		// real number, and listing the floor in portalFloorList makes that recount reset it every
		// frame.
		if (!portalFloorList.Contains(floorID))
		{
			portalFloorList.Add(floorID);
			playerCountByFloorID[floorID] = 0;
		}
		else
		{
			playerCountByFloorID[floorID] = 0;
		}
	}

	// フロア内にポータルを置いていたら削除
	public void RemoveCtrl(int floorID, SummoningPortalCtrl ctrl)
	{
		// Only a portal actually listed for the floor lowers createdPortalAmount, so removing the
		// same portal twice counts once.
		if (groupe.Contains(floorID, ctrl))
		{
			groupe.Remove(floorID, ctrl);

			createdPortalAmount--;
		}
	}

	// モンスター追加時の処理
	public int AddMonster(int floorID, EnemyCtrl ctrl)
	{
		this.debugAddMonsterLog.Add(floorID.ToString() + "_" + ctrl.photonView.viewID.ToString());
		// Stays -1 when the monster is already listed, so a duplicate add fires no events.
		// Example: three new monsters on floor 2 get 0, 1 and 2.
		var enemyIdx = -1;
		if (!enemyGroupe.Contains(floorID, ctrl))
		{
			enemyGroupe.Add(floorID, ctrl);
			if (!enemyIndex.ContainsKey(floorID))
			{
				enemyIndex.Add(floorID, 0);
				enemyIdx = 0;
			}
			else
			{
				enemyIndex[floorID]++;
				enemyIdx = enemyIndex[floorID];
			}

			//ゲートを取得
			if (groupe != null && groupe.ContainsKey(floorID))
			{
				foreach (var portalCtrl in this.groupe[floorID])
					portalCtrl.onGenelated(ctrl);
			}

			if (this.onAddMonster != null)
				onAddMonster(floorID, ctrl);
		}

		return enemyIdx;
	}

	// モンスター削除時の処理
	public void RemoveMonster(int floorID, EnemyCtrl ctrl)
	{
		debugRemoveMonsterLog.Add(floorID.ToString() + "_" + ctrl.photonView.viewID.ToString());
		// A monster that is not listed was removed before AddMonster registered it; the else
		// branch caches its view ID for UpdateMonsterList.
		if (enemyGroupe.Contains(floorID, ctrl))
		{
			List<EnemyCtrl> tempList = enemyGroupe[floorID];
			tempList.Remove(ctrl);

			this.onRemoveMonster(floorID, ctrl);

			// Bosses leave the list and still notify the portals, but do not count as kills or
			// update the battle rank.
			if (!ctrl.isBoss)
			{
				killedMonsterCount++;
				BattleRankWatcher.instance.UpdateRank();
			}
			enemyGroupe[floorID] = tempList;

			//ゲートを取得
			if (groupe != null && groupe.ContainsKey(floorID))
			{
				foreach (var portalCtrl in this.groupe[floorID])
					portalCtrl.onKilled(ctrl);
			}
		}
		else
		{
			// ゲームスタート前に消えたモンスターの場合は保存しておく

			var args = new RemoveMonsterArgs(floorID, ctrl.photonView.viewID);
			removedMonsterViewIDsBeforeGameStart.Add(args);
		}
	}

	public void UpdateMonsterList()
	{
		// A monster found here is listed on its floor, so RemoveMonster takes its removal branch,
		// not the caching one, and adds nothing to this list while it is iterated. Entries that
		// still match nothing are dropped by the Clear below.
		foreach (var args in removedMonsterViewIDsBeforeGameStart)
		{
			if (!enemyGroupe.ContainsKey(args.floorId))
			{
				continue;
			}

			var monsters = enemyGroupe[args.floorId];
			EnemyCtrl foundMonster = null;

			foreach (var monster in monsters)
			{
				if (monster.photonView.viewID == args.viewId)
				{
					foundMonster = monster;
					break;
				}
			}

			if (foundMonster != null)
			{
				this.RemoveMonster(args.floorId, foundMonster);
			}
		}

		removedMonsterViewIDsBeforeGameStart.Clear();
	}

	// フロアにまだ湧いていないポータルがあるかどうか
	public bool IsRemainMonster(int floorID)
	{
		bool found = false;

		var summoningPortals = groupe[floorID].ToArray();
		foreach (var summoningPortal in summoningPortals)
		{
			if (summoningPortal.IsClosed() == false)
			{
				found = true;
				break;
			}
		}

		return found;
	}

	// まだ湧いていないポータルがあるフロアの一覧
	public List<int> RemainMonsterList()
	{
		var result = new List<int>();

		var keys = groupe.GetKeys();
		for (var idx = 0; idx < keys.Length; idx++)
		{
			var summoningPortals = groupe[keys[idx]];
			for (var ii = 0; ii < summoningPortals.Count; ii++)
			{
				if (!summoningPortals[ii].IsClosed())
				{
					result.Add(keys[idx]);
					break;
				}
			}
		}

		return result;
	}

	// 追加のモンスターが取れるかどうか
	public bool inStockMonsters(int floorID)
	{
		if (groupe.ContainsKey(floorID))
		{
			foreach (SummoningPortalCtrl portalCtrl in groupe[floorID])
			{
				if (portalCtrl.IsStock())
				{
					return true;
				}
			}
		}

		return false;
	}

	// フロア単位でのプレイヤー数
	public int CountPlayers(int floorID)
	{
		if (playerCountByFloorID.ContainsKey(floorID))
		{
			return playerCountByFloorID[floorID];
		}
		else
		{
			return 0;
		}
	}

	// モンスターが処理できる上限の数かどうか
	public bool isGeneratable(int floorID)
	{
		// A floor without portals is never generatable; Monitoring relies on this before it
		// indexes groupe with the floor key.
		if (!groupe.ContainsKey(floorID))
		{
			return false;
		}

		var floorNumber = 0;
		if (playerCountByFloorID.ContainsKey(floorID))
		{
			floorNumber = playerCountByFloorID[floorID];
		}

		// A floor with no monster entry yet counts as having no monsters.
		var enemies = GetEnemys(floorID);

		var enemyGroupeNumber = 0;
		for (int c = 0; c < enemies.Count; c++)
		{
			//レイドモンスターはカウントしない
			if (GameInfoBrisanix.instance.isRaid && enemies[c] is RaidBossCtrl)
			{
				continue;
			}

			enemyGroupeNumber++;
		}

		// The cap is the per-player constant times the players on the floor, minus one in raids.
		// Example: 3 per player and 2 players gives 6, or 5 in a raid, with raid bosses left out
		// of the count; no players gives 0, so nothing spawns.
		var max = System.Convert.ToInt32(Worker.WorkerMasterData.instance.constants.monsters_per_player) * floorNumber;
		if (GameInfoBrisanix.instance.isRaid)
		{
			max--;
		}

		if (enemyGroupeNumber < max)
		{
			return true;
		}

		return false;
	}

	// 伝説のモンスターが湧いているかどうか
	bool IsLegendSpawned(int floorID)
	{
		// A floor with no monster entry has no legend. Bosses are skipped even if marked legend.
		foreach (var ec in GetEnemys(floorID))
		{
			if (!ec.isBoss)
			{
				var monsterMaster = Worker.WorkerMasterData.instance.monsterMaster;
				if (monsterMaster.ContainsKey(ec.monsterID))
				{
					if (monsterMaster[ec.monsterID].legend)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	// プレイヤーが登場しているフロアを更新
	void UpdatePlayerCounts()
	{
		//フロアによって、初期化
		for (int idx = 0; idx < portalFloorList.Count; idx++)
		{
			playerCountByFloorID[portalFloorList[idx]] = 0;
		}

		for (int idx = 0; idx < BattleSceneCtrl.instance.GetPlayerListNum(); idx++)
		{
			var player = BattleSceneCtrl.instance.GetPlayerCtrlFromPlayerList(idx);
			if (player != null)
			{
				var playerCtrl = player.GetComponent<PlayerCtrl>();
				var key = playerCtrl.onFloor;
				if (key > 0)
				{
					if (playerCountByFloorID.ContainsKey(key))
					{
						playerCountByFloorID[key] += 1;
					}
					else
					{
						playerCountByFloorID[key] = 1;
					}
				}
			}
		}
	}

	void Monitoring()
	{
		UpdatePlayerCounts();

		foreach (var key in playerCountByFloorID.Keys) // プレイヤーが存在するフロア群
		{
			if (isGeneratable(key))
			{
				float lastTime = 0f;
				float time = Time.time;
				if (lastGenerateTime.ContainsKey(key))
				{
					lastTime = lastGenerateTime[key];
				}

				// Positive once more than intervalGenerateTime has passed since the floor's last
				// pass. Example: last 10.0, interval 0.2, now 10.25 gives 0.05, so it summons; a
				// floor that has never summoned uses 0 as its last time.
				float timeDiff = (time - lastTime - intervalGenerateTime);
				if (timeDiff > 0)
				{
					var portalCtrlList = this.groupe[key].ToArray();
					var isLegendSpawned = this.IsLegendSpawned(System.Convert.ToInt32(key));

					// Ascending by active monsters, so the portal with the fewest goes first, and
					// the loop stops at the first portal whose genelalteMethod returns true.
					Array.Sort(portalCtrlList, (a, b) =>
					{
						var aCount = a.GetActiveMonstrs();
						var bCount = b.GetActiveMonstrs();
						return aCount.CompareTo(bCount);
					});

					foreach (var portalCtrl in portalCtrlList)
					{
						//モンスター召喚
						if (portalCtrl.genelalteMethod(isLegendSpawned))
							break;
					}

					// Stamped whether or not any portal summoned, so the floor tries again only
					// after the next interval.
					lastGenerateTime[key] = time;
				}
			}
		}
	}

	//テスト用
	public List<int> legendalyChecker = new List<int>();
	public List<string> debugAddMonsterLog = new List<string>();
	public List<string> debugRemoveMonsterLog = new List<string>();
}
