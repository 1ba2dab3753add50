/*
 * Keeps one research per enhancer: a type, an id and an end time, where an id of zero means idle.
 * Starting a research pays the item's cost and sets the end time. Finishing pays gems for any time
 * left, raises the researched thing one level and clears the fields. Left time and gem cost are
 * both read against a given time, so the quick-finish check and the finish command agree.
 */
using System;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// The enhancer (labo): researches the next level of a monster, a spell or the equipment cost,
/// one at a time, over the research time of that level.
/// </summary>
public class LogicULabo : LogicUnit
{
	/// <summary>研究の種類(UserEnhancersResearch.ResearchType)</summary>
	public int researchType;
	/// <summary>研究しているもののID(0なら研究していない)</summary>
	public int researchId;
	/// <summary>研究の終わる時刻</summary>
	public long researchEndTime;

	public bool isWorking()
	{
		return researchId != 0;
	}

	/// <summary>研究中のもの(研究していなければnull)</summary>
	public EnhancerItem currentReseachDesc
	{
		get
		{
			if (!isWorking())
			{
				return null;
			}
			// A fresh item is built on each read, carrying only the type and id.
			EnhancerItem item = new EnhancerItem();
			item.researchType = (UserEnhancersResearch.ResearchType)researchType;
			item.id = researchId;
			return item;
		}
	}

	public override void RestoreEnhancer(UserUnitsList.Enhancer enhancer)
	{
		researchType = enhancer.research_type;
		researchId = enhancer.research_id;
		researchEndTime = enhancer.research_end_time;
	}

	public override int GetResearchId()
	{
		return researchId;
	}

	public override int GetResearchType()
	{
		return isWorking() ? researchType : -1;
	}

	public override int GetResearchLeftTime()
	{
		return GetLeftTime(Clock.instance.GetTime());
	}

	private int GetLeftTime(long time)
	{
		// Example: end 1000 and time 940 give 60. Times past the end give 0, and an idle unit
		// gives 0.
		return isWorking() ? (int)Math.Max(0, researchEndTime - time) : 0;
	}

	public Cost GetQuickFinishCost(long time)
	{
		return new Cost(ResourceType.Gem, GemCostCalculator.Get(GemCostCalculator.TableType.Time, GetLeftTime(time)));
	}

	public QuickFinishState GetQuickFinishState(long time)
	{
		if (!isWorking())
		{
			return QuickFinishState.NotSupport;
		}
		// An ended research reports AlreadyFinished before any gem check, so it never asks for
		// gems.
		if (GetLeftTime(time) <= 0)
		{
			return QuickFinishState.AlreadyFinished;
		}
		if (!Singleton<LogicResource>.instance.HasResource(GetQuickFinishCost(time)))
		{
			return QuickFinishState.NotEnoughGem;
		}
		return QuickFinishState.OK;
	}

	public override CommandResult CommandEnhancersResearch(CommandEnhancersResearchArgs args)
	{
		if (!PreCommandProcessing(args.time))
			return CommandResult.Failed;

		// A second research cannot start while one is running.
		if (isWorking())
			return CommandResult.Failed;

		EnhancerItem item = new EnhancerItem();
		item.researchType = (UserEnhancersResearch.ResearchType)args.researchType;
		item.id = args.researchId;

		// The fields are set only after payment succeeds, so a failed payment leaves the unit
		// idle.
		if (!LogicCost.Pay(item.cost))
			return CommandResult.Failed;

		researchType = args.researchType;
		researchId = args.researchId;
		// The end time is the command time plus the research time the item gives for its next
		// level.
		researchEndTime = args.time + item.nextLevelResearchTime;

		UnitManager.instance.OnUnitStatusChanged(unitID);
		return CommandResult.Success;
	}

	/// <summary>
	/// Ends the research: what is left of the research time is paid in gems, then the researched
	/// thing goes up one level.
	/// </summary>
	public override CommandResult CommandEnhancersFinish(CommandEnhancersFinishArgs args)
	{
		if (!PreCommandProcessing(args.time))
			return CommandResult.Failed;

		if (!isWorking())
			return CommandResult.Failed;

		// Gems are charged only while time is left; a research past its end finishes for free.
		if (GetLeftTime(args.time) > 0 && !LogicCost.Pay(GetQuickFinishCost(args.time)))
			return CommandResult.Failed;

		switch ((UserEnhancersResearch.ResearchType)researchType)
		{
			case UserEnhancersResearch.ResearchType.Monster:
				MonsterDataHelper.GetMonsterInfo(researchId).level += 1;
				break;
			case UserEnhancersResearch.ResearchType.Spell:
				Singleton<BrisanixSpellManager>.instance.LvUp(researchId);
				break;
			case UserEnhancersResearch.ResearchType.EquipmentCost:
				((BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData()).EquipmentCostLvUp();
				break;
		}

		// Cleared after the level up, leaving the unit idle for the next research.
		researchType = 0;
		researchId = 0;
		researchEndTime = 0;

		UnitManager.instance.OnUnitStatusChanged(unitID);
		return CommandResult.Success;
	}
}
