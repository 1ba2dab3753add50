/*
 * Sends the game back to the title scene when the application resumes after a pause of at least 30
 * seconds. OnApplicationPause records the time on suspend and, on resume, queues a title-load
 * task. Update runs one queued task per frame, and only while isAvailableLoadLevel is true. Other
 * code can block this through the static counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace TALDAREN
{
    public class SuspentionTimer : MonoBehaviour
    {
        /// <summary>
        /// Each false assignment adds one block and each true removes one, clamped at zero.
        /// Example: false, false, true leaves the counter at 1, still unavailable; another true
        /// brings it to 0, and a further true keeps it at 0.
        /// </summary>
        public static bool isAvailableLoadLevel { get { return m_AvailableLoadLevelCounter <= 0; } set { m_AvailableLoadLevelCounter = Mathf.Clamp(m_AvailableLoadLevelCounter + (value ? -1 : 1), 0, int.MaxValue); } }
        static int m_AvailableLoadLevelCounter = 0;


        /// <summary>
        /// Seconds; shorter suspensions are ignored.
        /// </summary>
        const float MAX_SUSPENTION_TIME = 30.0f;


        float m_SuspendTime;
        bool m_IsLoadingLevel;

        private Queue<ITask> m_TaskQueue = new Queue<ITask>();

        private void OnSuspend()
        {
            m_SuspendTime = Time.realtimeSinceStartup;
        }

        private void OnResume()
        {
            // A resume while blocked queues nothing, however long the pause was.
            if (false == isAvailableLoadLevel)
                return;

            float suspentionTime = Time.realtimeSinceStartup - m_SuspendTime;
            if (suspentionTime < MAX_SUSPENTION_TIME)
                return;

            // Only Awake clears this flag, so at most one title load is queued per component
            // lifetime.
            if (m_IsLoadingLevel)
                return;

            m_IsLoadingLevel = true;
            m_TaskQueue.Enqueue(new TaskLoadLevelTitle());
        }

        private void Awake()
        {
            // Resets the static counter, so a new instance drops any blocks registered earlier.
            m_AvailableLoadLevelCounter = 0;
            m_SuspendTime = 0.0f;
            m_IsLoadingLevel = false;
        }

        private void Update()
        {
            if (false == isAvailableLoadLevel)
                return;

            if (null == m_TaskQueue)
                return;

            if (m_TaskQueue.Count <= 0)
                return;

            var task = m_TaskQueue.Dequeue();
            if (null == task)
                return;

            task.Execute();
        }

        private void OnApplicationPause(bool isPause)
        {
            if (isPause)
                OnSuspend();
            else
                OnResume();
        }

        interface ITask { void Execute(); }

        class TaskLoadLevelTitle : ITask
        {
            public TaskLoadLevelTitle()
            {

            }

            public void Execute()
            {
                if (null != SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance)
                    SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.LoadLevel(Scene.Title);
            }
        }
    }
}
