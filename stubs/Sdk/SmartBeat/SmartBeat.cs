// Stand-in for the SmartBeat crash-report SDK's SmartBeat class: settings are kept, reports are dropped.
using System.Collections.Generic;
using UnityEngine;

namespace SmartBeat
{
	public static class SmartBeat
	{
		public static string appKey { get; private set; }
		public static bool isEnabled { get; private set; }
		public static bool isPaused { get; private set; }
		public static bool logEnabled { get; private set; }
		public static bool screenshotEnabled { get; private set; }
		public static string userId { get; private set; }
		public static readonly Dictionary<string, string> extraData = new Dictionary<string, string>();

		public static void init(string key, bool enabled)
		{
			appKey = key;
			isEnabled = enabled;
		}

		public static void onPause(bool pause)
		{
			isPaused = pause;
		}

		public static void enable()
		{
			isEnabled = true;
		}

		public static void disable()
		{
			isEnabled = false;
		}

		public static void setUserId(string id)
		{
			userId = id;
		}

		public static void enableLog()
		{
			logEnabled = true;
		}

		public static void enableScreenshot()
		{
			screenshotEnabled = true;
		}

		public static void disableScreenshot()
		{
			screenshotEnabled = false;
		}

		public static void addExtraData(string key, string value)
		{
			extraData[key] = value;
		}

		public static void leaveBreadcrumb(string breadcrumb)
		{
			// No report service here: the breadcrumb is dropped.
		}

		public static void HandleLog(string logString, string stackTrace, LogType type)
		{
			// No report service here: the report is dropped.
		}
	}
}
