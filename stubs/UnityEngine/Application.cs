// Stand-in for the engine (UnityEngine): Application. This player runs on Linux, has no internet
// unless the host says so, reads its data from the copied Assets folder and keeps its saves in a
// folder the host chooses.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		internal static string s_dataPath, s_persistentDataPath, s_loadedLevelName;
		internal static int s_loadedLevel;
		internal static NetworkReachability s_reachability;

		static Application() { Host.Touch(); }

		internal static void Reset(string dataPath, string persistentDataPath)
		{
			s_dataPath = Path.GetFullPath(dataPath).TrimEnd('/');
			s_persistentDataPath = Path.GetFullPath(persistentDataPath).TrimEnd('/');
			s_loadedLevel = -1;
			s_loadedLevelName = "";
			s_reachability = NetworkReachability.NotReachable;
		}

		/// <summary>
		/// These values are fixed here (a Linux player, not the editor, English), while Unity
		/// reports the platform it runs on and the system's language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return s_reachability; } }

		public static string dataPath { get { return s_dataPath; } }
		public static string streamingAssetsPath { get { return s_dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath { get { return s_persistentDataPath; } }
		/// <summary>
		/// The cache sits under persistentDataPath here, while Unity keeps its temporary cache in a
		/// separate folder.
		/// </summary>
		public static string temporaryCachePath
		{
			get
			{
				string path = s_persistentDataPath + "/Cache";
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static bool isLoadingLevel { get { return Host.Loading; } }

		public static void LoadLevel(string name) { Host.RequestLoad(name, false); }
		public static void LoadLevel(int index) { LoadByIndex(index, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Host.RequestLoad(levelName, true); }
		public static AsyncOperation LoadLevelAsync(int index) { return LoadByIndex(index, true); }

		static AsyncOperation LoadByIndex(int index, bool async)
		{
			string name = Host.SceneName(index);
			if (name != null) return Host.RequestLoad(name, async);
			Debug.LogError("Level " + index + " couldn't be loaded because it is not known to the host.");
			return null;
		}

		public static void Quit() { Host.QuitRequested = true; }
		/// <summary>
		/// OpenURL only logs here, while Unity opens the address in the system's browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
