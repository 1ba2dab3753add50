/*
 * Spawns the collect-effect prefab that matches effectType, taken from the sibling CollectEffect,
 * at this object's position and without a parent, so it outlives the object. Any other type spawns
 * nothing.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
/// 消える施設の回収演出: 施設の CollectEffect の演出を、施設が消えても残るよう施設の位置に出す
/// </summary>
public class CollectEffectPlayDestroyAttachment : MonoBehaviour
{
	public ResourceType effectType;

	public void Run()
	{
		CollectEffect collect = GetComponent<CollectEffect>();
		if (collect == null)
		{
			return;
		}
		GameObject effPref = null;
		switch (effectType)
		{
		case ResourceType.Mana: effPref = collect.manaCollectEffectPrefab; break;
		case ResourceType.Gold: effPref = collect.goldCollectEffectPrefab; break;
		case ResourceType.Gem: effPref = collect.gemCollectEffectPrefab; break;
		}
		if (effPref != null)
		{
			Instantiate(effPref, transform.position, Quaternion.identity);
		}
	}
}
