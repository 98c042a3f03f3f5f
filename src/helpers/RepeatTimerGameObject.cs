namespace helpers {
	using UnityEngine;

	/// <summary>
	/// Raises OnInterval every given number of seconds from the first StartTimer on; a later start
	/// is ignored. Kept across scene loads.
	/// </summary>
	public class RepeatTimerGameObject : MonoBehaviour {
		public delegate void IntervalEvent();
		public event IntervalEvent OnInterval;

		void Awake() {
			DontDestroyOnLoad(gameObject);
		}

		public void StartTimer(float seconds) {
			if (IsInvoking("Interval")) {
				return;
			}
			InvokeRepeating("Interval", seconds, seconds);
		}

		private void Interval() {
			if (OnInterval != null) {
				OnInterval();
			}
		}
	}
}
