using UnityEngine;

namespace view.components.island
{
    /// <summary>
    /// Knobs are not part of the mesh, as a result we can generate a mesh of all meshes and still get hits on models even with child objects.
    /// Warning: Only use rotations on children, transform in local space to the Island on child objects and never set scale unintentionally!
    /// </summary>
    public class IslandModel : MonoBehaviour
    {

        public MeshCollider meshCollider { get; set; }

        public void Awake()
        {
            // Child meshes are baked with their world matrices at Awake, so the collider does not
            // follow later child moves.
            MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[meshFilters.Length];
            for (int i = 0; i < meshFilters.Length; i++)
            {
                combine[i].mesh = meshFilters[i].sharedMesh;
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            }
            Mesh mesh = new Mesh();
            mesh.name = "CombinedMesh";
            mesh.CombineMeshes(combine);
            // Added at runtime, so GetRandomPosition depends on Awake having run.
            meshCollider = gameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = mesh;
        }

        public Vector3 GetRandomPosition()
        {
            Vector3[] verts = new Vector3[3];
            int rndTri = Random.Range(0, meshCollider.sharedMesh.triangles.Length / 3);
            for (int i = 0; i < 3; i++)
            {
                verts[i] = meshCollider.sharedMesh.vertices[meshCollider.sharedMesh.triangles[rndTri * 3 + i]];
            }
            // Picks points on two edges of the triangle, then a point between them, so the result
            // lies inside that triangle.
            Vector3 s1 = Vector3.Lerp(verts[0], verts[1], Random.value);
            Vector3 s2 = Vector3.Lerp(verts[0], verts[2], Random.value);
            return Vector3.Lerp(s1, s2, Random.value);
        }

    }
}
