// Stand-in for the engine (UnityEngine): rigid body. It holds its values and does not simulate
// forces or gravity. Each frame it finds which colliders overlap its own where either is a trigger
// and sends OnTriggerEnter / OnTriggerExit to both objects; SweepTestAll sweeps its colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	// A Behaviour here (not in the engine) so that it gets the per-frame tick for triggers.
	public class Rigidbody : Behaviour
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public RigidbodyInterpolation interpolation;
		public RigidbodyConstraints constraints;
		public bool detectCollisions = true;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void Sleep() { }
		public void WakeUp() { }
		public bool IsSleeping() { return false; }

		// Colliders whose nearest rigidbody up the hierarchy is this one.
		List<Collider> OwnColliders()
		{
			List<Collider> own = new List<Collider>();
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.IsLive && c.attachedRigidbody == this)
					own.Add(c);
			return own;
		}

		// Hits with other colliders met while moving this body's colliders by up to distance along
		// direction (checked in steps of at most a quarter of the smallest size); one hit per collider,
		// at distance 0 for those already touching.
		public RaycastHit[] SweepTestAll(Vector3 direction, float distance = Mathf.Infinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			List<Collider> own = OwnColliders();
			if (own.Count == 0) return hits.ToArray();
			Vector3 d = direction.normalized;
			List<Shape> shapes = new List<Shape>();
			float smallest = float.PositiveInfinity;
			foreach (Collider c in own)
				foreach (Shape s in c.WorldShapes())
				{
					shapes.Add(s);
					Vector3 lo, hi;
					s.GetMinMax(out lo, out hi);
					Vector3 size = hi - lo;
					smallest = Math.Min(smallest, Math.Max(0.01f, Math.Min(size.x, Math.Min(size.y, size.z))));
				}
			if (float.IsInfinity(distance)) distance = 1000f;
			int steps = Math.Min(256, Math.Max(1, (int)Math.Ceiling(distance / (smallest * 0.25f))));
			foreach (Collider other in Physics.Colliders(Physics.DefaultRaycastLayers))
			{
				if (own.Contains(other)) continue;
				List<Shape> theirs = other.WorldShapes();
				for (int k = 0; k <= steps; k++)
				{
					float t = distance * k / steps;
					bool touch = false;
					foreach (Shape s in shapes)
						if (Geometry.Overlaps(s.Moved(d * t), theirs)) { touch = true; break; }
					if (touch)
					{
						Vector3 from = transform.position + d * t;
						Vector3 p = other.ClosestPointOnBounds(from);
						hits.Add(new RaycastHit(other, p, -d, t, -1, Vector3.zero));
						break;
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity)
		{
			RaycastHit[] hits = SweepTestAll(direction, distance);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// The trigger pairs seen last frame; kept in a holder that knows its body, so a copy made by
		// Instantiate starts with none.
		sealed class Contacts
		{
			public Rigidbody owner;
			public HashSet<KeyValuePair<Collider, Collider>> pairs = new HashSet<KeyValuePair<Collider, Collider>>();
		}

		Contacts m_Contacts;

		internal override void EngineTick()
		{
			if (m_Contacts == null || m_Contacts.owner != this)
				m_Contacts = new Contacts { owner = this };
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			List<Collider> own = OwnColliders();
			if (own.Count > 0)
			{
				foreach (Collider other in Physics.Colliders(Physics.AllLayers))
				{
					if (own.Contains(other)) continue;
					Rigidbody orb = other.attachedRigidbody;
					// Two bodies: the one with the lower id reports the pair.
					if (orb != null && orb.GetInstanceID() < GetInstanceID() && orb.enabled && orb.gameObject.activeInHierarchy) continue;
					List<Shape> theirs = null;
					foreach (Collider mine in own)
					{
						if (!mine.isTrigger && !other.isTrigger) continue;
						if (theirs == null) theirs = other.WorldShapes();
						foreach (Shape s in mine.WorldShapes())
							if (Geometry.Overlaps(s, theirs)) { now.Add(new KeyValuePair<Collider, Collider>(mine, other)); break; }
					}
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> before = m_Contacts.pairs;
			m_Contacts.pairs = now;
			foreach (KeyValuePair<Collider, Collider> p in now)
				if (!before.Contains(p))
					Notify(p, "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> p in before)
				if (!now.Contains(p) && p.Key.IsLive && p.Value.IsLive)
					Notify(p, "OnTriggerExit");
		}

		static void Notify(KeyValuePair<Collider, Collider> p, string message)
		{
			p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
			if (p.Value.IsLive)
				p.Value.gameObject.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
