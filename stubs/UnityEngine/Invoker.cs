// Stands in for the Unity engine's MonoBehaviour.Invoke / InvokeRepeating timers.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Invoker
	{
		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeatRate;
			public int frame;
			public bool cancelled;
		}

		static readonly List<Invocation> s_invocations = new List<Invocation>();

		public static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.methodName = methodName;
			inv.due = Time.time + time;
			inv.repeatRate = repeatRate;
			inv.frame = Time.frameCount;
			s_invocations.Add(inv);
		}

		public static void Cancel(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation inv in s_invocations.ToArray())
			{
				if ((object)inv.owner == owner && (methodName == null || inv.methodName == methodName))
				{
					inv.cancelled = true;
					s_invocations.Remove(inv);
				}
			}
		}

		public static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation inv in s_invocations)
				if ((object)inv.owner == owner && (methodName == null || inv.methodName == methodName)) return true;
			return false;
		}

		public static void Process()
		{
			foreach (Invocation inv in s_invocations.ToArray())
			{
				if (inv.cancelled) continue;
				if (inv.owner == null)
				{
					s_invocations.Remove(inv);
					continue;
				}
				if (inv.frame >= Time.frameCount || Time.time < inv.due) continue;
				if (inv.repeatRate > 0f)
				{
					inv.due += inv.repeatRate;
					if (inv.due <= Time.time) inv.due = Time.time + inv.repeatRate;
				}
				else
				{
					s_invocations.Remove(inv);
				}
				MethodInfo m = Messenger.FindMessage(inv.owner.GetType(), inv.methodName);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
					continue;
				}
				Messenger.Invoke(inv.owner, m, null);
			}
		}

		public static void Reset()
		{
			s_invocations.Clear();
		}
	}
}
