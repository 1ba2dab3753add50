/*
 * Runs a building that queues monsters for refining and keeps finished monsters in stock. It holds
 * two lists of (monster id, count) entries, and AddMonster merges repeats of an id into one entry.
 * Commands pay the refine cost and queue a monster, refund a cancelled copy, or pay gems to move
 * the whole queue into stock. UpdateUnit finishes copies at the head of the queue, measured from
 * refining_start_time, which marks when the current head copy began. Each mutating command ends
 * with UpdateState, which derives state, isFullStocked and isEmptyStocked from the lists. For the
 * portal type tested by isLegendarySummoningPortal, the last created monster is remembered so that
 * MonsterRerefine can queue it again once both lists are empty.
 */
using System;
using System.Collections.Generic;

using GameServer.Protocol;

namespace TALDAREN.Logic
{
	public class LogicUMonsterCamp : LogicUnit, IFactoryUnit
	{
		public enum State : int
		{
			Waiting, 
			Rifining
		}

		public enum ListType : int
		{
			Refining, 
			Stocked
		}

		/// <summary>
		/// Recomputed by UpdateState from whether aRefinings has entries; CommandUpgrade is refused
		/// while it is Rifining.
		/// </summary>
		public LogicUMonsterCamp.State state;

		/// <summary>
		/// Set by RegisterLastCreateMonster for the portal type only, and also restored from save;
		/// 0 makes rerefineCost and MonsterRerefine do nothing.
		/// </summary>
		public int reRefineMonsterID;

		public bool isFullStocked;

		public bool isEmptyStocked;

		/// <summary>
		/// Last snapshot returned by GetProgressState, compared against the next one to detect a
		/// change of the head monster.
		/// </summary>
		private UnitProgressState oldProgressState;

		/// <summary>
		/// Queue in order: index 0 is being refined, and one entry can hold several copies that
		/// finish one at a time.
		/// </summary>
		protected List<LogicUnit.MonsterDesc> aRefinings = new List<LogicUnit.MonsterDesc>();

		protected List<LogicUnit.MonsterDesc> aStocked = new List<LogicUnit.MonsterDesc>();

		/// <summary>
		/// Start of the current head copy; UpdateUnit moves it forward by each finished copy's
		/// refiningTime, so time beyond a finish carries over to the next copy.
		/// </summary>
		protected long refining_start_time;

		protected Dictionary<int, LogicUnit.HistoryDesc> history = new Dictionary<int, LogicUnit.HistoryDesc>();

		/// <summary>
		/// Counts stocked monsters only, as count times housingCost; e.g. 3 copies of cost 2 plus 1
		/// of cost 5 gives 11.
		/// </summary>
		public int usedCapacity
		{
			get
			{
				int num = 0;
				foreach (LogicUnit.MonsterDesc current in this.aStocked)
				{
					num += current.num * MonsterDataHelper.GetMonsterInfo(current.monster_id).housingCost;
				}
				return num;
			}
		}

		public int monsterCapacity
		{
			get
			{
				return base.unitInfoCache.monsterCapacity;
			}
		}

		public bool isLegendarySummoningPortal
		{
			get
			{
				return this.unitType == 300003;
			}
		}

		/// <summary>
		/// Full when usedCapacity reaches or passes monsterCapacity; empty only when it is exactly
		/// 0.
		/// </summary>
		public void RefreshStockState()
		{
			if (this.usedCapacity >= this.monsterCapacity)
			{
				this.isFullStocked = true;
			}
			else
			{
				this.isFullStocked = false;
			}
			if (this.usedCapacity == 0)
			{
				this.isEmptyStocked = true;
			}
			else
			{
				this.isEmptyStocked = false;
			}
		}

