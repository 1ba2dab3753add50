/*
 * Spawns a hit effect prefab chosen by hit effect type at this object's position. When the effect
 * has a ShurikenScaler, it is scaled by the size set through SetMySize. The last spawn time is
 * kept per attacker view id and prefab name, so repeats within coolTime are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 被弾エフェクトを出す. 同じ攻撃者・同じエフェクトの連続発生はクールタイムで抑える
/// </summary>
public class HitEffect : MonoBehaviour
{
	// AttackInfo.HitEffectType ごとのエフェクト
	public GameObject[] damageEffects;
	// 同じ攻撃者・同じエフェクトを出さない時間(秒)
	public float coolTime = 0.1f;

	private float mySize = 1.0f;
	private Dictionary<string, float> lastTimes = new Dictionary<string, float>();

	public void SetMySize(float size)
	{
		mySize = size;
	}

	/// <summary>
	/// viewID と名前の組がクールタイム中なら true. そうでなければ今の時刻を記録して false
	/// </summary>
	public bool CheckViewIDAndName(int viewID, string name)
	{
		// Example: view id 12 and a prefab named Spark give the key 12:Spark. Keys are never
		// removed.
		string key = viewID + ":" + name;
		float last;
		if (lastTimes.TryGetValue(key, out last) && Time.time - last < coolTime)
		{
			return true;
		}
		lastTimes[key] = Time.time;
		return false;
	}

	/// <summary>
	/// ダメージによるヒットエフェクト
	/// </summary>
	public void DamageEffect(int viewID, int hitEffectType)
	{
		// A missing array or an out-of-range type spawns nothing and records no time.
		if (damageEffects == null || hitEffectType < 0 || hitEffectType >= damageEffects.Length)
		{
			return;
		}
		GameObject prefab = damageEffects[hitEffectType];
		if (prefab == null || CheckViewIDAndName(viewID, prefab.name))
		{
			return;
		}
		GameObject effect = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
		ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
		if (scaler != null)
		{
			scaler.SetScale(mySize);
		}
	}
}
