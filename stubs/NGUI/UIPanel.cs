// Stands in for NGUI (UIPanel): plain: a panel covers the screen around its position.
using UnityEngine;

public class UIPanel : UIRect
{
	// Bottom left, top left, top right, bottom right.
	public Vector3[] worldCorners
	{
		get
		{
			Vector3 c = transform.position;
			float w = Screen.width * 0.5f;
			float h = Screen.height * 0.5f;
			return new Vector3[] { new Vector3(c.x - w, c.y - h, c.z), new Vector3(c.x - w, c.y + h, c.z), new Vector3(c.x + w, c.y + h, c.z), new Vector3(c.x + w, c.y - h, c.z) };
		}
	}
}
