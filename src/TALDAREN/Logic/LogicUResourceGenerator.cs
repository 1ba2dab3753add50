/*
 * Generates one resource type over time and tracks the uncollected amount in production seconds.
 * Stock is banked seconds plus time since lastCollectTime, with boosted time counted double,
 * capped at the seconds needed to fill tmpCapacity and converted at productRate per hour.
 * Collecting moves as much as global storage can hold into LogicResource and keeps the rest banked
 * as seconds. RefreshStatus loads these fields from the base unit's saved values, and state
 * decides whether collecting is allowed.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Logic
{
	public class LogicUResourceGenerator : LogicUnit
	{
		public ResourceGeneratorStockStatus state;

		public ResourceType resourceType;

		/// <summary>
		/// Start of time not yet banked into tmpStockedSec.
		/// </summary>
		private long lastCollectTime;

		private long tmpCapacity;

		/// <summary>
		/// Seconds of production carried over from an earlier collect that storage could not take.
		/// </summary>
		private long tmpStockedSec;

		private LogicUResourceGenerator()
		{
		}

		public LogicUResourceGenerator(ResourceType resourceType)
		{
			this.resourceType = resourceType;
		}

		public override bool UpdateUnit(long time)
		{
			bool flag = base.UpdateUnit(time);
			// State is refreshed only when the base update succeeds.
			if (!flag)
			{
				return false;
			}
			this.RefreshStockState();
			return true;
		}

		private void RefreshStockState()
		{
			long stock = this.GetStock(this.resourceType);
			// The threshold is 5% of capacity, e.g. 50 for capacity 1000: stock 49 gives
			// NotEnoughStock, and 50 or more gives StorageMax when global storage is full, else
			// Ok.
			float minStock = (float)base.unitInfoCache.resourceCapacity * 0.05f;
			if ((float)stock >= minStock)
			{
				if (Singleton<LogicResource>.instance.IsFullStorage((int)this.resourceType))
				{
					this.state = ResourceGeneratorStockStatus.StorageMax;
				}
				else
				{
					this.state = ResourceGeneratorStockStatus.Ok;
				}
			}
			else
			{
				this.state = ResourceGeneratorStockStatus.NotEnoughStock;
			}
		}

		public override CommandResult CommandCollect(CommandCollectArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			if (this.status != LogicUnitStatus.Normal)
			{
				return CommandResult.Failed;
			}
			// Uses the state from the last refresh, so a collect needs Normal status and at least
			// the 5% stock.
			if (this.state != ResourceGeneratorStockStatus.Ok)
			{
				return CommandResult.Failed;
			}
			this.CollectStock(args.time);
			this.UpdateUnit(args.time);
			return CommandResult.Success;
		}

		public override CommandResult CommandBoost(CommandBoostArgs args)
		{
			if (!base.PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			if (!this.CanBoost())
			{
				return CommandResult.Failed;
			}
			Cost boostCost = this.boostCost;
			LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
			if (!playerData.PayGem(boostCost.value))
			{
				return CommandResult.Failed;
			}
			// Collects before the boost starts so earlier time is not doubled, then drops any
			// seconds storage could not take.
			this.CollectStock(args.time);
			this.tmpStockedSec = 0L;
			this.boostStartTime = args.time;
			this.boostEndTime = args.time + this.boostTime;
			this.UpdateUnit(args.time);
			return CommandResult.Success;
		}

		public override CommandResult CommandUpgrade(CommandUpgradeArgs args)
		{
			CommandResult commandResult = base.CommandUpgrade(args);
			if (commandResult == CommandResult.Success)
			{
				// A successful upgrade ends the boost at once.
				this.boostEndTime = args.time;
			}
			return commandResult;
		}

		public override CommandResult CommandCancel(CommandCancelArgs args)
		{
			CommandResult commandResult = base.CommandCancel(args);
			if (commandResult == CommandResult.Success)
			{
				// After a successful cancel, accumulation restarts from that time.
				this.lastCollectTime = args.time;
			}
			return commandResult;
		}

		public override void RefreshStatus()
		{
			this.lastCollectTime = base.lastResourceCollectedTime;
			this.tmpCapacity = base.unitInfoCache.resourceCapacity;
			this.tmpStockedSec = base.resourceStockedSec;
		}

		public bool CanCollect()
		{
			this.RefreshStockState();
			return this.state == ResourceGeneratorStockStatus.Ok;
		}

		public override bool CanBoost()
		{
			return base.boostTime > 0 && !base.isBoosting;
		}

		public override int boostTimeLeft
		{
			get
			{
				return LogicUnit.Span(Clock.instance.GetTime(), base.boostEndTime);
			}
		}

		public override long GetTmpCapacity(ResourceType resourceType)
		{
			if (this.resourceType != resourceType)
			{
				return 0L;
			}
			return this.tmpCapacity;
		}

		private double ProductionPerSec()
		{
			int productRate = base.unitInfoCache.productRate;
			// Per-hour rate as per second; e.g. 3600 per hour is 1 per second.
			return productRate / 3600.0;
		}

		private long SecToResource(long sec)
		{
			// Rounds down, e.g. 50 s at 100 per hour is 1.39, giving 1.
			return (long)Math.Floor(sec * this.ProductionPerSec());
		}

		private long ResourceToSec(long res)
		{
			// Rounds up, so converting back never undercounts: 1 resource at 100 per hour needs 36
			// s.
			return (long)Math.Ceiling(res / this.ProductionPerSec());
		}

		/// <summary>
		/// E.g. last collect at 0, boost end at 100, now 300: 100 boosted plus 200 unboosted gives
		/// 200 + 100·2 = 400 s plus banked seconds, capped at the capacity in seconds; a boost that
		/// ended before the last collect adds nothing.
		/// </summary>
		private long CalcStockSec(ResourceType resourceType, long currentTime)
		{
			if (currentTime <= this.lastCollectTime)
			{
				return 0L;
			}
			int boostRate = 2;
			long boostEnd = (base.boostEndTime <= this.lastCollectTime) ? this.lastCollectTime : Math.Min(base.boostEndTime, currentTime);
			long boostedSec = boostEnd - this.lastCollectTime;
			long unboostedSec = currentTime - this.lastCollectTime - boostedSec;
			return Math.Min(this.tmpStockedSec + unboostedSec + boostedSec * boostRate, this.ResourceToSec(this.GetTmpCapacity(resourceType)));
		}

		public override long GetStock(ResourceType resourceType)
		{
			// A unit that is not Normal shows no stock; otherwise stock is measured at the current
			// clock time.
			if (this.status != LogicUnitStatus.Normal)
			{
				return 0L;
			}
			long time = Clock.instance.GetTime();
			return this.SecToResource(this.CalcStockSec(resourceType, time));
		}

		/// <summary>
		/// E.g. 400 s banked at 3600 per hour is 400 resource; with 250 free storage it adds 250,
		/// removes 250 s and keeps 150 s. With storage full nothing is added and every second stays
		/// banked.
		/// </summary>
		protected void CollectStock(long time)
		{
			this.tmpStockedSec = this.CalcStockSec(this.resourceType, time);
			this.lastCollectTime = time;
			long stock = Singleton<LogicResource>.instance.GetStock(this.resourceType);
			long capacity = Singleton<LogicResource>.instance.GetCapacity(this.resourceType);
			if (stock < capacity)
			{
				long b = capacity - stock;
				long resource = this.SecToResource(this.tmpStockedSec);
				long num = Math.Min(resource, b);
				Singleton<LogicResource>.instance.Add(this.resourceType, num);
				this.tmpStockedSec -= this.ResourceToSec(num);
			}
			this.RefreshStockState();
		}

		protected override void LevelUpEvent(long time)
		{
			// Restarts accumulation and takes the new capacity without collecting.
			this.lastCollectTime = time;
			this.tmpCapacity = base.unitInfoCache.resourceCapacity;
			this.tmpStockedSec = 0L;
		}

		protected override void UpgradeEvent(long time)
		{
			// Collects at the old rate, then drops the seconds storage could not take before the
			// base upgrade handling runs.
			this.CollectStock(time);
			this.lastCollectTime = time;
			this.tmpStockedSec = 0L;
			base.UpgradeEvent(time);
		}

		public override int[] GetActiveMenu(int modeNo)
		{
			// Mode 0 lists entry 0 plus a pair chosen by construction or upgrade status; other
			// modes use base defaults.
			if (modeNo == 0)
			{
				List<int> list = new List<int>();
				list.Add(0);
				LogicUnitStatus logicUnitStatus = this.status;
				if (logicUnitStatus != LogicUnitStatus.UnderConstruction && logicUnitStatus != LogicUnitStatus.Upgrading)
				{
					list.Add(1);
					list.Add(12);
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
	}
}
