using UnityEngine;

// A cubic Bezier curve from start to end, pulled by its two middle control points.
public class CubicBez
{
	public Vector3 start, end, mid1, mid2;

	public CubicBez(Vector3 start, Vector3 end, Vector3 mid1, Vector3 mid2)
	{
		this.start = start;
		this.end = end;
		this.mid1 = mid1;
		this.mid2 = mid2;
	}

	// The point at t (0 at start, 1 at end).
	public Vector3 Interp(float t)
	{
		float s = 1f - t;
		return (s * s * s) * start + (3f * s * s * t) * mid1 + (3f * s * t * t) * mid2 + (t * t * t) * end;
	}
}
