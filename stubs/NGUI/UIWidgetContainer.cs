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

	// perLine items a line (0: one line); each item takes a cell, or its widget's size; a column is as wide as its widest cell, a row as tall as its tallest.
	protected void place(int perLine, bool vertical, Vector2? cell, Vector2 padding)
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
			int along = perLine > 0 ? i % perLine : i;
			int across = perLine > 0 ? i / perLine : 0;
			cols[i] = vertical ? across : along;
			rows[i] = vertical ? along : across;
			UIWidget w = items[i].GetComponent<UIWidget>();
			Vector2 size = cell ?? (w != null ? new Vector2(w.width, w.height) : Vector2.zero);
			widths[cols[i] + 1] = Mathf.Max(widths[cols[i] + 1], size.x + 2 * padding.x);
			heights[rows[i] + 1] = Mathf.Max(heights[rows[i] + 1], size.y + 2 * padding.y);
		}
		for (int i = 1; i <= n; i++)
		{
			widths[i] += widths[i - 1];
			heights[i] += heights[i - 1];
		}
		for (int i = 0; i < n; i++)
		{
			float z = items[i].localPosition.z;
			items[i].localPosition = new Vector3(widths[cols[i]] + padding.x, -heights[rows[i]] - padding.y, z);
		}
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public override void Reposition()
	{
		place(maxPerLine, arrangement == Arrangement.Vertical, new Vector2(cellWidth, cellHeight), Vector2.zero);
	}
}

public class UITable : UIWidgetContainer
{
	public int columns;
	public Vector2 padding = Vector2.zero;

	public override void Reposition()
	{
		place(columns, false, null, padding);
	}
}
