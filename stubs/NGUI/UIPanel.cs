// Stands in for NGUI's UIPanel: a widget container with depth, alpha and a clipped view that keeps what it is given.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	// center x, center y, width, height of the view (a 1280x720 screen when the panel does not clip).
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 1280f, 720f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		UIPanel parentPanel = transform.parent != null ? NGUITools.FindInParents<UIPanel>(transform.parent.gameObject) : null;
		return parentPanel != null ? parentPanel.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 GetViewSize()
	{
		return new Vector2(mClipRange.z, mClipRange.w);
	}

	public override Vector3[] localCorners
	{
		get
		{
			float x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
			float y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
			float x1 = x0 + mClipRange.z;
			float y1 = y0 + mClipRange.w;
			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	protected override void OnAnchor()
	{
	}
}
