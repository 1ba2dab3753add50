/*
 * Keeps per-spell research state in LogicDataBase. Initialize creates one spell info per master
 * entry, and the setters and LvUp change level and research end time on that shared info.
 * CanResearch combines the magic lab's creatability check with the level rules. It also counts
 * spells made across spell factory buildings and passes a spell's current level to the quest
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;

public class BrisanixSpellManager : TALDAREN.Singleton<BrisanixSpellManager>
{
    public UIAtlasCache atlasCache = new UIAtlasCache("Atlas/");

    /// <summary>
    /// Registers one BrisanixLogicSpellInfo per spell master entry, so every later lookup by spell ID
    /// assumes this has run first.
    /// </summary>
    public void Initialize()
    {
        foreach (SpellMaster spell in Worker.WorkerMasterData.instance.spellMaster.Values)
        {
            BrisanixLogicSpellInfo spellInfo = new BrisanixLogicSpellInfo(spell);
            LogicDataBase.instance.AddSpellInfo(spellInfo);
        }
    }

    /// <summary>
    /// Overwrites both values on the shared spell info as given; unlike LvUp it keeps whatever end
    /// time is passed in.
    /// </summary>
    public void SetSpellState(int spellID, int lv, long researchEndTime)
    {
        BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(spellID);
        spellInfo.level = lv;
        spellInfo.researchEndTime = researchEndTime;
    }

    public BrisanixLogicSpellInfo GetSpellInfo(int spellId)
    {
        return LogicDataBase.instance.GetSpellInfo(spellId);
    }

    /// <summary>
    /// Finishes research: raises the level by one and clears the end time to 0, so
    /// GetResearchEndTime returns 0 afterwards.
    /// </summary>
    public void LvUp(int spellID)
    {
        BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(spellID);
        spellInfo.level += 1;
        spellInfo.researchEndTime = 0;
    }

    public long GetResearchEndTime(int id)
    {
        return LogicDataBase.instance.GetSpellInfo(id).researchEndTime;
    }

    /// <summary>
    /// Checks run in order and the first failing one decides: the magic lab must be able to create
    /// the spell, the spell must not be at max level, then enhancerLv must reach the spell's
    /// requirement. E.g. enhancerLv 3 against enhancer_lv 5 gives NotEnoughEnhancerLv with
    /// needEnhancerLv 5; enhancerLv 5 gives OK.
    /// </summary>
    public ResearchState     CanResearch(int enhancerLv, int id)
    {
        ResearchState state = new ResearchState();

        bool canCreateFlg = BrisanixMagicLabManager.instance.CanCreateSpell(id);

        if (!canCreateFlg)
        {
            state.state = ResearchState.State.SpellCreatDisable;
            return state;
        }

        BrisanixLogicSpellInfo info = LogicDataBase.instance.GetSpellInfo(id);

        if (info.isMaxLv == true)
        {
            state.state = ResearchState.State.MaxLv;
        }
        else
        {
            if (enhancerLv >= info.enhancer_lv)
            {
                state.state = ResearchState.State.OK;
            }
            else
            {
                state.state = ResearchState.State.NotEnoughEnhancerLv;
                state.needEnhancerLv = info.enhancer_lv;
            }
        }

        return state;
    }

    /// <summary>
    /// True only if some unit is a MagicLab above level 0; a level 0 lab does not count.
    /// </summary>
    public bool existsUnit()
    {
        List<LogicUnit> units = LogicDataBase.instance.GetAllUnit();
        LogicUnit foundUnit = units.Find((LogicUnit unit) => { return unit.unitType == (int)BrisanixUnitTypes.MagicLab && unit.level > 0; });
        if (foundUnit != null)
        {
            return true;

        }
        return false;
    }

    /// <summary>
    /// Sums this spell's creation history over every building of type 301 that is a
    /// LogicUSpellFactories; null entries and other unit classes are skipped, and a null list
    /// yields 0.
    /// </summary>
    public uint GetTotalSpellCreatedCount(int spellId)
    {
        List<LogicUnit> logicUnits = TALDAREN.UnitManager.instance.FindBuildingTyps(301);
        if (logicUnits == null)
        {
            return 0;

        }
        uint count = 0;
        foreach (LogicUnit logicUnit in logicUnits)
        {
            if (logicUnit == null)
            {
                continue;

            }
            LogicUSpellFactories factory = logicUnit as TALDAREN.Logic.LogicUSpellFactories;
            if (factory == null)
            {
                continue;

            }
            count += factory.GetHistoryCreationCount(spellId);
        }
        return count;
    }

    /// <summary>
    /// Asks for the type-006 completion ID for this spell at its current level; nothing happens
    /// when there is no quest manager.
    /// </summary>
    public void CallQuest06(int spellID)
    {
        BrisanixLogicSpellInfo spellInfo = this.GetSpellInfo(spellID);
        BrisanixQuestManager questManager = BrisanixQuestManager.instance;
        if(null != questManager)
        {
            questManager.CheckClearQuest(
                questManager.GetCompleteID_QuestType006(spellID, spellInfo.level)
            );
        }
    }
}
