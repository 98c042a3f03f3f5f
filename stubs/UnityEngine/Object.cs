// Stand-in for the engine (UnityEngine): the base of every engine object, with the engine's null
// semantics for destroyed objects, Instantiate (a field copy of a whole hierarchy), Destroy and the
// object look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextId;
		internal string m_name = "";
		internal bool m_destroyed;
		internal int m_id = ++s_nextId;

		public HideFlags hideFlags { get; set; }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		#region Instantiate
		public static Object Instantiate(Object original) { return Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null)
			{
				// An asset (Material, Mesh, TextAsset...) is copied member by member.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_id = ++s_nextId;
				copy.m_name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			clone.m_name = source.name + "(Clone)";
			Transform t = clone.transform, s = source.transform;
			if (hasPose)
			{
				t.SetParent(parent, false);
				t.position = position;
				t.rotation = rotation;
			}
			else if (parent != null)
			{
				t.SetParent(parent, false);
				if (worldStays) { t.position = s.position; t.rotation = s.rotation; }
			}
			else
			{
				t.m_localPosition = s.position;
				t.m_localRotation = s.rotation;
			}
			Host.EnterScene(clone);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(source.m_name, false);
			g.m_tag = source.m_tag;
			g.m_layer = source.m_layer;
			g.m_activeSelf = source.m_activeSelf;
			map[source] = g;
			map[source.transform] = g.transform;
			Transform st = source.transform, gt = g.transform;
			gt.m_localPosition = st.m_localPosition;
			gt.m_localRotation = st.m_localRotation;
			gt.m_localScale = st.m_localScale;
			if (parent != null)
			{
				gt.m_parent = parent.transform;
				parent.transform.m_children.Add(gt);
			}
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = g;
				g.m_components.Add(n);
				if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = n;
			}
			foreach (Transform child in st.m_children)
				if (!child.m_destroyed) CopyTree(child.gameObject, g, map);
			return g;
		}

		// Engine components (this assembly) copy every instance field but [NonSerialized] ones; game
		// components copy what the engine serializes: public or [SerializeField] fields of
		// serializable types. Other fields keep the value the new instance was constructed with.
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType, 0))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, engine, depth));
				}
			}
		}

		static bool IsUserClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth > 0) return IsUserClass(t);
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], 1);
			return IsUserClass(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, engine, depth), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) n.Add(CopyValue(item, map, engine, depth));
				return n;
			}
			// A null field of a serializable class stays null in the copy, and an instance of a
			// subclass keeps its runtime type; Unity's serializer, for fields without
			// SerializeReference, gives a new default instance for null and copies by the field's
			// declared type.
			if (!engine && depth < 8 && IsUserClass(t))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, t, map, depth + 1);
				return n;
			}
			return v;
		}
		#endregion

		#region Destroy
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!Alive(obj)) return;
			Host.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { DestroyNow(obj, true); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (Alive(go)) go.transform.root.gameObject.m_dontDestroy = true;
		}

		internal static void DestroyNow(Object obj, bool compact)
		{
			if (!Alive(obj)) return;
			if (obj is GameObject)
			{
				DestroyTree((GameObject)obj);
				if (compact) Host.Compact();
				return;
			}
			Component c = obj as Component;
			if (c == null) { obj.m_destroyed = true; return; }
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the game object instead.");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.Deactivate();
				if (mb.m_awoken) mb.Call(MonoBehaviour.ON_DESTROY);
			}
			if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
			if (compact) Host.Compact();
		}

		static void DestroyTree(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				if (!g.m_activeState) continue;
				g.m_activeState = false;
				foreach (Component c in g.m_components.ToArray())
					if (c is MonoBehaviour) ((MonoBehaviour)c).Deactivate();
			}
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_awoken && !mb.m_destroyed) mb.Call(MonoBehaviour.ON_DESTROY);
				}
			Transform t = go.transform;
			if (t.m_parent != null) t.m_parent.m_children.Remove(t);
			t.m_parent = null;
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components) c.m_destroyed = true;
				g.m_destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.m_children) Collect(child.gameObject, all);
		}
		#endregion

		#region Look-ups
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		// Live objects of the scene on active game objects (components may be disabled), as the engine.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		#endregion
	}
}
