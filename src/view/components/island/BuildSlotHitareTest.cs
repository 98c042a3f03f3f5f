using System;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.island
{
	/// <summary>
	/// Keeps a building off NoBuildMesh ground and out of registered avoidable boxes, sliding it
	/// toward a target point until the next step stops getting closer.
	/// </summary>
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
		/// A kinematic body is needed so trigger callbacks fire and SweepTestAll can run without
		/// physics moving the object.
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
			// The box is stretched to 100 units high so ground and buildings at any height along
			// it still overlap.
			size.y = 100f;
			boxCollider.size = size;
			boxCollider.isTrigger = true;
			mainCollider = boxCollider;
			// Seeds the fallback position so MoveToPoint has a place to return to before any move
			// succeeds.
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
			// HistTestPos moves the transform as a side effect, so each branch sets the final
			// position itself.
			if(!HistTestPos(p))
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
				// Steps of 0.25 along x and z, signed toward p; an axis stops stepping once within
				// 1 unit of p.
				float num = 0.25f;
				float num2 = (p.x <= base.transform.position.x) ? (-num) : num;
				float num3 = (p.z <= base.transform.position.z) ? (-num) : num;
				// Within 2 units of a blocked target the building stays at the last good spot.
				if((base.transform.position - p).magnitude < 2f)
				{
					return;
				}
				float num4 = 5.555555E+06f;
				float num5 = 0f;
				int num6 = 9999;
				Vector3 vector = base.transform.position;
				Vector3 vector2 = base.transform.position;
				Vector3 vector3 = base.transform.position;
				// Walks in small axis steps, undoing any step that lands blocked, and stops once
				// the distance to p no longer shrinks or after 10000 iterations.
				do
				{
					num5 = num4;
					// vector2 keeps the position from before this iteration, so the final
					// placement is the last step that still reduced the distance.
					vector2 = vector3;
					if(Mathf.Abs(vector3.x - p.x) > 1f)
					{
						vector = vector3;
						vector3 += new Vector3(num2, 0f, 0f);
						if(HistTestPos(vector3))
						{
							vector3 = vector;
						}
					}
					if(Mathf.Abs(vector3.z - p.z) > 1f)
					{
						vector = vector3;
						vector3 += new Vector3(0f, 0f, num3);
						if(HistTestPos(vector3))
						{
							vector3 = vector;
						}
					}
					Vector3 vector4 = vector - p;
					vector4.y = 0f;
					num4 = vector4.magnitude;
					num6--;
					if(num6 < 0)
					{
						break;
					}
				}
				while(num4 < num5);
				Ray ray2 = new Ray(vector2 + Vector3.up * 100f, Vector3.down);
				// The height stays the slid y if the ray misses the island.
				if(IslandMesh.instance.collider.Raycast(ray2, out raycastHit, 5000f))
				{
					vector2.y = raycastHit.point.y;
				}
				base.transform.position = vector2;
				this._lastOkPos = vector2;
			}
		}

		private bool HistTestPos(Vector3 pos)
		{
			base.transform.position = pos;
			// Casts down from 100 units above, so a NoBuildMesh under or slightly over the spot
			// counts as forbidden.
			Ray ray = new Ray(pos + Vector3.up * 100f, Vector3.down * 10000f);
			RaycastHit[] array = Physics.RaycastAll(ray);
			this.insideNoBuildArea = false;
			foreach(RaycastHit raycastHit in array)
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
		/// Uses the trigger-tracked no-build flag plus an avoidable-bounds check; on success the
		/// current spot becomes the fallback.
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
			// Casts down from 100 units above, as HistTestPos does, to refresh the no-build flag
			// without waiting for trigger events; a sweep misses the ground the box already overlaps.
			RaycastHit[] array = Physics.RaycastAll(new Ray(base.transform.position + Vector3.up * 100f, Vector3.down));
			this.insideNoBuildArea = false;
			foreach(RaycastHit raycastHit in array)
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
				// Destroyed colliders compare equal to null in Unity and are skipped.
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

		private List<BoxCollider> avoidables = new List<BoxCollider>();
	}
}
