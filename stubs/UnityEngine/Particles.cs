// Stand-in for the engine (UnityEngine): particle system. Nothing is simulated or drawn; it holds
// the particles it is given or emits, and whether it plays.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public Vector3 angularVelocity3D;
			public float angularVelocity;
			public float rotation;
			public float startLifetime;
			public float lifetime;
			public float size;
			public Color32 color;
			public uint randomSeed;

			public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
			public float startSize { get { return size; } set { size = value; } }
			public Color32 startColor { get { return color; } set { color = value; } }
		}

		Particle[] m_Particles = new Particle[0];
		bool m_Playing = true;
		bool m_Paused;

		public int maxParticles = 1000;
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float startDelay;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float playbackSpeed = 1f;
		public float time;

		public int particleCount { get { return m_Particles.Length; } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }

		public void Play() { Play(true); }
		/// <summary>
		/// Here and in Stop, Pause and Clear, withChildren is ignored, whereas Unity applies the
		/// call to child particle systems as well when it is true.
		/// </summary>
		public void Play(bool withChildren) { m_Playing = true; m_Paused = false; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { m_Paused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { m_Particles = new Particle[0]; }
		public bool IsAlive() { return m_Playing || m_Particles.Length > 0; }
		/// <summary>
		/// This stub only adds t to time, while Unity's Simulate also moves, ages and emits
		/// particles.
		/// </summary>
		public void Simulate(float t) { time += t; }

		// Adds count particles at the system's position with the start values.
		public void Emit(int count)
		{
			int n = Math.Max(0, Math.Min(count, maxParticles - m_Particles.Length));
			Particle[] all = new Particle[m_Particles.Length + n];
			m_Particles.CopyTo(all, 0);
			// In this stub new particles keep a zero velocity and startSpeed goes unused, whereas
			// Unity gives emitted particles a speed from startSpeed.
			for (int i = m_Particles.Length; i < all.Length; i++)
				all[i] = new Particle { position = transform.position, startLifetime = startLifetime, lifetime = startLifetime, size = startSize, color = startColor };
			m_Particles = all;
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if (m_Particles.Length >= maxParticles) return;
			Particle[] all = new Particle[m_Particles.Length + 1];
			m_Particles.CopyTo(all, 0);
			all[all.Length - 1] = new Particle { position = position, velocity = velocity, size = size, startLifetime = lifetime, lifetime = lifetime, color = color };
			m_Particles = all;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			int n = Math.Max(0, Math.Min(Math.Min(size, particles != null ? particles.Length : 0), maxParticles));
			Particle[] copy = new Particle[n];
			if (n > 0) Array.Copy(particles, copy, n);
			m_Particles = copy;
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_Particles.Length);
			Array.Copy(m_Particles, particles, n);
			return n;
		}
	}
}
