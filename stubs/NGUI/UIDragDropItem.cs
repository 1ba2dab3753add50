// Stands in for NGUI's UIDragDropItem: an object that can be dragged (itself or a clone) and dropped onto a UIDragDropContainer.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction
	{
		None,
		Horizontal,
		Vertical,
		PressAndHold,
	}

	public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag = false;

	protected Transform mTrans;
	protected Transform mParent;
	protected bool mDragging = false;

	protected virtual void Awake()
	{
		mTrans = transform;
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDisable()
	{
		if (mDragging)
		{
			StopDragging(null);
		}
	}

	void OnDragEnd()
	{
		if (mDragging)
		{
			StopDragging(UICamera.hoveredObject);
		}
	}

	// Starts dragging this item, or a copy of it left in the same place when cloneOnDrag is set.
	public virtual void StartDragging()
	{
		if (mDragging)
		{
			return;
		}
		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(mTrans.parent != null ? mTrans.parent.gameObject : null, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			if (item != null)
			{
				item.cloneOnDrag = false;
				item.enabled = true;
				item.OnDragDropStart();
			}
		}
		else
		{
			OnDragDropStart();
		}
	}

	public void StopDragging(GameObject go = null)
	{
		if (mDragging)
		{
			OnDragDropRelease(go);
		}
	}

	protected virtual void OnDragDropStart()
	{
		if (!draggedItems.Contains(this))
		{
			draggedItems.Add(this);
		}
		mDragging = true;
		if (mTrans == null)
		{
			mTrans = transform;
		}
		mParent = mTrans.parent;
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		if (restriction == Restriction.Horizontal)
		{
			delta.y = 0f;
		}
		else if (restriction == Restriction.Vertical)
		{
			delta.x = 0f;
		}
		mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	// Drops the item: onto the container under the surface if there is one, else back where it came from.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		draggedItems.Remove(this);
		mDragging = false;
		if (!cloneOnDrag)
		{
			UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
			if (container != null)
			{
				mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
				Vector3 pos = mTrans.localPosition;
				pos.z = 0f;
				mTrans.localPosition = pos;
			}
			else
			{
				mTrans.parent = mParent;
			}
			Transform parent = mTrans.parent;
			UIGrid grid = parent != null ? parent.GetComponent<UIGrid>() : null;
			if (grid != null)
			{
				grid.repositionNow = true;
			}
		}
		else
		{
			NGUITools.Destroy(gameObject);
		}
		OnDragDropEnd();
	}

	protected virtual void OnDragDropEnd()
	{
	}
}
