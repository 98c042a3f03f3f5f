/*
 * Marker with no members; Decoration takes a child's position from it.
 */
using UnityEngine;

namespace view.components.island
{
	public class DecorationCenter : MonoBehaviour {
	   
}
}
