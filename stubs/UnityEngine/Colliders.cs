// Stand-in for the engine (UnityEngine): colliders. Each gives its world-space shape to the
// physics queries (Physics.cs); a mesh collider's triangles follow its transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal bool IsLive { get { return this != null && m_Enabled && gameObject.activeInHierarchy; } }

		public Bounds bounds
		{
			get
			{
				List<Shape> shapes = WorldShapes();
				if (shapes.Count == 0) return new Bounds(transform.position, Vector3.zero);
				Vector3 min, max, lo, hi;
				shapes[0].GetMinMax(out min, out max);
				for (int i = 1; i < shapes.Count; i++)
				{
					shapes[i].GetMinMax(out lo, out hi);
					min = Vector3.Min(min, lo);
					max = Vector3.Max(max, hi);
				}
				Bounds b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return IsLive && Geometry.Cast(this, ray.origin, ray.direction, -1f, maxDistance, out hitInfo);
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		internal virtual List<Shape> WorldShapes() { return new List<Shape>(); }

		// Axis i of the local-to-world matrix: its unit direction and its scale.
		internal static Vector3 Axis(Matrix4x4 m, int i, out float scale)
		{
			Vector3 v = m.MultiplyVector(i == 0 ? Vector3.right : (i == 1 ? Vector3.up : Vector3.forward));
			scale = v.magnitude;
			return scale > 1e-12f ? v / scale : (i == 0 ? Vector3.right : (i == 1 ? Vector3.up : Vector3.forward));
		}

		internal List<Shape> CapsuleShapes(Vector3 center, float radius, float height, int direction)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			float[] s = new float[3];
			Vector3[] axes = new Vector3[3];
			for (int i = 0; i < 3; i++) axes[i] = Axis(m, i, out s[i]);
			float radial = 0f;
			for (int i = 0; i < 3; i++) if (i != direction || height <= 0f) radial = Math.Max(radial, s[i]);
			float r = radius * radial;
			float half = Math.Max(0f, height * 0.5f * s[direction] - r);
			Vector3 c = m.MultiplyPoint3x4(center);
			return new List<Shape> { Shape.Capsule(c - axes[direction] * half, c + axes[direction] * half, r) };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override List<Shape> WorldShapes()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			float sx, sy, sz;
			Vector3 ax = Axis(m, 0, out sx), ay = Axis(m, 1, out sy), az = Axis(m, 2, out sz);
			Vector3 e = new Vector3(Math.Abs(size.x * sx), Math.Abs(size.y * sy), Math.Abs(size.z * sz)) * 0.5f;
			return new List<Shape> { Shape.MakeBox(m.MultiplyPoint3x4(center), ax, ay, az, e) };
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override List<Shape> WorldShapes() { return CapsuleShapes(center, radius, 0f, 1); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override List<Shape> WorldShapes() { return CapsuleShapes(center, radius, height, direction); }
	}

	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	// A capsule along Y; Move and SimpleMove move the transform without collision response.
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;

		public Vector3 velocity { get; private set; }
		/// <summary>
		/// Always false here, since Move never touches anything. In Unity it reports whether the
		/// capsule touched the ground during the last Move.
		/// </summary>
		public bool isGrounded { get { return false; } }
		public CollisionFlags collisionFlags { get { return CollisionFlags.None; } }

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return CollisionFlags.None;
		}

		public bool SimpleMove(Vector3 speed)
		{
			Move(speed * Time.deltaTime);
			// This stub moves by speed exactly as given and always returns false. Unity's
			// SimpleMove ignores the y part of speed, applies gravity and returns isGrounded.
			return false;
		}

		internal override List<Shape> WorldShapes() { return CapsuleShapes(center, radius, height, 1); }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		/// <summary>
		/// WorldShapes never reads this flag and always uses the mesh's triangles. Unity treats a
		/// convex mesh collider as the mesh's convex hull.
		/// </summary>
		public bool convex;
		public bool smoothSphereCollisions;

		// The last world-space triangles and what they were built from; replaced, never changed in place.
		sealed class Cache
		{
			public Mesh mesh;
			public int version;
			public Matrix4x4 matrix;
			public List<Shape> shapes;
		}

		Cache m_Cache;

		internal override List<Shape> WorldShapes()
		{
			if (sharedMesh == null) return new List<Shape>();
			Matrix4x4 m = transform.localToWorldMatrix;
			Cache c = m_Cache;
			if (c == null || c.mesh != sharedMesh || c.version != sharedMesh.version || c.matrix != m)
			{
				Vector3[] v = sharedMesh.vertices;
				int[] t = sharedMesh.triangles;
				for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
				List<Shape> shapes = new List<Shape>(t.Length / 3);
				for (int i = 0; i + 2 < t.Length; i += 3)
					shapes.Add(Shape.MakeTriangle(v[t[i]], v[t[i + 1]], v[t[i + 2]], i / 3));
				c = m_Cache = new Cache { mesh = sharedMesh, version = sharedMesh.version, matrix = m, shapes = shapes };
			}
			return c.shapes;
		}
	}
}
