// Stand-in for the engine (UnityEngine): MonoBehaviour, the base of scripts. The engine finds the
// lifecycle methods (Awake, Start, Update, ...) by name, private ones too, and calls them from the
// frame loop in Host; it also runs coroutines and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal const int AWAKE = 0, ON_ENABLE = 1, START = 2, UPDATE = 3, LATE_UPDATE = 4, FIXED_UPDATE = 5, ON_DISABLE = 6,
			ON_DESTROY = 7, LEVEL_LOADED = 8, ON_GUI = 9, APP_FOCUS = 10, APP_PAUSE = 11, APP_QUIT = 12;
		static readonly string[] s_names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDisable",
			"OnDestroy", "OnLevelWasLoaded", "OnGUI", "OnApplicationFocus", "OnApplicationPause", "OnApplicationQuit" };
		static readonly Dictionary<Type, MethodInfo[]> s_lifecycle = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		const BindingFlags ALL = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal bool m_awoken, m_started, m_onEnabled;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		#region Lifecycle
		// The methods of a script class with one of the lifecycle names, the most derived first.
		static MethodInfo[] Lifecycle(Type type)
		{
			MethodInfo[] found;
			if (s_lifecycle.TryGetValue(type, out found)) return found;
			found = new MethodInfo[s_names.Length];
			for (int i = 0; i < s_names.Length; i++)
				foreach (MethodInfo mi in Methods(type, s_names[i]))
				{
					int n = mi.GetParameters().Length;
					if (n == 0 || (n == 1 && (i == LEVEL_LOADED || i == APP_FOCUS || i == APP_PAUSE))) { found[i] = mi; break; }
				}
			s_lifecycle[type] = found;
			return found;
		}

		internal static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(ALL))
					if (mi.Name == name && !mi.IsGenericMethodDefinition) list.Add(mi);
			return byName[name] = list.ToArray();
		}

		internal bool Has(int message) { return Lifecycle(GetType())[message] != null; }

		internal object Call(int message, object arg = null)
		{
			MethodInfo mi = Lifecycle(GetType())[message];
			if (mi == null) return null;
			return Run(mi, this, mi.GetParameters().Length == 1 ? new object[] { arg } : null);
		}

		// Runs a method found by name; an exception is logged and the engine goes on.
		internal static object Run(MethodInfo mi, object target, object[] args)
		{
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// A method to receive a message: one taking the value if there is one that accepts it, else
		// one without parameters (a one-parameter method also takes a message sent without value).
		internal static MethodInfo FindMessage(Type type, string name, object value, out object[] args)
		{
			MethodInfo none = null;
			foreach (MethodInfo mi in Methods(type, name))
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 0) { if (none == null) none = mi; continue; }
				if (ps.Length != 1) continue;
				object arg;
				if (TryConvert(value, ps[0].ParameterType, out arg)) { args = new object[] { arg }; return mi; }
			}
			args = null;
			return none;
		}

		internal static bool TryConvert(object value, Type type, out object result)
		{
			result = value;
			if (value == null)
			{
				if (type.IsValueType) result = Activator.CreateInstance(type);
				return true;
			}
			if (type.IsInstanceOfType(value)) return true;
			if (type.IsArray && value is Array)
			{
				Array from = (Array)value;
				Type e = type.GetElementType();
				Array to = Array.CreateInstance(e, from.Length);
				for (int i = 0; i < from.Length; i++)
				{
					object item = from.GetValue(i);
					if (item != null && !e.IsInstanceOfType(item)) return false;
					to.SetValue(item, i);
				}
				result = to;
				return true;
			}
			if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
			{
				try { result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type); return true; }
				catch (Exception) { }
			}
			return false;
		}

		// The object became active in the hierarchy: Awake the first time, then OnEnable if enabled.
		internal void Activate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				Call(AWAKE);
			}
			if (m_enabled && !m_onEnabled && !m_destroyed && m_gameObject.m_activeState)
			{
				m_onEnabled = true;
				Call(ON_ENABLE);
			}
		}

		// The object became inactive or is destroyed: OnDisable if enabled, and its coroutines stop.
		internal void Deactivate()
		{
			if (m_onEnabled)
			{
				m_onEnabled = false;
				Call(ON_DISABLE);
			}
			Coroutines.StopAll(this);
		}

		internal override void EnabledChanged()
		{
			if (!m_awoken || m_destroyed || !m_gameObject.m_activeState) return;
			if (m_enabled && !m_onEnabled)
			{
				m_onEnabled = true;
				Call(ON_ENABLE);
			}
			else if (!m_enabled && m_onEnabled)
			{
				m_onEnabled = false;
				Call(ON_DISABLE);
			}
		}

		internal void DoStart()
		{
			m_started = true;
			IEnumerator routine = Call(START) as IEnumerator;
			if (routine != null) StartCoroutine(routine);
		}
		#endregion

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object[] args;
			MethodInfo mi = FindMessage(GetType(), methodName, value, out args);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Run(mi, this, args) as IEnumerator;
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_method == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }
		#endregion

		#region Invoke
		internal sealed class Pending
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double time;
			internal float rate;
		}
		internal static readonly List<Pending> s_invokes = new List<Pending>();

		public void Invoke(string methodName, float time) { s_invokes.Add(new Pending { owner = this, method = methodName, time = Time.s_time + time, rate = -1f }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			s_invokes.Add(new Pending { owner = this, method = methodName, time = Time.s_time + time, rate = repeatRate });
		}
		public void CancelInvoke() { s_invokes.RemoveAll(p => ReferenceEquals(p.owner, this)); }
		public void CancelInvoke(string methodName) { s_invokes.RemoveAll(p => ReferenceEquals(p.owner, this) && p.method == methodName); }
		public bool IsInvoking() { return s_invokes.Exists(p => ReferenceEquals(p.owner, this)); }
		public bool IsInvoking(string methodName) { return s_invokes.Exists(p => ReferenceEquals(p.owner, this) && p.method == methodName); }

		// Once a frame: every due invoke runs (a repeating one is rescheduled by its rate).
		internal static void RunInvokes()
		{
			foreach (Pending p in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(p)) continue;
				if (!Alive(p.owner)) { s_invokes.Remove(p); continue; }
				if (Time.s_time + Time.EPSILON < p.time) continue;
				// A rate of zero or below makes this stub run the call once and drop it. Unity's
				// InvokeRepeating throws for a repeat rate that is not above a small positive
				// minimum.
				if (p.rate > 0f) p.time += p.rate;
				else s_invokes.Remove(p);
				MethodInfo mi = null;
				foreach (MethodInfo m in Methods(p.owner.GetType(), p.method))
					if (m.GetParameters().Length == 0) { mi = m; break; }
				if (mi == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
				else Run(mi, p.owner, null);
			}
		}
		#endregion
	}
}
