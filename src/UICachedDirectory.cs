using UnityEngine;
using System.Collections.Generic;

// Acts like a dictionary, however it automatically finds and caches any GameObject instances that are not cached yet.
public class UICachedDirectory<T>
{
	protected Dictionary<T, string> cachePath = new Dictionary<T, string>();
	protected Dictionary<T, GameObject> cacheDir = new Dictionary<T, GameObject>();
	
	public UICachedDirectory(string[] path)
	{
		var index = 0;
		foreach(T item in System.Enum.GetValues(typeof(T)))
		{
			if(index >= path.Length)
			{
				break;
			}
			
			cachePath.Add(item, path[index]);
			++index;
		}
	}
	
	/// <summary>
	/// Cached objects belong to the old scene, so the cache must be cleared after each level load.
	/// </summary>
	public void OnLevelWasLoaded()
	{
		cacheDir.Clear();
	}
	
	public GameObject this[T key]
	{
		get
		{
			if(!cacheDir.ContainsKey(key))
			{
				var go = GameObject.Find(cachePath[key]);
				cacheDir.Add(key, go);
			}
			
			return cacheDir[key];
		}
	}
}
