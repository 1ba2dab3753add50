// Stands in for the Unity engine's PlayerPrefs: kept in a file under the persistent data path so it lasts between runs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Read from the file on first use, and again when the data root has moved.
		static Store Current
		{
			get
			{
				string path = FilePath;
				if (store == null || loadedFrom != path)
				{
					store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
					loadedFrom = path;
				}
				return store;
			}
		}

		static void Remove(string key)
		{
			Current.ints.Remove(key);
			Current.floats.Remove(key);
			Current.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Current.ints[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Current.floats[key] = value;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float value;
			return Current.floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Current.strings[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Current.ints.ContainsKey(key) || Current.floats.ContainsKey(key) || Current.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
		}

		public static void DeleteAll()
		{
			store = new Store();
			loadedFrom = FilePath;
		}

		/// <summary>
		/// Only this call writes the file. Unity also writes the prefs when the application quits,
		/// so here any value set after the last Save is lost at exit.
		/// </summary>
		public static void Save()
		{
			string path = FilePath;
			Store current = Current;
			File.WriteAllText(path, JsonConvert.SerializeObject(current, Formatting.Indented));
		}
	}
}
