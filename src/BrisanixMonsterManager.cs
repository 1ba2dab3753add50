using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// プレイヤーのモンスター (レベル・研究の終わる時刻) の管理。研究できるかの判定、クエスト進捗、召喚ポータルに出すモンスター効果の行を作る。
/// </summary>
public class BrisanixMonsterManager : TALDAREN.Singleton<BrisanixMonsterManager>
{
	public UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");

	/// <summary>マスターの全モンスターを登録する (レベル 1 から)</summary>
	public void Initialize()
	{
		MonsterDataHelper.GetAllMonsterInfo();
	}

	public void SetMonsterLevel(int monsterID, int lv, long researchEndTime)
	{
		BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(monsterID);
		info.level = lv;
		info.researchEndTime = researchEndTime;
	}

	public BrisanixLogicMonsterInfo GetMonsterInfo(int monsterID)
	{
		return MonsterDataHelper.GetMonsterInfo(monsterID);
	}

	/// <summary>
	/// 研究できるか。持っている召喚ポータルのどれでも作れないモンスターは MonsterCreatDisable、
	/// 次に最大レベル、最後にエンハンサーのレベルを調べる。
	/// </summary>
	public ResearchState CanResearch(int enhancerLv, int monsterID)
	{
		ResearchState state = new ResearchState();
		BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(monsterID);

		List<LogicUnit> units = LogicDataBase.instance.GetAllUnit();
		bool canCreate = units.Exists((LogicUnit unit) => {
			BrisanixLogicUSummonPortal portal = unit as BrisanixLogicUSummonPortal;
			return portal != null && info.CanCreate(portal);
		});
		if (!canCreate)
		{
			state.state = ResearchState.State.MonsterCreatDisable;
			return state;
		}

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

	/// <summary>モンスターの研究が終わった時のクエスト進捗 (レベルを上げた後に呼ぶ)</summary>
	public void CallQuest04(int monsterID)
	{
		BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(monsterID);
		BrisanixQuestManager questManager = BrisanixQuestManager.instance;
		if (null != questManager)
		{
			questManager.CheckClearQuest(questManager.GetCompleteID_QuestType004(monsterID, info.level));
		}
	}

	/// <summary>モンスター効果の一覧: モンスターの種類ごとに1行 (名前, 効果の文)</summary>
	public LineText[] GetMonsterEffectLineText(LogicUnit.MonsterDesc[] monsters)
	{
		List<LineText> lines = new List<LineText>();
		List<int> listed = new List<int>();
		foreach (LogicUnit.MonsterDesc desc in monsters)
		{
			if (listed.Contains(desc.monster_id))
			{
				continue;
			}
			listed.Add(desc.monster_id);
			BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(desc.monster_id);
			lines.Add(new LineText(info.localizeName, info.effectHelpText));
		}
		return lines.ToArray();
	}
}
