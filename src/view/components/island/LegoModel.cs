using UnityEngine;

namespace view.components.island
{
    /// <summary>
    /// Marker component. Awake does nothing.
    /// </summary>
    public class LegoModel : MonoBehaviour
    {
        
        /// <summary>
        ///     Awake is called when the script instance is being loaded.
        /// </summary>
        public void Awake() { }
    }
}
