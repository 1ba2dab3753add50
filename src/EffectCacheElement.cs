/*
 * Wraps one pooled effect copy. Create clones a source, leaves it inactive and finds a
 * ParticleSystem among its children. Play activates the copy, and Update watches the particles.
 * Once none are alive, the copy deactivates itself and hands its GameObject to OnResetDelegate so
 * the pool can take it back.
 */
using UnityEngine;
using System;

/// <summary>
/// EffectCacheContainer が使い回すエフェクト 1 つ
/// </summary>
public class EffectCacheElement : MonoBehaviour
{
	// 再生が終わってキャッシュに戻るときに呼ばれる
	public Action<GameObject> OnResetDelegate;

	private ParticleSystem particle;
	private bool playing;

	/// <summary>
	/// src を複製して folder の下に止めた状態で置く
	/// </summary>
	public static EffectCacheElement Create(GameObject src, GameObject folder)
	{
		GameObject obj = Instantiate(src);
		// Restores the source's name, since Instantiate would append "(Clone)".
		obj.name = src.name;
		if (folder != null)
		{
			obj.transform.parent = folder.transform;
		}
		EffectCacheElement element = obj.GetComponent<EffectCacheElement>();
		if (element == null)
		{
			element = obj.AddComponent<EffectCacheElement>();
		}
		// With no ParticleSystem in the copy, Update never returns it on its own, so Reset has to
		// be called from outside.
		element.particle = obj.GetComponentInChildren<ParticleSystem>();
		obj.SetActive(false);
		return element;
	}

	/// <summary>
	/// 再生を始める
	/// </summary>
	public void Play()
	{
		gameObject.SetActive(true);
		playing = true;
	}

	/// <summary>
	/// 止めて待機状態に戻す
	/// </summary>
	public void Reset()
	{
		playing = false;
		gameObject.SetActive(false);
	}

	void Update()
	{
		// パーティクルが終わったら自分でキャッシュに戻る
		if (playing && particle != null && !particle.IsAlive())
		{
			// Reset runs before the delegate, so the receiver is handed an object that is already
			// inactive and no longer counted as playing.
			Reset();
			if (OnResetDelegate != null)
			{
				OnResetDelegate(gameObject);
			}
		}
	}
}
