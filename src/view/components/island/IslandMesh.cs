/*
 * Keeps a static reference to the most recently awoken instance and its MeshCollider; OnDestroy
 * clears it only if this object is still the one held.
 */
using UnityEngine;

namespace view.components.island
{
    public class IslandMesh : MonoBehaviour
    {

        public static IslandMesh instance = null;
        public MeshCollider meshCollider;

        public void Awake()
        {
            instance = this;
            instance.meshCollider = instance.GetComponent<MeshCollider>();
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
