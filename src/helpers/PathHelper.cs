namespace helpers {
	using UnityEngine;

	/// <summary>
	/// Path look-ups on iTween paths. Minimal: the island part writes it.
	/// </summary>
	public class PathHelper {
		private const int SAMPLES = 200;

		/// <summary>
		/// The fraction of the path (0 to 1) whose point lies closest to the given point, found by
		/// sampling the path.
		/// </summary>
		public static float GetClosestPercentageOnPath(Vector3 point, Vector3[] path) {
			float closest = 0f;
			float closestDistance = float.MaxValue;
			for (int i = 0; i <= SAMPLES; i++) {
				float percent = (float)i / SAMPLES;
				float distance = (iTween.PointOnPath(path, percent) - point).sqrMagnitude;
				if (distance < closestDistance) {
					closestDistance = distance;
					closest = percent;
				}
			}
			return closest;
		}
	}
}
