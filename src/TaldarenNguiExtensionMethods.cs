using System;
using UnityEngine;

/// <summary>
/// NGUIのリスト表示(Grid, ScrollView, Sprite)向けの拡張メソッド.
/// </summary>
public static class TaldarenNguiExtensionMethods
{
	public static void DestroyGridChildren(this UIGrid grid)
	{
		TALDAREN.NGUIBridge.DestroyGridChildren(grid);
	}

	public static Rect GetSpriteRect(this UISprite sprite)
	{
		return TALDAREN.NGUIBridge.GetSpriteRect(sprite);
	}

	/// <summary>
	/// Lays the grid out on its next update, then stretches the named drag container over the list
	/// (so a drag anywhere on it scrolls), puts the scroll view back at its start and calls onFinished.
	/// The work runs from grid.onReposition, which stays set until the caller clears it.
	/// </summary>
	public static void ResetPositionPlus(this UIScrollView scrollView, UIGrid grid, string dragContainerName = "", Action onFinished = null)
	{
		grid.onReposition = () =>
		{
			if (!string.IsNullOrEmpty(dragContainerName))
			{
				GameObject root = scrollView.transform.parent != null ? scrollView.transform.parent.gameObject : scrollView.gameObject;
				UIWidget container = TALDAREN.Utility.FindComponentAll<UIWidget>(root, dragContainerName);
				if (container != null)
				{
					Vector3 size = scrollView.bounds.size;
					Vector2 view = scrollView.panel.GetViewSize();
					container.width = Mathf.RoundToInt(Mathf.Max(size.x, view.x));
					container.height = Mathf.RoundToInt(Mathf.Max(size.y, view.y));
				}
			}
			scrollView.ResetPosition();
			if (onFinished != null)
			{
				onFinished();
			}
		};
		grid.repositionNow = true;
	}

	/// <summary>
	/// Scrolls to the given 0..1 position along the scroll view's movement (0 = start) and updates its scroll bars
	/// unless updateScrollbars is false.
	/// </summary>
	public static void ResetScrollBar(this UIScrollView scrollView, float value = 0f, bool updateScrollbars = true)
	{
		Vector2 pv = NGUIMath.GetPivotOffset(scrollView.contentPivot);
		scrollView.SetDragAmount(scrollView.canMoveHorizontally ? value : pv.x, scrollView.canMoveVertically ? value : 1f - pv.y, updateScrollbars);
	}

	/// <summary>
	/// Scrolls so that the grid's index-th item (in the grid's order) sits in the middle of the view,
	/// as far as the list's ends allow. A negative or missing index leaves the view as it is.
	/// </summary>
	public static void CenteringListItem(this UIScrollView scrollView, UIGrid grid, int index)
	{
		if (index < 0)
		{
			return;
		}
		Transform item = grid.GetChild(index);
		if (item == null)
		{
			return;
		}
		Vector3 local = scrollView.transform.InverseTransformPoint(item.position);
		Vector4 clip = scrollView.panel.baseClipRegion;
		Vector2 offset = scrollView.panel.clipOffset;
		Vector3 move = Vector3.zero;
		if (scrollView.canMoveHorizontally)
		{
			move.x = clip.x + offset.x - local.x;
		}
		if (scrollView.canMoveVertically)
		{
			move.y = clip.y + offset.y - local.y;
		}
		scrollView.MoveRelative(move);
		scrollView.RestrictWithinBounds(true);
		scrollView.UpdateScrollbars(false);
	}
}
