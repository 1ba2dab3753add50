// Stands in for NGUI's UIScrollBar: a progress bar whose value is the scroll position and barSize the visible share.
using UnityEngine;

public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
