using UnityEngine;

public static class Vector3Extension
{
	// Snaps the axes of position picked by mask (1 = snap, 0 = keep; no mask: every axis) to the nearest point of a
	// grid of cells of cellSize whose origin is offset.
	public static Vector3 SnapToGrid(this Vector3 position, float cellSize, Vector3 offset = default(Vector3), Vector3? mask = null)
	{
		for (int i = 0; i < 3; i++)
		{
			if (mask == null || mask.Value[i] != 0f)
				position[i] = Mathf.Round((position[i] - offset[i]) / cellSize) * cellSize + offset[i];
		}
		return position;
	}
}
