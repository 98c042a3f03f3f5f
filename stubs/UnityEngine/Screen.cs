// Stand-in for the engine (UnityEngine): Screen, whose size and dpi the host sets.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_width = 1024, s_height = 768;
		internal static float s_dpi = 96f;

		internal static void Reset()
		{
			s_width = 1024;
			s_height = 768;
			s_dpi = 96f;
		}

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static float dpi { get { return s_dpi; } }
	}
}
