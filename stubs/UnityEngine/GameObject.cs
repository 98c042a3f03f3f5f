// Stand-in for the engine (UnityEngine): GameObject, its components, activation, the scene look-ups
// and messages sent by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal readonly Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_activeState;		// active in hierarchy as the lifecycle last saw it
		internal bool m_inScene;			// false for prefabs loaded from Resources and bundles
		internal bool m_dontDestroy;
		internal string m_tag = "Untagged";
		internal int m_layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool inScene)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (inScene)
			{
				m_inScene = true;
				m_activeState = true;
				Host.objects.Add(this);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted and later compared as plain text. In Unity, setting a tag that is
		/// not defined in the tag manager throws a UnityException.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		#region Activation
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			Host.RefreshActivation(this);
		}
		#endregion

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type t = FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("Can't add component because class '" + className + "' doesn't exist!");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			// The component is created and attached as is. No RequireComponent types are added and
			// DisallowMultipleComponent is not checked, though Unity's AddComponent does both.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (m_inScene)
			{
				if (c is Behaviour) Host.behaviours.Add((Behaviour)c);
				if (m_activeState && c is MonoBehaviour) ((MonoBehaviour)c).Activate();
			}
			return c;
		}

		static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();

		// A component class by simple or full name, in any loaded assembly.
		internal static Type FindComponentType(string name)
		{
			Type found;
			if (s_typeCache.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == name) { found = t; break; }
					if (t.Name == name && found == null) found = t;
				}
				if (found != null && found.FullName == name) break;
			}
			if (found != null) s_typeCache[name] = found;
			return found;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, false, false, list);
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(this, false, false, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}
		public Component GetComponentInChildren(Type type)
		{
			Component[] found = GetComponentsInChildren(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, true, list);
			return list.ToArray();
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, true, list);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			T[] found = GetComponentsInParent<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.activeInHierarchy)
					Collect(t.m_gameObject, true, false, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, bool children, List<T> list)
		{
			if (!includeInactive && children && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			if (children)
				foreach (Transform t in go.m_transform.m_children) Collect(t.m_gameObject, includeInactive, true, list);
		}

		static void Collect(GameObject go, Type type, bool includeInactive, bool children, List<Component> list)
		{
			if (!includeInactive && children && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			if (children)
				foreach (Transform t in go.m_transform.m_children) Collect(t.m_gameObject, type, includeInactive, true, list);
		}

		// The engine's Unity-4 shortcuts.
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		#endregion

		#region Scene look-ups
		// An active object by name; a name with '/' is a path of names from a root ("/a/b") or any object ("a/b").
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.TrimStart('/').Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject go in Host.objects)
			{
				if (go.m_destroyed || go.m_name != parts[0] || !go.activeInHierarchy) continue;
				if (fromRoot && go.m_transform.m_parent != null) continue;
				Transform t = go.m_transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
				if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Host.objects)
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<GameObject> all = new List<GameObject>();
			AddTree(this, all);
			bool received = false;
			foreach (GameObject go in all) received |= go.Deliver(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent) received |= t.m_gameObject.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		static void AddTree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.m_transform.m_children) AddTree(t.m_gameObject, all);
		}

		// Calls the method on every script of an active object, private methods too; a method that
		// returns IEnumerator runs as a coroutine of its script.
		bool Deliver(string methodName, object value)
		{
			if (m_destroyed || !activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				object[] args;
				MethodInfo mi = MonoBehaviour.FindMessage(mb.GetType(), methodName, value, out args);
				if (mi == null) continue;
				received = true;
				IEnumerator routine = MonoBehaviour.Run(mi, mb, args) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			return received;
		}
		#endregion
	}
}
