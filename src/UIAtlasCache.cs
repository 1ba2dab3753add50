/*
 * Loads UIAtlas components by name, from a path prefix, through AssetsManager and caches them by
 * name for this instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAtlasCache {

	Dictionary <string, UIAtlas> atlasCache = new Dictionary<string, UIAtlas>();
	private string path = "Atlas/";
	
	public UIAtlasCache(string path)
	{
		this.path = path;
	}
	
	public UIAtlas Search(string atlasName)
	{
		UIAtlas atlas = null;
		if (atlasCache.ContainsKey(atlasName))
		{
			atlas = atlasCache[atlasName];
		}
		else
		{
			UIAtlas tmpatlas = null;
			GameObject atlasFolderObject = AssetsManager.instance.LoadResourceFromCache(path + atlasName) as GameObject;
			if (atlasFolderObject != null)
			{
				tmpatlas = atlasFolderObject.GetComponent<UIAtlas>();
			}
			// A failed load is cached as null too, so later searches for that name return null
			// without loading again.
			atlasCache[atlasName] = atlas = tmpatlas;
		}
		return atlas;
	}
}
