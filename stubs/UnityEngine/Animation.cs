// Stand-in for the engine (UnityEngine): legacy animation and curves. Nothing is animated; a state
// plays its clip for the clip's length (a placeholder clip has length 0 and ends at once), advanced
// by the frame time; looping states play on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		/// <summary>
		/// Evaluate never reads preWrapMode or postWrapMode and holds the end values outside the
		/// keys, while in Unity Loop or PingPong repeat the curve there.
		/// </summary>
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		// Cubic Hermite between the keys around time; held flat outside the first and last key.
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}

	public class AnimationClip : Object
	{
		float m_Length;

		public float length { get { return m_Length; } }
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public bool legacy = true;

		// Records the curve's span as the clip's length; the curve itself animates nothing here.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0)
				m_Length = Math.Max(m_Length, curve[curve.length - 1].time);
		}

		public void ClearCurves() { m_Length = 0f; }
	}

	public class AnimationState
	{
		internal Animation owner;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Loop, ping-pong and clamp-forever states keep playing at their end.
		internal WrapMode Wrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (owner != null && owner.wrapMode != WrapMode.Default) return owner.wrapMode;
				return clip != null ? clip.wrapMode : WrapMode.Default;
			}
		}

		internal bool Playing
		{
			get
			{
				if (!enabled) return false;
				WrapMode w = Wrap;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || time < length;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;

		// Clips by state name, as set in the inspector or by AddClip; the lists are replaced, never
		// changed in place, so a copy made by Instantiate may share them.
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		List<string> m_Names = new List<string>();
		List<AnimationState> m_States;
		bool m_AutoPlayed;

		// One state per clip, owned by this component (a copy made by Instantiate builds its own).
		List<AnimationState> States
		{
			get
			{
				bool valid = m_States != null && m_States.Count == m_Clips.Count;
				for (int i = 0; valid && i < m_Clips.Count; i++)
					valid = m_States[i].owner == this && m_States[i].name == m_Names[i] && m_States[i].clip == m_Clips[i];
				if (!valid)
				{
					List<AnimationState> fresh = new List<AnimationState>();
					for (int i = 0; i < m_Clips.Count; i++)
					{
						AnimationState old = m_States == null ? null : m_States.Find(s => s.owner == this && s.name == m_Names[i] && s.clip == m_Clips[i]);
						fresh.Add(old ?? new AnimationState { owner = this, clip = m_Clips[i], name = m_Names[i], speed = 1f, weight = 1f });
					}
					m_States = fresh;
				}
				return m_States;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.Playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.Playing;
		}

		public AnimationClip GetClip(string name)
		{
			int i = m_Names.IndexOf(name);
			return i >= 0 ? m_Clips[i] : null;
		}

		public int GetClipCount() { return m_Clips.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_Clips = new List<AnimationClip>(m_Clips) { clip };
			m_Names = new List<string>(m_Names) { newName };
		}

		public void RemoveClip(string clipName)
		{
			int i = m_Names.IndexOf(clipName);
			if (i < 0) return;
			m_Clips = new List<AnimationClip>(m_Clips);
			m_Names = new List<string>(m_Names);
			m_Clips.RemoveAt(i);
			m_Names.RemoveAt(i);
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			if (GetClip(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		// Stops the others; a state already playing goes on without rewinding.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in States)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0f; }
			if (!state.Playing) { state.time = 0f; state.enabled = true; }
			return true;
		}

		/// <summary>
		/// CrossFade ignores fadeLength and switches at once through Play, while Unity fades the
		/// other states out and this one in over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		/// <summary>
		/// Blend sets the weight at once and ignores fadeLength, while Unity moves the weight
		/// toward targetWeight over fadeLength seconds.
		/// </summary>
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { AnimationState s = this[animation]; if (s != null) { s.enabled = true; s.weight = targetWeight; } }

		public void Stop()
		{
			foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.enabled = false; s.time = 0f; }
		}

		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		/// <summary>
		/// Sample does nothing here, while Unity applies the enabled states' current poses to the
		/// object.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		internal override void EngineTick()
		{
			if (!m_AutoPlayed)
			{
				m_AutoPlayed = true;
				if (playAutomatically && clip != null) Play();
			}
			foreach (AnimationState s in States)
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				WrapMode w = s.Wrap;
				if (w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever && s.time >= s.length)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}
	}
}