		/// <summary>
		/// Adds to an existing entry with the same id by changing that shared object, otherwise
		/// appends at the end. A repeat therefore joins its existing entry rather than going to the
		/// back: queue [A×1, B×1] plus A becomes [A×2, B×1], and the second A finishes before B.
		/// </summary>
		protected void AddMonster(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id, int num)
		{
			bool flag = false;
			foreach (LogicUnit.MonsterDesc current in aMonsterDesc)
			{
				if (current.monster_id == monster_id)
				{
					current.num += num;
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				aMonsterDesc.Add(new LogicUnit.MonsterDesc(monster_id, num));
			}
		}

		private void AddMonster(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id)
		{
			this.AddMonster(aMonsterDesc, monster_id, 1);
		}

		/// <summary>
		/// Takes num copies from the first entry with the id; the entry is dropped when it holds
		/// num or fewer, so asking for more than held removes all and still returns true. Returns
		/// false when num ≤ 0 or the id is absent.
		/// </summary>
		private bool RemoveMonster(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id, int num)
		{
			bool result = false;
			if (num > 0)
			{
				for (int i = 0; i < aMonsterDesc.Count; i++)
				{
					LogicUnit.MonsterDesc monsterDesc = aMonsterDesc[i];
					if (monsterDesc.monster_id == monster_id)
					{
						if (monsterDesc.num <= num)
						{
							aMonsterDesc.RemoveAt(i);
						}
						else
						{
							monsterDesc.num -= num;
						}
						result = true;
						break;
					}
				}
			}
			return result;
		}

		private bool RemoveMonster(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id)
		{
			return this.RemoveMonster(aMonsterDesc, monster_id, 1);
		}

		private bool IsExist(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id)
		{
			foreach (LogicUnit.MonsterDesc current in aMonsterDesc)
			{
				if (current.monster_id == monster_id)
				{
					return true;
				}
			}
			return false;
		}

		private int GetIndex(List<LogicUnit.MonsterDesc> aMonsterDesc, int monster_id)
		{
			for (int i = 0; i < aMonsterDesc.Count; i++)
			{
				if (aMonsterDesc[i].monster_id == monster_id)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finishes every monster whose time has passed. The clock moves on by each finished
		/// monster's refiningTime, so time beyond it is carried over to the next one.
		/// </summary>
		public override bool UpdateUnit(long time)
		{
			bool flag = base.UpdateUnit(time);
			while (this.aRefinings.Count > 0)
			{
				// Elapsed time since the head copy started, measured against the clock rather than
				// the time argument; a negative span makes the update report false.
				int num = LogicUnit.Span(this.refining_start_time, Clock.instance.GetTime());
				if (num >= 0)
				{
					LogicUnit.MonsterDesc monsterDesc = this.aRefinings[0];
					BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterDesc.monster_id);
					// E.g. refiningTime 30 with 75 elapsed: one copy finishes and the start moves
					// 30 later, leaving 45 elapsed, so a second copy finishes, then 15 remains and
					// the loop stops.
					if (num >= monsterInfo.refiningTime)
					{
						this.RemoveMonster(this.aRefinings, monsterDesc.monster_id);
						this.AddMonster(this.aStocked, monsterDesc.monster_id);
						this.RegisterLastCreateMonster(monsterDesc.monster_id);
						this.AddHistoryCreationCount(monsterDesc.monster_id, 1u);
						SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.CallQuest03(monsterDesc.monster_id);
						this.refining_start_time += monsterInfo.refiningTime;
						continue;
					}
				}
				else
				{
					flag = false;
				}
				// Reached when the head copy is still running or the span is negative.
				break;
			}
			this.UpdateState();
			return flag;
		}

		public override CommandResult CommandUpgrade(CommandUpgradeArgs args)
		{
			if (this.state == LogicUMonsterCamp.State.Rifining)
			{
				return CommandResult.Failed;
			}
			return base.CommandUpgrade(args);
		}

		public override CommandResult CommandRefineMonster(CommandMonsterRefineArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(args.monsterID);
			Cost cost = new Cost(monsterInfo.refine_cost_type, (long)monsterInfo.refine_cost);
			if (LogicCost.Pay(cost.type, cost.value))
			{
				// The clock starts only for an empty queue; otherwise the new monster waits and
				// the head copy's timing is untouched.
				if (this.aRefinings.Count == 0)
				{
					this.refining_start_time = Clock.instance.GetTime();
				}
				this.AddMonster(this.aRefinings, args.monsterID);
			}
			else
			{
				return CommandResult.Failed;
			}
			this.UpdateState();
			return CommandResult.Success;
		}

		public override CommandResult CommandRefineCancelMonster(CommandMonsterCancelArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			if (!this.IsExist(this.aRefinings, args.monsterID))
			{
				return CommandResult.AlreadyFinished;
			}
			// Recorded before removal, because afterwards the index no longer tells whether the
			// head was cancelled.
			bool flag = this.GetIndex(this.aRefinings, args.monsterID) == 0;
			if (!this.RemoveMonster(this.aRefinings, args.monsterID))
			{
				return CommandResult.Failed;
			}
			BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(args.monsterID);
			Cost addCost = new Cost(monsterInfo.refine_cost_type, (long)monsterInfo.refine_cost);
			// The full refine cost of the one removed copy is given back.
			Singleton<LogicResource>.instance.Add(addCost);
			// The start resets only when the whole head entry is gone; if the head still has
			// copies, the elapsed time already spent keeps counting for the next copy.
			if (flag && !this.IsExist(this.aRefinings, args.monsterID))
			{
				this.refining_start_time = Clock.instance.GetTime();
			}
			this.UpdateState();
			return CommandResult.Success;
		}

		public override CommandResult CommandQuickFinishMonster(CommandMonsterQuickFinishArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			// GetQuickFinishState runs UpdateUnit first, so copies that are already done go to
			// stock before the gem cost is priced.
			switch (this.GetQuickFinishState(args.time))
			{
			case QuickFinishState.NotSupport:
			case QuickFinishState.NotEnoughGem:
				return CommandResult.Failed;
			case QuickFinishState.AlreadyFinished:
				return CommandResult.AlreadyFinished;
			default:
			{
				Cost quickFinishCost = this.GetQuickFinishCost(args.time);
				if (LogicCost.Pay(quickFinishCost.type, quickFinishCost.value))
				{
					// Every queued entry moves with its full count and is added to history in one
					// step.
					foreach (LogicUnit.MonsterDesc current in this.aRefinings)
					{
						this.AddMonster(this.aStocked, current.monster_id, current.num);
						this.RegisterLastCreateMonster(current.monster_id);
						this.AddHistoryCreationCount(current.monster_id, (uint)current.num);
					}
					this.aRefinings.Clear();
					this.refining_start_time = Clock.instance.GetTime();
					this.state = LogicUMonsterCamp.State.Waiting;
				}
				this.UpdateState();
				return CommandResult.Success;
			}
			}
		}

		public override CommandResult CommandRemoveMonster(CommandMonsterRemoveArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			if (!this.IsExist(this.aStocked, args.monsterID))
			{
				return CommandResult.Failed;
			}
			if (!this.RemoveMonster(this.aStocked, args.monsterID))
			{
				return CommandResult.Failed;
			}
			this.UpdateState();
			return CommandResult.Success;
		}

		public override CommandResult CommandRemoveMonsters(CommandMonstersRemoveArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			// Entries are removed in order; a failing entry returns Failed after earlier ones were
			// already removed, and UpdateState is skipped.
			foreach (RemoveMonsterInfo current in args.monsters)
			{
				if (!this.RemoveMonster(this.aStocked, current.monster_id, current.num))
				{
					return CommandResult.Failed;
				}
			}
			this.UpdateState();
			return CommandResult.Success;
		}

		public override List<LogicUnit.MonsterDesc> GetRefiningMonsters()
		{
			// Copies the list only; the MonsterDesc objects are shared with the camp, so changing
			// one changes the queue.
			return new List<LogicUnit.MonsterDesc>(this.aRefinings);
		}

		/// <summary>
		/// Remaining time of the head copy, refiningTime minus elapsed; 0 when the queue is empty
		/// or the span is negative, and below 0 if UpdateUnit has not run since the copy finished.
		/// </summary>
		public override int GetRefiningLeftTime()
		{
			int result = 0;
			if (this.aRefinings.Count > 0)
			{
				int num = LogicUnit.Span(this.refining_start_time, Clock.instance.GetTime());
				if (0 <= num)
				{
					LogicUnit.MonsterDesc monsterDesc = this.aRefinings[0];
					BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterDesc.monster_id);
					result = monsterInfo.refiningTime - num;
				}
			}
			return result;
		}

		/// <summary>
		/// Head copy's remaining time plus a full refiningTime for every other copy. E.g. head A×3
		/// (30 each, 10 left) and B×2 (60 each): 10 + 30·2 + 60·2 = 190.
		/// </summary>
		public override int GetTotalRefiningLeftTime()
		{
			int num = this.GetRefiningLeftTime();
			for (int i = 0; i < this.aRefinings.Count; i++)
			{
				LogicUnit.MonsterDesc monsterDesc = this.aRefinings[i];
				int copies = (i != 0) ? monsterDesc.num : (monsterDesc.num - 1);
				BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterDesc.monster_id);
				num += monsterInfo.refiningTime * copies;
			}
			return num;
		}

