using System;
using UnityEngine;

// a Rect the BinaryFormatter can write: the logic graphs keep the windows of their elements in it
[Serializable]
public class SRect
{
	private float x;
	private float y;
	private float width;
	private float height;

	public Rect r
	{
		get { return new Rect(x, y, width, height); }
		set
		{
			x = value.x;
			y = value.y;
			width = value.width;
			height = value.height;
		}
	}
}
