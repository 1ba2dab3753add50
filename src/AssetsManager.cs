using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the game's assets by path and keeps each one loaded in a cache: first from the
/// downloaded asset bundles, else from the resources that ship with the game. Paths put in
/// preLoadList are loaded ahead by PreLoadCache.
/// </summary>
public class AssetsManager : AutoSingletonMonoBehaviour<AssetsManager>
{
	public List<string> preLoadList = new List<string>();

	public bool preLoadComplete { get; private set; }

	private Dictionary<string, Object> cache = new Dictionary<string, Object>();

	private void Awake()
	{
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}

	private static string CacheKey(string path, Type t)
	{
		return t.FullName + ":" + path;
	}

	public Object LoadResourceFromCache(string path)
	{
		return LoadResourceFromCache(path, typeof(Object));
	}

	public T LoadResourceFromCache<T>(string path) where T : Object
	{
		return LoadResourceFromCache(path, typeof(T)) as T;
	}

	private Object LoadResourceFromCache(string path, Type t)
	{
		if (string.IsNullOrEmpty(path)) return null;

		string key = CacheKey(path, t);
		Object asset;
		if (cache.TryGetValue(key, out asset) && asset != null)
		{
			return asset;
		}

		asset = null;
		if (AssetBundleManager.instance != null)
		{
			asset = AssetBundleManager.instance.Load(path, t);
		}
		if (asset == null)
		{
			asset = Resources.Load(path, t);
		}
		if (asset != null)
		{
			cache[key] = asset;
		}
		return asset;
	}

	/// <summary>
	/// Loads over a frame and hands the asset (null when there is none) to the callback.
	/// </summary>
	public IEnumerator LoadResourceFromCacheAsync<T>(string path, Action<T> callback) where T : Object
	{
		yield return null;
		T asset = LoadResourceFromCache<T>(path);
		if (callback != null)
		{
			callback(asset);
		}
	}

	public void PreLoadReset()
	{
		preLoadList.Clear();
		preLoadComplete = false;
	}

	public IEnumerator PreLoadCache()
	{
		preLoadComplete = false;
		foreach (string path in preLoadList.ToArray())
		{
			LoadResourceFromCache(path);
			yield return null;
		}
		preLoadComplete = true;
	}

	public void RemoveCache(string path)
	{
		List<string> keys = new List<string>();
		foreach (string key in cache.Keys)
		{
			if (key.EndsWith(":" + path, StringComparison.Ordinal)) keys.Add(key);
		}
		foreach (string key in keys)
		{
			cache.Remove(key);
		}
	}

	/// <summary>
	/// Drops the asset from the cache and lets the engine free it.
	/// </summary>
	public void Unload(Object asset)
	{
		if (asset == null) return;
		List<string> keys = new List<string>();
		foreach (KeyValuePair<string, Object> pair in cache)
		{
			if (pair.Value == asset) keys.Add(pair.Key);
		}
		foreach (string key in keys)
		{
			cache.Remove(key);
		}
		if (!(asset is GameObject) && !(asset is Component))
		{
			Resources.UnloadAsset(asset);
		}
	}

	/// <summary>
	/// Empties the cache; with DynamicTextureLoad the textures loaded on demand go too and the
	/// rest stays.
	/// </summary>
	public void ResourceCacheClear(bool DynamicTextureLoad = false)
	{
		if (!DynamicTextureLoad)
		{
			cache.Clear();
			return;
		}
		List<string> keys = new List<string>();
		foreach (KeyValuePair<string, Object> pair in cache)
		{
			if (pair.Value is Texture) keys.Add(pair.Key);
		}
		foreach (string key in keys)
		{
			cache.Remove(key);
		}
	}

	/// <summary>
	/// モンスターのオブジェクトを使い回すプール (このオブジェクトに付け、シーンをまたいで残る)
	/// </summary>
	public MonsterPrefabCtrl monsterContainer
	{
		get
		{
			MonsterPrefabCtrl ctrl = GetComponent<MonsterPrefabCtrl>();
			if (ctrl == null)
			{
				ctrl = gameObject.AddComponent<MonsterPrefabCtrl>();
			}
			return ctrl;
		}
	}
}
