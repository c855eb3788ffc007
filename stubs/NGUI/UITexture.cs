// Stands in for NGUI (UITexture): plain: keeps its texture (UIWidget), uv rectangle and size.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	public float aspectRatio
	{
		get { return (float)width / height; }
	}
}
