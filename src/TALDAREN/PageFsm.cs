/*
 * Runs a state machine with one slot per enum name in T, each holding an update callback and an
 * optional entry callback. Setting nextState records the pending state; the switch happens at the
 * start of the next Update, which then runs the entry callback once and the update callback in the
 * same call.
 */
using System;

namespace TALDAREN
{
    public class PageFsm<T> where T : IConvertible
    {
        private StateDesc<T>[] aState;
        private int currentStateNo;
        private int nextStateNo;

        public delegate void StateFunction();

        public PageFsm()
        {
            // Labels are turned into indexes with Convert.ToInt32, so the enum's values must run 0
            // to n-1. State 0 is where the machine starts.
            aState = new StateDesc<T>[Enum.GetNames(typeof(T)).Length];
            for (int i = aState.Length - 1; i >= 0; i--)
                aState[i] = new StateDesc<T>();
        }

        public bool isStateChange {get; set;}           // 控制transition用
        public bool isStateChanged { get; set; }

        public T currentState
        {
            get
            {
                return aState[currentStateNo].label;
            }
        }
        public T nextState
        {
            get
            {
                return aState[nextStateNo].label;
            }
            set
            {
                // isStateChange is raised only when the target differs from the current state, and
                // Update clears it when the switch is applied.
                nextStateNo = Convert.ToInt32(value);
                if (nextStateNo != currentStateNo)
                {
                    isStateChange = true;
                }
            }
        }

        /// <summary>
        /// 註冊狀態的執行function
        /// </summary>
        public void RegisterState(T label, StateFunction function, StateFunction initializeFunction = null)
        {
            StateDesc<T> state = aState[Convert.ToInt32(label)];
            state.label = label;
            state.function = function;
            state.initializeFunction = initializeFunction;
        }


        public void Update()
        {
            if (nextStateNo != currentStateNo)
            {
                // 因為還在同一個frame 完成進入下一個步驟的動作所以用next變數暫存
                currentStateNo = nextStateNo;
                isStateChange = false;
                isStateChanged = true;
            }
            else
            {
                isStateChanged = false;
            }

            StateDesc<T> state = aState[currentStateNo];

            // Example: on the Update after nextState moves from A to B, B's initializeFunction
            // runs, then B's function. Later frames run only the function.
            if (isStateChanged && state.initializeFunction != null)
                state.initializeFunction();

            if (state.function != null)
                state.function();
        }

        public class StateDesc<TX>
        {
            public TX label { get; set; }
            public StateFunction function;
            public StateFunction initializeFunction;
        }
    }
}
