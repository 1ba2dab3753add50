// Stands in for the Unity engine's AssetBundle and AssetBundleRequest: a bundle file is a zip whose entries are its assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		// Null when the file is missing or is no bundle, as the engine answers.
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileName(path);
			try
			{
				using (ZipArchive zip = ZipFile.OpenRead(path))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						using (Stream input = entry.Open())
						using (MemoryStream output = new MemoryStream())
						{
							input.CopyTo(output);
							bundle.entries[entry.FullName] = output.ToArray();
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		string Find(string name)
		{
			foreach (string key in entries.Keys)
			{
				if (key == name || Path.GetFileNameWithoutExtension(key) == name || Path.GetFileName(key) == name)
				{
					return key;
				}
			}
			return null;
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		// Text entries load as TextAsset; anything else gets a blank placeholder of the asked type.
		public Object LoadAsset(string name, Type type)
		{
			string key = Find(name);
			if (key == null)
			{
				return null;
			}
			if (type == typeof(TextAsset) || (type == typeof(Object) && Path.HasExtension(key) && Path.GetExtension(key) != ".prefab"))
			{
				TextAsset text = new TextAsset(entries[key]);
				text.name = name;
				return text;
			}
			return Resources.Placeholder(name, type);
		}

		// Loads at once; the request is already done.
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.asset = LoadAsset(name, type);
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			entries.Clear();
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}
}
