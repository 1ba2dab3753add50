// Stands in for NGUI's UIScrollView: moves its panel's view over the widgets below it and reports the position to its scroll bars.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public bool restrictWithinPanel = true;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom; }
	}

	// Bounds of the active widgets below the scroll view, in the scroll view's own space.
	public Bounds bounds
	{
		get
		{
			Transform trans = transform;
			bool any = false;
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				if (!w.enabled)
				{
					continue;
				}
				foreach (Vector3 corner in w.worldCorners)
				{
					Vector3 p = trans.InverseTransformPoint(corner);
					if (!any)
					{
						b = new Bounds(p, Vector3.zero);
						any = true;
					}
					else
					{
						b.Encapsulate(p);
					}
				}
			}
			return b;
		}
	}

	Vector4 clipRegion
	{
		get
		{
			Vector4 cr = panel.baseClipRegion;
			Vector2 co = panel.clipOffset;
			return new Vector4(cr.x + co.x, cr.y + co.y, cr.z, cr.w);
		}
	}

	// Moves the content by the given amount; the panel's view moves the other way so it stays on screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	// Shows the content at the given 0..1 fraction across (x) and down (y).
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		Vector4 cr = clipRegion;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		Vector3 move = Vector3.zero;
		if (canMoveHorizontally)
		{
			move.x = cr.x - Mathf.Lerp(left, right, x);
		}
		if (canMoveVertically)
		{
			move.y = cr.y - Mathf.Lerp(top, bottom, y);
		}
		MoveRelative(move);
		if (updateScrollbars)
		{
			UpdateScrollbars(false);
		}
	}

	public void ResetPosition()
	{
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		UpdateScrollbars(false);
	}

	// Keeps the content inside the view where it is larger than the view; returns whether it had to move.
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector4 cr = clipRegion;
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally)
		{
			move.x = Constrain(b.min.x, b.max.x, cr.x, cr.z);
		}
		if (canMoveVertically)
		{
			move.y = Constrain(b.min.y, b.max.y, cr.y, cr.w);
		}
		if (move.sqrMagnitude > 0.1f)
		{
			MoveRelative(move);
			UpdateScrollbars(false);
			return true;
		}
		return false;
	}

	static float Constrain(float min, float max, float center, float size)
	{
		float viewMin = center - size * 0.5f;
		float viewMax = center + size * 0.5f;
		if (max - min <= size)
		{
			// Content fits: keep its top/left edge at the view's edge.
			return 0f;
		}
		if (min > viewMin)
		{
			return viewMin - min;
		}
		if (max < viewMax)
		{
			return viewMax - max;
		}
		return 0f;
	}

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		Bounds b = bounds;
		Vector4 cr = clipRegion;
		if (horizontalScrollBar != null)
		{
			SetBar(horizontalScrollBar, b.min.x + cr.z * 0.5f, b.max.x - cr.z * 0.5f, cr.x, b.size.x, cr.z);
		}
		if (verticalScrollBar != null)
		{
			SetBar(verticalScrollBar, b.max.y - cr.w * 0.5f, b.min.y + cr.w * 0.5f, cr.y, b.size.y, cr.w);
		}
	}

	static void SetBar(UIProgressBar bar, float start, float end, float at, float contentSize, float viewSize)
	{
		bar.value = Mathf.Approximately(start, end) || contentSize <= viewSize ? 0f : Mathf.Clamp01((at - start) / (end - start));
		UIScrollBar sb = bar as UIScrollBar;
		if (sb != null)
		{
			sb.barSize = contentSize > viewSize && contentSize > 0f ? viewSize / contentSize : 1f;
		}
	}
}
