// Stands in for Unity's engine (the geometry under UnityEngine's colliders): real: a collider's world-space
// shape, a box or a capsule (a sphere is a capsule of no length), with closest points, support points,
// distances and ray/sphere casts.
namespace UnityEngine
{
	internal struct Shape
	{
		public bool box;
		public Vector3 center;
		public Quaternion rotation;	// box: its axes
		public Vector3 half;		// box: half extents along its axes
		public Vector3 a, b;		// capsule: ends of the segment
		public float radius;		// capsule

		public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			return new Shape { box = true, center = center, rotation = rotation, half = half };
		}

		public static Shape Capsule(Vector3 a, Vector3 b, float radius)
		{
			return new Shape { center = (a + b) * 0.5f, a = a, b = b, radius = radius };
		}

		// The point of the solid shape nearest to p (p itself when inside).
		public Vector3 Closest(Vector3 p)
		{
			if (box)
			{
				Vector3 l = Quaternion.Inverse(rotation) * (p - center);
				l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
				return center + rotation * l;
			}
			Vector3 s = OnSegment(a, b, p);
			Vector3 d = p - s;
			float m = d.magnitude;
			return m <= radius ? p : s + d * (radius / m);
		}

		// The point of the shape farthest along dir.
		public Vector3 Support(Vector3 dir)
		{
			if (box)
			{
				Vector3 l = Quaternion.Inverse(rotation) * dir;
				return center + rotation * new Vector3(l.x < 0 ? -half.x : half.x, l.y < 0 ? -half.y : half.y, l.z < 0 ? -half.z : half.z);
			}
			return (Vector3.Dot(b - a, dir) > 0 ? b : a) + dir.normalized * radius;
		}

		public Bounds Bounds()
		{
			if (!box)
			{
				Vector3 r = new Vector3(radius, radius, radius);
				Vector3 min = Vector3.Min(a, b) - r, max = Vector3.Max(a, b) + r;
				return new Bounds((min + max) * 0.5f, max - min);
			}
			Vector3 x = rotation * new Vector3(half.x, 0, 0), y = rotation * new Vector3(0, half.y, 0), z = rotation * new Vector3(0, 0, half.z);
			Vector3 e = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
			return new Bounds(center, e * 2);
		}

		// How far apart two shapes are: 0 or less when they overlap. A capsule side searches its segment for the
		// point nearest the other shape (the distance along it is convex); two boxes compare along the axes
		// that can separate them.
		public static float Distance(Shape s, Shape t)
		{
			if (!s.box)
			{
				return t.Gap(s.a, s.b) - s.radius;
			}
			if (!t.box)
			{
				return s.Gap(t.a, t.b) - t.radius;
			}
			Vector3[] axes = new Vector3[15];
			for (int i = 0; i < 3; i++)
			{
				axes[i] = s.rotation * Along(i, 1, 0, 0);
				axes[i + 3] = t.rotation * Along(i, 1, 0, 0);
			}
			for (int i = 0; i < 9; i++)
			{
				axes[i + 6] = Vector3.Cross(axes[i / 3], axes[3 + i % 3]);
			}
			float gap = float.NegativeInfinity;
			foreach (Vector3 axis in axes)
			{
				float l = axis.magnitude;
				if (l > 1e-4f)
				{
					Vector3 u = axis / l;
					gap = Mathf.Max(gap, Mathf.Abs(Vector3.Dot(t.center - s.center, u)) - s.Reach(u) - t.Reach(u));
				}
			}
			return gap;
		}

		// Half the box's width along the unit axis u.
		float Reach(Vector3 u)
		{
			Vector3 l = Quaternion.Inverse(rotation) * u;
			return Mathf.Abs(l.x) * half.x + Mathf.Abs(l.y) * half.y + Mathf.Abs(l.z) * half.z;
		}

		// Distance from the segment p-q to this shape (a point when p = q), by ternary search along the segment.
		float Gap(Vector3 p, Vector3 q)
		{
			float lo = 0, hi = (q - p).sqrMagnitude < 1e-12f ? 0 : 1;
			while (hi - lo > 1e-4f)
			{
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				if (GapTo(p + (q - p) * m1) < GapTo(p + (q - p) * m2))
				{
					hi = m2;
				}
				else
				{
					lo = m1;
				}
			}
			return GapTo(p + (q - p) * lo);
		}

