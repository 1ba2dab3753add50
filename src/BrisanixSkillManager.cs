/*
 * Tracks the local player's level for each skill by ID, on top of a flat array copy of the skill
 * master table. Initialize must run before any master lookup, because every query scans
 * cachedAllSkillInfo. SetPlayerSkillState then loads levels from the server response. Level checks
 * and costs read the master's level_info array, and points are spent through the player data
 * object. Class skill lists filter the master table by job type and by job level from
 * BrisanixJobManager, then sort by skill_seq_id.
 */
using TALDAREN.Logic;
using GameServer.Protocol;
using System;
using System.Collections.Generic;

public class BrisanixSkillManager : TALDAREN.Singleton<BrisanixSkillManager>
{

    #region 변수
    //Dic. key : skillID
    private Dictionary<int, BrisanixSkillState> skillStateDic = new Dictionary<int, BrisanixSkillState>();
    /// <summary>
    /// Stays null until Initialize runs, so lookups made before that fail.
    /// </summary>
    private SkillMaster[] cachedAllSkillInfo = null;
    #endregion
    #region 초기화
    public void Initialize()
    {
        int idx = 0;
        // Sizing the array to the master Count lets the foreach fill each slot exactly once.
        this.cachedAllSkillInfo = new SkillMaster[Worker.WorkerMasterData.instance.skillMaster.Count];
        foreach (var data in Worker.WorkerMasterData.instance.skillMaster.Values)
        {
            this.cachedAllSkillInfo[idx++] = data;
        }
    }
    /// <summary>
    /// Adds or overwrites entries by skill ID but never removes skills left out of the response; if
    /// an ID appears twice, the last one wins.
    /// </summary>
    public void SetPlayerSkillState(PlayersStatus.Response.Skill[] skills)
    {
        foreach (var serverSkill in skills)
        {
            BrisanixSkillState state = new BrisanixSkillState();
            state.id = serverSkill.skill_id;
            state.lv = serverSkill.lv;
            this.skillStateDic[serverSkill.skill_id] = state;
        }
    }
    #endregion
    #region 스킬레벨업
    /// <summary>
    /// level_info.Length is the maximum level, so with Length 5 a skill at lv 5 is maxed and an
    /// unknown skill at lv 0 is not; skillID must exist in the master table.
    /// </summary>
    public bool IsMaxLv(int skillID)
    {
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        BrisanixSkillState skillState = this.GetSkillState(skillID);
        int lv = skillState == null ? 0 : skillState.lv;
        if (lv >= skillMaster.level_info.Length)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// level_info[lv] holds the cost of reaching level lv+1, so a skill at lv 2 reads
    /// level_info[2]; at max level this returns 0.
    /// </summary>
    public int GetUseSkillPoint(int skillID)
    {
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        BrisanixSkillState skillState = this.GetSkillState(skillID);
        int lv = skillState == null ? 0 : skillState.lv;
        if (lv >= skillMaster.level_info.Length)
        {
            return 0;
        }
        return skillMaster.level_info[lv].skill_point;
    }
    /// <summary>
    /// Like GetUseSkillPoint this checks the max level first; at max level it returns false,
    /// since there is no next level to spend points on.
    /// </summary>
    public bool hasSkillPoint(int skillID)
    {
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        BrisanixSkillState skillState = this.GetSkillState(skillID);
        int lv = skillState == null ? 0 : skillState.lv;
        if (lv >= skillMaster.level_info.Length)
        {
            return false;
        }
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        return player.HasSkillPoint(skillMaster.level_info[lv].skill_point);
    }
    /// <summary>
    /// Replaces any existing state with level 1 and updates the job state before charging the
    /// level_info[0] cost.
    /// </summary>
    public void UnlockSkill(int skillID)
    {

        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        BrisanixSkillState skillState = new BrisanixSkillState();
        skillState.id = skillID;
        skillState.lv = 1;
        this.skillStateDic[skillID] = skillState;
        TALDAREN.Singleton<BrisanixJobManager>.instance.UpdateJobState();
        if (!player.UseSkillPoint(skillMaster.level_info[0].skill_point))
        {
        }
    }
    /// <summary>
    /// Requires an existing state for skillID. Points are charged first and the level goes up only
    /// if UseSkillPoint returns true, so lv 1 charges level_info[1] and becomes 2.
    /// </summary>
    public void LvupSkill(int skillID)
    {
        var player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        BrisanixSkillState skillState = this.GetSkillState(skillID);
        if (!player.UseSkillPoint(skillMaster.level_info[skillState.lv].skill_point))
        {
            return;
        }
        this.skillStateDic[skillID].lv++;
    }
    #endregion
    #region get
    public int GetSkillLv(int skillID)
    {
        BrisanixSkillState state;
        if (this.skillStateDic.TryGetValue(skillID, out state))
        {
            return state.lv;
        }
        return 0;
    }
    public BrisanixSkillState GetSkillState(int skillID)
    {
        BrisanixSkillState result;
        if (this.skillStateDic.TryGetValue(skillID, out result))
        {
            return result;
        }
        return null;
    }
    public int GetMaxSkillLv(int skillID)
    {
        SkillMaster skillMaster = this.GetSkillInfo(skillID);
        return skillMaster.level_info.Length;
    }
    /// <summary>
    /// A linear scan of the master copy that returns null when no entry has this ID.
    /// </summary>
    public SkillMaster GetSkillInfo(int skillID)
    {
        return Array.Find<SkillMaster>(this.cachedAllSkillInfo, info => info.id == skillID);
    }
    /// <summary>
    /// Returns the cached array itself rather than a copy, so a caller that changes it changes the
    /// manager's table.
    /// </summary>
    public SkillMaster[] GetAllSkillInfo()
    {
        return this.cachedAllSkillInfo;
    }
    public string GetSkillName(int skillID)
    {
        return TALDAREN.LocalizeManager.Get("name_" + this.GetSkillInfo(skillID).id);
    }
    /// <summary>
    /// Builds a fresh array of the current states, in dictionary enumeration order.
    /// </summary>
    public BrisanixSkillState[] GetAllSkillState()
    {
        int idx = 0;
        BrisanixSkillState[] result = new BrisanixSkillState[this.skillStateDic.Count];
        foreach (var item in this.skillStateDic.Values)
        {
            result[idx++] = item;
        }
        return result;
    }
    /// <summary>
    /// Subtracting the two values sorts by skill_seq_id in ascending order.
    /// </summary>
    private static Comparison<SkillMaster> classSkillOrder = new Comparison<SkillMaster>((a, b) => a.skill_seq_id - b.skill_seq_id);
    /// <summary>
    /// Keeps skills of jobType whose job level is at or below the class level recorded for that job
    /// type.
    /// </summary>
    public SkillMaster[] GetClassSkillList(int jobType)
    {
        Predicate<SkillMaster> isClassSkill = new Predicate<SkillMaster>((masterInfo) =>
        {
            if (masterInfo.job_type == jobType && TALDAREN.Singleton<BrisanixJobManager>.instance.GetJobLv(masterInfo.job_id) <= TALDAREN.Singleton<BrisanixJobManager>.instance.classLv[jobType])
            {
                return true;
            }
            else
            {
                return false;
            }
        });
        SkillMaster[] result = Array.FindAll<SkillMaster>(this.cachedAllSkillInfo, isClassSkill);
        Array.Sort<SkillMaster>(result, BrisanixSkillManager.classSkillOrder);
        return result;

    }
    private static Comparison<SkillMaster> skillAtLevelOrder = new Comparison<SkillMaster>((a, b) => a.skill_seq_id - b.skill_seq_id);
    /// <summary>
    /// Unlike the overload above, this needs an exact job level match and the same skill type.
    /// </summary>
    public SkillMaster[] GetClassSkillList(int jobType, int lv, BrisanixSkillType type)
    {
        Predicate<SkillMaster> isSkillAtLevel =  new Predicate<SkillMaster>((masterInfo) =>
        {
            if (masterInfo.job_type == jobType && TALDAREN.Singleton<BrisanixJobManager>.instance.GetJobLv(masterInfo.job_id) == lv && masterInfo.skill_type == type)
            {
                return true;
            }
            else
            {
                return false;
            }
        });
        SkillMaster[] result = Array.FindAll<SkillMaster>(this.cachedAllSkillInfo, isSkillAtLevel);
        Array.Sort<SkillMaster>(result, BrisanixSkillManager.skillAtLevelOrder);
        return result;

    }
    public int GetSkillCount()
    {
        return this.skillStateDic.Count;
    }
    #endregion
    #region 레이드
    public void ResetAllSkills()
    {
        // Clears only the player's levels; the master table copy stays.
        this.skillStateDic = new Dictionary<int, BrisanixSkillState>();
    }
    #endregion
}
public class BrisanixSkillState
{
    public int id;
    public int lv;
    /// <summary>
    /// Any level other than 0 counts as unlocked.
    /// </summary>
    public bool isUnlock { get { return lv == 0 ? false : true; } }
}
