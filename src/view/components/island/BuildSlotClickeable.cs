/*
 * Links a clickable combined mesh back to its owning BuildSlot.
 */
using UnityEngine;

namespace view.components.island
{
	public class BuildSlotClickeable : MonoBehaviour
	{
		public BuildSlot parentSlot;

		void Start()
		{
		}

		void Update()
		{
		}

	}
}
