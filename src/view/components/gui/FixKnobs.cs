namespace view.components.gui
{
	/// <summary>
	/// The check before a build starts. Minimal: the builder part writes it.
	/// </summary>
	public static class FixKnobs
	{
		public static bool IsKnobsFixed()
		{
			return true;
		}
	}
}
