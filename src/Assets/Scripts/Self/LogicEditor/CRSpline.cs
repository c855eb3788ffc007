using UnityEngine;

// A Catmull-Rom spline through pts[1] .. pts[n-2]; the first and last points only set the slope at its ends.
public class CRSpline
{
	public Vector3[] pts;

	public CRSpline(params Vector3[] pts)
	{
		this.pts = pts;
	}

	// The point at t (0 at pts[1], 1 at pts[n-2]); each stretch between two points takes an equal share of t.
	public Vector3 Interp(float t)
	{
		int sections = pts.Length - 3;
		int i = Mathf.Min(Mathf.FloorToInt(Mathf.Clamp01(t) * sections), sections - 1);
		float u = Mathf.Clamp01(t) * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	// The same over a spline of the given 2D points.
	public Vector2 Interp2D(Vector2[] pts, float t)
	{
		return new CRSpline(System.Array.ConvertAll(pts, p => (Vector3)p)).Interp(t);
	}
}
