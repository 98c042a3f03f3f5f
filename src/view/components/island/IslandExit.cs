/*
 * Unity component holding an exit's string id and a settable active flag.
 */
using UnityEngine;

namespace view.components.island
{
    public class IslandExit : MonoBehaviour
    {
        public string id;

        public bool isActive { get; set; }
    }
}
