/*
 * Renderers share one Counter. OnBecameVisible raises visibleCount up to rendererCount, and
 * OnBecameInvisible lowers it but never below 0. onVisible fires true on the step to 1 and false
 * on the step back to 0.
 */
using UnityEngine;
using System;

/// <summary>
/// レンダラーがカメラに映っているかを数える. 同じ Counter を共有するレンダラーのどれかが映っていれば見えている
/// </summary>
public class VisibleCheck : MonoBehaviour
{
	public class Counter
	{
		public int visibleCount;
		public int rendererCount;
	}

	public Counter counter;
	// 見える/見えないが切り替わったとき (true で見える)
	public event Action<bool> onVisible;

	void OnBecameVisible()
	{
		if (counter == null)
		{
			return;
		}
		counter.visibleCount = Mathf.Min(counter.visibleCount + 1, counter.rendererCount);
		if (counter.visibleCount == 1 && onVisible != null)
		{
			onVisible(true);
		}
	}

	void OnBecameInvisible()
	{
		if (counter == null || counter.visibleCount == 0)
		{
			return;
		}
		counter.visibleCount--;
		if (counter.visibleCount == 0 && onVisible != null)
		{
			onVisible(false);
		}
	}
}
