// Stand-in for the engine (UnityEngine): the host side of the engine. A host program or a test resets
// the engine, registers what each scene holds, sets the input and steps the frame loop with a fixed
// time step, so time and every wait are deterministic. Engines have no such class; the game never
// calls it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		public const float DefaultTimeStep = 1f / 30f;
		public static float TimeStep = DefaultTimeStep;
		public static readonly List<string> Log = new List<string>();
		public static event Action<string> OnLog;
		public static bool EchoLog;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static bool s_endOfFrame;
		static readonly Dictionary<string, Action<GameObject>> s_builders = new Dictionary<string, Action<GameObject>>();
		static readonly List<string> s_scenes = new List<string>();
		static string s_pendingScene;
		static AsyncOperation s_pendingOp;
		static bool s_quitSent;
		static string s_tempDir;		// the persistent folder Reset made, removed by the next Reset

		static Host() { Reset(); }
		internal static void Touch() { }

		#region Settings
		public static NetworkReachability InternetReachability { set { Application.s_reachability = value; } }
		public static int ScreenWidth { set { Screen.s_width = value; } }
		public static int ScreenHeight { set { Screen.s_height = value; } }
		public static float Dpi { set { Screen.s_dpi = value; } }
		public static int RandomSeed { set { Random.InitState(value); } }
		public static Vector3 MousePosition { get { return Input.s_mouse; } set { Input.s_mouse = value; } }
		public static float MouseScrollWheel { get { return Input.s_scroll; } set { Input.s_scroll = value; } }
		public static void SetMouseButton(int button, bool down) { Input.SetButton(button, down); }
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetTouches(params Touch[] touches) { Input.s_touches = touches ?? new Touch[0]; }

		// What Resources.Load returns for this path (before any file); a scene object given here
		// leaves the scene and becomes a prefab.
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go == null && asset is Component) go = ((Component)asset).gameObject;
			if (go != null && go.m_inScene) LeaveScene(go);
			resources[path] = asset;
		}

		// Sends OnApplicationFocus(focus) and OnApplicationPause(!focus) to every script.
		public static void SetFocus(bool focus)
		{
			Broadcast(MonoBehaviour.APP_FOCUS, focus);
			Broadcast(MonoBehaviour.APP_PAUSE, !focus);
		}
		#endregion

		public static void Reset(string assetsPath = null, string persistentDataPath = null)
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			resources.Clear();
			Coroutines.s_all.Clear();
			MonoBehaviour.s_invokes.Clear();
			s_builders.Clear();
			s_scenes.Clear();
			s_pendingScene = null;
			s_pendingOp = null;
			QuitRequested = false;
			s_quitSent = false;
			s_endOfFrame = false;
			TimeStep = DefaultTimeStep;
			Time.Reset();
			if (s_tempDir != null && persistentDataPath != s_tempDir)
			{
				if (Directory.Exists(s_tempDir)) Directory.Delete(s_tempDir, true);
				s_tempDir = null;
			}
			if (persistentDataPath == null)
				persistentDataPath = s_tempDir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistentDataPath);
			Application.Reset(assetsPath ?? Path.Combine(AppContext.BaseDirectory, "Assets"), persistentDataPath);
			PlayerPrefs.Reload();
			Resources.s_cache.Clear();
			Input.Reset();
			Screen.Reset();
			Random.InitState(0);
			lock (Log) Log.Clear();
			OnLog = null;
		}

		public static void RegisterScene(string sceneName, Action<GameObject> build)
		{
			s_builders[sceneName] = build;
			SceneIndex(sceneName);
		}

		#region Frame loop
		public static int Run(int maxFrames)
		{
			int n = 0;
			while (n < maxFrames && !QuitRequested)
			{
				Step();
				n++;
			}
			return n;
		}

		public static void Step()
		{
			// Every step advances time by exactly TimeStep, unlike Unity, where deltaTime follows
			// the real time each frame took.
			Time.Advance(TimeStep);
			Input.BeginFrame();
			// A requested load completes within the single next step, and an async one does so as
			// soon as allowSceneActivation is true, with no progress spread over frames as Unity
			// loads usually have.
			if (s_pendingScene != null && (s_pendingOp == null || s_pendingOp.allowSceneActivation)) CompleteLoad();
			RunStarts();
			// FixedUpdate and fixed-step coroutines run exactly once per step here, unlike Unity,
			// which runs them zero or more times per frame depending on how the fixed time step
			// compares with the frame time.
			Broadcast(MonoBehaviour.FIXED_UPDATE, null);
			Coroutines.Run(Coroutines.FIXED);
			Broadcast(MonoBehaviour.UPDATE, null);
			MonoBehaviour.RunInvokes();
			Coroutines.Run(Coroutines.FRAME);
			Broadcast(MonoBehaviour.LATE_UPDATE, null);
			foreach (Behaviour b in behaviours.ToArray())
			{
				if (b.m_destroyed || !b.m_enabled || !b.m_gameObject.m_activeState) continue;
				try { b.EngineTick(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			Broadcast(MonoBehaviour.ON_GUI, null);
			s_endOfFrame = true;
			Coroutines.Run(Coroutines.END_OF_FRAME);
			s_endOfFrame = false;
			RunDestroyQueue();
			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				Broadcast(MonoBehaviour.APP_QUIT, null);
			}
		}

		// Start, before its first Update, for every enabled script of an active object not started yet.
		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (Behaviour b in behaviours.ToArray())
				{
					MonoBehaviour mb = b as MonoBehaviour;
					if (mb == null || mb.m_started || !mb.m_awoken || !mb.m_enabled || mb.m_destroyed || !mb.m_gameObject.m_activeState) continue;
					any = true;
					mb.DoStart();
				}
				if (!any) break;
			}
		}

		// Calls a lifecycle method on every started, enabled script of an active object
		// (focus, pause, quit: on every script of an active object).
		static void Broadcast(int message, object arg)
		{
			bool always = message == MonoBehaviour.APP_FOCUS || message == MonoBehaviour.APP_PAUSE || message == MonoBehaviour.APP_QUIT;
			foreach (Behaviour b in behaviours.ToArray())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb == null || mb.m_destroyed || !mb.Has(message)) continue;
				if (!mb.m_gameObject.m_activeState || (!always && (!mb.m_started || !mb.m_enabled))) continue;
				mb.Call(message, arg);
			}
		}

		static void RunDestroyQueue()
		{
			if (destroyQueue.Count == 0) return;
			bool any = false;
			foreach (KeyValuePair<Object, double> entry in destroyQueue.ToArray())
			{
				if (entry.Value > Time.s_time + Time.EPSILON) continue;
				destroyQueue.Remove(entry);
				Object.DestroyNow(entry.Key, false);
				any = true;
			}
			if (any) Compact();
		}

		internal static void Compact()
		{
			objects.RemoveAll(g => g.m_destroyed);
			behaviours.RemoveAll(b => b.m_destroyed);
		}
		#endregion

		#region Scene objects
		// A new hierarchy (an Instantiate clone) joins the scene: scripts of active objects wake.
		internal static void EnterScene(GameObject go)
		{
			Register(go);
			RefreshActivation(go);
		}

		static void Register(GameObject go)
		{
			go.m_inScene = true;
			go.m_activeState = false;
			objects.Add(go);
			foreach (Component c in go.m_components)
				if (c is Behaviour) behaviours.Add((Behaviour)c);
			foreach (Transform t in go.m_transform.m_children) Register(t.m_gameObject);
		}

		static void LeaveScene(GameObject go)
		{
			if (go.m_transform.m_parent != null) go.m_transform.SetParent(null, true);
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				g.m_inScene = false;
				g.m_activeState = false;
				objects.Remove(g);
				foreach (Component c in g.m_components)
					if (c is Behaviour) behaviours.Remove((Behaviour)c);
			}
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.m_transform.m_children) Collect(t.m_gameObject, all);
		}

		// After SetActive or SetParent: scripts of objects that became active wake (Awake, OnEnable),
		// those of objects that became inactive get OnDisable and lose their coroutines.
		internal static void RefreshActivation(GameObject go)
		{
			if (!go.m_inScene || go.m_destroyed) return;
			bool now = go.activeInHierarchy;
			if (now != go.m_activeState)
			{
				go.m_activeState = now;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed) continue;
					if (now) mb.Activate();
					else mb.Deactivate();
				}
			}
			foreach (Transform t in go.m_transform.m_children.ToArray()) RefreshActivation(t.m_gameObject);
		}
		#endregion

		#region Scenes
		internal static int SceneIndex(string name)
		{
			int i = s_scenes.IndexOf(name);
			if (i >= 0) return i;
			s_scenes.Add(name);
			return s_scenes.Count - 1;
		}

		internal static string SceneName(int index) { return index >= 0 && index < s_scenes.Count ? s_scenes[index] : null; }

		internal static bool Loading { get { return s_pendingScene != null; } }

		// The load completes at the start of the next frame.
		internal static AsyncOperation RequestLoad(string name, bool async)
		{
			AsyncOperation op = new AsyncOperation { m_scene = true };
			s_pendingScene = name;
			s_pendingOp = async ? op : null;
			return op;
		}

		static void CompleteLoad()
		{
			string name = s_pendingScene;
			AsyncOperation op = s_pendingOp;
			s_pendingScene = null;
			s_pendingOp = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroy) Object.DestroyNow(go, false);
			Compact();
			int level = SceneIndex(name);
			Application.s_loadedLevel = level;
			Application.s_loadedLevelName = name;
			Time.s_levelLoad = Time.s_time;
			// Each loaded scene gets a new root object named after the scene, which the registered
			// builder fills; Unity creates no such object when it loads a scene.
			GameObject root = new GameObject(name);
			Action<GameObject> build;
			if (s_builders.TryGetValue(name, out build))
			{
				try { build(root); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (op != null) op.m_done = true;
			foreach (Behaviour b in behaviours.ToArray())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null && !mb.m_destroyed && mb.m_awoken && mb.m_gameObject.m_activeState) mb.Call(MonoBehaviour.LEVEL_LOADED, level);
			}
		}
		#endregion

		internal static void Write(string line)
		{
			lock (Log) Log.Add(line);
			Action<string> handler = OnLog;
			if (handler != null) handler(line);
			if (EchoLog) Console.WriteLine(line);
		}
	}
}
