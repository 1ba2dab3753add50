/*
 * Builds a static table of command-condition delegates, indexed by ID, that enemy command patterns
 * use to decide whether a chosen attack target is acceptable. Get fills the table on first use and
 * returns the delegate at the position the ID names, in registration order. Every condition takes
 * the same arguments: a per-entry parameter, a source of target candidates and the attack target.
 * Most per-target checks come in three forms, which test any candidate, every candidate, or only
 * the attack target.
 */
using TALDAREN.Network.CommonResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnemyAI
{
    public static class CommandConditionDDB
    {
        /// <summary>
        /// An entry's index is its ID, so inserting or reordering entries changes which condition
        /// each later ID selects.
        /// </summary>
        static List<CommandCD> list;
        /// <summary>
        /// A WeakReference does not keep the EnemyCtrl alive, and the owner property casts Target
        /// back, which gives null once the enemy has been collected.
        /// </summary>
        static WeakReference _owner;

        /// <summary>
        /// Returns null for an ID outside 0 to Count-1 instead of throwing; with the 19 entries
        /// registered below, ID 19 gives null.
        /// </summary>
        public static CommandCD Get(int id)
        {
            // The first Get builds the table, so callers need not call CreateList first.
            if (list == null)
            {
                CreateList();
            }
            if (id < 0 || id >= list.Count)
            {
                return null;
            }
            return list[id];
        }

        /// <summary>
        /// Discards the current table and registers every entry again in the same order.
        /// </summary>
        public static void CreateList()
        {
            list = new List<CommandCD>();
            CreateListFromExcel();
        }

        static EnemyCtrl owner
        {
            get
            {
                return (EnemyCtrl)_owner.Target;
            }
        }

        /// <summary>
        /// The field is static, so the latest call sets the owner for all conditions.
        /// </summary>
        public static void SetDDBUserInfo(EnemyCtrl owner)
        {
            _owner = new WeakReference(owner);
        }

        #region 各種条件判定

        /// <summary>
        /// ID 0; always passes and ignores its arguments.
        /// </summary>
        public static bool Unconditional(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return true;
        }


        /// <summary>
        /// ID 1; param must be a boxed int or the unboxing cast throws. The candidate delegate runs
        /// on each check, so the count is current: with param 3, two candidates give false and
        /// three or more give true.
        /// </summary>
        public static bool MoreTargetsOften(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return targetCandidate().Count >= (int)param;
        }

        #region ターゲット候補状態
        /// <summary>
        /// Per-target predicate that DoCommandConditionAny and DoCommandConditionAll apply to each
        /// candidate.
        /// </summary>
        delegate bool CommandConditionCondition(ActorCtrl target);
        #region 吹き飛ばし
        /// <summary>
        /// Looks up each active skill's parameters by id and level through the target's own
        /// SkillBase component; a target without that component, or with no active skills, gives
        /// false.
        /// </summary>
        private static bool SettedKnockBackSkill(ActorCtrl target)
        {
            var activeSkills = target.status.activeSkills;
            // True as soon as any active skill carries the knock-back condition.
            foreach (var skill in activeSkills)
            {
                var skillBase = target.GetComponent<SkillBase>();
                if (skillBase != null)
                {
                    var skillParam = skillBase.GetSkillParam(skill.id, skill.lv);
                    // conditionsBit is a bit set indexed by the Condition enum value, so an enum
                    // value n tests the mask 1 << n; for example n = 3 tests mask 8.
                    if ((skillParam.conditionsBit & (UInt32)(1 << (int)CommonDefine.Condition.KnockBack)) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ID 2; true if at least one candidate qualifies, and false when there are no candidates.
        /// </summary>
        public static bool SettedKnockBackSkillAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => SettedKnockBackSkill(target));
        }
        /// <summary>
        /// ID 3; true only if every candidate qualifies, and also true when there are no
        /// candidates.
        /// </summary>
        public static bool SettedKnockBackSkillAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => SettedKnockBackSkill(target));
        }
        /// <summary>
        /// ID 4; tests only the attack target and ignores the candidates.
        /// </summary>
        public static bool SettedKnockBackSkillAT(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return SettedKnockBackSkill(attackTarget);
        }
        #endregion

        #region バッドステータス
        /// <summary>
        /// Walks the skills the same way as SettedKnockBackSkill, but a skill matches when its
        /// conditionsBit has any one of the seven listed status bits.
        /// </summary>
        private static bool SettedBadStatusSkill(ActorCtrl target)
        {
            var badStatus = new[]{
                            CommonDefine.Condition.Confusion,
                            CommonDefine.Condition.Paralyze,
                            CommonDefine.Condition.Blind,
                            CommonDefine.Condition.Poisoning,
                            CommonDefine.Condition.AttackDown,
                            CommonDefine.Condition.DefenceDown,
                            CommonDefine.Condition.SpeedDown
                        };
            var activeSkills = target.status.activeSkills;
            foreach (var skill in activeSkills)
            {
                var skillBase = target.GetComponent<SkillBase>();
                if (skillBase != null)
                {
                    var skillParam = skillBase.GetSkillParam(skill.id, skill.lv);
                    foreach (var status in badStatus)
                    {
                        if ((skillParam.conditionsBit & (UInt32)(1 << (int)status)) != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// IDs 5, 6 and 7 give the any, all and attack-target forms of the bad-status check.
        /// </summary>
        public static bool SettedBadStatusSkillAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => SettedBadStatusSkill(target));
        }
        public static bool SettedBadStatusSkillAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => SettedBadStatusSkill(target));
        }
        public static bool SettedBadStatusSkillAT(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return SettedBadStatusSkill(attackTarget);
        }
        #endregion

        #region 状態変化無効化アップ
        /// <summary>
        /// Reads the status flag directly, with no skill lookup, and passes when _immune is false.
        /// </summary>
        private static bool SettedImmuneSkill(ActorCtrl target)
        {
            return target.status._immune == false;
        }
        /// <summary>
        /// IDs 8, 9 and 10 give the any, all and attack-target forms of this check.
        /// </summary>
        public static bool SettedImmuneSkillAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => SettedImmuneSkill(target));
        }
        public static bool SettedImmuneSkillAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => SettedImmuneSkill(target));
        }
        public static bool SettedImmuneSkillAT(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return SettedImmuneSkill(attackTarget);
        }
        #endregion

        #region 遠距離型
        /// <summary>
        /// Passes when an active skill matches an entry of the master data's long-range attack
        /// group on both id and level; a match on id alone does not count.
        /// </summary>
        private static bool CanFarSkillAttack(ActorCtrl target)
        {
            var wmd = Worker.WorkerMasterData.instance;
            // Without loaded master data there is no group to compare against, so the check
            // returns false instead of throwing.
            if (wmd == null) return false;
            var farActives = wmd.activeSkillGroupDevide[(int)CommonDefine.SkillGroupCategory.LongRangeAttack];
            var activeSkills = target.status.activeSkills;
            foreach (var skill in activeSkills)
            {
                foreach (var farskill in farActives)
                {
                    if (skill.id == farskill.skill_id && skill.lv == farskill.skill_lv)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// IDs 11, 12 and 13 give the any, all and attack-target forms of the long-range check.
        /// </summary>
        public static bool CanFarSkillAttackAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => CanFarSkillAttack(target));
        }
        public static bool CanFarSkillAttackAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => CanFarSkillAttack(target));
        }
        public static bool CanFarSkillAttackAT(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return CanFarSkillAttack(attackTarget);
        }
        #endregion

        #region 近距離型
        /// <summary>
        /// Works like CanFarSkillAttack but compares against the close-range attack group.
        /// </summary>
        private static bool CanNearSkillAttack(ActorCtrl target)
        {
            var wmd = Worker.WorkerMasterData.instance;
            if (wmd == null) return false;
            var groupDevide = wmd.activeSkillGroupDevide;
            var nearActives = groupDevide[(int)CommonDefine.SkillGroupCategory.CloseRangeAttack];
            var activeSkills = target.status.activeSkills;
            foreach (var skill in activeSkills)
            {
                foreach (var nearSkill in nearActives)
                {
                    if (skill.id == nearSkill.skill_id && skill.lv == nearSkill.skill_lv)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// IDs 14, 15 and 16 give the any, all and attack-target forms of the close-range check.
        /// </summary>
        public static bool CanNearSkillAttackAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => CanNearSkillAttack(target));
        }
        public static bool CanNearSkillAttackAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => CanNearSkillAttack(target));
        }
        public static bool CanNearSkillAttackAT(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return CanNearSkillAttack(attackTarget);
        }
        #endregion

        #region ターゲットとの距離
        /// <summary>
        /// param must be a boxed float, since a boxed int would fail the unboxing cast. The check
        /// is true when the target lies within param units of the attack target, inclusive: with
        /// param 5f, a target 4.2 units away gives true and one 6 units away gives false.
        /// </summary>
        private static bool TargetOutskirtsAttackTarget(object param, ActorCtrl target, ActorCtrl attackTarget)
        {
            float distance = (float)param;

            float nowDistance = Vector3.Distance(target.transform.position, attackTarget.transform.position);
            bool isLarge = nowDistance <= distance;
            return isLarge;
        }

        /// <summary>
        /// ID 17; true if any candidate is within range of the attack target.
        /// </summary>
        public static bool TargetOutskirtsAttackTargetAny(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAny(param, targetCandidate, target => TargetOutskirtsAttackTarget(param, target, attackTarget));
        }
        /// <summary>
        /// ID 18; true only if every candidate is within range, and also true when there are no
        /// candidates.
        /// </summary>
        public static bool TargetOutskirtsAttackTargetAll(object param, TargetCandidate targetCandidate, ActorCtrl attackTarget)
        {
            return DoCommandConditionAll(param, targetCandidate, target => TargetOutskirtsAttackTarget(param, target, attackTarget));
        }

        #endregion

        #endregion


        //候補全員が条件を満たせばtrue
        private static bool DoCommandConditionAll(object param, TargetCandidate targetCandidate,
                                                    CommandConditionCondition targetFilterCondition)
        {
            // The candidate delegate runs once per call, and the loop stops at the first candidate
            // that fails.
            var pm = targetCandidate();
            foreach (var target in pm)
            {
                if (!targetFilterCondition(target))
                {
                    return false;
                }
            }
            return true;
        }
        //リストと1人でも条件に合えばtrue
        private static bool DoCommandConditionAny(object param, TargetCandidate targetCandidate,
                                                    CommandConditionCondition targetFilterCondition)
        {
            // Stops at the first candidate that passes; an empty list gives false, the opposite of
            // the All form.
            var pm = targetCandidate();
            foreach (var target in pm)
            {
                if (targetFilterCondition(target))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Excel格納
        /// <summary>
        /// Registration order defines the IDs: 0 is Unconditional, 1 is MoreTargetsOften, 2 to 16
        /// are the any, all and attack-target triples, and 17 and 18 are the distance checks. The
        /// nested braces only group lines and change neither scope nor order.
        /// </summary>
        private static void CreateListFromExcel()
        {
            list.Add(new CommandCD(Unconditional));//disable
            {
                list.Add(new CommandCD(MoreTargetsOften));//param:int
                {
                    #region ターゲット候補状態
                    list.Add(new CommandCD(SettedKnockBackSkillAny));//無し
                    list.Add(new CommandCD(SettedKnockBackSkillAll));//無し
                    list.Add(new CommandCD(SettedKnockBackSkillAT));//無し
                    list.Add(new CommandCD(SettedBadStatusSkillAny));//無し
                    list.Add(new CommandCD(SettedBadStatusSkillAll));//無し
                    list.Add(new CommandCD(SettedBadStatusSkillAT));//無し
                    list.Add(new CommandCD(SettedImmuneSkillAny));//無し
                    list.Add(new CommandCD(SettedImmuneSkillAll));//無し
                    list.Add(new CommandCD(SettedImmuneSkillAT));//無し
                    list.Add(new CommandCD(CanFarSkillAttackAny));//無し
                    list.Add(new CommandCD(CanFarSkillAttackAll));//無し
                    list.Add(new CommandCD(CanFarSkillAttackAT));//無し
                    list.Add(new CommandCD(CanNearSkillAttackAny));//無し
                    list.Add(new CommandCD(CanNearSkillAttackAll));//無し
                    list.Add(new CommandCD(CanNearSkillAttackAT));//無し
                    list.Add(new CommandCD(TargetOutskirtsAttackTargetAny));//param:float
                    list.Add(new CommandCD(TargetOutskirtsAttackTargetAll));//param:float
                    #endregion
                }
            }
        }
        #endregion
    }
}
