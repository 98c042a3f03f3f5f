/*
 * Queues iTween movement sequences for hop, bounce and appear effects. Each method schedules all
 * its legs at once and chains them by delay, so each leg starts as the previous one ends. Targets
 * are taken from the transform at call time, so the object ends where it started, and the total
 * time is split evenly between legs.
 */
namespace helpers {
	using UnityEngine;
	using System.Collections;

	public class StandardAnimation {
		public static void JumpPosition(GameObject go, Vector3 amount, float time, float delay) {
			// Two legs of half the time each: with time 1 and delay 0.5, the move out runs 0.5–1.0
			// and the return 1.0–1.5. Unlike the bounce, this works in local space.
			var actualTime = time/2;
			iTween.MoveTo(go, iTween.Hash("position", go.transform.localPosition+amount, "delay", delay, "time", actualTime, "easetype", iTween.EaseType.easeOutQuad, "islocal", true));
			iTween.MoveTo(go, iTween.Hash("position", go.transform.localPosition, "delay", delay+actualTime, "time", actualTime, "easetype", iTween.EaseType.easeInQuad, "islocal", true));
		}

		public static void BouncePosition(GameObject go, Vector3 amount, float time) {
			BouncePosition(go, amount, time, 0);
		}

		public static void BouncePosition(GameObject go, Vector3 amount, float time, float delay) {
			BouncePosition(go, amount, time, delay, iTween.Hash());
		}

		public static void BouncePosition(GameObject go, Vector3 amount, float time, float delay, Hashtable hash) {
			// Four legs of a quarter each: out, back, out, back, all in world position.
			var actualTime = time/4;
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position+amount, "delay", delay, "time", actualTime, "easetype", iTween.EaseType.easeOutQuad));
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "delay", delay+actualTime, "time", actualTime, "easetype", iTween.EaseType.easeInQuad));
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position+amount, "delay", delay+(actualTime*2), "time", actualTime, "easetype", iTween.EaseType.easeOutQuad));
			var hashTable = iTween.Hash("position", go.transform.position, "delay", delay+(actualTime*3), "time", actualTime, "easetype", iTween.EaseType.easeInQuad);
			// Only these two keys are copied from hash, and only onto the last leg, so the
			// callback fires after the whole bounce.
			if(hash["oncomplete"] != null)
				hashTable.Add("oncomplete", hash["oncomplete"]);
			if(hash["oncompletetarget"] != null)
				hashTable.Add("oncompletetarget", hash["oncompletetarget"]);
			iTween.MoveTo(go, hashTable);
		}

		public static void BrickAppearAnimation(GameObject go, Vector3 amount, float time, float delay) {
			var actualDelay = delay;
			var actualTime = time/4;

			// The first leg rises 5 units while the scale grows from 0.1 back to its original
			// value over the same quarter.
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position+Vector3.up*5, "delay", actualDelay, "time", actualTime, "easetype", iTween.EaseType.easeOutQuad));
			var originalScale = go.transform.localScale;
			// The scale is set to 0.1 at once, even when delay is positive, so the object stays
			// small during the delay.
			go.transform.localScale = Vector3.one*0.1f;
			iTween.ScaleTo(go, iTween.Hash("scale", originalScale, "delay", actualDelay, "time", actualTime, "easetype", iTween.EaseType.easeOutQuad));
			actualDelay+= actualTime;
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "delay", actualDelay, "time", actualTime, "easetype", iTween.EaseType.easeInQuad));
			actualDelay+= actualTime;
			// After returning from the rise, the brick moves by amount and then back, so it
			// finishes where it started.
			iTween.MoveTo(go, iTween.Hash("position", go.transform.position+amount, "delay", actualDelay, "time", actualTime, "easetype", iTween.EaseType.easeOutQuad));
			actualDelay+= actualTime;
			var hashTable = iTween.Hash("position", go.transform.position, "delay", actualDelay, "time", actualTime, "easetype", iTween.EaseType.easeInQuad);
			iTween.MoveTo(go, hashTable);
		}
	}
}
