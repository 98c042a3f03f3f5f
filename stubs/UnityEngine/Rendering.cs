// Stand-in for the engine (UnityEngine): renderers, materials, shaders, lights, projectors, LOD
// groups. Nothing is drawn; they hold what they are given. Renderer.material gives the renderer
// its own copy of the shared material on first use, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly List<string> s_Properties = new List<string>();

		/// <summary>
		/// Always 2000 in this stub, whatever the shader, unlike Unity, which gives the render
		/// queue that the shader itself declares.
		/// </summary>
		public int renderQueue { get { return 2000; } }
		/// <summary>
		/// Always true in this stub, unlike Unity, which reports whether the shader can run on the
		/// current graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int maximumLOD { get; set; }

		/// <summary>
		/// Gives a new shader for any name in this stub, unlike Unity, which returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		public static int PropertyToID(string name)
		{
			int i = s_Properties.IndexOf(name);
			if (i < 0) { s_Properties.Add(name); i = s_Properties.Count - 1; }
			return i;
		}

		internal static string IDToProperty(int id) { return id >= 0 && id < s_Properties.Count ? s_Properties[id] : "#" + id; }
	}

	public class Material : Object
	{
		// Property values; copied before the first change in a copy made by Instantiate (which gets a new id).
		Dictionary<string, object> m_Values = new Dictionary<string, object>();
		int m_ValuesOf;
		int m_RenderQueue = -1;

		// The renderer this material was copied for by Renderer.material.
		internal Renderer instanceOwner;

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; m_RenderQueue = source.m_RenderQueue; }

		public Shader shader { get; set; }

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		T Get<T>(string key, T fallback) { object v; return m_Values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

		void Put(string key, object value)
		{
			if (m_ValuesOf != GetInstanceID()) { m_Values = new Dictionary<string, object>(m_Values); m_ValuesOf = GetInstanceID(); }
			m_Values[key] = value;
		}

		/// <summary>
		/// True in this stub for any property set on this material, plus _Color and _MainTex,
		/// unlike Unity, which checks the shader's declared properties.
		/// </summary>
		public bool HasProperty(string name) { return m_Values.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public bool HasProperty(int nameID) { return HasProperty(Shader.IDToProperty(nameID)); }

		public void SetColor(string name, Color value) { Put(name, value); }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IDToProperty(nameID), value); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public Color GetColor(int nameID) { return GetColor(Shader.IDToProperty(nameID)); }
		public void SetTexture(string name, Texture value) { Put(name, value); }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToProperty(nameID), value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToProperty(nameID)); }
		public void SetFloat(string name, float value) { Put(name, value); }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToProperty(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IDToProperty(nameID)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 value) { Put(name, value); }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTextureScale(string name, Vector2 value) { Put(name + "_ST.scale", value); }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
		public void SetTextureOffset(string name, Vector2 value) { Put(name + "_ST.offset", value); }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			foreach (KeyValuePair<string, object> kv in mat.m_Values)
				Put(kv.Key, kv.Value);
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool castShadows = true;
		public bool receiveShadows = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int lightmapIndex = -1;

		/// <summary>
		/// True in this stub whenever the renderer is enabled and its object is active, unlike
		/// Unity, which needs some camera to actually see it.
		/// </summary>
		public bool isVisible { get { return this != null && m_Enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				else m_Materials = (Material[])m_Materials.Clone();
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// This renderer's own copy of its first material, made on first use (" (Instance)" is added to the name).
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m != null && m.instanceOwner == this) return m;
				Material copy = Instance(m);
				sharedMaterial = copy;
				return copy;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] ms = (Material[])m_Materials.Clone();
				for (int i = 0; i < ms.Length; i++)
					if (ms[i] == null || ms[i].instanceOwner != this) ms[i] = Instance(ms[i]);
				m_Materials = ms;
				return (Material[])ms.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Instance(Material source)
		{
			Material copy = source != null ? new Material(source) : new Material { name = "Default-Material" };
			copy.name += " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}

		internal virtual Mesh BoundsMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }

		// The mesh's bounds (or a unit box) around the transform, in world space.
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				return Bounds.Transform(mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one), transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public bool updateWhenOffscreen;

		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public LightShadows shadows;
		public float shadowStrength = 1f;
		public int cullingMask = -1;
	}

	public class Projector : Behaviour
	{
		public float nearClipPlane = 0.1f;
		public float farClipPlane = 100f;
		public float fieldOfView = 60f;
		public float aspectRatio = 1f;
		public bool orthographic;
		public float orthographicSize = 10f;
		public int ignoreLayers;
		public Material material;

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthoGraphicSize { get { return orthographicSize; } set { orthographicSize = value; } }
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		LOD[] m_LODs = new LOD[0];
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Vector3 localReferencePoint;
		public float size = 1f;
		public int lodCount { get { return m_LODs.Length; } }

		public LOD[] GetLODs() { return (LOD[])m_LODs.Clone(); }
		public void SetLODs(LOD[] lods) { m_LODs = lods != null ? (LOD[])lods.Clone() : new LOD[0]; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which forces the group to show the given level
		/// until it is called with a negative index.
		/// </summary>
		public void ForceLOD(int index) { }

		// Fits the reference point and size to the renderers of all levels.
		public void RecalculateBounds()
		{
			bool any = false;
			Bounds b = new Bounds();
			foreach (LOD lod in m_LODs)
				foreach (Renderer r in lod.renderers ?? new Renderer[0])
				{
					if (r == null) continue;
					if (any) b.Encapsulate(r.bounds); else { b = r.bounds; any = true; }
				}
			if (!any) return;
			localReferencePoint = transform.InverseTransformPoint(b.center);
			size = Math.Max(b.size.x, Math.Max(b.size.y, b.size.z));
		}
	}
}
