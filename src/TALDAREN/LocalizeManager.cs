using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// Localized text: the table of the chosen language ("Text/Localize/&lt;language&gt;", one
	/// "key TAB text" a line, \n for a line break), read when first asked for and again on
	/// ReloadLanguage. The language is kept in the player's settings. A key that is not in the
	/// table comes back as it is.
	/// </summary>
	public static class LocalizeManager
	{
		private const string PrefsKey = "LocalizeManager.language";
		private const string TablePath = "Text/Localize/";
		// GetSplitOS: a text may hold a part for iOS and a part for the other platforms.
		private const string OSSeparator = "||";

		private static string currentLanguage = null;
		private static Dictionary<string, string> table = null;

		public static string language
		{
			get
			{
				if (currentLanguage == null)
				{
					currentLanguage = PlayerPrefs.GetString(PrefsKey, Language.DefaultLocalizationKey);
				}
				return currentLanguage;
			}
			set
			{
				if (value == language) return;
				currentLanguage = value;
				PlayerPrefs.SetString(PrefsKey, value);
				PlayerPrefs.Save();
				table = null;
			}
		}

		public static void ReloadLanguage()
		{
			table = null;
			Load();
		}

		private static void Load()
		{
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load(TablePath + language) as TextAsset;
			if (asset == null || string.IsNullOrEmpty(asset.text)) return;

			foreach (string raw in asset.text.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				int tab = line.IndexOf('\t');
				if (tab <= 0) continue;
				table[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
		}

		public static string Get(string key)
		{
			if (string.IsNullOrEmpty(key)) return key;
			if (table == null) Load();
			string text;
			return table.TryGetValue(key, out text) ? text : key;
		}

		public static string Get(string key, params object[] args)
		{
			string text = Get(key);
			if (args == null || args.Length == 0) return text;
			try
			{
				return string.Format(text, args);
			}
			catch (FormatException)
			{
				return text;
			}
		}

		public static string Get(string key, ArrayList args)
		{
			return Get(key, args == null ? null : args.ToArray());
		}

		public static string GetSplitOS(string key)
		{
			string text = Get(key);
			int at = text.IndexOf(OSSeparator, StringComparison.Ordinal);
			if (at < 0) return text;
			return Application.platform == RuntimePlatform.IPhonePlayer ? text.Substring(0, at) : text.Substring(at + OSSeparator.Length);
		}
	}
}
