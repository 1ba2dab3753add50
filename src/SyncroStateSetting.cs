/***
* 数値表
***/
using UnityEngine;
using System.Collections.Generic;
using System;

public class SyncroStateSetting
{
    // initialize
    protected SyncroStateTable.Extends<SyncroStateDefine.MotionSetting> motionExtendsInfo;

    protected SyncroStateTable.Extends<SyncroStateDefine.TargetScore> targetExtendsInfo;

    /// <summary>
    /// Maps each motion setting id to its built MotionSetting; InitializeMotionSet recreates it,
    /// and Resolution runs its pending lookups.
    /// </summary>
    internal SyncroStateTable.DelayedNameResolutionStr<SyncroState.Action, SyncroStateDefine.MotionSetting> motiionSettingResolution;

    internal SyncroStateTable.DelayedNameResolutionStr<SyncroState.Action, SyncroStateDefine.TargetScore> targetResolution;

    /// <summary>
    /// Keyed by animation clip name and by "@" plus the MotionSet field name; SetMotionSet supplies
    /// the definitions, which fill the clip arrays that CreateMotionSet registered as pending.
    /// </summary>
    internal SyncroStateTable.DelayedNameResolutionStr<object, SyncroStateDefine.AnimationEventData> animationClipResolution;

    /// <summary>
    /// Keyed by attack id; SetAttackArea replaces its definitions and reruns its pending lookups.
    /// </summary>
    internal SyncroStateTable.DelayedNameResolution<SyncroState.Action, AttackArea[], int> attackAreaResolution;

    /// <summary>
    /// Maps each command name to a function that builds a fresh Action from a parameter array;
    /// SyncroStateTable.SetSetting resolves its own pending action slots against these definitions.
    /// </summary>
    internal SyncroStateTable.DelayedNameResolutionStr<object, Func<string[], SyncroState.Action>> actionResolution;

    // generated data 
    public SyncroStateDefine.Command[] command;

    public SyncroStateDefine.MotionSetting[] motionSetting;

    public SyncroStateDefine.TargetScore[] targetScore;

    /// <summary> MotionCode用名前テーブル </summary>
    private Dictionary<string, int> motionCodeDictionary;

    /// <summary>
    /// Next free motion index handed out by GetOrAddMotionIndex; InitializeMotionSet resets it to
    /// 0.
    /// </summary>
    private int motionIndex;

    /// <summary>コンストラクタ</summary>
    public SyncroStateSetting(SyncroStateSettingData data)
    {
        Initialize(data);
    }

    /// <summary>セットアップ(Scriptableから)</summary>
    public void Initialize(SyncroStateSettingData data)
    {
        motionExtendsInfo = new SyncroStateTable.Extends<SyncroStateDefine.MotionSetting>();
        targetExtendsInfo = new SyncroStateTable.Extends<SyncroStateDefine.TargetScore>();
        motionCodeDictionary = new Dictionary<string, int>();
        animationClipResolution = new SyncroStateTable.DelayedNameResolutionStr<object, SyncroStateDefine.AnimationEventData>();
        actionResolution = new SyncroStateTable.DelayedNameResolutionStr<object, Func<string[], SyncroState.Action>>();

        // Motion settings must be built before commands, because CreateCommand only looks motion
        // ids up and gets -1 for any id no motion setting has registered yet.
        InitializeMotionSet(data.motionSetting);

        command = Array.ConvertAll(data.command, c => CreateCommand(c));
        
        targetResolution = new SyncroStateTable.DelayedNameResolutionStr<SyncroState.Action, SyncroStateDefine.TargetScore>();
        targetScore = Array.ConvertAll(data.targetScore, t => CreateTargetScore(t));
        
        attackAreaResolution = new SyncroStateTable.DelayedNameResolution<SyncroState.Action, AttackArea[], int>();

        // Inheritance is merged only after every entry is added, so a parent listed after its
        // child is still found.
        motionExtendsInfo.Settle();
        targetExtendsInfo.Settle();
    }

    /// <summary> 解決 </summary>
    public void Resolution()
    {
        // Runs the pending lookups registered on these three tables; a name with no definition
        // leaves its slot untouched.
        actionResolution.Resolution();
        motiionSettingResolution.Resolution();
        targetResolution.Resolution();
    }

