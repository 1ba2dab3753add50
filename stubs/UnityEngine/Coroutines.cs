// Stands in for the Unity engine's coroutine scheduler (runs IEnumerators over frames).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Wait
		{
			Frame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Custom,
			Nested,
			Async
		}

		internal enum Phase
		{
			FixedUpdate,
			Update,
			EndOfFrame
		}

		static readonly List<Coroutine> s_running = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			s_running.Add(co);
			Advance(co);
			return co;
		}

		static void Finish(Coroutine co)
		{
			co.m_Finished = true;
			s_running.Remove(co);
			Coroutine[] waiters = co.m_Waiters.ToArray();
			co.m_Waiters.Clear();
			foreach (Coroutine w in waiters)
				if (!w.m_Finished && w.m_Wait == Wait.Nested && w.m_WaitObject == co) Advance(w);
		}

		static void Kill(Coroutine co)
		{
			co.m_Finished = true;
			s_running.Remove(co);
		}

		// Runs the routine up to its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			if (co.m_Running || co.m_Finished) return;
			co.m_Running = true;
			try
			{
				while (true)
				{
					bool more;
					try
					{
						more = co.m_Routine.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e, co.m_Owner);
						more = false;
					}
					if (co.m_Finished) return;
					if (!more)
					{
						co.m_Running = false;
						Finish(co);
						return;
					}
					object y = co.m_Routine.Current;
					co.m_WaitFrame = Time.frameCount;
					co.m_WaitObject = null;
					if (y == null)
					{
						co.m_Wait = Wait.Frame;
					}
					else if (y is WaitForSeconds)
					{
						co.m_Wait = Wait.Seconds;
						co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
					}
					else if (y is WaitForEndOfFrame)
					{
						co.m_Wait = Wait.EndOfFrame;
					}
					else if (y is WaitForFixedUpdate)
					{
						co.m_Wait = Wait.FixedUpdate;
					}
					else if (y is Coroutine)
					{
						Coroutine child = (Coroutine)y;
						if (child.m_Finished)
						{
							co.m_Wait = Wait.Frame;
						}
						else
						{
							co.m_Wait = Wait.Nested;
							co.m_WaitObject = child;
							child.m_Waiters.Add(co);
						}
					}
					else if (y is AsyncOperation)
					{
						co.m_Wait = ((AsyncOperation)y).isDone ? Wait.Frame : Wait.Async;
						co.m_WaitObject = y;
					}
					else if (y is CustomYieldInstruction)
					{
						CustomYieldInstruction c = (CustomYieldInstruction)y;
						if (!KeepWaiting(co, c)) continue;
						if (co.m_Finished) return;
						co.m_Wait = Wait.Custom;
						co.m_WaitObject = c;
					}
					else if (y is IEnumerator)
					{
						Coroutine child = Start(co.m_Owner, (IEnumerator)y, null);
						if (co.m_Finished) return;
						if (child.m_Finished) continue;
						co.m_Wait = Wait.Nested;
						co.m_WaitObject = child;
						child.m_Waiters.Add(co);
					}
					else
					{
						co.m_Wait = Wait.Frame;
					}
					return;
				}
			}
			finally
			{
				co.m_Running = false;
			}
		}

		static bool KeepWaiting(Coroutine co, CustomYieldInstruction c)
		{
			try
			{
				return c.keepWaiting;
			}
			catch (Exception e)
			{
				Debug.LogException(e, co.m_Owner);
				Kill(co);
				return false;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			switch (co.m_Wait)
			{
				case Wait.Frame:
					return phase == Phase.Update && co.m_WaitFrame < Time.frameCount;
				case Wait.Seconds:
					return phase == Phase.Update && co.m_WaitFrame < Time.frameCount && Time.time >= co.m_WaitUntil;
				case Wait.EndOfFrame:
					return phase == Phase.EndOfFrame;
				case Wait.FixedUpdate:
					return phase == Phase.FixedUpdate;
				case Wait.Custom:
					return phase == Phase.Update && !KeepWaiting(co, (CustomYieldInstruction)co.m_WaitObject);
				case Wait.Async:
					return phase == Phase.Update && ((AsyncOperation)co.m_WaitObject).isDone;
				default:
					return false;
			}
		}

		public static void Process(Phase phase)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co.m_Finished || co.m_Running) continue;
				if (co.m_Owner == null)
				{
					Kill(co);
					continue;
				}
				if (Ready(co, phase) && !co.m_Finished) Advance(co);
			}
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (co.m_Owner == owner && co.m_Routine == routine) Kill(co);
		}

		public static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.m_Owner == owner) Kill(routine);
		}

		public static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (co.m_Owner == owner && co.m_MethodName == methodName) Kill(co);
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.ToArray())
				if ((object)co.m_Owner == owner) Kill(co);
		}

		public static void Reset()
		{
			foreach (Coroutine co in s_running) co.m_Finished = true;
			s_running.Clear();
		}
	}
}
