// Stand-in for the engine (UnityEngine): Time. The host advances it by a fixed step each frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const double EPSILON = 1e-6;
		internal static double s_time, s_levelLoad, s_unscaled;
		internal static float s_delta;
		internal static int s_frame;
		static float s_timeScale = 1f;

		internal static void Reset()
		{
			s_time = s_levelLoad = s_unscaled = 0;
			s_delta = 0f;
			s_frame = 0;
			s_timeScale = 1f;
		}

		internal static void Advance(float step)
		{
			s_frame++;
			s_delta = step * s_timeScale;
			s_time += s_delta;
			s_unscaled += step;
		}

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_delta; } }
		public static float fixedTime { get { return (float)s_time; } }
		public static float fixedDeltaTime { get { return Host.TimeStep; } }
		public static float unscaledTime { get { return (float)s_unscaled; } }
		public static float unscaledDeltaTime { get { return s_frame == 0 ? 0f : Host.TimeStep; } }
		/// <summary>
		/// Unity reads the real clock here, but this stub gives the unscaled time the host has
		/// stepped, so it only changes from frame to frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoad); } }
		public static int frameCount { get { return s_frame; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
	}
}
