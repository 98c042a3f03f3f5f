// Stand-in for the engine (UnityEngine): navigation. There is no baked nav mesh: every path is the
// straight line from start to target, and an agent walks it at its speed each frame, facing the way
// it goes. SetDestination and SetPath also resume an agent that was stopped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
		public NavMeshPathStatus status { get; internal set; }

		public NavMeshPath() { status = NavMeshPathStatus.PathInvalid; }

		public void ClearCorners() { m_Corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
	}

	public struct NavMeshHit
	{
		public Vector3 position;
		public Vector3 normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public struct OffMeshLinkData
	{
		public bool valid;
		public bool activated;
		public Vector3 startPos;
		public Vector3 endPos;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		// Layer (area) numbers: the built-in three, then other names in the order first asked for.
		static readonly List<string> s_Layers = new List<string> { "Default", "Not Walkable", "Jump" };

		public static int GetNavMeshLayerFromName(string layerName)
		{
			if (layerName == null) return -1;
			int i = s_Layers.IndexOf(layerName);
			// An unknown name is added as a new area and its index is returned, unlike Unity,
			// which returns -1 for an area name that does not exist.
			if (i < 0) { s_Layers.Add(layerName); i = s_Layers.Count - 1; }
			return i;
		}

		public static int GetAreaFromName(string areaName) { return GetNavMeshLayerFromName(areaName); }

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			// No nav mesh is consulted: any two points give a complete two-corner path and true,
			// whereas Unity routes around obstacles and returns false when no path exists.
			path.m_Corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// This always hits at the source point, whatever maxDistance and areaMask are, unlike
			// Unity, which looks for the nearest nav mesh point within maxDistance and returns
			// false if there is none.
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8f;
		public float angularSpeed = 120f;
		public float radius = 0.5f;
		public float height = 2f;
		public float baseOffset;
		public float stoppingDistance;
		public bool autoBraking = true;
		public bool autoRepath = true;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public int areaMask = -1;

		Vector3[] m_Corners;
		int m_Next;
		bool m_Stopped;
		Vector3 m_Velocity;

		public int walkableMask { get { return areaMask; } set { areaMask = value; } }

		public bool hasPath { get { return m_Corners != null; } }
		/// <summary>
		/// Paths are set at once, so this is never true; in Unity it is true while a requested path
		/// is still being computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public bool isStopped { get { return m_Stopped; } set { m_Stopped = value; } }
		public bool isOnOffMeshLink { get { return false; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
		public NavMeshPathStatus pathStatus { get { return hasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
		public Vector3 steeringTarget { get { return hasPath ? m_Corners[Math.Min(m_Next, m_Corners.Length - 1)] : transform.position; } }

		public Vector3 destination
		{
			get { return hasPath ? m_Corners[m_Corners.Length - 1] : transform.position; }
			set { SetDestination(value); }
		}

		public NavMeshPath path
		{
			get
			{
				NavMeshPath p = new NavMeshPath();
				if (hasPath) { p.m_Corners = (Vector3[])m_Corners.Clone(); p.status = NavMeshPathStatus.PathComplete; }
				return p;
			}
			set { SetPath(value); }
		}

		// What is left of the path from the agent's position; 0 without a path.
		public float remainingDistance
		{
			get { return hasPath ? RemainingFrom(transform.position) : 0f; }
		}

		public bool SetDestination(Vector3 target)
		{
			NavMeshPath p = new NavMeshPath();
			return NavMesh.CalculatePath(transform.position, target, areaMask, p) && SetPath(p);
		}

		public bool SetPath(NavMeshPath path)
		{
			if (path == null || path.m_Corners.Length == 0 || path.status == NavMeshPathStatus.PathInvalid) return false;
			m_Corners = (Vector3[])path.m_Corners.Clone();
			m_Next = m_Corners.Length > 1 ? 1 : 0;
			m_Stopped = false;
			return true;
		}

		public void Stop() { Stop(false); }
		public void Stop(bool stopUpdates) { m_Stopped = true; m_Velocity = Vector3.zero; }
		public void Resume() { m_Stopped = false; }
		public void ResetPath() { m_Corners = null; m_Velocity = Vector3.zero; }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		// A disabled agent loses its path, as in the engine.
		internal override void EnabledChanged()
		{
			if (!enabled) ResetPath();
		}

		internal override void EngineTick()
		{
			if (!hasPath || m_Stopped || !updatePosition)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			Vector3 start = transform.position, at = start;
			// The agent moves at full speed from the first frame and turns instantly, ignoring
			// acceleration, angularSpeed and autoBraking, which Unity's agent uses.
			float step = speed * Time.deltaTime;
			float stopAt = stoppingDistance;
			while (step > 0f && m_Next < m_Corners.Length)
			{
				if (RemainingFrom(at) <= stopAt) break;
				Vector3 target = m_Corners[m_Next];
				float d = Vector3.Distance(at, target);
				if (d <= step) { at = target; step -= d; m_Next++; }
				else { at += (target - at) / d * step; step = 0f; }
			}
			transform.position = at;
			Vector3 moved = at - start;
			m_Velocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
			Vector3 flat = new Vector3(moved.x, 0f, moved.z);
			if (updateRotation && flat.sqrMagnitude > 1e-10f)
				transform.rotation = Quaternion.LookRotation(flat);
		}

		float RemainingFrom(Vector3 at)
		{
			float d = 0f;
			for (int i = m_Next; i < m_Corners.Length; i++) { d += Vector3.Distance(at, m_Corners[i]); at = m_Corners[i]; }
			return d;
		}
	}
}
