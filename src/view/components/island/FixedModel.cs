/*
 * Component holding a single inspector flag, sharedMaterials.
 */
using UnityEngine;

namespace view.components.island
{
	public class FixedModel : MonoBehaviour {
		public bool sharedMaterials;
	}
}
