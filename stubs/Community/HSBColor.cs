// Stands in for the community script HSBColor the game carried: real: a colour as hue, saturation, brightness
// and alpha (each 0..1), converted to and from Unity's RGB Color.
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(Color col)
	{
		float max = Math.Max(col.r, Math.Max(col.g, col.b));
		float min = Math.Min(col.r, Math.Min(col.g, col.b));
		float d = max - min;
		h = 0f;
		if (d > 0f)
		{
			if (max == col.r) h = (col.g - col.b) / d;
			else if (max == col.g) h = (col.b - col.r) / d + 2f;
			else h = (col.r - col.g) / d + 4f;
			h /= 6f;
			if (h < 0f) h += 1f;
		}
		s = max > 0f ? d / max : 0f;
		b = max;
		a = col.a;
	}

	public static Color ToColor(HSBColor hsb)
	{
		float h6 = (hsb.h - (float)Math.Floor(hsb.h)) * 6f;
		int sector = (int)h6 % 6;
		float f = h6 - (int)h6;
		float v = hsb.b;
		float p = v * (1f - hsb.s);
		float q = v * (1f - hsb.s * f);
		float t = v * (1f - hsb.s * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p, hsb.a);
			case 1: return new Color(q, v, p, hsb.a);
			case 2: return new Color(p, v, t, hsb.a);
			case 3: return new Color(p, q, v, hsb.a);
			case 4: return new Color(t, p, v, hsb.a);
			default: return new Color(v, p, q, hsb.a);
		}
	}
}
