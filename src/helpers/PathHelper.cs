namespace helpers {
	using UnityEngine;

	public class PathHelper {
		private const int SAMPLES_PER_POINT = 20;

		/// <summary>
		/// The percent (0 to 1) whose iTween.PointOnPath lies nearest to point, found by sampling
		/// the curve and then refining between the neighbours of the best sample.
		/// </summary>
		public static float GetClosestPercentageOnPath(Vector3 point, Vector3[] path) {
			float step = 1.0f / (path.Length * SAMPLES_PER_POINT);
			float best = Closest(point, path, 0.0f, 1.0f, step);
			return Closest(point, path, Mathf.Max(0.0f, best - step), Mathf.Min(1.0f, best + step), step / SAMPLES_PER_POINT);
		}

		private static float Closest(Vector3 point, Vector3[] path, float from, float to, float step) {
			float best = from;
			float bestDistance = float.MaxValue;
			for (float t = from; t <= to + step / 2; t += step) {
				float distance = (iTween.PointOnPath(path, Mathf.Min(t, to)) - point).sqrMagnitude;
				if (distance < bestDistance) {
					bestDistance = distance;
					best = Mathf.Min(t, to);
				}
			}
			return best;
		}
	}
}
