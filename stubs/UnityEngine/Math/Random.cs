// Stands in for Unity's engine (UnityEngine.Random): real: one seeded xorshift generator, so that a
// run started from the same seed repeats. It starts from a fixed seed.
using System;

namespace UnityEngine
{
	public static partial class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0, s1, s2, s3;

			public override string ToString()
			{
				return s0 + ":" + s1 + ":" + s2 + ":" + s3;
			}
		}

		static State current;
		static int lastSeed;

		static Random()
		{
			// Unity instead picks a new random seed each time the app starts, so its sequence
			// differs from run to run unless InitState is called.
			InitState(0);
		}

		public static void InitState(int seed)
		{
			lastSeed = seed;
			uint s = (uint)seed;
			current.s0 = s;
			current.s1 = s = s * 1812433253u + 1u;
			current.s2 = s = s * 1812433253u + 1u;
			current.s3 = s * 1812433253u + 1u;
		}

		public static State state { get { return current; } set { current = value; } }

		public static int seed { get { return lastSeed; } set { InitState(value); } }

		static uint Next()
		{
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}

		// 0..1, both ends included.
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return (int)(min + Next() % (uint)((long)max - min));
			return (int)(min - Next() % (uint)((long)min - max));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
			}
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value));
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
