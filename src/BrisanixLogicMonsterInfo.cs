/*
 * Stores a monster's ID, level and research end time, and derives everything else on demand from
 * the monster master data, so the getters follow the current level. Current-level stats come from
 * nowLevelInfo. Research cost, research time and enhancer level come from nextLevelInfo, the entry
 * for level + 1. Both clamp to the last entry at max level. The refinable-level methods match the
 * master's refinable building list against a building type.
 */
using System;

public class BrisanixLogicMonsterInfo
{
    public int monsterID;

    public int level;

    public long researchEndTime;

    public MonsterMaster master
    {
        get
        {
            return Worker.WorkerMasterData.instance.monsterMaster[monsterID];
        }
    }

    /// <summary>
    /// Every monster returns the same cached atlas, looked up by a fixed name.
    /// </summary>
    public UIAtlas atlas
    {
        get
        {
            return TALDAREN.Singleton<BrisanixMonsterManager>.instance.atlasCache.Search("Monster_01_ref");
        }
    }

    public string localizeName
    {
        get
        {
            return TALDAREN.LocalizeManager.Get(master.name);
        }
    }

    public string localizeDescription
    {
        get
        {
            return TALDAREN.LocalizeManager.Get(master.description);
        }
    }

    public MonsterLevelInfo nowLevelInfo
    {
        get
        {
            // level_info is zero-based, so level N maps to index N - 1, and at or beyond maxLv the
            // index is held at the last entry. Example with 5 entries: level 3 gives index 2, and
            // level 7 gives index 4. A level of 0 or below gives a negative index and throws.
            int index = ((level >= maxLv) ? (maxLv - 1) : (level - 1));
            return Worker.WorkerMasterData.instance.monsterMaster[monsterID].level_info[index];
        }
    }

    public MonsterLevelInfo nextLevelInfo
    {
        get
        {
            // The index equals level, which is the entry for level + 1. At max level it returns
            // the same last entry as nowLevelInfo. Example with 5 entries: level 3 gives index 3
            // (level 4 data), and level 5 gives index 4.
            int index = ((level >= maxLv) ? (maxLv - 1) : level);
            return Worker.WorkerMasterData.instance.monsterMaster[monsterID].level_info[index];
        }
    }

    public int housingCost
    {
        get
        {
            return master.housing_cost;
        }
    }

    public int refiningTime
    {
        get
        {
            return (int)master.refining_time;
        }
    }

    public string spriteName
    {
        get
        {
            return nowLevelInfo.sprite_name;
        }
    }

    public int atk
    {
        get
        {
            return nowLevelInfo.atk;
        }
    }

    public int attr
    {
        get
        {
            return nowLevelInfo.attr;
        }
    }

    public int attr_sub
    {
        get
        {
            return nowLevelInfo.attr_sub;
        }
    }

    public int def
    {
        get
        {
            return nowLevelInfo.def;
        }
    }

    /// <summary>
    /// Read from the next level's entry, like the research getters below.
    /// </summary>
    public int enhancer_lv
    {
        get
        {
            return nextLevelInfo.enhancer_lv;
        }
    }

    public int hp
    {
        get
        {
            return nowLevelInfo.hp;
        }
    }

    public string prefab
    {
        get
        {
            return nowLevelInfo.prefab;
        }
    }

    public int refine_cost
    {
        get
        {
            return nowLevelInfo.refine_cost;
        }
    }

    public int refine_cost_type
    {
        get
        {
            return nowLevelInfo.refine_cost_type;
        }
    }

    public int research_cost
    {
        get
        {
            return nextLevelInfo.research_cost;
        }
    }

    public int research_cost_type
    {
        get
        {
            return nextLevelInfo.research_cost_type;
        }
    }

    public int research_time
    {
        get
        {
            return nextLevelInfo.research_time;
        }
    }

    public float spd
    {
        get
        {
            return nowLevelInfo.spd;
        }
    }

    public int exp
    {
        get
        {
            return nowLevelInfo.exp;
        }
    }

    public int disp_order
    {
        get
        {
            return master.disp_order;
        }
    }

