using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

/// <summary>
/// Wraps LogicDataBase monster records: level, research end time and research eligibility, the
/// effect lines of stocked monsters, and the quest check after a research.
/// </summary>
public class BrisanixMonsterManager : TALDAREN.Singleton<BrisanixMonsterManager>
{
	public UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");

	/// <summary>
	/// Registers one BrisanixLogicMonsterInfo per monster master entry; later lookups by monster
	/// ID assume this has run first.
	/// </summary>
	public void Initialize()
	{
		foreach (MonsterMaster monster in WorkerMasterData.instance.monsterMaster.Values)
		{
			LogicDataBase.instance.GetMonsterInfoTabel()[monster.monster_id.ToString()] = new BrisanixLogicMonsterInfo(monster);
		}
	}

	/// <summary>
	/// Null for an unknown monster ID.
	/// </summary>
	public BrisanixLogicMonsterInfo GetMonsterInfo(int monsterID)
	{
		return MonsterDataHelper.GetMonsterInfo(monsterID);
	}

	public void SetMonsterLevel(int monsterID, int lv, long researchEndTime)
	{
		BrisanixLogicMonsterInfo info = GetMonsterInfo(monsterID);
		if (info == null)
		{
			return;
		}
		info.level = lv;
		info.researchEndTime = researchEndTime;
	}

	/// <summary>
	/// Checks in order: a monster no portal can make, the level cap, then the enhancer level.
	/// </summary>
	public ResearchState CanResearch(int enhancerLv, int monsterID)
	{
		ResearchState state = new ResearchState();
		if (!SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.CanCreateMonsterForEnhancer(monsterID))
		{
			state.state = ResearchState.State.MonsterCreatDisable;
			return state;
		}
		BrisanixLogicMonsterInfo info = GetMonsterInfo(monsterID);
		if (info.isMaxLv)
		{
			state.state = ResearchState.State.MaxLv;
		}
		else if (enhancerLv >= info.enhancer_lv)
		{
			state.state = ResearchState.State.OK;
		}
		else
		{
			state.state = ResearchState.State.NotEnoughEnhancerLv;
			state.needEnhancerLv = info.enhancer_lv;
		}
		return state;
	}

	/// <summary>
	/// One line per stocked monster kind with a passive effect: the monster's name and the effect
	/// of all its stocked heads together.
	/// </summary>
	public LineText[] GetMonsterEffectLineText(LogicUnit.MonsterDesc[] descs)
	{
		var counts = new Dictionary<int, int>();
		var order = new List<int>();
		foreach (LogicUnit.MonsterDesc desc in descs)
		{
			if (!counts.ContainsKey(desc.monster_id))
			{
				counts[desc.monster_id] = 0;
				order.Add(desc.monster_id);
			}
			counts[desc.monster_id] += desc.num;
		}
		var lines = new List<LineText>();
		foreach (int monsterID in order)
		{
			BrisanixLogicMonsterInfo info = GetMonsterInfo(monsterID);
			if (info == null || info.master.passive_skill_effective_value == 0f)
			{
				continue;
			}
			float value = info.master.passive_skill_effective_value * counts[monsterID];
			lines.Add(new LineText(info.localizeName, "+" + value));
		}
		return lines.ToArray();
	}

	/// <summary>
	/// The quest completion ID depends on the monster's current level, so call this after the
	/// level has been updated.
	/// </summary>
	public void CallQuest04(int monsterID)
	{
		BrisanixLogicMonsterInfo info = GetMonsterInfo(monsterID);
		BrisanixQuestManager questManager = BrisanixQuestManager.instance;
		if (null != questManager && info != null)
		{
			questManager.CheckClearQuest(questManager.GetCompleteID_QuestType004(monsterID, info.level));
		}
	}
}
