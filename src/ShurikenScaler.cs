/*
 * The first SetScale records the starting scale, so calls never compound: 2 then 0.5 gives half
 * the original.
 */
using UnityEngine;

/// <summary>
/// パーティクルエフェクトを対象の大きさに合わせて拡大縮小する
/// </summary>
public class ShurikenScaler : MonoBehaviour
{
	private Vector3 baseScale;
	private bool initialized;

	public void SetScale(float scale)
	{
		if (!initialized)
		{
			baseScale = transform.localScale;
			initialized = true;
		}
		transform.localScale = baseScale * scale;
	}
}