		public override List<LogicUnit.MonsterDesc> GetStockedMonsters()
		{
			return new List<LogicUnit.MonsterDesc>(this.aStocked);
		}

		public int GetRifiningNum(int id)
		{
			LogicUnit.MonsterDesc monsterDesc = this.aRefinings.Find(delegate(LogicUnit.MonsterDesc info)
			{
				if (info.monster_id == id)
				{
					return true;
				}
				return false;
			});
			if (monsterDesc != null)
			{
				return monsterDesc.num;
			}
			return 0;
		}

		public int GetStockedNum(int id)
		{
			LogicUnit.MonsterDesc monsterDesc = this.aStocked.Find(delegate(LogicUnit.MonsterDesc info)
			{
				if (info.monster_id == id)
				{
					return true;
				}
				return false;
			});
			if (monsterDesc != null)
			{
				return monsterDesc.num;
			}
			return 0;
		}

		public override long GetRefiningStartTime()
		{
			return this.refining_start_time;
		}

		public override void SetRefiningStartTime(long time)
		{
			this.refining_start_time = time;
		}

		/// <summary>
		/// Appends without merging or clearing; any type other than Stocked goes to the refining
		/// queue.
		/// </summary>
		public override void SetMonsterList(LogicUMonsterCamp.ListType type, LogicUnit.MonsterDesc[] monsters)
		{
			List<LogicUnit.MonsterDesc> list = (type != LogicUMonsterCamp.ListType.Stocked) ? this.aRefinings : this.aStocked;
			list.AddRange(monsters);
		}

