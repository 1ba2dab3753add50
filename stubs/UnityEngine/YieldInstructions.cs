// Stands in for the Unity engine's coroutine yield instructions (YieldInstruction, Coroutine, WaitForSeconds, WaitUntil...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine; yielding it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		/// <summary>
		/// Unlike Unity's Coroutine, which wraps an engine handle, this one keeps its owner,
		/// routine and wait state in its own fields.
		/// </summary>
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Finished;
		internal bool m_Running;
		internal Coroutines.Wait m_Wait;
		internal float m_WaitUntil;
		internal int m_WaitFrame;
		internal object m_WaitObject;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}
}
