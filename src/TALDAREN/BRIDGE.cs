using System;
using System.Collections.Generic;

namespace TALDAREN
{
	/// <summary>
	/// Calls between parts that don't know each other: one part binds a handler to a key, others
	/// call it by the key. A call with nothing bound does nothing.
	/// </summary>
	public static class BRIDGE
	{
		public static class UI
		{
			public const string ACTIVEMENU_SET_VISIBLE = "UI.ACTIVEMENU_SET_VISIBLE";
		}

		private static Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

		public static void Bind<T>(string key, T handler) where T : class
		{
			handlers[key] = handler as Delegate;
		}

		public static void ExecAction<T>(string key, T arg)
		{
			Delegate handler;
			if (handlers.TryGetValue(key, out handler) && handler != null)
			{
				Action<T> action = handler as Action<T>;
				if (action != null)
				{
					action(arg);
				}
				else
				{
					handler.DynamicInvoke(arg);
				}
			}
		}
	}
}
