/*
 * Returns a brick to the local pose saved by SaveStartPosition. AnimateToCorrectPos does this in
 * one of three ways: instantly, as a straight local iTween, or along a raised two-part arc.
 * OnAnimComplete then snaps the pose exactly and sets isAtStartpos.
 */
using UnityEngine;
using System.Collections.Generic;
using model.vo.legomodel;

namespace view.components.build {
	public class Brick : MonoBehaviour {
		
		public BoxCollider boxCollider;
		public Rigidbody brickRigidbody;
		
		public Vector3 startPosition; 
		public Quaternion startRotation; 
		
		public string id;
		
		public BrickData brickdata { get; set; }
		
		public bool isAtStartpos = true;


		/// <summary>
		/// Turns off shadow receiving on this brick and every child renderer.
		/// </summary>
		public void Awake () {
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers) {
				r.receiveShadows = false;
			}
		}

		public void SaveStartPosition () {
			startPosition = this.transform.localPosition;
			startRotation = this.transform.localRotation;
		}
		
		public float AnimateToCorrectPos (float time, float delay, bool oldLinearLocal) {
			// Zero time and zero delay skip tweening and set the saved pose directly.
			if(time == 0 && delay == 0 ) {
				transform.localPosition = startPosition;
				transform.localRotation = startRotation;
			}
			else if(oldLinearLocal) {
				iTween.RotateTo(this.gameObject, iTween.Hash("rotation", startRotation.eulerAngles, "islocal", true, "time", time , "delay", delay));
				iTween.MoveTo(this.gameObject, iTween.Hash("position", startPosition, "islocal", true, "time", time, "delay", delay, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimComplete"));
			}
			else {
				
				//rotation to normal
				iTween.RotateTo(this.gameObject, iTween.Hash("rotation", startRotation.eulerAngles, "islocal", true, "time", time * 0.6f, "delay", delay));
				
				//calculate arc movement
				List<Vector3> pathPoints = new List<Vector3>();
				
				// The arc peaks 5 to 10 units above the straight path. Its duration grows by
				// (height - 5) / 30, so for height 8 a time of 1 becomes 1.1, giving two halves of
				// 0.55 each.
				float height = UnityEngine.Random.Range(5f, 10f);
				
				time = time + (height - 5) / 30;
				//first part
				Vector3 startPoint = this.transform.position;
				// The path tweens are not local, so the saved local position is converted into
				// world space through the parent.
				Vector3 endPoint = this.transform.parent.TransformPoint(startPosition);
				pathPoints.Add(startPoint);
				// Arc points sit at 25%, 50% and 75% of the way, raised by 70%, 100% and 70% of
				// the height.
				pathPoints.Add(startPoint + ((endPoint - startPoint) * .25f) + new Vector3(0, height * 0.7f, 0));
				pathPoints.Add(startPoint + ((endPoint - startPoint) * .5f) + new Vector3(0, height, 0));
				
				iTween.MoveTo(this.gameObject, iTween.Hash("path", pathPoints.ToArray(), "time", time * 0.5f, "delay", delay, "easetype", "easeInOutCubic"));
			
				//second part
				pathPoints = new List<Vector3>();
				pathPoints.Add(startPoint + ((endPoint - startPoint) * .5f) + new Vector3(0, height, 0));
				pathPoints.Add(startPoint + ((endPoint - startPoint) * .75f) + new Vector3(0, height * 0.7f, 0));
				pathPoints.Add(endPoint);
				// The second half is delayed until the first half ends, and only this half calls
				// OnAnimComplete.
				iTween.MoveTo(this.gameObject, iTween.Hash("path", pathPoints.ToArray(), "time", time * 0.5f, "delay", delay + time * 0.5f, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimComplete", "easetype", "easeOutCubic"));
				
			}
			
			// In the arc case this is the lengthened time, which lets a caller schedule work after
			// the brick lands.
			return time;
		}
		
		/// <summary>
		/// iTween calls this by its name, set through the "oncomplete" parameter.
		/// </summary>
		private void OnAnimComplete () {
			
			transform.localPosition = startPosition;
			transform.localRotation = startRotation;
			isAtStartpos = true;
		}
	}//end of class
}
