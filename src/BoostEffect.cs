/*
 * Attaches a child effect to the unit when its boosting starts and destroys it one second after
 * boosting stops. OnUpdate is driven from outside and does nothing until Start has found the Unit.
 */
using UnityEngine;
using TALDAREN;

public class BoostEffect : MonoBehaviour
{
	private Unit unit;
	
	public GameObject effectPrefab;
	private GameObject effect;
	
	private bool activeEffect;
		
	void Awake()
	{
	}
	
	void Start()
	{
		unit = GetComponent<Unit>();
	}
	
	public void OnUpdate()
	{
		if (unit == null)
			return;
		
		if (!activeEffect && unit.IsBoosting())
		{
			EffectOn();
			activeEffect = true;
		}
		else if (activeEffect && !unit.IsBoosting())
		{
			EffectOff();
			activeEffect = false;
		}
		
	}
	
	public void EffectOn()
	{
		effect = Instantiate(effectPrefab, transform.position, Quaternion.identity) as GameObject;
		effect.transform.parent = transform;
		effect.transform.localPosition = Vector3.zero;
	}
	
	public void EffectOff()
	{
		if (effect == null)
			return;
		
		Destroy(effect, 1.0f);
	}
}
