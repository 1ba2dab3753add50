using System.IO;
using UnityEngine;

/// <summary>
/// Helpers of the battle check scene: project assets by path, file lists and layers.
/// </summary>
public static class DebugBattleCheckUtility
{
	/// <summary>
	/// Loads a project asset by its path ("Assets/…/Name.ext").
	/// </summary>
	public static T LoadDatabaseAssetAtPath<T>(string path) where T : Object
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		string resourcePath = path.Replace('\\', '/');
		if (resourcePath.StartsWith("Assets/"))
		{
			resourcePath = resourcePath.Substring("Assets/".Length);
		}
		int dot = resourcePath.LastIndexOf('.');
		if (dot > resourcePath.LastIndexOf('/'))
		{
			resourcePath = resourcePath.Substring(0, dot);
		}
		return Resources.Load<T>(resourcePath);
	}

	/// <summary>
	/// Files under the folder (and its sub folders) that match the pattern; none when the folder is
	/// missing.
	/// </summary>
	public static string[] GetDirectoryFiles(string directory, string searchPattern)
	{
		if (!Directory.Exists(directory))
		{
			return new string[0];
		}
		string[] files = Directory.GetFiles(directory, searchPattern, SearchOption.AllDirectories);
		for (int i = 0; i < files.Length; i++)
		{
			files[i] = files[i].Replace('\\', '/');
		}
		return files;
	}

	/// <summary>
	/// Sets the layer of the object and of all its children.
	/// </summary>
	public static void SetLayer(GameObject obj, int layer)
	{
		if (null == obj)
		{
			return;
		}
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}
}
