// Stands in for NGUI (UIWidget): plain: a widget keeps its colour, alpha, depth, size, pivot, texture and material.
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

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Pivot pivot = Pivot.Center;
	// serialized as NGUI's own fields are, so that a copy keeps them
	[field: SerializeField] public Texture mainTexture { get; set; }
	[field: SerializeField] public Material material { get; set; }

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}
