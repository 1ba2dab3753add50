/*
 * Holds an added damage rate for each attacking GameObject. GetPlusDamage returns that rate only
 * for non-null attackers of the enemy unit type and returns 0 otherwise. Reset clears all entries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ベヒモスのパッシブスキル: 攻撃側のダメージ倍率を上げる. 攻撃者ごとの加算倍率を持つ
/// </summary>
public class BehemothPassiveSkillManager : TALDAREN.Singleton<BehemothPassiveSkillManager>
{
	private Dictionary<GameObject, float> plusDamages = new Dictionary<GameObject, float>();

	public void SetPlusDamage(GameObject attacker, float rate)
	{
		plusDamages[attacker] = rate;
	}

	public void GetPlusDamage(GameObject attacker, CommonDefine.UnitType type, out float rate)
	{
		rate = 0f;
		if (attacker != null && type == CommonDefine.UnitType.Enemy)
		{
			plusDamages.TryGetValue(attacker, out rate);
		}
	}

	public void Reset()
	{
		plusDamages.Clear();
	}
}
