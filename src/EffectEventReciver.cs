/*
 * Spawns effects by the names set up in the inspector list, placing each one at a bone or at this
 * object. isOn gates both the named effects and the death effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 名前で登録したエフェクトを出す (アニメーションイベントからも呼ばれる)
/// </summary>
public class EffectEventReciver : MonoBehaviour
{
	[Serializable]
	public class EffectData
	{
		public string name;
		public GameObject prefab;
		// 出す場所. null ならこのオブジェクト
		public Transform bone;
		// 出した場所に付いていくか
		public bool attach = true;
	}

	public List<EffectData> effects = new List<EffectData>();
	// 死亡時のエフェクト
	public GameObject diedEffect;
	// false の間はエフェクトを出さない
	public bool isOn = true;

	/// <summary>
	/// 名前のエフェクトを出して返す. 登録がない・オフのときは null
	/// </summary>
	public GameObject EffectPlay(string name)
	{
		if (!isOn)
		{
			return null;
		}
		// With duplicate names, the first entry in the list wins.
		EffectData data = effects.Find(e => e.name == name);
		if (data == null || data.prefab == null)
		{
			return null;
		}
		Transform at = data.bone != null ? data.bone : transform;
		GameObject effect = Instantiate(data.prefab, at.position, at.rotation);
		if (data.attach)
		{
			// When attached, the effect follows the bone; otherwise it stays where it was spawned
			// in world space.
			effect.transform.parent = at;
		}
		return effect;
	}

	/// <summary>
	/// 死亡時のエフェクト. 本体が消えても残るよう親は付けない
	/// </summary>
	public void DiedEffect()
	{
		if (!isOn || diedEffect == null)
		{
			return;
		}
		Instantiate(diedEffect, transform.position, transform.rotation);
	}
}
