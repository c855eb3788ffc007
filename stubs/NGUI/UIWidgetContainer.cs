// Stands in for NGUI (UIWidgetContainer, UIGrid, UITable): real: Reposition places the active children in rows
// and columns, in their order under the parent; repositionNow asks for it on the next Update.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool repositionNow;

	public abstract void Reposition();

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// perLine items a row (0: one row); each item takes a cell, or its widget's size; a column is as wide as its widest cell, a row as tall as its tallest.
	protected void place(int perLine, Vector2? cell)
	{
		List<Transform> items = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) items.Add(t);
		}
		int n = items.Count;
		int[] cols = new int[n], rows = new int[n];
		float[] widths = new float[n + 1], heights = new float[n + 1];
		for (int i = 0; i < n; i++)
		{
			cols[i] = perLine > 0 ? i % perLine : i;
			rows[i] = perLine > 0 ? i / perLine : 0;
			UIWidget w = items[i].GetComponent<UIWidget>();
			Vector2 size = cell ?? (w != null ? new Vector2(w.width, w.height) : Vector2.zero);
			widths[cols[i] + 1] = Mathf.Max(widths[cols[i] + 1], size.x);
			heights[rows[i] + 1] = Mathf.Max(heights[rows[i] + 1], size.y);
		}
		for (int i = 1; i <= n; i++)
		{
			widths[i] += widths[i - 1];
			heights[i] += heights[i - 1];
		}
		for (int i = 0; i < n; i++)
		{
			float z = items[i].localPosition.z;
			items[i].localPosition = new Vector3(widths[cols[i]], -heights[rows[i]], z);
		}
	}
}

public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f;

	// One row of cells cellWidth apart.
	public override void Reposition()
	{
		place(0, new Vector2(cellWidth, 0f));
	}
}

public class UITable : UIWidgetContainer
{
	// Items a row, as the scene or prefab sets it (0: one row); a list is one column.
	public int columns;

	public override void Reposition()
	{
		place(columns, null);
	}
}
