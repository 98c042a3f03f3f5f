// Stand-in for iTween (the tween library): a small tween runner written for this game, not the
// library. Each call adds an iTween component to the target that waits its delay, then advances
// every frame with its ease and sends onstart/onupdate/oncomplete by SendMessage. Keys are
// case-insensitive; unknown keys are ignored; the default ease is easeOutExpo. A tween starting on
// an object removes the running tweens of the same call there (ScaleTo and PunchScale count as
// one, as do AudioTo and AudioFrom).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInSine, easeOutSine, easeInOutSine, easeOutCubic, easeInOutCubic, easeInOutCirc, easeOutExpo, easeInBack }

	public enum LoopType { none, loop, pingPong }

	private enum Kind { Move, MoveBy, Rotate, RotateBy, Scale, Punch, Value, AudioTo, AudioFrom }

	private Kind kind;
	private Hashtable args;
	private bool isLocal, started, finished;
	private float delay, time, age, lastEase;
	private int lastCycle;
	private EaseType ease;
	private LoopType loop;
	private Vector3 from, to;
	private Vector3[] path;
	private AudioSource audioSource;

	#region Calls

	/// <summary>A case-insensitive table from name/value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments");
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }

	/// <summary>Amounts are whole turns.</summary>
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Hash("scale", scale, "time", time), Kind.Scale);
	}

	/// <summary>Shakes the scale by "amount" and settles back on the scale it had.</summary>
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch); }

	/// <summary>Sends each value from "from" to "to" to onupdate.</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	/// <summary>Fades the AudioSource's volume from "volume" back to its present volume.</summary>
	public static void AudioFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.AudioFrom); }

	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.AudioTo); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Remove();
	}

	/// <summary>The length of the curve PointOnPath follows, measured in short straight steps.</summary>
	public static float PathLength(Vector3[] path)
	{
		int steps = path.Length * 20;
		float length = 0f;
		Vector3 prev = PointOnPath(path, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = PointOnPath(path, (float)i / steps);
			length += (p - prev).magnitude;
			prev = p;
		}
		return length;
	}

	/// <summary>
	/// The point at percent (0..1) of a Catmull-Rom curve through the points, each end extended
	/// by mirroring its neighbour; every section between two points takes an equal share.
	/// </summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int sections = path.Length - 1;
		if (sections < 1) return path[0];
		float t = Math.Clamp(percent, 0f, 1f) * sections;
		int i = Math.Min((int)t, sections - 1);
		float u = t - i;
		Vector3 b = path[i], c = path[i + 1];
		Vector3 a = i > 0 ? path[i - 1] : b + (b - c);
		Vector3 d = i + 2 < path.Length ? path[i + 2] : c + (c - b);
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) h[e.Key.ToString()] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = h;
		tween.time = h.ContainsKey("time") ? Number(h["time"]) : 1f;
		tween.delay = h.ContainsKey("delay") ? Number(h["delay"]) : 0f;
		tween.isLocal = h.ContainsKey("islocal") && (bool)h["islocal"];
		tween.ease = Parse(h["easetype"], EaseType.easeOutExpo);
		tween.loop = Parse(h["looptype"], LoopType.none);
		// Without a delay the tween starts at once, so a zero time takes effect in this call.
		if (tween.delay <= 0f) tween.Advance(0f);
	}

	#endregion

	#region Running

	void Update()
	{
		Advance(Time.deltaTime);
	}

	private void Advance(float dt)
	{
		if (finished) return;
		age += dt;
		if (age < delay) return;
		if (!started)
		{
			started = true;
			Begin();
			if (finished) return;
		}
		// The end is tested as the caller adds delays, so a tween queued at delay + time starts
		// in the frame this one ends.
		bool done = loop == LoopType.none && age >= delay + time;
		float p = done || time <= 0f ? 1f : (age - delay) / time;
		int cycle = 0;
		float f = Math.Min(p, 1f);
		if (loop != LoopType.none)
		{
			cycle = (int)Math.Floor(p);
			f = p - cycle;
			if (loop == LoopType.pingPong && cycle % 2 == 1) f = 1f - f;
		}
		float e = kind == Kind.Punch ? f : Ease(ease, f);
		Apply(e, e - lastEase + (loop == LoopType.loop ? cycle - lastCycle : 0));
		lastEase = e;
		lastCycle = cycle;
		if (kind == Kind.Value) Send("onupdate", from.x + (to.x - from.x) * e, true);
		else Send("onupdate", args["onupdateparams"], args.ContainsKey("onupdateparams"));
		if (done)
		{
			Remove();
			Send("oncomplete", args["oncompleteparams"], args.ContainsKey("oncompleteparams"));
		}
	}

	/// <summary>Takes the start values and the end values as they are when the delay ends.</summary>
	private void Begin()
	{
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.started && !other.finished && Group(other.kind) == Group(kind)) other.Remove();
		}
		Transform t = transform;
		switch (kind)
		{
		case Kind.Move:
			from = isLocal ? t.localPosition : t.position;
			path = args["path"] as Vector3[];
			if (path != null)
			{
				path = (Vector3[])path.Clone();
				if (!args.ContainsKey("movetopath") || (bool)args["movetopath"]) path[0] = from;
				to = path[path.Length - 1];
			}
			else
			{
				to = Axes(args["position"] is Vector3 ? (Vector3)args["position"] : from);
			}
			if (args.ContainsKey("speed")) time = (path != null ? PathLength(path) : (to - from).magnitude) / Number(args["speed"]);
			break;
		case Kind.Rotate:
			from = isLocal ? t.localEulerAngles : t.eulerAngles;
			Vector3 target = Axes(args["rotation"] is Vector3 ? (Vector3)args["rotation"] : from);
			to = new Vector3(from.x + Turn(from.x, target.x), from.y + Turn(from.y, target.y), from.z + Turn(from.z, target.z));
			break;
		case Kind.MoveBy:
		case Kind.RotateBy:
		case Kind.Punch:
			from = t.localScale;
			to = args["amount"] is Vector3 ? (Vector3)args["amount"] : Axes(Vector3.zero);
			if (kind == Kind.RotateBy) to *= 360f;
			break;
		case Kind.Scale:
			from = t.localScale;
			to = Axes(args["scale"] is Vector3 ? (Vector3)args["scale"] : from);
			break;
		case Kind.Value:
			from = new Vector3(Number(args["from"]), 0f, 0f);
			to = new Vector3(Number(args["to"]), 0f, 0f);
			break;
		case Kind.AudioTo:
		case Kind.AudioFrom:
			audioSource = GetComponent<AudioSource>();
			if (audioSource == null)
			{
				Debug.LogError("iTween: no AudioSource on " + name);
				Remove();
				return;
			}
			float given = args.ContainsKey("volume") ? Number(args["volume"]) : audioSource.volume;
			bool back = kind == Kind.AudioFrom;
			from = new Vector3(back ? given : audioSource.volume, 0f, 0f);
			to = new Vector3(back ? audioSource.volume : given, 0f, 0f);
			break;
		}
		Send("onstart", args["onstartparams"], args.ContainsKey("onstartparams"));
	}

	/// <summary>e is the eased progress; step is its change since the last frame (By tweens).</summary>
	private void Apply(float e, float step)
	{
		Transform t = transform;
		Vector3 v = from + (to - from) * e;
		switch (kind)
		{
		case Kind.Move:
			if (path != null) v = PointOnPath(path, e);
			if (isLocal) t.localPosition = v;
			else t.position = v;
			break;
		case Kind.Rotate:
			if (isLocal) t.localRotation = Quaternion.Euler(v);
			else t.rotation = Quaternion.Euler(v);
			break;
		case Kind.MoveBy:
			t.Translate(to * step);
			break;
		case Kind.RotateBy:
			t.Rotate(to * step);
			break;
		case Kind.Scale:
			t.localScale = v;
			break;
		case Kind.Punch:
			// A shake that dies away: zero at both ends.
			t.localScale = from + to * ((float)Math.Sin(e * Math.PI * 4) * (1f - e) * (1f - e));
			break;
		case Kind.AudioTo:
		case Kind.AudioFrom:
			audioSource.volume = v.x;
			break;
		}
	}

	private void Remove()
	{
		finished = true;
		enabled = false;
		Destroy(this);
	}

	private void Send(string callback, object param, bool hasParam)
	{
		string method = args[callback] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[callback + "target"] as GameObject;
		if (target == null) target = gameObject;
		if (target == null) return;
		if (hasParam) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	#endregion

	#region Helpers

	/// <summary>v with the "x", "y", "z" keys put in.</summary>
	private Vector3 Axes(Vector3 v)
	{
		if (args.ContainsKey("x")) v.x = Number(args["x"]);
		if (args.ContainsKey("y")) v.y = Number(args["y"]);
		if (args.ContainsKey("z")) v.z = Number(args["z"]);
		return v;
	}

	/// <summary>The shortest signed turn in degrees from a to b.</summary>
	private static float Turn(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	private static float Number(object o)
	{
		return Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture);
	}

	private static T Parse<T>(object o, T fallback) where T : struct
	{
		if (o is T) return (T)o;
		T value;
		return o != null && Enum.TryParse(o.ToString(), true, out value) ? value : fallback;
	}

	private static int Group(Kind k)
	{
		if (k == Kind.Punch) return (int)Kind.Scale;
		return k == Kind.AudioFrom ? (int)Kind.AudioTo : (int)k;
	}

	private static float Ease(EaseType type, float p)
	{
		switch (type)
		{
		case EaseType.easeInQuad: return p * p;
		case EaseType.easeOutQuad: return 1f - (1f - p) * (1f - p);
		case EaseType.easeInSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
		case EaseType.easeOutSine: return (float)Math.Sin(p * Math.PI / 2);
		case EaseType.easeInOutSine: return (1f - (float)Math.Cos(p * Math.PI)) / 2f;
		case EaseType.easeOutCubic: return 1f - (1f - p) * (1f - p) * (1f - p);
		case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - (float)Math.Pow(2f - 2f * p, 3) / 2f;
		case EaseType.easeInOutCirc: return p < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * p * p)) / 2f : (1f + (float)Math.Sqrt(1f - (2f - 2f * p) * (2f - 2f * p))) / 2f;
		case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
		case EaseType.easeInBack: return p * p * (2.70158f * p - 1.70158f);
		default: return p;
		}
	}

	#endregion
}
