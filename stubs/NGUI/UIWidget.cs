// Stands in for NGUI's UIWidget: a rectangle with colour, depth, size and pivot that keeps the values it is given.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public bool autoResizeBoxCollider = false;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	/// <summary>
	/// NGUI multiplies this alpha by the parent rect's final alpha; this stub returns the widget's
	/// own alpha only.
	/// </summary>
	public override float CalculateFinalAlpha(int frameID)
	{
		return mColor.a;
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		// NGUI raises a width below minWidth up to it; this stub stores any value as given, and
		// the height setter does the same.
		set
		{
			mWidth = value;
			if (autoResizeBoxCollider)
			{
				ResizeCollider();
			}
		}
	}

	public virtual int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (autoResizeBoxCollider)
			{
				ResizeCollider();
			}
		}
	}

	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(mPivot); }
	}

	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new Vector3[]
			{
				new Vector3(d.x, d.y, 0f),
				new Vector3(d.x, d.w, 0f),
				new Vector3(d.z, d.w, 0f),
				new Vector3(d.z, d.y, 0f),
			};
		}
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		Vector2 offset = pivotOffset;
		mWidth = Mathf.RoundToInt(width);
		mHeight = Mathf.RoundToInt(height);
		cachedTransform.localPosition = new Vector3(x + offset.x * width, y + offset.y * height, cachedTransform.localPosition.z);
	}

	public bool hasBoxCollider
	{
		get { return GetComponent<BoxCollider>() != null; }
	}

	// Fits the box collider on this object to the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			Vector4 d = drawingDimensions;
			box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
			box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
		}
	}

	public virtual void MakePixelPerfect()
	{
	}

	protected override void OnAnchor()
	{
	}
}
