/*
 * Holds attack and defence bonus rates per target, where the last SetPlusDamage call for a target
 * wins. It hands them back only for enemy unit types; any other case reads as zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 光竜のパッシブスキル: 攻撃と防御の倍率を上げる. 対象ごとの加算倍率を持つ
/// </summary>
public class LightDragonPassiveSkillManager : TALDAREN.Singleton<LightDragonPassiveSkillManager>
{
	/// <summary>
	/// The x component holds the attack rate and y holds the defence rate.
	/// </summary>
	private Dictionary<GameObject, Vector2> plusRates = new Dictionary<GameObject, Vector2>();

	public void SetPlusDamage(GameObject target, float attackRate, float defenceRate)
	{
		plusRates[target] = new Vector2(attackRate, defenceRate);
	}

	public void GetPlusDamage(GameObject target, CommonDefine.UnitType type, out float attackRate, out float defenceRate)
	{
		attackRate = 0f;
		defenceRate = 0f;
		Vector2 rates;
		if (target != null && type == CommonDefine.UnitType.Enemy && plusRates.TryGetValue(target, out rates))
		{
			attackRate = rates.x;
			defenceRate = rates.y;
		}
	}

	public void Reset()
	{
		plusRates.Clear();
	}
}