    /// <summary> モーションコンディションの作成 </summary>
    private SyncroState.MotionCondition CreateMotionCondition(string id)
    {
        if (id == null)
        {
            return null;
        }

        SyncroState.IFactory<SyncroState.MotionCondition> factory = SyncroState.GetMotionConditionFactory(id);
        if (factory != null)
        {
            // The cast selects the string[] overload of Create and passes no parameters.
            return factory.Create((string[])null);
        }

        return null;
    }

    /// <summary> コマンドの作成 </summary>
    private SyncroStateDefine.Command CreateCommand(SyncroStateSettingData.Command command)
    {
        SyncroStateDefine.Command cmd = new SyncroStateDefine.Command();

        cmd.factory = SyncroState.GetActionFactory(command.action);
        cmd.motion = GetMotionIndex(command.motion);
        cmd.time = SyncroState.FloatToTime(command.time);

        // Each call of the registered function creates a new Action from this command's factory
        // with the given parameters and links it back to this Command; if two commands share a
        // name, only the first definition is kept.
        actionResolution.Define(command.name, (string[] p) =>
            {
                SyncroState.Action act = cmd.factory.Create(p);
                act.command = cmd;
                return act;
            });

        return cmd;
    }

    private int GetOrAddMotionIndex(string id)
    {
        int n = -1;

        // Ids get dense indices in first-seen order: ids "a", "b", "a" yield 0, 1, 0.
        if (motionCodeDictionary.TryGetValue(id, out n) == false)
        {
            motionCodeDictionary.Add(id, motionIndex);
            n = motionIndex;
            ++motionIndex;
        }

        return n;
    }

    /// <summary>モーションのインデックス番号を取得する</summary>
    public int GetMotionIndex(string id)
    {
        int n = -1;

        // Unknown ids give -1, while a null id makes the dictionary throw ArgumentNullException.
        if (motionCodeDictionary.TryGetValue(id, out n) == false)
        {
            n = -1;
        }

        return n;
    }

    /// <summary> SyncroStateSettingData.MotionSetting から SyncroStateDefine.MotionSetting の作成 </summary>
    private SyncroStateDefine.MotionSetting CreateMotionSet(SyncroStateSettingData.MotionSetting m)
    {
        SyncroStateDefine.MotionSetting ms = new SyncroStateDefine.MotionSetting();
        ms.motion = Array.ConvertAll(m.motion, t =>
            {
                SyncroStateDefine.MotionData data = new SyncroStateDefine.MotionData();
                data.index = GetOrAddMotionIndex(t.id);
                // The clip array comes back unfilled and is filled when SetMotionSet resolves
                // names through animationClipResolution.
                data.clip = SyncroStateTable.DelayedNameResolutionAdd(animationClipResolution, t.motion);
                data.condition = CreateMotionCondition(t.condition);
                data.speed = t.speed;
                // A speed of 0 gives positive infinity under float division.
                data.rspeed = 1.0f / t.speed;
                return data;
            });
        // On settle, the child keeps all of its own motions, gains the parent's entries whose
        // index it lacks, and is then sorted by index; child indices [0, 2] and parent [1, 2] give
        // [0, 1, 2].
        motionExtendsInfo.Add(m.id, m.extends, ms, (SyncroStateDefine.MotionSetting A, SyncroStateDefine.MotionSetting B) =>
            {
                A.motion = SyncroStateTable.Combine(A.motion, B.motion, (am, bm) =>
                    {
                        return am.index - bm.index;
                    });
                Array.Sort(A.motion, (am, bm) => { return am.index - bm.index; });
            });

        motiionSettingResolution.Define(m.id, ms);

        return ms;
    }
    