		protected void UpdateState()
		{
			if (this.aRefinings.Count > 0)
			{
				this.state = LogicUMonsterCamp.State.Rifining;
			}
			else
			{
				this.state = LogicUMonsterCamp.State.Waiting;
			}
			this.RefreshStockState();
		}

		/// <summary>
		/// Sums housing for queued and stocked monsters plus one more of monsterID. E.g. capacity
		/// 20, stocked 11, queued 6: a cost of 3 totals 20 and is allowed, a cost of 4 totals 21
		/// and is refused.
		/// </summary>
		public bool HasCapacityForRefineMonster(int monsterID)
		{
			BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(monsterID);
			int num = 0;
			foreach (LogicUnit.MonsterDesc current in this.aRefinings)
			{
				num += current.num * MonsterDataHelper.GetMonsterInfo(current.monster_id).housingCost;
			}
			foreach (LogicUnit.MonsterDesc current2 in this.aStocked)
			{
				num += current2.num * MonsterDataHelper.GetMonsterInfo(current2.monster_id).housingCost;
			}
			num += monsterInfo.housingCost;
			if (num > this.monsterCapacity)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false with a zero gem cost when the queue is empty or stocked plus queued
		/// housing would exceed capacity; otherwise returns the priced cost and whether the player
		/// holds it.
		/// </summary>
		public bool CheckQuickFinish(out Cost cost)
		{
			if (this.aRefinings.Count <= 0)
			{
				cost = new Cost(ResourceType.Gem, 0L);
				return false;
			}
			// Adds housingCost for every queued copy.
			int num = this.usedCapacity;
			foreach (LogicUnit.MonsterDesc current in this.aRefinings)
			{
				num += current.num * MonsterDataHelper.GetMonsterInfo(current.monster_id).housingCost;
			}
			if (this.monsterCapacity >= num)
			{
				cost = this.GetQuickFinishCost(Clock.instance.GetTime());
				return Singleton<LogicResource>.instance.HasResource(cost);
			}
			cost = new Cost(ResourceType.Gem, 0L);
			return false;
		}

		/// <summary>
		/// Mode 0 lists entry 0 plus a pair chosen by whether the unit is under construction or
		/// upgrading; other modes use the base defaults.
		/// </summary>
		public override int[] GetActiveMenu(int modeNo)
		{
			if (modeNo == 0)
			{
				List<int> list = new List<int>();
				list.Add(0);
				LogicUnitStatus logicUnitStatus = this.status;
				if (logicUnitStatus != LogicUnitStatus.UnderConstruction && logicUnitStatus != LogicUnitStatus.Upgrading)
				{
					list.Add(1);
					list.Add(9);
				}
				else
				{
					list.Add(5);
					list.Add(6);
				}
				return list.ToArray();
			}
			return base.GetDefaultActiveMenus(modeNo);
		}

		public void AddHistoryCreationCount(int monster_id, uint num)
		{
			if (this.history == null)
			{
				this.history = new Dictionary<int, LogicUnit.HistoryDesc>();
			}
			LogicUnit.HistoryDesc historyDesc;
			if (this.history.TryGetValue(monster_id, out historyDesc) && historyDesc != null)
			{
				historyDesc.num += num;
			}
			else
			{
				// Clears a key that maps to null, so Add does not fail on a duplicate key.
				this.history.Remove(monster_id);
				historyDesc = new LogicUnit.HistoryDesc();
				historyDesc.id = monster_id;
				historyDesc.num = num;
				this.history.Add(monster_id, historyDesc);
			}
		}

		public uint GetHistoryCreationCount(int monster_id)
		{
			if (this.history == null)
			{
				return 0u;
			}
			LogicUnit.HistoryDesc historyDesc;
			if (!this.history.TryGetValue(monster_id, out historyDesc) || historyDesc == null)
			{
				return 0u;
			}
			return historyDesc.num;
		}

		/// <summary>
		/// Lists are appended through SetMonsterList, so this is meant for a camp with empty lists;
		/// history counts for ids already present are overwritten, not added.
		/// </summary>
		public override void RestoreMonsterCamp(UserUnitsList.Monsters monsters)
		{
			this.reRefineMonsterID = monsters.re_refine_monster_id;
			this.refining_start_time = monsters.refining_start_time;
			LogicUnit.MonsterDesc[] stocked = new LogicUnit.MonsterDesc[monsters.stocked.Length];
			for (int i = 0; i < stocked.Length; i++)
			{
				stocked[i] = new LogicUnit.MonsterDesc(monsters.stocked[i].monster_id, monsters.stocked[i].num);
			}
			this.SetMonsterList(LogicUMonsterCamp.ListType.Stocked, stocked);
			LogicUnit.MonsterDesc[] refinings = new LogicUnit.MonsterDesc[monsters.refinings.Length];
			for (int j = 0; j < refinings.Length; j++)
			{
				refinings[j] = new LogicUnit.MonsterDesc(monsters.refinings[j].monster_id, monsters.refinings[j].num);
			}
			this.SetMonsterList(LogicUMonsterCamp.ListType.Refining, refinings);
			if (monsters.history != null)
			{
				if (this.history == null)
				{
					this.history = new Dictionary<int, LogicUnit.HistoryDesc>();
				}
				UserUnitsList.Monsters.History[] histories = monsters.history;
				for (int k = 0; k < histories.Length; k++)
				{
					UserUnitsList.Monsters.History history = histories[k];
					LogicUnit.HistoryDesc historyDesc = null;
					if (this.history.TryGetValue(history.monster_id, out historyDesc))
					{
						historyDesc.num = history.num;
					}
					else
					{
						historyDesc = new LogicUnit.HistoryDesc();
						historyDesc.id = history.monster_id;
						historyDesc.num = history.num;
						this.history.Add(historyDesc.id, historyDesc);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when nothing is queued or the head copy has no time left. Atlas and sprite
		/// are filled only on the first call or when the head monster id differs from a previous
		/// snapshot.
		/// </summary>
		public override UnitProgressState GetProgressState(bool isFirstGet)
		{
			if (this.aRefinings.Count > 0)
			{
				int refiningLeftTime = this.GetRefiningLeftTime();
				if (refiningLeftTime > 0)
				{
					BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(this.aRefinings[0].monster_id);
					UnitProgressState unitProgressState = new UnitProgressState();
					unitProgressState.id = monsterInfo.monsterID;
					unitProgressState.workTime = monsterInfo.refiningTime;
					unitProgressState.remainingTime = this.GetRefiningLeftTime();
					if (isFirstGet || (this.oldProgressState != null && this.oldProgressState.id != unitProgressState.id))
					{
						unitProgressState.atlas = monsterInfo.atlas;
						unitProgressState.spriteName = monsterInfo.spriteName;
					}
					unitProgressState.normalizedTime = Utility.GetNormalizedTime(unitProgressState.remainingTime, unitProgressState.workTime);
					this.oldProgressState = unitProgressState;
					return unitProgressState;
				}
			}
			this.oldProgressState = null;
			return null;
		}

		/// <summary>
		/// Nonzero only for the portal type with both lists empty and a remembered monster; it is
		/// that monster's refine cost.
		/// </summary>
		public int rerefineCost
		{
			get
			{
				if (this.unitType != 300003 || this.aRefinings.Count > 0 || this.aStocked.Count > 0 || this.reRefineMonsterID == 0)
				{
					return 0;
				}
				BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(this.reRefineMonsterID);
				return monsterInfo.refine_cost;
			}
		}

		/// <summary>
		/// Under the same conditions as rerefineCost, queues one copy starting now and returns its
		/// id; no cost is paid in this method, and otherwise it returns 0.
		/// </summary>
		public int MonsterRerefine()
		{
			if (this.unitType != 300003 || this.aRefinings.Count > 0 || this.aStocked.Count > 0 || this.reRefineMonsterID == 0)
			{
				return 0;
			}
			this.refining_start_time = Clock.instance.GetTime();
			this.AddMonster(this.aRefinings, this.reRefineMonsterID);
			this.UpdateState();
			return this.reRefineMonsterID;
		}

		/// <summary>
		/// Picks the stocked head, then the queue head, both as live list objects; otherwise it
		/// builds a placeholder from reRefineMonsterID marked isLastMonsterInfo, or returns null
		/// when no info is found.
		/// </summary>
		public LogicUnit.MonsterDesc GetMonsterForLegendarySummonPortal()
		{
			if (this.aStocked.Count > 0)
			{
				return this.aStocked[0];
			}
			if (this.aRefinings.Count > 0)
			{
				return this.aRefinings[0];
			}
			BrisanixLogicMonsterInfo monsterInfo = MonsterDataHelper.GetMonsterInfo(this.reRefineMonsterID);
			if (monsterInfo != null)
			{
				return new LogicUnit.MonsterDesc
				{
					monster_id = monsterInfo.monsterID,
					isLastMonsterInfo = true
				};
			}
			return null;
		}

		private void RegisterLastCreateMonster(int monsterID)
		{
			if (this.isLegendarySummoningPortal)
			{
				this.reRefineMonsterID = monsterID;
			}
		}

		/// <summary>
		/// Changes state, because UpdateUnit runs first; it returns only AlreadyFinished,
		/// NotEnoughGem or OK.
		/// </summary>
		public QuickFinishState GetQuickFinishState(long time)
		{
			this.UpdateUnit(time);
			if (this.aRefinings.Count <= 0)
			{
				return QuickFinishState.AlreadyFinished;
			}
			if (!Singleton<LogicResource>.instance.HasResource(this.GetQuickFinishCost(time)))
			{
				return QuickFinishState.NotEnoughGem;
			}
			return QuickFinishState.OK;
		}

		/// <summary>
		/// Converts the total remaining refine time into a gem amount through the Time table.
		/// </summary>
		public Cost GetQuickFinishCost(long time)
		{
			long value = GemCostCalculator.Get(GemCostCalculator.TableType.Time, this.GetTotalRefiningLeftTime());
			return new Cost(ResourceType.Gem, value);
		}
	}
}
