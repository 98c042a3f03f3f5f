// Stand-in for the engine (UnityEngine): audio. Nothing is heard; a source plays its clip for the
// clip's length (a placeholder clip has length 0 and ends at once), advanced by the frame time.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public class AudioClip : Object
	{
		int m_Samples;
		int m_Channels = 1;
		int m_Frequency = 44100;

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public int priority = 128;
		public float spatialBlend;
		public float panStereo;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;
		public AudioRolloffMode rolloffMode;
		public bool ignoreListenerVolume;

		bool m_Playing;
		bool m_Paused;
		float m_Delay;
		float m_Time;
		float m_OneShotLeft;

		float Length { get { return clip != null ? clip.length : 0f; } }

		public bool isPlaying
		{
			get { return (!m_Paused && m_Playing && (m_Delay > 0f || (clip != null && (loop || m_Time < Length)))) || m_OneShotLeft > 0f; }
		}

		public float time { get { return m_Time; } set { m_Time = Math.Max(0f, value); } }

		public void Play() { PlayDelayed(0f); }
		public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_Paused = false;
			m_Delay = Math.Max(0f, delay);
			m_Time = 0f;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShotLeft = Math.Max(m_OneShotLeft, clip.length); }

		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShotLeft = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void UnPause() { m_Paused = false; }

		internal override void EngineTick()
		{
			float dt = Time.deltaTime;
			m_OneShotLeft = Math.Max(0f, m_OneShotLeft - dt);
			if (!m_Playing || m_Paused) return;
			if (m_Delay > 0f)
			{
				m_Delay -= dt;
				if (m_Delay > 0f) return;
				dt = -m_Delay;
				m_Delay = 0f;
			}
			// A negative pitch advances time as a positive one does here, while in Unity a
			// negative pitch plays the clip backwards.
			m_Time += dt * Math.Abs(pitch);
			float len = Length;
			if (loop && len > 0f) m_Time %= len;
			else if (!loop && m_Time >= len) { m_Playing = false; m_Time = 0f; }
		}
	}
}
