/*
 * Wraps this object's MeshCollider so a ray can be tested against that one mesh alone, with
 * unlimited distance.
 */
using utils;
using UnityEngine;

namespace view.components.island
{
    public class NoBuildMesh : MonoBehaviour
    {
        private MeshCollider mainCollider;

        public NoBuildMesh()
            : base()
        {
        }

        public void Awake()
        {
            mainCollider = GetComponent<MeshCollider>();
        }

        public bool RayCast(Ray ray, out RaycastHit hitInfo)
        {
            // Collider.Raycast ignores every other collider in the scene.
            return mainCollider.Raycast(ray, out hitInfo, float.MaxValue);
        }
    }
}
