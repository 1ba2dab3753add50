/*
 * Shows exp / maxExp on a progress bar, looking for the bar among the children when none is set.
 */
using UnityEngine;

/// <summary>
/// バトル UI の経験値ゲージ
/// </summary>
public class BattleExpGage : MonoBehaviour
{
	public UIProgressBar bar;
	public int exp;
	public int maxExp;

	/// <summary>現在値と最大値を決める</summary>
	public void Setup(int exp, int maxExp)
	{
		this.exp = exp;
		this.maxExp = maxExp;
		UpdateBar();
	}

	/// <summary>経験値を足す(最大値で止まる)</summary>
	public void Add(int value)
	{
		// A maxExp of 0 or less removes the cap, and the bar then shows 0.
		exp = maxExp > 0 ? Mathf.Min(exp + value, maxExp) : exp + value;
		UpdateBar();
	}

	private void UpdateBar()
	{
		if (bar == null)
		{
			bar = GetComponentInChildren<UIProgressBar>();
		}
		if (bar != null)
		{
			bar.value = maxExp > 0 ? (float)exp / maxExp : 0f;
		}
	}
}
