// Stands in for the Unity engine's Resources: reads the text data under data/Resources, a blank placeholder for missing art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// A blank object of the asked type: a prefab (an out-of-scene GameObject, with the component when a component
		// type is asked), a blank texture, material or sprite, a new ScriptableObject...
		internal static Object Placeholder(string name, Type type)
		{
			string shortName = Path.GetFileName(name);
			Object result;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				result = Engine.CreateAsset(shortName);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				return Engine.CreateAsset(shortName).AddComponent(type);
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				result = new Texture2D(1, 1);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				result = ScriptableObject.CreateInstance(type);
			}
			else if (type == typeof(TextAsset))
			{
				return null;
			}
			else if (type == typeof(Material))
			{
				result = new Material(new Shader());
			}
			else
			{
				result = (Object)Activator.CreateInstance(type, true);
			}
			result.name = shortName;
			return result;
		}

		// The shipped file for a Resources path, whatever its extension.
		internal static string FindFile(string folder, string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string stem = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(file) == stem || Path.GetFileName(file) == stem)
				{
					return file;
				}
			}
			return null;
		}

		static string Folder
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		// Sets the asset a path loads, for a placeholder of missing art that must hold a component the code reads.
		public static void SetPlaceholder(string path, Object asset)
		{
			loaded[typeof(Object).FullName + ":" + path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object result;
			if (loaded.TryGetValue(key, out result) && result != null)
			{
				return result;
			}
			string file = FindFile(Folder, path);
			if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
			{
				result = new TextAsset(File.ReadAllBytes(file));
				result.name = Path.GetFileName(path);
			}
			else
			{
				result = Placeholder(path, systemTypeInstance);
			}
			if (result != null)
			{
				loaded[key] = result;
			}
			return result;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(loaded))
			{
				if (pair.Value == assetToUnload)
				{
					loaded.Remove(pair.Key);
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
