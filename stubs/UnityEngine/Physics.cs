// Stand-in for the engine (UnityEngine): physics queries. Ray, sphere and line casts and overlaps
// against the enabled colliders of active objects (boxes, spheres, capsules, mesh triangles).
// A cast that starts inside a box, sphere or capsule misses it; mesh triangles are hit from both sides.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		int m_Triangle;
		Vector3 m_Bary;
		Collider m_Collider;

		internal RaycastHit(Collider c, Vector3 point, Vector3 normal, float distance, int triangle, Vector3 bary)
		{
			m_Collider = c; m_Point = point; m_Normal = normal; m_Distance = distance; m_Triangle = triangle; m_Bary = bary;
		}

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Vector3 barycentricCoordinate { get { return m_Bary; } set { m_Bary = value; } }
		public int triangleIndex { get { return m_Triangle; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody rb = rigidbody;
				if (rb != null) return rb.transform;
				return m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(RaycastAll(ray, maxDistance, layerMask), out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, -1f, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return SphereCast(ray, radius, out hit, maxDistance, layerMask);
		}

		/// <summary>
		/// A sphere that already overlaps a collider at its start comes back here as a hit at
		/// distance 0, because this takes the nearest of SphereCastAll; Unity's SphereCast does not
		/// detect colliders the sphere overlaps at the start.
		/// </summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(SphereCastAll(ray, radius, maxDistance, layerMask), out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask);
		}

		// A sphere already touching a collider at the start hits it at distance 0.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// For a hit that already overlaps at the start, this stub still works out a surface
			// contact point, and a normal pointing away from the collider if it can. Unity instead
			// returns a zero point and a normal opposite the sweep direction for such hits.
			return Cast(ray, Math.Max(0f, radius), maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			Shape s = Shape.Capsule(position, position, radius);
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if (Geometry.Overlaps(s, c.WorldShapes()))
					result.Add(c);
			return result.ToArray();
		}

		internal static List<Collider> Colliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0)
					result.Add(c);
			return result;
		}

		// radius < 0: a ray; otherwise a sphere sweep. One hit per collider, nearest first.
		static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (Geometry.Cast(c, ray.origin, ray.direction, radius, maxDistance, out h))
					hits.Add(h);
			}
			// Sorting by distance is particular to this stub, so RaycastAll and SphereCastAll come
			// back nearest first here; Unity returns these hits in no guaranteed order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static bool Nearest(RaycastHit[] hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
	}

	// A convex piece of a collider in world space: an oriented box, a triangle, or a capsule
	// (segment plus radius; a sphere has both ends equal).
	internal sealed class Shape
	{
		public const int Box = 0, Triangle = 1, Segment = 2;

		public int kind;
		public int index = -1;
		public Vector3 c, u0, u1, u2, e;
		public Vector3 v0, v1, v2;
		public float radius;
		Vector3[] verts, normals, edges;

		public static Shape MakeBox(Vector3 center, Vector3 ax, Vector3 ay, Vector3 az, Vector3 halfExtents)
		{
			return new Shape { kind = Box, c = center, u0 = ax, u1 = ay, u2 = az, e = halfExtents };
		}

		public static Shape MakeTriangle(Vector3 a, Vector3 b, Vector3 c, int index)
		{
			return new Shape { kind = Triangle, v0 = a, v1 = b, v2 = c, index = index };
		}

		public static Shape Capsule(Vector3 a, Vector3 b, float radius)
		{
			return new Shape { kind = Segment, v0 = a, v1 = b, radius = radius };
		}

		public Shape Moved(Vector3 d)
		{
			Shape s = (Shape)MemberwiseClone();
			s.c += d; s.v0 += d; s.v1 += d; s.v2 += d;
			s.verts = null;
			return s;
		}

		public Vector3 Closest(Vector3 p)
		{
			if (kind == Box)
			{
				Vector3 d = p - c;
				return c + u0 * Mathf.Clamp(Vector3.Dot(d, u0), -e.x, e.x) + u1 * Mathf.Clamp(Vector3.Dot(d, u1), -e.y, e.y) + u2 * Mathf.Clamp(Vector3.Dot(d, u2), -e.z, e.z);
			}
			if (kind == Segment)
				return Geometry.ClosestOnSegment(p, v0, v1);
			return Geometry.ClosestOnTriangle(p, v0, v1, v2);
		}

		public void GetMinMax(out Vector3 min, out Vector3 max)
		{
			Vector3[] vs = Verts();
			min = max = vs[0];
			for (int i = 1; i < vs.Length; i++) { min = Vector3.Min(min, vs[i]); max = Vector3.Max(max, vs[i]); }
			Vector3 r = new Vector3(radius, radius, radius);
			min -= r;
			max += r;
		}

		public Vector3[] Verts()
		{
			if (verts != null) return verts;
			if (kind == Box)
			{
				verts = new Vector3[8];
				for (int i = 0; i < 8; i++)
					verts[i] = c + u0 * ((i & 1) != 0 ? e.x : -e.x) + u1 * ((i & 2) != 0 ? e.y : -e.y) + u2 * ((i & 4) != 0 ? e.z : -e.z);
			}
			else if (kind == Triangle)
				verts = new[] { v0, v1, v2 };
			else
				verts = new[] { v0, v1 };
			return verts;
		}

		public Vector3[] Normals()
		{
			if (normals == null)
				normals = kind == Box ? new[] { u0, u1, u2 } : new[] { Vector3.Cross(v1 - v0, v2 - v0) };
			return normals;
		}

		public Vector3[] Edges()
		{
			if (edges == null)
				edges = kind == Box ? new[] { u0, u1, u2 } : new[] { v1 - v0, v2 - v1, v0 - v2 };
			return edges;
		}
	}

	internal static class Geometry
	{
		// Clips [t0, t1] of the line o + t * d to the box lo..hi.
		public static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, float tMin, float tMax, out float t0, out float t1)
		{
			t0 = tMin;
			t1 = tMax;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
				if (a > b) { float t = a; a = b; b = t; }
				if (a > t0) t0 = a;
				if (b < t1) t1 = b;
				if (t0 > t1) return false;
			}
			return true;
		}

		public static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// Closest point on a solid triangle, by the Voronoi region of p.
		public static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f) return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = 1f / (va + vb + vc);
			return a + ab * (vb * denom) + ac * (vc * denom);
		}

		// Distance from p to the surface of the shape (0 inside a box or capsule).
		static float Distance(Shape s, Vector3 p)
		{
			return Math.Max(0f, (p - s.Closest(p)).magnitude - s.radius);
		}

		// Casts a ray (radius < 0) or a sphere against every shape of the collider; the nearest hit wins.
		public static bool Cast(Collider col, Vector3 o, Vector3 d, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			bool found = false;
			float best = maxDistance;
			foreach (Shape s in col.WorldShapes())
			{
				float t;
				Vector3 n, bary = Vector3.zero;
				bool ok;
				if (radius < 0f && s.kind == Shape.Box) ok = RayBox(s, o, d, best, out t, out n);
				else if (radius < 0f && s.kind == Shape.Triangle) ok = RayTriangle(s, o, d, best, out t, out n, out bary);
				else ok = SweepSphere(s, o, d, Math.Max(radius, 0f), radius < 0f, best, out t, out n);
				if (ok && (!found || t < best))
				{
					Vector3 center = o + d * t;
					Vector3 point = radius > 0f ? s.Closest(center) + (s.radius > 0f ? (center - s.Closest(center)).normalized * s.radius : Vector3.zero) : center;
					hit = new RaycastHit(col, point, n, t, s.kind == Shape.Triangle ? s.index : -1, bary);
					best = t;
					found = true;
				}
			}
			return found;
		}

		static bool RayBox(Shape s, Vector3 o, Vector3 d, float max, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			Vector3 rel = o - s.c;
			Vector3[] axes = { s.u0, s.u1, s.u2 };
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = Vector3.Dot(rel, axes[i]), ld = Vector3.Dot(d, axes[i]), ext = s.e[i];
				if (Math.Abs(ld) < 1e-12f)
				{
					if (lo < -ext || lo > ext) return false;
					continue;
				}
				float a = (-ext - lo) / ld, b = (ext - lo) / ld;
				if (a > b) { float tmp = a; a = b; b = tmp; }
				if (a > t0) { t0 = a; n = ld > 0f ? -axes[i] : axes[i]; }
				if (b < t1) t1 = b;
				if (t0 > t1) return false;
			}
			// An origin inside the box (t0 < 0) does not hit it.
			t = t0;
			return t0 >= 0f && t0 <= max;
		}

		static bool RayTriangle(Shape s, Vector3 o, Vector3 d, float max, out float t, out Vector3 n, out Vector3 bary)
		{
			t = 0f;
			n = Vector3.zero;
			bary = Vector3.zero;
			Vector3 e1 = s.v1 - s.v0, e2 = s.v2 - s.v0;
			Vector3 pv = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, pv);
			if (Math.Abs(det) < 1e-12f) return false;
			float inv = 1f / det;
			Vector3 tv = o - s.v0;
			float u = Vector3.Dot(tv, pv) * inv;
			if (u < 0f || u > 1f) return false;
			Vector3 qv = Vector3.Cross(tv, e1);
			float v = Vector3.Dot(d, qv) * inv;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, qv) * inv;
			if (t < 0f || t > max) return false;
			n = Vector3.Cross(e1, e2).normalized;
			if (Vector3.Dot(n, d) > 0f) n = -n;
			bary = new Vector3(1f - u - v, u, v);
			return true;
		}

		// First t in [0, max] where a sphere of radius r at o + t * d touches the shape: the
		// distance along the line is convex, so its minimum is found by ternary search and the
		// first touch by bisection before it. A ray (isRay) starting inside a solid misses it.
		static bool SweepSphere(Shape s, Vector3 o, Vector3 d, float r, bool isRay, float max, out float t, out Vector3 n)
		{
			t = 0f;
			n = -d;
			Vector3 lo, hi;
			s.GetMinMax(out lo, out hi);
			Vector3 pad = new Vector3(r, r, r);
			float t0, t1;
			if (!Slab(o, d, lo - pad, hi + pad, 0f, max, out t0, out t1)) return false;
			if (Distance(s, o + d * t0) <= r)
			{
				if (t0 == 0f && isRay) return false;
				t = t0;
			}
			else
			{
				float a = t0, b = t1;
				for (int i = 0; i < 80 && b - a > 1e-7f * Math.Max(1f, Math.Abs(b)); i++)
				{
					float m1 = a + (b - a) / 3f, m2 = b - (b - a) / 3f;
					if (Distance(s, o + d * m1) < Distance(s, o + d * m2)) b = m2; else a = m1;
				}
				float tm = (a + b) * 0.5f;
				if (Distance(s, o + d * tm) > r + 1e-5f) return false;
				a = t0;
				b = tm;
				for (int i = 0; i < 60; i++)
				{
					float m = (a + b) * 0.5f;
					if (Distance(s, o + d * m) <= r) b = m; else a = m;
				}
				t = b;
			}
			Vector3 center = o + d * t, onCore = s.Closest(center);
			Vector3 away = center - onCore;
			if (away.sqrMagnitude > 1e-12f) n = away.normalized;
			else if (s.kind == Shape.Triangle) { n = Vector3.Cross(s.v1 - s.v0, s.v2 - s.v0).normalized; if (Vector3.Dot(n, d) > 0f) n = -n; }
			return true;
		}

		public static bool Overlaps(Shape a, List<Shape> others)
		{
			foreach (Shape b in others)
				if (Overlap(a, b)) return true;
			return false;
		}

		public static bool Overlap(Shape a, Shape b)
		{
			Vector3 alo, ahi, blo, bhi;
			a.GetMinMax(out alo, out ahi);
			b.GetMinMax(out blo, out bhi);
			if (ahi.x < blo.x || bhi.x < alo.x || ahi.y < blo.y || bhi.y < alo.y || ahi.z < blo.z || bhi.z < alo.z) return false;
			if (a.kind != Shape.Segment && b.kind != Shape.Segment) return SatOverlap(a, b);
			Shape seg = a.kind == Shape.Segment ? a : b, other = seg == a ? b : a;
			// Smallest distance from the capsule's core segment to the other shape (convex in the segment parameter).
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 60; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (Distance(other, Vector3.LerpUnclamped(seg.v0, seg.v1, m1)) < Distance(other, Vector3.LerpUnclamped(seg.v0, seg.v1, m2))) hi = m2; else lo = m1;
			}
			return Distance(other, Vector3.LerpUnclamped(seg.v0, seg.v1, (lo + hi) * 0.5f)) <= seg.radius;
		}

		// Separating axis test for two convex polytopes (boxes and triangles).
		static bool SatOverlap(Shape a, Shape b)
		{
			List<Vector3> axes = new List<Vector3>(a.Normals());
			axes.AddRange(b.Normals());
			foreach (Vector3 ea in a.Edges())
				foreach (Vector3 eb in b.Edges())
					axes.Add(Vector3.Cross(ea, eb));
			Vector3[] va = a.Verts(), vb = b.Verts();
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-12f) continue;
				float amin, amax, bmin, bmax;
				Project(va, axis, out amin, out amax);
				Project(vb, axis, out bmin, out bmax);
				float eps = 1e-6f * axis.magnitude;
				if (amax < bmin - eps || bmax < amin - eps) return false;
			}
			return true;
		}

		static void Project(Vector3[] vs, Vector3 axis, out float min, out float max)
		{
			min = max = Vector3.Dot(vs[0], axis);
			for (int i = 1; i < vs.Length; i++)
			{
				float p = Vector3.Dot(vs[i], axis);
				if (p < min) min = p;
				if (p > max) max = p;
			}
		}
	}
}
