/*
 * Pools particle effect instances per source prefab, using two scene objects as folders. An
 * element parented to the cache folder is idle; one moved under the effect folder or to the world
 * root is in use. Initialize builds the folders and prefills the pools from defaultList, and
 * GetFromCache hands out an idle element or grows the pool. ReleaseElement or ResetTransform
 * returns an element by reparenting it, and AllDelete destroys the pooled objects and empties the
 * map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// パーティクルエフェクトキャッシュ
/// </summary>
public class EffectCacheContainer : MonoBehaviour
{
	/// <summary>
	/// Prefill entries set in the Inspector, read once by Initialize.
	/// </summary>
	public List<CacheList> defaultList;

	// プレハブを種類ごとにきめる
	protected Dictionary<GameObject, List<EffectCacheElement>> cache = new Dictionary<GameObject, List<EffectCacheElement>>();

	// キャッシュフォルダ
	private GameObject cacheFolder = null;
	
	// エフェクトフォルダ
	private GameObject effectFolder = null;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Either folder existing means Initialize already ran, so a second call changes nothing.
		if (cacheFolder != null)
			return;

		if (effectFolder != null)
			return;
		
		// The cache folder must exist before CreateElements, since new elements are parented to
		// it.
		cacheFolder = new GameObject("Effects - Chache");

		foreach (CacheList l in defaultList)
			CreateElements(l.effect, l.size);

		effectFolder = new GameObject("Effects - Container");
	}

	/// <summary>
	/// キャッシュエリアから指定されたサイズで、
	/// 指定プレハブを生成する
	/// </summary>
	/// <param name="src"></param>
	/// <param name="size"></param>
	public void CreateElements(GameObject src, int size)
	{
		// A prefab that is already pooled is left as is, so a duplicate defaultList entry adds
		// nothing. A size of zero or less registers an empty pool.
		if (cache.ContainsKey(src))
			return;

		List<EffectCacheElement> list = new List<EffectCacheElement>();

		for (int i = 0; i < size; ++i)
		{
			EffectCacheElement element = EffectCacheElement.Create(src, cacheFolder);
			list.Add(element);

			element.OnResetDelegate = ResetTransform;
		}

		cache.Add(src, list);
	}

	/// <summary>
	/// エフェクトオブジェクトを削除する
	/// </summary>
	/// <param name="effects"></param>
	private void DeleteElements(List<EffectCacheElement> effects)
	{
		foreach (EffectCacheElement effect in effects)
		{
			if (effect.gameObject != null)
			{
				Destroy(effect.gameObject);
			}
		}
	}

	/// <summary>
	/// 指定されたオブジェクトをキャッシュに戻す
	/// </summary>
	/// <param name="obj"></param>
	public void ReleaseElement(GameObject obj)
	{
		if (obj == null)
			return;
		
		EffectCacheElement element = obj.GetComponent<EffectCacheElement>();
		if (element == null)
			return;

		element.Reset();
		ResetTransform(obj);
	}
	
	/// <summary>
	/// キャッシュフォルダにリセット
	/// </summary>
	/// <param name="obj"></param>
	public void ResetTransform(GameObject obj)
	{
		if (obj == null)
			return;
		
		Transform trans = obj.GetComponent<Transform>();
		if (trans == null)
			return;
		
		if (trans != null && cacheFolder != null)
		{
			trans.parent = cacheFolder.transform;
		}
	}

	/// <summary>
	/// キャッシュからプレハブを取り出す
	/// 実際ここが生成してる
	/// </summary>
	/// <param name="src"></param>
	/// <returns></returns>
	public GameObject GetFromCache(GameObject src, bool world = false)
	{
		if (!cache.ContainsKey(src))
			return null;
		
		// Example: in a pool prefilled with size 3 whose three elements are all out, the loop
		// finds nothing, so a fourth element is created below and the pool stays at 4.
		List<EffectCacheElement> list = cache[src];
		foreach (EffectCacheElement element in list)
		{
			// Idleness is judged only by parent, so Initialize must have created both folders
			// before any request.
			if (element.transform.parent == cacheFolder.transform)
			{
				element.Play();
				element.transform.parent = effectFolder.transform;
				return element.gameObject;
			}
		}
		
		// すべてが使用中の場合は、新しいプレハブインスタンス生成
		EffectCacheElement newElement = EffectCacheElement.Create(src, cacheFolder);
		newElement.OnResetDelegate = ResetTransform;
		cache[src].Add(newElement);
		// With world true the new element has no parent, so it counts as in use until it is reset
		// to the cache folder.
		newElement.transform.parent = world ? null : effectFolder.transform;
		newElement.Play();

		return newElement.gameObject;
	}

	// 位置と回転をいれちゃう
	public GameObject GetFromCache(GameObject src, Vector3 position, Quaternion rotation, bool world = false)
	{
		List<EffectCacheElement> list;
		if (!cache.TryGetValue(src, out list))	// ない場合はヌルってる
			return null;
		
		EffectCacheElement effect = null;
		foreach (EffectCacheElement element in list)
		{
			if (element.transform.parent == cacheFolder.transform)
			{
				effect = element;
				break;
			}
		}

		// すべてが使用中の場合は、新しいプレハブインスタンス生成
		if (effect == null)
		{
			effect = EffectCacheElement.Create(src, cacheFolder);
			effect.OnResetDelegate = ResetTransform;
			cache[src].Add(effect);
		}

		// ここで親の違いがあるかどうかを加味する
		effect.transform.parent = world ? null : effectFolder.transform;
		// Position and rotation are world-space values whichever parent was chosen.
		effect.transform.position = position;
		effect.transform.rotation = rotation;
		effect.Play();

		return effect.gameObject;
	}

	public GameObject this[GameObject src]
	{
		// Same as GetFromCache(src) with world false.
		get { return GetFromCache(src); }
	}

	/// <summary>
	/// キャッシュしているエフェクトをすべて削除する
	/// </summary>
	public void AllDelete()
	{
		// キーからエフェクトGameObjectを探して消す
		foreach (KeyValuePair<GameObject, List<EffectCacheElement>> pair in cache)
		{
			// Destroys the objects; the dictionary is emptied below and the folders stay in place.
			if (cache.ContainsKey(pair.Key))
				DeleteElements(pair.Value);
		}
		cache.Clear();
	}

	[Serializable]
	public class CacheList
	{
		public GameObject effect;
		public int size;
	}

}
