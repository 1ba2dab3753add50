/*
 * Spawns a collection effect as a child at the object's origin. The prefab is chosen either from
 * the unit's type (OnCollect) or from a resource type (Play), and a missing prefab is skipped.
 */
using UnityEngine;
using TALDAREN;

public class CollectEffect : MonoBehaviour
{
	private Unit unit;
	
	private GameObject effect;
	
	public GameObject manaCollectEffectPrefab;
	public GameObject goldCollectEffectPrefab;
	public GameObject gemCollectEffectPrefab;
	
	/// <summary>
	/// Blocks a nested call to either method while an effect is being spawned; it is cleared again
	/// before each method returns.
	/// </summary>
	private bool semaphore = false;

	void Start()
	{
		unit = GetComponent<Unit>();
	}
	
	// どのオブジェのEffectか判定し,再生
	public void OnCollect()
	{
		if (semaphore == true)
			return;
		semaphore = true;
		
		GameObject effPref = null;
		switch (unit.unitType)
		{
		// The mana processor shows mana, mines show gold, and every other unit type shows gems.
		case (int)BrisanixUnitTypes.ManaProcessor: effPref = manaCollectEffectPrefab; break;
		case (int)BrisanixUnitTypes.Mine: effPref = goldCollectEffectPrefab; break;
		default: effPref = gemCollectEffectPrefab; break;
		}
		if(effPref != null)
		{
			effect = Instantiate(effPref, transform.position, Quaternion.identity) as GameObject;
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
		}

		semaphore = false;
	}
	
	public void Play(int resourceType)
	{
		if (semaphore == true)
			return;

		semaphore = true;
		GameObject effPref = null;
		// Any resource type other than the three listed leaves the prefab null, so nothing is
		// spawned.
		switch (resourceType)
		{
		case (int)ResourceType.Mana: effPref = manaCollectEffectPrefab; break;	// マナ
		case (int)ResourceType.Gold: effPref = goldCollectEffectPrefab; break;	// ゴールド
		case (int)ResourceType.Gem: effPref = gemCollectEffectPrefab; break;	// ジェム
		}
		if(effPref != null)
		{
			effect = Instantiate(effPref, transform.position, Quaternion.identity) as GameObject;
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
		}
		
		semaphore = false;
	}
}