		float GapTo(Vector3 p)
		{
			return box ? (Closest(p) - p).magnitude : (OnSegment(a, b, p) - p).magnitude - radius;
		}

		// Where a ray from o along the unit direction d first enters this shape grown by r (a sphere cast when
		// r > 0); misses when o starts inside. normal is the grown shape's outward normal there.
		public bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
		{
			if (!box)
			{
				return CapsuleCast(o, d, a, b, radius + r, out t, out normal);
			}
			Quaternion inv = Quaternion.Inverse(rotation);
			Vector3 lo = inv * (o - center), ld = inv * d;
			bool hit = BoxCast(lo, ld, half, out t, out normal);
			if (r > 0)
			{
				// a box grown by a sphere: the box grown along each axis, and its edges grown into capsules
				for (int i = 0; i < 3; i++)
				{
					float hi = Axis(half, i), hj = Axis(half, i + 1), hk = Axis(half, i + 2);
					Keep(BoxCast(lo, ld, Along(i, hi, hj + r, hk), out float tb, out Vector3 nb), tb, nb, ref hit, ref t, ref normal);
					Keep(BoxCast(lo, ld, Along(i, hi, hj, hk + r), out tb, out nb), tb, nb, ref hit, ref t, ref normal);
					for (int e = 0; e < 4; e++)
					{
						float sj = (e & 1) == 0 ? hj : -hj, sk = (e & 2) == 0 ? hk : -hk;
						Keep(CapsuleCast(lo, ld, Along(i, -hi, sj, sk), Along(i, hi, sj, sk), r, out float tc, out Vector3 nc), tc, nc, ref hit, ref t, ref normal);
					}
				}
			}
			normal = rotation * normal;
			return hit;
		}

		static void Keep(bool hit, float t, Vector3 n, ref bool best, ref float bestT, ref Vector3 bestN)
		{
			if (hit && (!best || t < bestT))
			{
				best = true;
				bestT = t;
				bestN = n;
			}
		}

		static float Axis(Vector3 v, int i)
		{
			i %= 3;
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		// The vector with vi on axis i, vj on the next axis and vk on the one after.
		static Vector3 Along(int i, float vi, float vj, float vk)
		{
			return i == 0 ? new Vector3(vi, vj, vk) : i == 1 ? new Vector3(vk, vi, vj) : new Vector3(vj, vk, vi);
		}

		// Slab test against the box of half extents h at the origin.
		static bool BoxCast(Vector3 o, Vector3 d, Vector3 h, out float t, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = Axis(o, i), di = Axis(d, i), hi = Axis(h, i);
				if (Mathf.Abs(di) < 1e-8f)
				{
					if (oi < -hi || oi > hi)
					{
						t = 0;
						return false;
					}
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				if (Mathf.Min(t1, t2) > tmin)
				{
					tmin = Mathf.Min(t1, t2);
					normal = Along(i, di > 0 ? -1 : 1, 0, 0);
				}
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			t = tmin;
			return tmin >= 0 && tmin <= tmax;
		}

		static bool CapsuleCast(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 normal)
		{
			bool hit = SphereCast(o, d, a, r, out t, out normal);
			Keep(SphereCast(o, d, b, r, out float ts, out Vector3 ns), ts, ns, ref hit, ref t, ref normal);
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len < 1e-6f)
			{
				return hit;
			}
			Vector3 u = ab / len, m = o - a;
			Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
			float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r, disc = qb * qb - qa * qc;
			if (qa < 1e-12f || disc < 0)
			{
				return hit;
			}
			float tc = (-qb - Mathf.Sqrt(disc)) / qa;
			Vector3 p = o + d * tc;
			float s = Vector3.Dot(p - a, u);
			if (tc >= 0 && s >= 0 && s <= len)
			{
				Keep(true, tc, (p - (a + u * s)) / r, ref hit, ref t, ref normal);
			}
			return hit;
		}

		static bool SphereCast(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
		{
			Vector3 m = o - c;
			float qb = Vector3.Dot(m, d), qc = Vector3.Dot(m, m) - r * r, disc = qb * qb - qc;
			t = -qb - Mathf.Sqrt(Mathf.Max(disc, 0));
			normal = (o + d * t - c) / r;
			return disc >= 0 && t >= 0;
		}

		internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l2 = Vector3.Dot(ab, ab);
			return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
		}
	}
}
