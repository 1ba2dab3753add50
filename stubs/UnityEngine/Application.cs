// Stands in for the Unity engine's Application: folders under a data root the start chooses, the platform the game is built for (Android), quitting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string root;
		static string shippedDataPath;

		// The URLs the game asked to open; nothing is opened.
		public static readonly List<string> openedURLs = new List<string>();

		public static int targetFrameRate = -1;

		// The app is not tampered with here.
		public static bool genuine { get { return true; } }

		// The writable root: SetDataRoot, else the GAME_DATA_DIR environment variable, else a folder in the user's home.
		public static string dataRoot
		{
			get
			{
				if (root == null)
				{
					string fromEnvironment = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					root = !string.IsNullOrEmpty(fromEnvironment) ? fromEnvironment
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				}
				return root;
			}
		}

		public static void SetDataRoot(string path)
		{
			root = Path.GetFullPath(path);
		}

		static string Folder(string name)
		{
			string path = Path.Combine(dataRoot, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }

		// The project's own read-only data folder ("data" beside Game.csproj), found upward from the running program.
		public static string dataPath
		{
			get
			{
				if (shippedDataPath == null)
				{
					string dir = AppContext.BaseDirectory;
					while (dir != null && !(File.Exists(Path.Combine(dir, "Game.csproj")) && Directory.Exists(Path.Combine(dir, "data"))))
					{
						dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
					}
					shippedDataPath = Path.Combine(dir ?? AppContext.BaseDirectory, "data");
				}
				return shippedDataPath;
			}
		}

		// The game is an Android build: its code takes the Android paths, on the device stand-ins.
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				switch (culture.TwoLetterISOLanguageName)
				{
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "it": return SystemLanguage.Italian;
				case "pt": return SystemLanguage.Portuguese;
				case "ru": return SystemLanguage.Russian;
				case "es": return SystemLanguage.Spanish;
				case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				default: return SystemLanguage.English;
				}
			}
		}

		// The server stand-in runs on this machine.
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
		}

		// Writes PlayerPrefs as the engine does on quitting, and tells the start to stop stepping.
		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.Quit();
		}
	}
}
