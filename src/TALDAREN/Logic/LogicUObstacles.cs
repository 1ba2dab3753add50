/*
 * Runs an obstacle unit that the player removes over time: CommandRemove pays the remove cost and
 * sets a completion time, cancel restores it and refunds a payback, and quick finish pays gems to
 * complete at once. Reading isDestroySkip on a broken obstacle with a gem value credits those free
 * gems to the player once.
 */
using System.Collections.Generic;
using System.Linq;
namespace TALDAREN.Logic
{
	public class LogicUObstacles : LogicUnit
	{
		/// <summary>
		/// Guards the free-gem credit so each obstacle object adds it only once.
		/// </summary>
		private bool isSetFreeGem;
		private int m_Gem;
		private bool m_freegem;
		public override int freeGem
		{
			get
			{
				return m_Gem;
			}
			set
			{
				m_Gem = value;
			}
		}

		/// <summary>
		/// Reading this has a side effect: the first read while Broken with a nonzero freeGem
		/// credits the gems and sets the flag to true, and later reads return m_freegem, which the
		/// setter can change.
		/// </summary>
		public override bool isDestroySkip
		{
			get
			{
				if (status != LogicUnitStatus.Broken || freeGem == 0)
				{
					return false;
				}
				if(isSetFreeGem == false)
				{
					var PlayerDataProxy = LogicDataBase.instance.GetPlayerData();
					PlayerDataProxy.AddGem(GemType.Free, freeGem);
					isSetFreeGem = true;
					m_freegem = true;
				}

				return m_freegem;
			}
			set
			{
				m_freegem = value;
			}
		}

		public override CommandResult CommandRemove(CommandRemoveArgs args)
		{
			if (!PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			// The cost is charged first, and the command fails if it cannot be paid.
			if (!LogicCost.Pay(unitInfoCache.removeCost))
			{
				return CommandResult.Failed;
			}
			status = LogicUnitStatus.Removing;
			// Completion is args.time plus removeTime, and UpdateUnit is given the same time, so
			// the removal starts from the command's time.
			removeCompleteTime = args.time + unitInfoCache.removeTime;
			UpdateUnit(args.time);
			return CommandResult.Success;
		}

		public override CommandResult CommandRemoveCancel(CommandRemoveCancelArgs args)
		{
			if (!PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			// A removal with no time left counts as finished and cannot be cancelled.
			if (GetRemainTime(args.time) <= 0)
			{
				return CommandResult.AlreadyFinished;
			}
			status = LogicUnitStatus.Normal;
			removeCompleteTime = 0;
			SingletonMonoBehaviour<BuildersManager>.instance.isCanceled = true;
			SingletonMonoBehaviour<BuildersManager>.instance.ReleaseBuilder(args.unitID);
			Singleton<LogicResource>.instance.Add(unitInfoCache.removeCancelPayback);
			UpdateUnit(args.time);
			return CommandResult.Success;
		}

		public override CommandResult CommandQuickFinish(CommandQuickFinishArgs args)
		{
			if (!PreCommandProcessing(args.time))
			{
				return CommandResult.Failed;
			}
			if (GetRemainTime(args.time) <= 0)
			{
				return CommandResult.AlreadyFinished;
			}
			long needValueForQuickFinish = LogicCost.GetNeedGemForQuickFinish(this);
			if (!LogicCost.Pay(ResourceType.Gem, needValueForQuickFinish))
			{
				return CommandResult.Failed;
			}
			// Completion is set to the command's time, so the following UpdateUnit with that time
			// sees the removal as done.
			removeCompleteTime = args.time;
			SingletonMonoBehaviour<BuildersManager>.instance.ReleaseBuilder(args.unitID);
			UpdateUnit(args.time);
			return CommandResult.Success;
		}

		public override int[] GetActiveMenu(int modeNo)
		{
			if (modeNo == 0)
			{
				List<int> list = new List<int>();
				switch (status)
				{
				case LogicUnitStatus.Removing:
					list.Add(13);
					break;
				default:
					list.Add(4);
					break;
				}
				return list.ToArray();
			}
			return GetDefaultActiveMenus(modeNo);
		}
	}
}