    /// <summary> SyncroStateSettingData.TargetScore から SyncroStateDefine.TargetScore の作成 </summary>
    private SyncroStateDefine.TargetScore CreateTargetScore(SyncroStateSettingData.TargetScore t)
    {
        SyncroStateDefine.TargetScore ts = new SyncroStateDefine.TargetScore();
        // One slot per entry of SyncroState.valuesDictionary, placed by TargetParam value;
        // unlisted parameters stay null, and a param name missing from the dictionary throws
        // KeyNotFoundException.
        ts.score = new SyncroStateDefine.TargetScoreParameter[SyncroState.valuesDictionary.Count];
        foreach (SyncroStateSettingData.TargetScoreParameter p in t.score)
        {
            SyncroStateDefine.TargetParam tp = SyncroState.valuesDictionary[p.param];
            ts.score[(int)tp] = new SyncroStateDefine.TargetScoreParameter()
                {
                    param = tp,
                    max = p.max,
                    min = p.min,
                    weight = p.weight
                };
        }

        // On settle, a parent score entry is appended only where the child has no entry with the
        // same param.
        targetExtendsInfo.Add(t.name, t.extends, ts, (SyncroStateDefine.TargetScore A, SyncroStateDefine.TargetScore B) =>
            {
                A.score = SyncroStateTable.Combine(A.score, B.score, (tas, tbs) =>
                    {
                        return (int)tas.param - (int)tbs.param;
                    });
            });

        targetResolution.Define(t.name, ts);

        return ts;
    }

    /// <summary> SyncroStateSettingData.MotionSetting から SyncroStateDefine.MotionSetting の作成 </summary>
    private void InitializeMotionSet(SyncroStateSettingData.MotionSetting[] ms)
    {
        // Clears earlier inheritance records and restarts indices at 0, so indices stay dense for
        // this data set.
        motionExtendsInfo.Clear();
        motionIndex = 0;
        motiionSettingResolution = new SyncroStateTable.DelayedNameResolutionStr<SyncroState.Action, SyncroStateDefine.MotionSetting>();
        
        motionSetting = Array.ConvertAll(ms, m => CreateMotionSet(m));
    }

    /// <summary> モーションセットの設定 </summary>
    public void SetMotionSet(MotionSet motionSet, AnimatorOverrideController aoc)
    {
        // Only definitions are cleared; the pending clip slots registered by CreateMotionSet
        // remain and are filled again by the Resolution at the end.
        animationClipResolution.ClearDefine();
        SyncroState.EnumFieldValue<MotionSet, AnimationClip>(motionSet, (name, a) =>
            {
                SyncroStateDefine.AnimationEventData ae = new SyncroStateDefine.AnimationEventData()
                {
                    clip = a,
                    events = new List<AnimationEvent>[SyncroState.animationEventDictionary.Count]
                };

                // Events are grouped by the AnimationEventName mapped from their function name,
                // keeping clip order; function names not in animationEventDictionary are dropped.
                Array.ForEach(a.events, e =>
                    {
                        SyncroStateDefine.AnimationEventName aen;
                        if (SyncroState.animationEventDictionary.TryGetValue(e.functionName, out aen))
                        {
                            if (ae.events[(int)aen] == null)
                            {
                                ae.events[(int)aen] = new List<AnimationEvent>();
                            }
                            ae.events[(int)aen].Add(e);
                        };
                    });

                // Each bound uses the first event of its kind; skipEnd falls back to the clip
                // length, so a 2.0 s clip with no SKIP_END event gets skipEnd 2.0.
                if (ae.events[(int)SyncroStateDefine.AnimationEventName.SKIP_START] != null)
                {
                    ae.skipStart = ae.events[(int)SyncroStateDefine.AnimationEventName.SKIP_START][0].time;
                }

                ae.skipEnd = a.length;
                if (ae.events[(int)SyncroStateDefine.AnimationEventName.SKIP_END] != null)
                {
                    ae.skipEnd = ae.events[(int)SyncroStateDefine.AnimationEventName.SKIP_END][0].time;
                }

                // Registered under both the clip's own name and "@" plus the field name, so motion
                // data may refer to either; the first definition of a name wins.
                animationClipResolution.Define(a.name, ae);
                animationClipResolution.Define("@"+name, ae);
            });

        animationClipResolution.Resolution();

    }

    /// <summary> 攻撃判定の設定 </summary>
    public void SetAttackArea(AttackAreaActivator attackAreaActivator)
    {
        // Only definitions are cleared, so pending lookups survive and rerun against this
        // activator; an id whose group is null defines nothing.
        attackAreaResolution.ClearDefine();
        int[] attackIDs = attackAreaActivator.GetAttackID();
        Array.ForEach(attackIDs, i =>
            {
                List<AttackArea> areas = attackAreaActivator.GetAttackAreaGroup(i);
                if (areas != null)
                {
                    AttackArea[] group = areas.ToArray();
                    attackAreaResolution.Define(i, group);
                }
            });

        attackAreaResolution.Resolution();
    }
}
