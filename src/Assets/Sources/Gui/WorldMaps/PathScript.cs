using UnityEngine;
using System.Collections.Generic;

// A path of transforms: its positions make a CRSpline (the first and last only shape its ends), which
// WorldMapLink draws and samples and Easing.easePath follows.
public class PathScript : MonoBehaviour
{
	public List<Transform> path = new List<Transform>();

	// Steps the spline is measured in.
	const int samples = 100;

	public Vector3[] getPositions()
	{
		Vector3[] positions = new Vector3[path.Count];
		for (int i = 0; i < positions.Length; i++)
			positions[i] = path[i].position;
		return positions;
	}

	public float splineLenght
	{
		get { return getT(float.PositiveInfinity, true); }
	}

	// The spline's t at the given distance along it.
	public float getT(float distance)
	{
		return getT(distance, false);
	}

	// Walks the spline in small steps until the distance is covered; gives that t, or the length walked.
	float getT(float distance, bool giveLength)
	{
		CRSpline spline = new CRSpline(getPositions());
		Vector3 last = spline.Interp(0);
		float walked = 0;
		for (int i = 1; i <= samples; i++)
		{
			Vector3 p = spline.Interp((float)i / samples);
			float step = Vector3.Distance(last, p);
			if (!giveLength && walked + step >= distance)
				return (i - 1 + (step > 0 ? (distance - walked) / step : 0)) / samples;
			walked += step;
			last = p;
		}
		return giveLength ? walked : 1;
	}
}
