// Stands in for NGUI's TweenAlpha: tweens the alpha of the UIRect (widget or panel) on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	public UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
			}
			return mRect;
		}
	}

	float mValue = 1f;

	public float value
	{
		get { return cachedRect != null ? cachedRect.alpha : mValue; }
		set
		{
			mValue = value;
			if (cachedRect != null)
			{
				cachedRect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