    /// <summary>
    /// Max level equals the number of level entries in the master, so levels run from 1 to that
    /// count.
    /// </summary>
    public int maxLv
    {
        get
        {
            return master.level_info.Length;
        }
    }

    public bool isMaxLv
    {
        get
        {
            return level >= maxLv;
        }
    }

    public bool legend
    {
        get
        {
            return master.legend;
        }
    }

    public float effectValue
    {
        get
        {
            return master.passive_skill_effective_value;
        }
    }

    /// <summary>
    /// Builds the localization key from the monster ID and supplies two format arguments chosen per
    /// monster. Monster 1008 gets the raw value, then its percentage. Monster 1005 gets a shared
    /// master-data constant as a percentage, then the effect value as a percentage. Every other
    /// monster gets the percentage twice. Example: an effectValue of 0.15 gives 15 for a percentage
    /// argument.
    /// </summary>
    public string effectHelpText
    {
        get
        {
            string text = "Monster_Effect_Name_" + monsterID;
            switch (monsterID)
            {
                case 1008:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(effectValue);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
                case 1005:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(Worker.WorkerMasterData.instance.constants.minotaur_passive_skill_invoke_remain_hp_percent * 100f);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
                default:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(effectValue * 100f);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
            }
        }
    }

    /// <summary>
    /// Uses the same argument rules as effectHelpText, but with the "Monster_Effect_Info_" key
    /// prefix.
    /// </summary>
    public string effectHelpTextinInfoPage
    {
        get
        {
            string text = "Monster_Effect_Info_" + monsterID;
            switch (monsterID)
            {
                case 1008:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(effectValue);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
                case 1005:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(Worker.WorkerMasterData.instance.constants.minotaur_passive_skill_invoke_remain_hp_percent * 100f);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
                default:
                    {
                        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                        arrayList.Add(effectValue * 100f);
                        arrayList.Add(effectValue * 100f);
                        return TALDAREN.LocalizeManager.Get(text, arrayList);
                    }
            }
        }
    }

    /// <summary>
    /// Only the monster ID is taken from the master. Each instance starts at level 1 with a
    /// research end time of 0.
    /// </summary>
    public BrisanixLogicMonsterInfo(MonsterMaster master)
    {
        monsterID = master.monster_id;
        level = 1;
        researchEndTime = 0L;
    }

    /// <summary>
    /// Returns the level listed for the given building type, matched by entry ID. It returns 0 when
    /// the master has no list or has no entry for that type.
    /// </summary>
    public int GetRefinableLv(int unitType)
    {
        RefinableBuildingLv[] refinable_building_lvs = Worker.WorkerMasterData.instance.monsterMaster[monsterID].refinable_building_lvs;
        if (refinable_building_lvs == null)
        {
            return 0;
        }
        RefinableBuildingLv refinableBuildingLv = Array.Find(refinable_building_lvs, (RefinableBuildingLv info) => info.id == unitType);
        if (refinableBuildingLv == null)
        {
            return 0;
        }
        return refinableBuildingLv.lv;
    }

    /// <summary>
    /// True only when the master lists the portal's unit type and the portal's level is at least
    /// the listed level. Example: a listed level of 3 with portal level 2 gives false, and portal
    /// level 3 gives true.
    /// </summary>
    public bool CanCreate(BrisanixLogicUSummonPortal unit)
    {
        if (master.refinable_building_lvs == null)
        {
            return false;
        }
        RefinableBuildingLv refinableBuildingLv = Array.Find(master.refinable_building_lvs, (RefinableBuildingLv info) => info.id == unit.unitType);
        if (refinableBuildingLv == null || refinableBuildingLv.lv > unit.level)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike CanCreate, no level is compared. The monster must be in the Enemy category and list
    /// the building type at any level.
    /// </summary>
    public bool CanCreateByUnitType(int unitType)
    {
        if (master.refinable_building_lvs == null)
        {
            return false;
        }
        if (master.enemy_category != (uint)CommonDefine.EnemyCategory.Enemy)
        {
            return false;
        }
        RefinableBuildingLv refinableBuildingLv = Array.Find(master.refinable_building_lvs, (RefinableBuildingLv info) => info.id == unitType);
        if (refinableBuildingLv == null)
        {
            return false;
        }
        return true;
    }
}
