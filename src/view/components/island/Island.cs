using UnityEngine;

namespace view.components.island
{
	/// <summary>
	/// Root of an island scene. Minimal: the island part writes the whole view.
	/// </summary>
	public class Island : StandardScene
	{
		public BuildSlot[] GetAllBuildSlot()
		{
			return FindObjectsOfType<BuildSlot>();
		}

		public void HandleInput(model.vo.InputVO input)
		{
		}
	}
}
