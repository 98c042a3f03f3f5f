/*
 * Moves a trigger box over the island toward a requested point while keeping it off colliders
 * carrying NoBuildMesh and off registered avoidable boxes. MoveToPoint probes positions with
 * HitTestPos. A clear target is dropped onto the island surface. A blocked one is approached from
 * the last good position in quarter-unit steps along x and z until the distance stops shrinking.
 * Trigger callbacks and ForceCheckPosition keep a no-build flag that CheckPosition combines with
 * the avoidable test, saving lastOkPos when both are clear. SetBoxCollider has to run before any
 * avoidable test, since that test reads its box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.island
{
	public class BuildSlotHitareTest : MonoBehaviour
	{
		private bool insideBuildslot;
		private bool insideNoBuildArea;
		private BoxCollider mainCollider;

		public Vector3 lastOkPos
		{
			get
			{
				return _lastOkPos;
			}
			set
			{
				_lastOkPos = value;
			}
		}

		/// <summary>
		/// A kinematic Rigidbody lets the trigger box get trigger callbacks against static
		/// colliders without physics moving it.
		/// </summary>
		public void Awake()
		{
			if(gameObject.GetComponent<Rigidbody>() == null)
			{
				Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
				rigidbody.isKinematic = true;
				rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
			}
		}

		private Vector3 _lastOkPos;
	
		public void SetBoxCollider(Bounds bounds)
		{
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			if(boxCollider != null)
			{
				UnityEngine.Object.Destroy(boxCollider);
			}
			boxCollider = gameObject.AddComponent<BoxCollider>();
			Vector3 size = bounds.size;
			// The 100-unit height makes the bounds overlap tests ignore most vertical offset
			// between this box and the avoidables.
			size.y = 100f;
			boxCollider.size = size;
			boxCollider.isTrigger = true;
			mainCollider = boxCollider;
			lastOkPos = base.transform.position;
		}

		public void AddAvoidAble(BoxCollider col)
		{
			avoidables.Add(col);
		}

		public void RemoveAvoidAble(BoxCollider col)
		{
			avoidables.Remove(col);
		}

		public void MoveToPoint(Vector3 p)
		{
			this._lastOkPos = base.transform.position;
			RaycastHit raycastHit;
			raycastHit = default(RaycastHit);
			// HitTestPos moves the transform as a side effect, so each branch sets the final
			// position itself.
			if(!HitTestPos(p))
			{
				Ray ray = new Ray(p + Vector3.up * 100f, Vector3.down);
				// The height stays p's if the ray misses the island.
				if(IslandMesh.instance.collider.Raycast(ray, out raycastHit, 5000f))
				{
					p.y = raycastHit.point.y;
				}
				base.transform.position = p;
				this._lastOkPos = p;
			}
			else
			{
				base.transform.position = this._lastOkPos;
				float step = 0.25f;
				float stepX = (p.x <= base.transform.position.x) ? (-step) : step;
				float stepZ = (p.z <= base.transform.position.z) ? (-step) : step;
				// Within 2 units of the target the box stays at the last good position.
				if((base.transform.position - p).magnitude < 2f)
				{
					return;
				}
				// The large start value makes the first comparison pass. The loop ends once both
				// axes are blocked or within 1 unit of the target, or after 10000 passes.
				float distance = 5.555555E+06f;
				float lastDistance = 0f;
				int stepsLeft = 9999;
				Vector3 beforeStep = base.transform.position;
				Vector3 bestPos = base.transform.position;
				Vector3 testPos = base.transform.position;
				do
				{
					lastDistance = distance;
					// bestPos keeps the position from before this iteration, so the final
					// placement is the last step that still reduced the distance.
					bestPos = testPos;
					if(Mathf.Abs(testPos.x - p.x) > 1f)
					{
						beforeStep = testPos;
						testPos += new Vector3(stepX, 0f, 0f);
						if(HitTestPos(testPos))
						{
							testPos = beforeStep;
						}
					}
					if(Mathf.Abs(testPos.z - p.z) > 1f)
					{
						beforeStep = testPos;
						testPos += new Vector3(0f, 0f, stepZ);
						if(HitTestPos(testPos))
						{
							testPos = beforeStep;
						}
					}
					// Distance is measured from the position before the last attempted step,
					// ignoring height.
					Vector3 offset = beforeStep - p;
					offset.y = 0f;
					distance = offset.magnitude;
					stepsLeft--;
					if(stepsLeft < 0)
					{
						break;
					}
				}
				while(distance < lastDistance);
				Ray ray = new Ray(bestPos + Vector3.up * 100f, Vector3.down);
				// The height stays the slid y if the ray misses the island.
				if(IslandMesh.instance.collider.Raycast(ray, out raycastHit, 5000f))
				{
					bestPos.y = raycastHit.point.y;
				}
				base.transform.position = bestPos;
				this._lastOkPos = bestPos;
			}
		}

		private bool HitTestPos(Vector3 pos)
		{
			// Moving first makes mainCollider's bounds, which insideAvoidable reads, reflect pos.
			base.transform.position = pos;
			// True means blocked: either a downward ray from 100 units above hits a NoBuildMesh,
			// or the box overlaps an avoidable.
			Ray ray = new Ray(pos + Vector3.up * 100f, Vector3.down * 10000f);
			RaycastHit[] hits = Physics.RaycastAll(ray);
			this.insideNoBuildArea = false;
			foreach(RaycastHit raycastHit in hits)
			{
				if(raycastHit.collider.gameObject.GetComponent<NoBuildMesh>() != null)
				{
					print("%%%%%%%%%%%%%% REALLY HIT");
					return true;
				}
			}
			return this.insideAvoidable();
		}

		private void Update()
		{
			if(this.mainCollider == null)
			{
				return;
			}
		}

		/// <summary>
		/// Relies on the cached no-build flag, which is updated only by trigger events, by
		/// ForceCheckPosition and by the reset in HitTestPos.
		/// </summary>
		public bool CheckPosition()
		{
			if(!this.insideNoBuildArea && !this.insideAvoidable())
			{
				lastOkPos = base.transform.position;
				return true;
			}
			return false;
		}

		public bool ForceCheckPosition()
		{
			// Casts down from 100 units above, as HitTestPos does, to refresh the no-build flag
			// without waiting for trigger events; a sweep misses the ground the box already overlaps.
			RaycastHit[] hits = Physics.RaycastAll(new Ray(base.transform.position + Vector3.up * 100f, Vector3.down));
			this.insideNoBuildArea = false;
			foreach(RaycastHit raycastHit in hits)
			{
				Debug.Log("Hit: " + raycastHit.collider.name);
				if(raycastHit.collider.gameObject.GetComponent<NoBuildMesh>() != null)
				{
					this.insideNoBuildArea = true;
				}
			}
			return this.CheckPosition();
		}

		private bool insideAvoidable()
		{
			foreach(BoxCollider boxCollider in this.avoidables)
			{
				// Destroyed or null entries are skipped rather than removed.
				if(!(boxCollider == null))
				{
					Bounds bounds = boxCollider.bounds;
					if(bounds.Intersects(this.mainCollider.bounds))
					{
						return true;
					}
				}
			}
			return false;
		}

		private void OnTriggerEnter(Collider other)
		{
			if(other.gameObject.GetComponent<NoBuildMesh>() != null)
			{
				Debug.Log("NO");
				this.insideNoBuildArea = true;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if(other.gameObject.GetComponent<NoBuildMesh>() != null)
			{
				Debug.Log("OK");
				this.insideNoBuildArea = false;
			}
		}

		/// <summary>
		/// Duplicates are allowed, and RemoveAvoidAble drops only the first matching entry.
		/// </summary>
		private List<BoxCollider> avoidables = new List<BoxCollider>();
	}
}
