// Stands in for NGUI's UITable: places its active children in rows of `columns`, each cell as big as the largest widget in its row and column.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public bool sortByName = false;
	public Vector2 padding = Vector2.zero;

	protected virtual void Start()
	{
		Reposition();
	}

	static Vector2 SizeOf(Transform t)
	{
		// Only a widget on the child itself counts here, so a child whose widgets all sit below it
		// gets size zero. NGUI measures the bounds of all widgets under each child.
		UIWidget w = t.GetComponent<UIWidget>();
		return w != null ? new Vector2(w.width, w.height) : Vector2.zero;
	}

	public virtual void Reposition()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform t in transform)
		{
			if (t.gameObject.activeSelf)
			{
				children.Add(t);
			}
		}
		if (sortByName)
		{
			children.Sort(UIGrid.SortByName);
		}
		int cols = columns > 0 ? columns : Mathf.Max(children.Count, 1);
		int rows = (children.Count + cols - 1) / cols;

		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < children.Count; ++i)
		{
			Vector2 size = SizeOf(children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
		}

		for (int i = 0; i < children.Count; ++i)
		{
			float x = padding.x;
			for (int k = 0; k < i % cols; ++k)
			{
				x += colWidth[k] + padding.x * 2f;
			}
			float y = padding.y;
			for (int k = 0; k < i / cols; ++k)
			{
				y += rowHeight[k] + padding.y * 2f;
			}
			Vector3 pos = children[i].localPosition;
			pos.x = x;
			pos.y = direction == Direction.Down ? -y : y;
			children[i].localPosition = pos;
		}
	}
}
