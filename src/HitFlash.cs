/*
 * Tints every material under this object for flashTime seconds, then restores the colors captured
 * on the first Play. Each color moves from its base toward the flash color's rgb by the flash
 * alpha, and the base alpha is kept.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 被弾時にモデルの色を一瞬変える
/// </summary>
public class HitFlash : MonoBehaviour
{
	public enum FlashType
	{
		Red = 0,
		White,
		HalfWhite,
	}

	// 点滅の長さ(秒)
	public float flashTime = 0.1f;
	public Color[] flashColors = new Color[] { new Color(1f, 0.3f, 0.3f, 1f), Color.white, new Color(1f, 1f, 1f, 0.5f) };

	private List<Material> materials;
	private List<Color> baseColors;
	private float remainTime;

	private void CollectMaterials()
	{
		// Base colors are captured only once, so colors changed later are not picked up as bases.
		if (materials != null)
		{
			return;
		}
		materials = new List<Material>();
		baseColors = new List<Color>();
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.materials)
			{
				if (m != null)
				{
					materials.Add(m);
					baseColors.Add(m.color);
				}
			}
		}
	}

	/// <summary>
	/// 点滅を始める (type は FlashType)
	/// </summary>
	public void Play(int type)
	{
		CollectMaterials();
		if (type < 0 || type >= flashColors.Length)
		{
			return;
		}
		Color flash = flashColors[type];
		// Example: HalfWhite has alpha 0.5, so a base of 0.2 grey becomes 0.6 grey. Red and White
		// have alpha 1 and replace the rgb fully.
		for (int i = 0; i < materials.Count; ++i)
		{
			// 半分の白は元の色と混ぜる
			materials[i].color = Color.Lerp(baseColors[i], new Color(flash.r, flash.g, flash.b, baseColors[i].a), flash.a);
		}
		remainTime = flashTime;
	}

	/// <summary>
	/// 元の色に戻す
	/// </summary>
	public void Revert()
	{
		remainTime = 0f;
		if (materials == null)
		{
			return;
		}
		for (int i = 0; i < materials.Count; ++i)
		{
			materials[i].color = baseColors[i];
		}
	}

	void Update()
	{
		if (remainTime <= 0f)
		{
			return;
		}
		remainTime -= Time.deltaTime;
		if (remainTime <= 0f)
		{
			Revert();
		}
	}
}
