/*
 * Chooses an enemy's next action and target through a chain of objects. A Logic runs its patterns
 * only when its logic condition holds, and it returns the first pattern that produces both an
 * action and a target. A Pattern rolls its CommandProbability for an action, narrows targets
 * through its filters in order and keeps the highest-hate ones. It then picks one of them at
 * random and accepts it only if every command condition passes for that target. Each Command
 * supplies its action only after its own probability roll and the skill-usability checks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAI
{
    public class Logic
    {
        LogicCondition logicCondition;
        List<Pattern> pattern;

        public Logic(LogicCondition logicCondition, List<Pattern> pattern)
        {
            this.logicCondition = logicCondition;
            this.pattern = pattern;
        }

        //いずれかのパターンのコマンドを取得
        public bool getActionAndTarget(out Action action,out ActorCtrl target)
        {
            // Both outputs are cleared first, so a false result leaves them null.
            action = null;
            target = null;
            if (logicCondition.check())
            {
                // Patterns are tried in list order and the first success wins; later patterns are
                // neither evaluated nor rolled.
                foreach (var item in pattern)
                {
                    if (item.getActionAndTarget(out action,out target))
                    {
                        return true;
                    }
                }
            }
            return false;
            
        }
        //デバッグ用 Indexの指定パターンの行動確率を上書き
        public void Debug_SetProbability(int index, int probability)
        {
            // index must be a valid position in the pattern list.
            pattern[index].Debug_SetProbability(probability);
        }
    }
    public class Pattern
    {
        /// <summary>
        /// Flags use the low 8 bits of flag1 with id 0 as the most significant, so id 0 maps to bit
        /// 7 (mask 128) and id 7 to bit 0 (mask 1).
        /// </summary>
        const int FLAG_BIT_MAX = 8;
        int flag1;
        CommandProbability commandProbability;
        List<TargetFilter> targetFilters;
        List<CommandCondition> commandConditions;


        public Pattern(int flag1, CommandProbability commandProbability, 
                        List<TargetFilter> targetFilters, List<CommandCondition> commandConditions)
        {
            this.flag1 = flag1;
            this.commandProbability = commandProbability;
            this.targetFilters = targetFilters;
            this.commandConditions = commandConditions;
            
        }

        
        //フラグ取得
        public bool CheckFlag(int id)
        {
            // For example, flag1 = 32 (binary 00100000) and id 2 shift right by 5 to leave 1, so
            // that flag is set.
            return (flag1 >> ((FLAG_BIT_MAX - 1) - id) & 1) != 0;
        }
        //フラグ上書き
        public void SetFlag(int id, bool flag)
        {
            // Sets or clears only the selected bit and leaves every other bit of flag1 unchanged.
            if (flag)
            {
                flag1 |= (1 << ((FLAG_BIT_MAX - 1) - id));
            }
            else
            {
                flag1 &= ~(1 << ((FLAG_BIT_MAX - 1) - id));
            }
        }
        //パターンによって行動とターゲットの取得を行う
        public bool getActionAndTarget(out Action action,out ActorCtrl target)
        {
            action = null;
            target = null;
            Action a = commandProbability.DoAction();//①実行できるコマンド抽出
            // The action is rolled before any target work, so if no target remains or a command
            // condition fails, the rolled action is dropped and the pattern reports false.
            if (a != null)
            {
                var ac = checkAllFilter();//②ターゲットフィルながかけた最終的なターゲットリスト
                // HighestHate gets a null param and a candidate delegate over the filtered list,
                // and the random pick then chooses from whatever list it returns.
                ActorCtrl t = randomChoiseFromTargets(TargetFilterDDB.HighestHate(null, new TargetCandidate(() => ac)));//ターゲットリストから最もヘイトの高いターゲットのリストを作って、そのリストからランダムに選択
                
                if (t != null && checkAllCommandCondition(t))//③候補が存在していて、コマンド条件を満たすなら
                {
                    action = a;
                    target = t;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Chains the filters. Each filter after the first gets a targetCandidate that returns the
        /// previous filter's output, so the result is the last filter's list. The first filter
        /// keeps its own candidate source, and an empty filter list returns null.
        /// </summary>
        List<ActorCtrl> checkAllFilter()
        {
            List<ActorCtrl> ac = null;

            foreach (var t in targetFilters)
            {
                if (ac != null)
                {
                    // The lambda captures the local variable ac, not its current value, so it
                    // returns the previous result only while getTarget runs before ac is
                    // reassigned. The replaced candidate stays on the filter after this call.
                    var tc = new TargetCandidate(() => ac);
                    t.targetCandidate = tc;
                }
                ac = t.getTarget();
            }
            return ac;
        }

        //すべてのコマンド条件がtrueならtrue
        bool checkAllCommandCondition(ActorCtrl attackTarget)
        {
            // An empty condition list accepts any target.
            foreach (var cc in commandConditions)
            {
                if (!cc.check(attackTarget))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null for a null or empty list and otherwise picks uniformly; Random.Range with
        /// int arguments excludes the maximum, so with 3 targets the index is 0, 1 or 2.
        /// </summary>
        ActorCtrl randomChoiseFromTargets(List<ActorCtrl> targets)
        {
            if (targets == null)
            {
                return null;
            }
            if (targets.Count <= 0)
            {
                return null;
            }
            if (targets.Count == 1)
            {
                return targets[0];
            }
            return targets[UnityEngine.Random.Range(0 ,targets.Count)];
        }
        public void Debug_SetProbability(int probability)
        {
            commandProbability.Debug_SetProbability(probability);
        }
    }
    //ここまでがパターン選択ロジック
    public class CommandProbability : Probability
    {
        /// <summary>
        /// Commands in priority order; the outer probability is rolled once before any of them is
        /// tried.
        /// </summary>
        List<Command> commandPack;
        public CommandProbability(List<Command> commandPack, int probability) : base(probability)
        {
            this.commandPack = commandPack;
        }

        /// <summary>
        /// Wraps one skill Command built from an action, MP cost and condition, passing 100 as that
        /// command's own probability.
        /// </summary>
        public CommandProbability(Action action, int needMp, int condition, int probability) : base(probability)
        {
            commandPack = new List<Command>();
            Command cmd = new Command(action,needMp, condition, 100);
            commandPack.Add(cmd);
        }

        /// <summary>
        /// Same as above, but the single skill is given by id and level.
        /// </summary>
        public CommandProbability(int skillId, int skillLv, int needMp, int condition, int probability) : base(probability)
        {
            commandPack = new List<Command>();
            Command cmd = new Command(skillId, skillLv, needMp, condition, 100);
            commandPack.Add(cmd);
        }

        //コマンドパックからコマンドを順に実行して出たコマンドを返してくれる
        //出なかったらnullを返してくれる
        public Action DoAction()
        {
            // A failed outer roll returns null without touching the commands; otherwise each
            // command rolls in turn and the first non-null action is returned.
            if (hitProbability())
            {
                foreach (var command in commandPack)
                {
                    var ret = command.DoAction();

                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// isSkill chooses which DoAction branch runs, and skillInfo being non-null chooses the
    /// single-skill form over the group form.
    /// </summary>
    public class Command : Probability
    {
        Action action;
        ActionInfo skillInfo;
        List<ActionInfo> skillGroupInfo;
        bool isSkill;
        /// <summary>
        /// 0 returns a normal-attack action after the probability roll alone; any other value first
        /// requires that monster skill to pass the usability checks.
        /// </summary>
        public int useMonsterSkillNumber;
        //通常攻撃
        public Command(Action action, int probability) : base(probability)
        {
            this.action = action;
            skillInfo = null;
            isSkill = false;
        }

        //個別スキル
        public Command(Action action, int needMp, int condition, int probability) : base(probability)
        {
            this.action = null;
            skillInfo = new ActionInfo(action, needMp, condition);
            isSkill = true;
        }

        //個別スキル
        public Command(int skillId, int skillLv, int needMp, int condition, int probability) : base(probability)
        {
            this.action = null;
            skillInfo = new ActionInfo(skillId, skillLv, needMp, condition);
            isSkill = true;
        }

        //グループスキル
        public Command(List<ActionInfo> skillGroupInfo, int probability) : base(probability)
        {
            this.action = null;
            this.skillInfo = null;
            this.skillGroupInfo = skillGroupInfo;
            isSkill = true;
        }


        //いずれかのスキルを実行する　2%などで実行しない
        public Action DoAction()
        {
            if(hitProbability())
            {
                //敵専用のため
                if(!isSkill)
                {
                    if(useMonsterSkillNumber == 0){
                        return action;
                    }
                    int id;
                    int lv;
                    // The skill number is turned into an id and level, and the MP cost is looked
                    // up for that pair; the checks then run in order and stop at the first that
                    // fails.
                    ImplicitCondition.GetMonsterSkillIdLv(useMonsterSkillNumber,out id, out lv);
                    int needMp = ImplicitCondition.GetMonsterSkillNeedMp(id,lv);
                    if( ImplicitCondition.CheckSetSkill(id, lv) && 
                        ImplicitCondition.CheckNotCoolTime(id) && 
                        ImplicitCondition.CheckMPEnough(needMp) && 
                        ImplicitCondition.CheckNotAbnormalState_UnavailableSkill() &&
                        ImplicitCondition.OwnerHaveAttackTarget())
                    {
                        return action;
                    }
                    
                }
                else
                {
                    List<ActionInfo> list;
                    // A single skill is wrapped in a one-element list so both skill forms share
                    // the check loop below.
                    if(skillInfo != null)
                    {
                        list = new List<ActionInfo>();
                        list.Add(skillInfo);
                    }
                    else
                    {
                        list = skillGroupInfo;
                    }
                    List<ActionInfo> executableSkills = new List<ActionInfo>();
                    foreach (var item in list)
                    {
                        // Every skill is checked rather than stopping at the first usable one, so
                        // the pick below is uniform over all usable skills.
                        if (ImplicitCondition.CheckSetSkill(item.id, item.lv) &&
                            ImplicitCondition.CheckNotCoolTime(item.id) &&
                            ImplicitCondition.CheckMPEnough(item.needMp) &&
                            ImplicitCondition.CheckNotAbnormalState_UnavailableSkill() &&
                            ImplicitCondition.OwnerHaveAttackTarget())
                        {
                            executableSkills.Add(item);
                        }
                    }
                    if(executableSkills.Count > 0)
                    {
                        // Returns the action stored in the chosen ActionInfo; this Command's own
                        // action field is null for skill commands.
                        return executableSkills[UnityEngine.Random.Range(0, executableSkills.Count)].action;
                    }
                }
                
                
                    
                    
            }
            // Reached when the roll fails, a monster-skill check fails or no listed skill is
            // usable.
            return null;
        }
        
    }

}
