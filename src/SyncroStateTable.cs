/*
 * Builds a state machine's state graph from SyncroStateData, and provides the name-resolution and
 * inheritance helpers that it and SyncroStateSetting share. DelayedNameResolution lets an object
 * be created with a named reference and get the referenced value later, once definitions exist.
 * Extends records which entry inherits from which and merges them on Settle. SetStateData, run by
 * the constructor, builds the states, resolves branch targets and finds the start and terminate
 * states, but leaves action slots empty. SetSetting must follow: it fills the actions from a
 * SyncroStateSetting, configures them, merges inherited states and collects the interrupt states.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
public class SyncroStateTable
{
    /// <summary>
    /// Holds every entry by id in dict, and, for entries naming a parent, a Param in list; Settle
    /// applies each child's merge action with its parent.
    /// </summary>
    public class Extends<T> where T:class
    {
        public class Param
        {
            public bool done;
            public string extends;
            public T target;
            public Action<T, T> action;

            public Param(string extends, T target, Action<T, T> action)
            {
                this.extends = extends;
                this.target = target;
                this.action = action;
            }
        }
        public Dictionary<string, Param> list;
        public Dictionary<string, T> dict;
        public Extends() 
        {
            list = new Dictionary<string, Param>();
            dict = new Dictionary<string, T>();
        }
        /// <summary>
        /// A repeated id makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void Add(string id, string extends, T target, Action<T, T> action)
        {
            if (extends != null)
            {
                Param param = new Param(extends, target, action);
                list.Add(id, param);
            }

            dict.Add(id, target);
        }

        public void Define(string id, T target)
        {
            dict.Add(id, target);
        }

        public void Clear()
        {
            list.Clear();
            dict.Clear();
        }
        /// <summary>
        /// A parent id missing from dict leaves the entry unmerged but marked done.
        /// </summary>
        protected void Settle(string id, Param p)
        {
            T ext = null;
            if (p.extends != null && dict.TryGetValue(p.extends, out ext) == false)
            {
                //外部参照
                p.done = true;
                return;
            }

            Param extendData = null;
            // A parent with its own pending parent is settled first, so in a chain where C extends
            // B and B extends A, A's content reaches C through B whatever order the entries were
            // added in.
            if (list.TryGetValue(p.extends, out extendData)!=false && extendData.done==false)
            {
                Settle(p.extends, extendData);
            }

            // The merge action gets the child first and the parent second; done is set afterwards,
            // and since only entries not yet done are settled, each entry merges at most once.
            p.action.Invoke(p.target, ext);
            p.done = true;
        }
        public void Settle()
        {
            foreach (var obj in list)
            {
                if (obj.Value.done == false)
                {
                    Settle(obj.Key, obj.Value);
                }
            }
        }
    }
    /// <summary>
    /// Add collects pending (name, object, callback) entries and Define collects named values;
    /// Resolution then calls each callback whose name has a value, so a reference may be registered
    /// before its definition.
    /// </summary>
    public class DelayedNameResolution<T,U,K> where T:class
    {
        private class Target
        {
            public K name;
            public T t;
            public Action<T,U> action;
        }
        private List<Target> target;
        public Dictionary<K,U> dictionary;
        public DelayedNameResolution()
        {
            target = new List<Target>();
            dictionary = new Dictionary<K, U>();
        }
        public void Clear()
        {
            target.Clear();
            dictionary.Clear();
        }
        /// <summary>
        /// Keeps the pending entries, so Resolution can run again against new definitions.
        /// </summary>
        public void ClearDefine()
        {
            dictionary.Clear();
        }
        /// <summary>
        /// Returns t unchanged, so callers can build and register in one expression.
        /// </summary>
        public T Add(K name, T t, Action<T,U> action)
        {
            target.Add(new Target(){
                name = name,
                t = t,
                action = action,
            });
            return t;
        }
        /// <summary>
        /// The first definition of a name wins; u is returned even when it was ignored.
        /// </summary>
        public U Define(K name, U u)
        {
            if(dictionary.ContainsKey(name) == false)
            {
                dictionary.Add(name, u);
            }
            return u;
        }
        public void Define(Dictionary<K,U> dict)
        {
            // Uses the given dictionary itself as the table, not a copy.
            dictionary = dict;
        }
        public bool Search(K name, out U result)
        {
            if(dictionary.TryGetValue(name, out result) != true)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Pending entries whose name has no definition are skipped without error and stay
        /// registered.
        /// </summary>
        public void Resolution()
        {
            foreach(var t in target)
            {
                U u = default(U);
                
                if(Search(t.name, out u))
                {
                    t.action.Invoke(t.t, u);
                }
            }            
        }
        /// <summary>
        /// Looks names up in another table's definitions instead of this one's.
        /// </summary>
        public void Resolution(DelayedNameResolution<T,U,K> dnr)
        {
            foreach (var t in target)
            {
                U u = default(U);

                if (dnr.Search(t.name, out u))
                {
                    t.action.Invoke(t.t, u);
                }
            }
        }
    }
    public class DelayedNameResolutionStr<T, U> : DelayedNameResolution<T, U, string> where T : class
    {
        public DelayedNameResolutionStr()
        {

        }
    }
    // data
    protected SyncroStateTable.Extends<SyncroState.State> stateExtendsInfo;

    public SyncroState.State[] state;

    public SyncroState.State[] interrupt;

    public SyncroState.State startState;

    public SyncroState.State terminateState;

    internal SyncroStateTable.DelayedNameResolutionStr<object, Func<string[], SyncroState.Action>> actionResolution;

    public SyncroStateTable(SyncroStateData data)
    {
        SetStateData(data);
    }

    private SyncroState.Condition CreateCondition(string id, string[] parameter)
    {
        // An id such as "X:Y" selects factory "X" and passes "Y" to SetCompare; without a colon
        // the compare value is null, and anything after a second colon is ignored.
        string[] c = id.Split(':');
        string cid = c[0];
        string cparam = null;
        if(c.Length > 1)
        {
            cparam = c[1];
        }
        SyncroState.IFactory<SyncroState.Condition> factory = SyncroState.GetConditionFactory(cid);
        // An unknown factory id puts a null element in the condition array.
        if(factory != null)
        {
            SyncroState.Condition condition = factory.Create(parameter);
            condition.SetCompare(cparam);
            return condition;
        }
        return null;
    }
    private SyncroState.Branch CreateBranch( SyncroStateData.Branch branch)
    {
        SyncroState.Branch b = new SyncroState.Branch();
        
        // condition is jagged: one inner array per entry of the data's condition list, each
        // converted element by element.
        b.condition = (branch.condition != null) ? new SyncroState.Condition[branch.condition.Length][] : null;
        if (branch.condition != null)
        {
            for (int i = 0; i < b.condition.Length; ++i)
            {
                b.condition[i] = Array.ConvertAll(branch.condition[i], c => CreateCondition(c.id, c.parameter));
            }
        }

        return b;
    }
    private SyncroState.Branch AddBranch(SyncroStateTable.DelayedNameResolutionStr<SyncroState.Branch, SyncroState.State> br, SyncroStateData.Branch branch)
    {
        // A target such as "Name:0.5" points at state "Name"; the number after the colon is parsed
        // into select only once that state is found.
        string[] target = branch.target.Split(':');
        return br.Add(target[0], CreateBranch(branch), (_branch,_state)=>
            {
                _branch.target = _state;
                // float.Parse uses the invariant culture, so the decimal separator is always a dot
                // regardless of the device locale.
                _branch.select = (target.Length > 1)? float.Parse(target[1], System.Globalization.CultureInfo.InvariantCulture) : 0.0f;
            });
    }

    public static TOutput[] DelayedNameResolutionAdd<TOutput, TInput, PARAM>(
        SyncroStateTable.DelayedNameResolutionStr<object, Func<PARAM, TOutput>> dnr,
        TInput[] input, Func<TInput, string> name, Func<TInput, PARAM> param)
    {
        // Null or empty input gives null, not an empty array.
        if (input == null || input.Length == 0)
        {
            return null;
        }

        // The array is returned unfilled; when Resolution runs, slot i gets the Action built by
        // the command's function from entry i's parameters, and it stays null if that command name
        // is never defined.
        TOutput[] result = new TOutput[input.Length];

        for(int i = 0; i<input.Length; ++i)
        {
            TInput data = input[i];
            // The index is boxed as the pending object and cast back inside the callback.
            dnr.Add(name.Invoke(data), i, (index, cmd)=>
            {
                result[(int)index] = cmd.Invoke(param.Invoke(data));
            });
        }

        return result;
    }

    public static TOutput[] DelayedNameResolutionAdd<TOutput>(
        SyncroStateTable.DelayedNameResolutionStr<object, TOutput> dnr,
        string[] name)
    {
        if (name == null || name.Length == 0)
        {
            return null;
        }

        // Slot i receives the resolved value itself; names ["a", "b"] fill slots 0 and 1.
        TOutput[] result = new TOutput[name.Length];

        for(int i = 0; i < name.Length; ++i)
        {
            string n = name[i];
            dnr.Add(n, i, (index, output)=>
                {
                    result[(int)index] = output;
                });
        }

        return result;
    }

    public static T[] Combine<T>(T[] a, T[] b) where T:class
    {
        // Null arrays count as empty, so two nulls give an empty array rather than null; b's
        // elements come first, so a = [x] and b = [y, z] give [y, z, x].
        T[] result = new T[(a != null ? a.Length : 0) + (b != null ? b.Length : 0)];

        int index = 0;
        if (b != null && b.Length > 0)
        {
            Array.ForEach(b, t => result[index++] = t);
        }

        if (a != null && a.Length > 0)
        {
            Array.ForEach(a, t => result[index++] = t);
        }
        
        return result;
    }
    public static T[] Combine<T>(T[] a, T[] b, Comparison<T> compare) where T : class
    {
        // a must not be null, since the List constructor throws on null; all of a is kept, and an
        // element of b is added only when compare finds no equal element in a.
        List<T> alist = new List<T>(a);
        if (b != null)
        {
            Array.ForEach(b, b_elem =>
                {
                    T t = (b == null) ? null : Array.Find(a, a_elem => compare(a_elem, b_elem) == 0);
                    if (t == null)
                    {
                        alist.Add(b_elem);
                    }
                });
        }

        T[] result = alist.ToArray();

        return result;
    }
    public static U[] Combine<T,U>(T a, T b, Func<T,U[]> func) where T : class where U:class
    {
        // Projects both objects with func and concatenates the results, with b's elements first.
        U[] ua = func(a);
        U[] ub = func(b);

        U[] result = Combine(ua, ub);

        return result;
    }
    public void SetStateData(SyncroStateData data)
    {
        stateExtendsInfo = new SyncroStateTable.Extends<SyncroState.State>();
        actionResolution = new SyncroStateTable.DelayedNameResolutionStr<object, Func<string[], SyncroState.Action>>();
        
        SyncroStateTable.DelayedNameResolutionStr<SyncroState.Branch, SyncroState.State> branchResolution = new SyncroStateTable.DelayedNameResolutionStr<SyncroState.Branch, SyncroState.State>();
        // Indices follow the order of data.state, starting at 0.
        int stateIndex = 0;
        state = Array.ConvertAll(data.state, s =>
            {
                // Each state is defined by name as it is built, and branch targets are resolved
                // only after all states exist, so a branch may point to a state listed later.
                SyncroState.State st = branchResolution.Define(s.name,
                    new SyncroState.State()
                    {
                        index = stateIndex++,
                        interrupt = (s.interrupt != null) ?
                                    Array.ConvertAll(s.interrupt, b => CreateBranch(b))
                                        : null,
                        branch = (s.branch != null) ? Array.ConvertAll(s.branch, b => AddBranch(branchResolution, b))
                                    : null,
                        action = DelayedNameResolutionAdd(actionResolution, s.action, a => a.command, a => a.parameter),
                        enter = DelayedNameResolutionAdd(actionResolution, s.enter, a => a.command, a => a.parameter),
                        leave = DelayedNameResolutionAdd(actionResolution, s.leave, a => a.command, a => a.parameter),
                    });
                // Merging puts the parent's branches, interrupts and actions before the state's
                // own; Settle for this runs in SetSetting.
                stateExtendsInfo.Add(s.name, s.extends, st,
                    (sa, sb) =>
                    {
                        sa.branch = Combine(sa.branch, sb.branch);
                        sa.interrupt = Combine(sa.interrupt, sb.interrupt);
                        sa.action = Combine(sa.action, sb.action);
                        sa.enter = Combine(sa.enter, sb.enter);
                        sa.leave = Combine(sa.leave, sb.leave);
                    });
                return st;
            });
        // Sets the target of every branch whose state name exists.
        branchResolution.Resolution();
        // The states named "start" and "terminate" become the entry and exit states; a missing
        // name leaves the field null.
        branchResolution.Search("start", out startState);
        branchResolution.Search("terminate", out terminateState);
    }

    protected void ActionSetting(SyncroStateSetting setting, SyncroState.Action[] action)
    {
        if (action != null)
        {
            // Null arrays and null slots, such as unresolved commands, are skipped.
            Array.ForEach(action, a =>
                {
                    if (a != null)
                    {
                        a.Setting(setting);
                    }
                });
        }
    }
    public void SetSetting(SyncroStateSetting setting)
    {
        // Fills each state's action slots from the setting's command definitions; this must come
        // before Settle, since Combine builds new arrays, and slots filled afterwards would land
        // only in the old, uncombined arrays.
        actionResolution.Resolution(setting.actionResolution);

        if (state != null)
        {
            // Setting runs on each state's own actions before inheritance is merged, so an
            // inherited action gets Setting once, through the state that declares it.
            Array.ForEach(state, s =>
            {
                ActionSetting(setting, s.enter);
                ActionSetting(setting, s.leave);
                ActionSetting(setting, s.action);
            });
        }

        stateExtendsInfo.Settle();
        // Collected after Settle, so a state whose interrupts are all inherited is included.
        interrupt = Array.FindAll(state, s => s.interrupt != null && s.interrupt.Length > 0);
    }

    protected void BeginState(SyncroStateSetting setting, SyncroState.Action[] action)
    {
        if (action != null)
        {
            // Null arrays and null slots are skipped.
            Array.ForEach(action, a =>
                {
                    if (a != null)
                    {
                        a.BeginState(setting);
                    }
                });
        }
    }

    public void BeginState(SyncroStateSetting setting)
    {
        if (state != null)
        {
            // If this runs after SetSetting, the arrays are already merged, so an action inherited
            // by several states is visited once for each state that holds it.
            Array.ForEach(state, s =>
                {
                    BeginState(setting, s.enter);
                    BeginState(setting, s.leave);
                    BeginState(setting, s.action);
                });
        }
    }
}
