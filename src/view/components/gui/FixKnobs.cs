using view.components.build;

namespace view.components.gui
{
	/// <summary>
	/// The step before a build. MainGui asks every frame while it waits for it; the builder can
	/// start once it stands in the scene and is active, which its mediator keeps it from being
	/// while a scene loads.
	/// </summary>
	public static class FixKnobs
	{
		public static bool IsKnobsFixed()
		{
			return ModelBuilder.instance != null && ModelBuilder.instance.gameObject.activeInHierarchy;
		}
	}
}
