// Stands in for the Unity engine's AsyncOperation (a load that a coroutine can wait on).
using System;

namespace UnityEngine
{
	// Made with an activation, it finishes on a later Engine.Step once allowSceneActivation is true
	// (progress stays at 0.9 until then), running the activation; made without, it is done at once.
	public class AsyncOperation : YieldInstruction
	{
		Action m_Activation;
		bool m_IsDone;
		float m_Progress;

		public bool allowSceneActivation = true;
		public int priority;

		public event Action<AsyncOperation> completed;

		public AsyncOperation()
		{
			m_IsDone = true;
			m_Progress = 1f;
		}

		public AsyncOperation(Action activation)
		{
			m_Activation = activation;
			m_Progress = 0.9f;
			Engine.AddAsyncOperation(this);
		}

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }

		internal void Finish()
		{
			if (m_IsDone) return;
			Action activation = m_Activation;
			m_Activation = null;
			if (activation != null) activation();
			m_IsDone = true;
			m_Progress = 1f;
			Action<AsyncOperation> handler = completed;
			if (handler != null) handler(this);
		}
	}
}
