// Stands in for the Unity engine's script message dispatch (finding and calling Awake, Update, SendMessage targets by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messenger
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_named = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The most derived method of that name without parameters, private ones of base classes included.
		public static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> map;
			if (!s_messages.TryGetValue(type, out map))
			{
				map = new Dictionary<string, MethodInfo>();
				s_messages[type] = map;
			}
			MethodInfo m;
			if (map.TryGetValue(name, out m)) return m;
			m = FindMethod(type, name, 0);
			map[name] = m;
			return m;
		}

		public static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			foreach (MethodInfo m in AllNamed(type, name))
				if (m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) return m;
			return null;
		}

		// Every method of that name, most derived first, stopping at the engine's own base classes.
		public static MethodInfo[] AllNamed(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> map;
			if (!s_named.TryGetValue(type, out map))
			{
				map = new Dictionary<string, MethodInfo[]>();
				s_named[type] = map;
			}
			MethodInfo[] found;
			if (map.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name) continue;
					bool overridden = false;
					foreach (MethodInfo seen in list)
					{
						if (seen.GetBaseDefinition() == m.GetBaseDefinition() && m.IsVirtual) { overridden = true; break; }
					}
					if (!overridden) list.Add(m);
				}
			}
			found = list.ToArray();
			map[name] = found;
			return found;
		}

		public static object Invoke(Component target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		// Calls a message (Awake, Update...) on a component if its class has it; IEnumerator results run as coroutines.
		public static void Call(Component target, string name)
		{
			MethodInfo m = FindMessage(target.GetType(), name);
			if (m == null) return;
			// Any message whose method returns an IEnumerator is started as a coroutine here,
			// Awake and Update included, while the engine runs only some messages, such as Start,
			// as coroutines.
			object result = Invoke(target, m, null);
			StartIfRoutine(target, result);
		}

		public static bool Has(Component target, string name)
		{
			return FindMessage(target.GetType(), name) != null;
		}

		static void StartIfRoutine(Component target, object result)
		{
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
				Coroutines.Start(mb, routine, null);
		}

		// SendMessage: every MonoBehaviour of an active object with a method of that name (enabled or not).
		public static bool Send(GameObject go, string methodName, object value)
		{
			bool received = false;
			if (!go.activeInHierarchy) return false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo chosen = null;
				object[] args = null;
				foreach (MethodInfo m in AllNamed(c.GetType(), methodName))
				{
					if (m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						chosen = m;
						args = new object[] { value };
						break;
					}
					if (ps.Length == 0 && chosen == null)
					{
						chosen = m;
					}
				}
				if (chosen == null) continue;
				received = true;
				object result = Invoke(c, chosen, chosen.GetParameters().Length == 0 ? null : args);
				StartIfRoutine(c, result);
			}
			return received;
		}
	}
}
