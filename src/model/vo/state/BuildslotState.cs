using System;
using UnityEngine;

namespace model.vo.state
{
	/// <summary>
	/// Saved state of a build slot, including the broken module count, when its yield was last
	/// reset and how far its vehicle's trip has come.
	/// </summary>
	public class BuildslotState
	{
		public BuildslotState() {}

		public string id { get; set; }
		public int brokenModules { get; set; }
		public string modelId { get; set; }
		public bool isLocked { get; set; }
		public bool wasLocked { get; set; }
		public DateTime lastYieldReset { get; set; }
		public bool isMoving { get; set; }
		public bool moveMissionComplete { get; set; }
		public string currentModelRoute { get; set; }
		public int currentRouteSubRoute { get; set; }
		public int currentRouteWaypoint { get; set; }
		/// <summary>Seconds from when the trip's progress was kept to the save.</summary>
		public float currentRouteTimeElapsed { get; set; }
		public Vector3 currentModelPosition { get; set; }
		public float currentRouteProgress { get; set; }
	}
}
