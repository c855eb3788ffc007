/*
 * Describes a region around a target as a distance band plus optional allowed angle sectors. The
 * fields are filled either one by one after the empty constructor or all four together from a
 * named preset.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizedArea
{
	public const float minimumAllowedAngleBias = 10;

	public float maxDistanceFromTarget;
	public float minDistanceFromTarget;
	public float[] allowedAnglesInDeg;
	public float angleHalfSizeInDeg;

	static Dictionary<string, int> awn;

	public LocalizedArea ()
	{

	}

	/// <summary>
	/// Maps a preset name to fixed values. For example, "Ranged" gives a band from 1 to 3 units
	/// with sectors at 90 and 270 degrees and a half size of 45 degrees. Any name not listed falls
	/// to the default: a band of 0 to 4 with no sectors and a half size of 0.
	/// </summary>
	public LocalizedArea (string standardArea)
	{
		switch (standardArea) {
		case "Melee":
			minDistanceFromTarget = 0;
			maxDistanceFromTarget = 1f;
			allowedAnglesInDeg = new float[2]{ 90, 270 };
			angleHalfSizeInDeg = 25;
			break;
		case "Ranged":
			minDistanceFromTarget = 1;
			maxDistanceFromTarget = 3f;
			allowedAnglesInDeg = new float[2]{ 90, 270 };
			angleHalfSizeInDeg = 45;
			break;
		case "Ranged360":
			minDistanceFromTarget = 1;
			maxDistanceFromTarget = 3f;
			allowedAnglesInDeg = new float[2]{ 90, 270 };
			angleHalfSizeInDeg = 80;
			break;
		case "Caster":
			minDistanceFromTarget = 1.8f;
			maxDistanceFromTarget = 3f;
			allowedAnglesInDeg = null;
			angleHalfSizeInDeg = 0;
			break;
		case "CasterClose":
			minDistanceFromTarget = 0.3f;
			maxDistanceFromTarget = 2f;
			allowedAnglesInDeg = null;
			angleHalfSizeInDeg = 0;
			break;
		case "Sniper":
			minDistanceFromTarget = 3;
			maxDistanceFromTarget = 5;
			allowedAnglesInDeg = new float[2]{ 90, 270 };
			angleHalfSizeInDeg = 35;
			break;
		case "Sniper360":
			minDistanceFromTarget = 3;
			maxDistanceFromTarget = 5;
			allowedAnglesInDeg = null;
			angleHalfSizeInDeg = 0;
			break;
		case "Boss360":
			minDistanceFromTarget = 1;
			maxDistanceFromTarget = 5;
			allowedAnglesInDeg = null;
			angleHalfSizeInDeg = 0;
			break;
		default:
			minDistanceFromTarget = 0f;
			maxDistanceFromTarget = 4f;
			allowedAnglesInDeg = null;
			angleHalfSizeInDeg = 0;

			break;
		}
	}
}
