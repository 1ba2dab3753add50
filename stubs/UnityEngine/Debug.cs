// Stands in for the Unity engine's Debug (logs go to the console with a prefix) and LogType.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class Debug
	{
		static void Write(LogType type, string message)
		{
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "[Warning] "; break;
				case LogType.Error: prefix = "[Error] "; break;
				case LogType.Assert: prefix = "[Assert] "; break;
				case LogType.Exception: prefix = "[Exception] "; break;
				default: prefix = "[Log] "; break;
			}
			Console.Out.WriteLine(prefix + message);
			Engine.RaiseLog(message, type == LogType.Log ? "" : Environment.StackTrace, type);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Text(message)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
		public static void LogError(object message) { Write(LogType.Error, Text(message)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to link the logged message to that
		/// object.
		/// </summary>
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception.ToString()); }
	}
}
