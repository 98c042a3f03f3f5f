// Stand-in for the engine (UnityEngine): meshes and mesh filters. A mesh holds its arrays (getters
// return copies, as in the engine) and keeps its bounds up to date when vertices or triangles are set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		Vector4[] m_Tangents = new Vector4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		// The mesh filter this mesh was copied for by MeshFilter.mesh.
		internal MeshFilter instanceOwner;
		// Grows on every change of the vertices or triangles (mesh colliders rebuild on it).
		internal int version;

		public Bounds bounds { get; set; }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); version++; RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = Copy(value); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
		public int vertexCount { get { return m_Vertices.Length; } }

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				List<int[]> subs = new List<int[]>(m_SubMeshes);
				while (subs.Count < value) subs.Add(new int[0]);
				if (value >= 1 && subs.Count > value) subs.RemoveRange(value, subs.Count - value);
				m_SubMeshes = subs;
				version++;
			}
		}

		// All submeshes' triangles in one list.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_SubMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				m_SubMeshes = new List<int[]> { Copy(value) };
				version++;
				RecalculateBounds();
			}
		}

		public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
			m_SubMeshes = new List<int[]>(m_SubMeshes);
			m_SubMeshes[submesh] = Copy(triangles);
			version++;
			RecalculateBounds();
		}

		public int[] GetIndices(int submesh) { return GetTriangles(submesh); }

		public void Clear() { Clear(true); }

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Tangents = new Vector4[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			version++;
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			bounds = b;
		}

		// Area-weighted face normals summed per vertex (front faces wind clockwise seen from the front).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
				n[t[i]] += f;
				n[t[i + 1]] += f;
				n[t[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void RecalculateTangents() { }
		public void MarkDynamic() { }
		public void Optimize() { }
		public void UploadMeshData(bool markNoLongerReadable) { }

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

		// Appends each instance's submesh (transformed by its matrix when useMatrices), into one
		// submesh or one submesh per instance.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh m = ci.mesh;
				int offset = verts.Count;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				foreach (Vector3 v in m.m_Vertices) verts.Add(mat.MultiplyPoint3x4(v));
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					norms.Add(i < m.m_Normals.Length ? mat.MultiplyVector(m.m_Normals[i]).normalized : Vector3.zero);
					uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
				}
				int[] src = ci.subMeshIndex < m.m_SubMeshes.Count ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
				int[] tris = new int[src.Length];
				for (int i = 0; i < src.Length; i++) tris[i] = src[i] + offset;
				if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
			}
			m_Vertices = verts.ToArray();
			m_Normals = norms.ToArray();
			m_UV = uvs.ToArray();
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Tangents = new Vector4[0];
			m_SubMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
			version++;
			RecalculateBounds();
		}

		internal Mesh Copy()
		{
			// The arrays and the submesh list are replaced, never changed in place, so copies may share them.
			return new Mesh { m_Vertices = m_Vertices, m_Normals = m_Normals, m_UV = m_UV, m_UV2 = m_UV2, m_Colors = m_Colors,
				m_Tangents = m_Tangents, m_SubMeshes = m_SubMeshes, bounds = bounds };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// This filter's own copy of the shared mesh, made on first use (" Instance" is added to the name).
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.instanceOwner == this) return sharedMesh;
				Mesh copy = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
				copy.name = (sharedMesh != null ? sharedMesh.name : "") + " Instance";
				copy.instanceOwner = this;
				sharedMesh = copy;
				return copy;
			}
			set { sharedMesh = value; }
		}
	}
}
