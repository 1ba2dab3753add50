/*
 * Tracks an enum-like state and how long it has lasted. nextState can be set at any time; Update
 * applies it and resets stateTime, and otherwise adds Time.deltaTime. The first Update only marks
 * the start.
 */
using System;
using UnityEngine;

namespace TALDAREN
{
    //簡單的單任務狀態機 (enum)
    public class SimpleFsm<T> where T : IComparable
    {
        private SimpleFsm() { }
        public SimpleFsm(T initState)
        {
            currentState = initState;
            this.initState = initState;
            m_nextState = initState;
            stateTime = 0f;
            isStateChanged = true;
            isFirstrun = true;
        }

        public T currentState { get; private set; }
        private T m_nextState;
        public T nextState
        {
            get
            {
                return m_nextState;
            }
            set
            {
                m_nextState = value;
                // The flag is set even for the current value, and only a real switch clears it.
                isStateChange = true;
            }
        }

        public float stateTime { get; private set; }
        public bool isStateChange { get; set; }
        public bool isStateChanged { get; set; }  //這個state是否剛開始 (done in every frame)
        private bool isFirstrun { get; set; }  // 是否為第一次執行 (only in the first frame)
        private T initState;

        public void Update()
        {

            if (!isFirstrun)
            {
                if (nextState.CompareTo(currentState) == 0)
                {
                    // Example: three frames of 0.02 s in one state leave stateTime at 0.06.
                    stateTime += Time.deltaTime;
                    isStateChanged = false;
                }
                else
                {
                    currentState = nextState;
                    stateTime = 0f;
                    isStateChange = false; // finish change state
                    isStateChanged = true;
                }
            }
            else
            {
                stateTime = 0f;
                isStateChanged = true;
                isFirstrun = false;
            }

        }

        public void Reset()
        {
            currentState = initState;
            // The setter raises isStateChange, so the flag is cleared on the next line, after it.
            nextState = initState;
            stateTime = 0f;
            isStateChange = false;
            isStateChanged = true;
        }
    }
}
