/*
 * Loads the shared battle effect prefabs once and caches them by enum value. The resource path is
 * the folder plus the enum name, for example GlowSymbol gives "Effects/GlowSymbol".
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトルで使う共通エフェクトのプレハブを読み込んで持つ
/// </summary>
public class EffectResourceManager : TALDAREN.Singleton<EffectResourceManager>
{
	public enum EffectResourceIndex
	{
		GlowSymbol,
	}

	const string EffectPath = "Effects/";

	private Dictionary<EffectResourceIndex, GameObject> effects = new Dictionary<EffectResourceIndex, GameObject>();

	/// <summary>
	/// エフェクトのプレハブ (Effects/ の下、種類と同じ名前)
	/// </summary>
	public GameObject GetEffect(EffectResourceIndex index)
	{
		GameObject effect;
		// A cached null entry, left by a failed load or a destroyed asset, is loaded again on the
		// next call.
		if (!effects.TryGetValue(index, out effect) || effect == null)
		{
			effect = AssetsManager.instance.LoadResourceFromCache<GameObject>(EffectPath + index.ToString());
			effects[index] = effect;
		}
		return effect;
	}
}
