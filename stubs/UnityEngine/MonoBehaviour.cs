// Stands in for the Unity engine's MonoBehaviour (script messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine gives null in this stub, unlike Unity, which throws a
			// NullReferenceException.
			if (routine == null) return null;
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			MethodInfo m = Messenger.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null && value == null) m = Messenger.FindMethod(GetType(), methodName, 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = Messenger.Invoke(this, m, args) as IEnumerator;
			if (routine == null) return null;
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, -1f); }
		/// <summary>
		/// A negative repeatRate makes one call here, and tiny positive rates repeat. Unity throws
		/// a UnityException for any rate at or below 0.00001 other than exactly 0.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
		public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }
	}
}
