/*
 * Holds one build slot of an island. Its fixed settings (id, allowed models, activities) are read
 * from its XML element, and it also keeps changing play state: the placed model, lock flags,
 * broken modules, yield timing and a moving model's place on its route. GetState copies the
 * savable fields into a BuildslotState, and SetState writes them back, with the model saved only
 * as its id. Yield timing uses wall-clock DateTime, while route timing uses Unity's Time.time.
 * hasReward combines both.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

using model.vo.legomodel;
using model.vo.state;

namespace model.vo.island {
	public class BuildslotData {

		public bool wasLocked = true;

		private XElement data;
		private string[] _modelsAllowed;
        private ModelGameData _modelGameData;
        private bool _isLocked;

		public BuildslotData(XElement data) {
			this.data = data;

			// A new slot starts locked; SetState may overwrite this from a save.
			isLocked = true;

			currentModelPosition = Vector3.zero;
			currentModelTargetPosition = Vector3.zero;
			currentModelRoute = String.Empty;

			// Both lists are split once here from comma-separated attributes, so the XML is not
			// read again for them.
			_modelsAllowed = CommaSeparator.AsStringArray( data.AttributeValueOrDefault("models-allowed") );
			activityIds = CommaSeparator.AsStringArray( data.AttributeValueOrDefault("activities") );
		}

		public BuildslotState GetState() {
			BuildslotState state = new BuildslotState();
			state.id = id;
			state.brokenModules = brokenModules;
			// An empty slot saves an empty model id, so modelGameData is only read when a model is
			// placed.
			state.modelId = isBuildOn ? modelGameData.id : string.Empty;
			state.isLocked = isLocked;
            state.wasLocked = wasLocked;
			state.lastYieldReset = lastYieldReset;
			state.isMoving = isMoving;
			state.moveMissionComplete = moveMissionComplete;
			state.currentModelRoute = currentModelRoute;
			state.currentRouteSubRoute = currentRouteSubRoute;
			state.currentRouteWaypoint = currentRouteWaypoint;
			// Saved as seconds since the route started, for example Time.time 50 with start 30
			// stores 20; SetState turns this back into a start time.
			state.currentRouteTimeElapsed = Time.time - currentRouteTime;
			state.currentModelPosition = currentModelPosition;
			state.currentRouteProgress = currentRouteProgress;
            return state;
		}
		
		/// <summary>
		/// Lock flags, broken modules, last yield reset and the vehicle's trip are restored; the model
		/// is not, so isBuildOn stays as it was. Time starts anew in a new run, so the trip's kept
		/// time is set back by the seconds that had passed at the save.
		/// </summary>
		public void SetState(BuildslotState state) {
			brokenModules = state.brokenModules;
			isLocked = state.isLocked;
            wasLocked = state.wasLocked;
			lastYieldReset = state.lastYieldReset;
			isMoving = state.isMoving;
			moveMissionComplete = state.moveMissionComplete;
			currentModelRoute = state.currentModelRoute;
			currentRouteSubRoute = state.currentRouteSubRoute;
			currentRouteWaypoint = state.currentRouteWaypoint;
			currentRouteTime = Time.time - state.currentRouteTimeElapsed;
			currentModelPosition = state.currentModelPosition;
			currentRouteProgress = state.currentRouteProgress;
		}

		/// <summary>
		/// Clears only the model's movement and route, with -1 marking no sub-route or waypoint;
		/// lock, yield and model are left as they are.
		/// </summary>
		public void Reset() {
			currentModelPosition = Vector3.zero;
			currentModelTargetPosition = Vector3.zero;
    		currentModelRoute = String.Empty;
    		currentModelActivity = String.Empty;
			currentRouteSubRoute = -1;
			currentRouteWaypoint = -1;
		}
		
		public string id {
			// Read from the XML on every access rather than cached.
			get { return data.AttributeValueOrDefault("id"); }
		}
		
		public string[] activityIds { get; set; }
		
		public string[] modelsAllowed {
			get { return _modelsAllowed; }
		}
		
		public bool isBroken {
			get {
				// Only a placed building can be broken, and then any positive brokenModules count
				// marks it broken.
				if (isBuildOn && (modelGameData.category == ModelEnum.CATEGORY.BUILDING)) {
					return brokenModules > 0;
				} else {
					return false;
				}
			}
		}
		
		public int brokenModules { get; set; }
		public bool isMoving { get; set; }

		public bool moveMissionComplete { get; set; } // true means the model has moved, but the yield has not been collected

		public bool isBuildOn {
			get { return modelGameData != null; }
		}
		
		public Vector3 position { get; set; }

		public ModelGameData modelGameData {
			get { return _modelGameData; }
			set { _modelGameData = value; }
		}

        public bool isLocked {
			get { return _isLocked; }
			set {
                _isLocked = value;
			}
		}

		public DateTime lastYieldReset { get; set; }
		public DateTime nextYieldTime { get; set; }

		public float timeTillYield {
			get {
				// Clamped at 0, so a due or overdue yield reads exactly 0, which hasReward tests
				// for.
				return Mathf.Max(0, (float) ((nextYieldTime - DateTime.Now).TotalSeconds) );
			}
		}

		public void ResetYield() {
			ResetYield(0);
		}

		/// <summary>
		/// A positive yieldTime overrides the model's own; 0 or less uses the model's, so
		/// ResetYield(0) with a model yieldTime of 60 sets the next yield 60 seconds from now. With
		/// no model the yield is due at once. Any move is also ended and route progress cleared.
		/// </summary>
		public void ResetYield(int yieldTime) {
			lastYieldReset = DateTime.Now;
			if (isBuildOn) {
				nextYieldTime = DateTime.Now.AddSeconds(yieldTime > 0 ? yieldTime : modelGameData.yieldTime);
			} else {
				nextYieldTime = DateTime.Now;
			}
			isMoving = false;
			moveMissionComplete = false;
			currentRouteProgress = 0;
		}

		public bool hasReward {
			get {
        		// Checked in order: empty or broken slots never pay, buildings pay once
        		// timeTillYield is 0, other models that can move pay once their move mission is
        		// complete, and anything else never pays.
        		if (! isBuildOn || isBroken) {
					return false;
        		} else if (modelGameData.category == ModelEnum.CATEGORY.BUILDING) {
					return timeTillYield == 0;
				} else if (modelGameData.canMove) {
					return moveMissionComplete;
        		} else {
					return false;
				}
			}
		}

		public Vector3 currentModelPosition { get; set; }
		public Vector3 currentModelTargetPosition { get; set; }
		public string currentModelActivity { get; set; }
		public string currentModelRoute { get; set; }
		public int currentRouteSubRoute { get; set; }
		public int currentRouteWaypoint { get; set; }
		public float currentRouteTime { get; set; }
		public float currentRouteProgress { get; set; }

	}
}
