// Stand-in for the engine (UnityEngine): Random, one generator with a seed the host may set.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rng = new System.Random(0);
		static int s_seed;

		public static int seed { get { return s_seed; } set { InitState(value); } }

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_rng = new System.Random(seed);
		}

		public static float value { get { return (float)s_rng.NextDouble(); } }

		public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }

		// The maximum is exclusive; an empty range gives the minimum.
		public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }

		static float Signed() { return (float)s_rng.NextDouble() * 2f - 1f; }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Signed(), Signed(), Signed()); while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Signed(), Signed()); while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}
	}
}
