/*
 * Picks random ground points on an island mesh inside the areas marked by this object's own
 * BoxColliders. Awake must run first: it caches the island and no-build mesh colliders and stores
 * each marker's footprint and their total. GetRandomPositionInMarker picks a marker weighted by
 * footprint and a point high above it. GetRandomPosition then casts that point down onto the
 * island mesh, rejecting build-slot and no-build spots. GetRandomPositionNoHit adds a sphere-cast
 * clearance test on top. Each search gives up after 100 tries and returns Vector3.zero.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace view.components.island
{
	/// <summary>
	/// Random position handling on the island mesh.
	/// This script must be attached to an object whose BoxColliders mark the area and that has IslandMesh and NoBuildMesh children.
	/// </summary>
	public class ActivityArea : MonoBehaviour
	{
		private List<AreaMarker> areaMarkers = new List<AreaMarker>();

		/// <summary>
		/// Sum of every marker's size; GetRandomPositionInMarker scales its random value by this to
		/// choose a marker.
		/// </summary>
		private float fullAreaSize;

		private MeshCollider islandMeshCollider;
		private MeshCollider noBuildMeshCollider;
		/// <summary>
		/// Filled on the first GetRandomPosition call from the Island's slots and then reused, so
		/// slots added later are not checked.
		/// </summary>
		private List<BoxCollider> buildSlotColliders;

		public void Awake()
		{
			this.islandMeshCollider = this.GetComponentInChildren<IslandMesh>().GetComponent<MeshCollider>();
			this.noBuildMeshCollider = this.GetComponentInChildren<NoBuildMesh>().GetComponent<MeshCollider>();

			BoxCollider[] areaMarkerComponents = this.GetComponents<BoxCollider>();
			foreach (var markerComponent in areaMarkerComponents)
			{
				var marker = new AreaMarker();
				marker.col = markerComponent;
				//Calc area sizes
				marker.size = markerComponent.size.x * markerComponent.size.z;
				areaMarkers.Add (marker);
				this.fullAreaSize += marker.size;
			}
		}

		public Vector3 GetIslandMeshPoint(Ray ray)
		{
			RaycastHit hit;
			if(this.islandMeshCollider.Raycast(ray, out hit, Mathf.Infinity))
			{
				return hit.point;
			}

			// A miss returns Vector3.zero, which callers cannot tell apart from a real hit at the
			// origin.
			return Vector3.zero;
		}

		public Vector3 GetIslandMeshPoint(Vector3 point)
		{
			return GetIslandMeshPoint (new Ray (new Vector3 (point.x, 1000.0f, point.z), Vector3.down));
		}

		public Vector3 GetRandomPositionNoHit(float radius)
		{
			Vector3 pos = Vector3.zero;
			int timeout = 0;

			while(timeout < 100)
			{
				pos = GetRandomPosition ();
				if (IsPositionNoHit (pos, radius)) {
					return pos;
				}

				timeout++;
			}

			Debug.LogError("Did not find a FREE position on the ActivityArea with " + timeout  + " trys.");
			return Vector3.zero;
		}

		public bool IsPositionNoHit(Vector3 pos, float radius)
		{
			// The ray starts 1000 units above pos and has no distance limit, so the sphere sweeps
			// every collider in the column below.
			var hits = Physics.SphereCastAll (new Ray(pos + new Vector3(0.0f, 1000.0f, 0.0f), Vector3.down), radius);
			// Only build slots, the no-build mesh, decorations and children of obstacles block;
			// other colliders such as the island mesh are ignored.
			int hitCount = hits.Count(h => { 
				return h.collider.gameObject.GetComponent<BuildSlot>() != null  
					|| h.collider.gameObject.GetComponent<NoBuildMesh>() != null 
					|| h.collider.gameObject.GetComponent<Decoration>() != null
					|| h.collider.gameObject.transform.parent != null && h.collider.gameObject.transform.parent.GetComponent<Obstacle>() != null;
			});

			return hitCount == 0;
		}

		public bool IsPositionInsideActivityArea(Vector3 pos)
		{
			// This checks only the island and no-build meshes, not the marker boxes.
			pos.y = 1000.0f;
			RaycastHit hit;
			return (islandMeshCollider.Raycast (new Ray(pos, Vector3.down), out hit, Mathf.Infinity) 
				&& !noBuildMeshCollider.Raycast (new Ray(pos, Vector3.down), out hit, Mathf.Infinity)) ;
		}

		public Vector3 GetRandomPosition()
		{
			int timeout = 0;

			if(this.buildSlotColliders == null)
			{
				Island island = Component.FindObjectOfType<Island>();
				BuildSlot[] buildSlots = island.GetAllBuildSlot ();
				this.buildSlotColliders = new List<BoxCollider>(buildSlots.Length);
				for(int i = 0; i < buildSlots.Length; ++i)
				{
					this.buildSlotColliders.Add(buildSlots[i].GetComponent<BoxCollider>());
				}
			}

			while(timeout < 100)
			{
				Vector3 pos = GetRandomPositionInMarker();

				// Check for collision with build slots
				bool insideBuildSlot = false;
				for(int i = 0, count = this.buildSlotColliders.Count; i < count; ++i)
				{
					// Bounds.Contains tests all three axes and the marker point sits at a height near
					// 1000, so the point is taken at the slot's own height.
					Bounds slotBounds = this.buildSlotColliders[i].bounds;
					if(slotBounds.Contains(new Vector3(pos.x, slotBounds.center.y, pos.z)))
					{
						insideBuildSlot = true;
						break;
					}
				}

				if(!insideBuildSlot)
				{
					// Get the random point on the island mesh.
					RaycastHit hit, noBuildHit;
					// The point passes only if the downward ray hits the island mesh and misses
					// the no-build mesh.
					if(islandMeshCollider.Raycast(new Ray(pos, Vector3.down), out hit, Mathf.Infinity) 
						&& !noBuildMeshCollider.Raycast(new Ray(pos, Vector3.down), out noBuildHit, Mathf.Infinity))
					{
						return hit.point;
					}
				}

				timeout++;

			}

			Debug.LogError("Did not find a position on the ActivityArea with " + timeout + " trys. \n Collider: " + this.islandMeshCollider.name);
			return Vector3.zero;
		}

		private Vector3 GetRandomPositionInMarker()
		{
			var random = UnityEngine.Random.value;

			// For example, markers of size 2 and 6 give a total of 8; a value of 0.5 gives t = 4,
			// the first running sum of 2 is below it, and the sum of 8 selects the second marker.
			// With no markers the loop never runs and zero is returned.
			float t = random * this.fullAreaSize;

			var area = 0.0f;
			foreach (var m in areaMarkers) 
			{
				area += m.size;
				if (area >= t) 
				{
					return m.GetRandomPosition ();
				}
			}
			return Vector3.zero;
		}
	}

	internal struct AreaMarker
	{
		public Collider col;
		public float size;

		/// <summary>
		/// Returns a point spread over the collider's world bounds in x and z, set 1000 above the
		/// bounds' bottom. For example, min (0, 0, 0), size (10, 2, 4) and random values 0.5 and
		/// 0.25 give (5, 1000, 1).
		/// </summary>
		public Vector3 GetRandomPosition()
		{
			var noise = col.bounds.size;

			noise.x *= UnityEngine.Random.value;
			noise.y = 1000.0f;
			noise.z *= UnityEngine.Random.value;

			return col.bounds.min + noise;
		}
	}
}
