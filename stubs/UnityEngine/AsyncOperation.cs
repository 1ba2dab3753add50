// Stands in for the Unity engine's AsyncOperation (a load that a coroutine can wait on).
using System;

namespace UnityEngine
{
	// Made with an activation, it finishes on a later Engine.Step once allowSceneActivation is true,
	// running the activation; made without, it is done at once.
	public class AsyncOperation : YieldInstruction
	{
		Action m_Activation;
		bool m_IsDone;

		public bool allowSceneActivation = true;

		public event Action<AsyncOperation> completed;

		public AsyncOperation()
		{
			m_IsDone = true;
		}

		public AsyncOperation(Action activation)
		{
			m_Activation = activation;
			Engine.AddAsyncOperation(this);
		}

		public bool isDone { get { return m_IsDone; } }

		internal void Finish()
		{
			if (m_IsDone) return;
			Action activation = m_Activation;
			m_Activation = null;
			if (activation != null) activation();
			m_IsDone = true;
			Action<AsyncOperation> handler = completed;
			if (handler != null) handler(this);
		}
	}
}
