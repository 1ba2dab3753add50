/*
 * Keeps one extension time per target object in a singleton table; setting a target again replaces
 * its value, and Reset empties the whole table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フェニックスのパッシブスキル: 味方への状態付与の時間を延ばす. 対象ごとの延長秒を持つ
/// </summary>
public class PhoenixPassiveSkillManager : TALDAREN.Singleton<PhoenixPassiveSkillManager>
{
	private Dictionary<GameObject, float> plusTimes = new Dictionary<GameObject, float>();

	public void SetPlusTime(GameObject target, float time)
	{
		plusTimes[target] = time;
	}

	public float GetPlusTime(GameObject target)
	{
		float time;
		// A target never set, or not set since Reset, reads as 0 seconds.
		return plusTimes.TryGetValue(target, out time) ? time : 0f;
	}

	public void Reset()
	{
		plusTimes.Clear();
	}
}
