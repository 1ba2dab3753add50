/*
 * Pools popup objects per prefab. Get reuses a free instance of that prefab, or creates one, then
 * marks it busy and restarts its timer. Update ages busy entries, and after lifeTime seconds it
 * runs their ResetDelegateUI callback and returns them through FinishUIObject, which hides them
 * and reparents them under the manager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ダメージ数値・ミス・クリティカル・回復・状態異常の表示を使い回す. 出したものは表示時間が過ぎると戻る
/// </summary>
public class DamageEtcUIManager : TALDAREN.SingletonMonoBehaviour<DamageEtcUIManager>
{
	public GameObject damagePrefab;
	public GameObject missPrefab;
	public GameObject criticalPrefab;
	public GameObject recoverHPPrefab;
	public GameObject recoverMPPrefab;
	public GameObject conditionPrefab;
	// 表示時間(秒)
	public float lifeTime = 1.0f;

	private class Element
	{
		public GameObject obj;
		public GameObject prefab;
		public bool available;
		public float time;
	}

	private List<Element> elements = new List<Element>();

	public GameObject GetDamagePrefab() { return Get(damagePrefab); }
	public GameObject GetMissPrefab() { return Get(missPrefab); }
	public GameObject GetCriticalPrefab() { return Get(criticalPrefab); }
	public GameObject GetRecoverHPPrefab() { return Get(recoverHPPrefab); }
	public GameObject GetRecoverMPPrefab() { return Get(recoverMPPrefab); }
	public GameObject GetConditionPrefab() { return Get(conditionPrefab); }

	/// <summary>
	/// 空いているものを出す. なければ作る. プレハブがなければ null
	/// </summary>
	private GameObject Get(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		// Matching on the prefab and on a living object means an instance is only reused for the
		// prefab it came from.
		Element element = elements.Find(e => e.available && e.prefab == prefab && e.obj != null);
		if (element == null)
		{
			element = new Element();
			element.prefab = prefab;
			element.obj = Instantiate(prefab) as GameObject;
			elements.Add(element);
		}
		element.available = false;
		// Restarting the timer here gives a reused object the full lifeTime again.
		element.time = 0f;
		element.obj.SetActive(true);
		return element.obj;
	}

	/// <summary>
	/// 表示を終えて戻す
	/// </summary>
	public void FinishUIObject(GameObject obj)
	{
		Element element = elements.Find(e => e.obj == obj);
		if (element == null)
		{
			return;
		}
		element.available = true;
		obj.SetActive(false);
		// Reparenting under the manager keeps a pooled object from being destroyed along with its
		// former parent.
		obj.transform.SetParent(transform);
	}

	/// <summary>
	/// 表示中のまま、使い回してよいことにする
	/// </summary>
	public void UnchainUIObject(GameObject obj)
	{
		Element element = elements.Find(e => e.obj == obj);
		if (element != null)
		{
			// The object stays visible, but its timer stops in Update, and Get may hand it out
			// while it is still on screen.
			element.available = true;
		}
	}

	void Update()
	{
		// Removing destroyed objects first ensures the loop below never touches a dead object.
		elements.RemoveAll(e => e.obj == null);
		foreach (Element element in elements)
		{
			if (element.available)
			{
				continue;
			}
			element.time += Time.deltaTime;
			// With lifeTime at 1.0 and 60 frames per second, an object stays up for about 60
			// frames.
			if (element.time >= lifeTime)
			{
				ResetDelegateUI reset = element.obj.GetComponent<ResetDelegateUI>();
				if (reset != null && reset.reset != null)
				{
					reset.reset(element.obj);
				}
				FinishUIObject(element.obj);
			}
		}
	}
}
