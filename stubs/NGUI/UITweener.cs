// Stand-in for NGUI (tweens): written for this game, not the library. An enabled tweener waits
// its delay, then moves its factor toward the end of the play direction over duration seconds,
// applies from..to through animationCurve (linear when none) and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public AnimationCurve animationCurve;
	private float factor;
	private float direction = 1f;
	private bool delayPending = true;
	private float delayLeft;

	public void PlayForward() { Play(1f); }

	public void PlayReverse() { Play(-1f); }

	private void Play(float dir)
	{
		direction = dir;
		delayPending = true;
		enabled = true;
	}

	/// <summary>Gets or adds T on go and plays it forward from its start over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.PlayForward();
		return tween;
	}

	protected void Update()
	{
		// The delay is read on the first frame of play, so it may be set right after Play.
		if (delayPending)
		{
			delayPending = false;
			delayLeft = delay;
		}
		float dt = Time.deltaTime;
		if (delayLeft > 0f)
		{
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			dt = -delayLeft;
			delayLeft = 0f;
		}
		factor += duration > 0f ? direction * dt / duration : direction;
		// Snapped at the ends, so summed frame steps do not fall a hair short.
		if (factor > 0.99999f) factor = 1f;
		if (factor < 0.00001f) factor = 0f;
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor);
		if (direction > 0f ? factor >= 1f : factor <= 0f) enabled = false;
	}

	protected abstract void OnUpdate(float value);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float value)
	{
		transform.localScale = from + (to - from) * value;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float value)
	{
		transform.localPosition = from + (to - from) * value;
	}
}
