/*
 * Destroys its GameObject once the ParticleSystem found on it or a child stops being alive.
 */
using UnityEngine;

public class EffectCacheAutoDestroy : MonoBehaviour
{
	// 生きてるかどうかな
	private ParticleSystem effect;

	private void Awake()
	{
		effect = GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		if (effect.IsAlive() == false)
			Destroy(gameObject);
	}
}
