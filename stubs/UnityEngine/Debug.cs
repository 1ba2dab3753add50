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
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message)); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Text(message)); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception.ToString()); }

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message)); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Text(message)); }

		// Nothing is drawn: there is no renderer.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
	}
}
