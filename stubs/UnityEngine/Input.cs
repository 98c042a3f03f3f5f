// Stand-in for the engine (UnityEngine): Input, as the host sets it. A button or key reads "Down"
// (or "Up") during the first frame after the host changed it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Menu = 319
	}

	public static class Input
	{
		internal static Vector3 s_mouse;
		internal static float s_scroll;
		internal static Touch[] s_touches = new Touch[0];
		// Held now; changed since the last frame began; changed at the start of this frame.
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_pendingDown = new HashSet<KeyCode>(), s_pendingUp = new HashSet<KeyCode>(),
			s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		internal static void Reset()
		{
			s_mouse = Vector3.zero;
			s_scroll = 0f;
			s_touches = new Touch[0];
			s_held.Clear(); s_pendingDown.Clear(); s_pendingUp.Clear(); s_down.Clear(); s_up.Clear();
		}

		internal static void SetButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down ? !s_held.Add(key) : !s_held.Remove(key)) return;
			(down ? s_pendingDown : s_pendingUp).Add(key);
		}

		internal static void BeginFrame()
		{
			s_down.Clear(); s_down.UnionWith(s_pendingDown); s_pendingDown.Clear();
			s_up.Clear(); s_up.UnionWith(s_pendingUp); s_pendingUp.Clear();
		}

		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		public static bool anyKey { get { return s_held.Count > 0; } }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }

		// "escape", "a", "left shift", "1"...
		static KeyCode Key(string name)
		{
			string n = name.Replace(" ", "");
			KeyCode key;
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (Enum.TryParse(n, true, out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		/// <summary>
		/// Every axis except "Mouse ScrollWheel" reads 0 in this stub, unlike Unity, which reads
		/// the axes defined in the project's input settings and throws for an axis that is not
		/// defined.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? s_scroll : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
	}
}
