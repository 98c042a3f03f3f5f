namespace view.components.sound
{
	/// <summary>
	/// Ids under which sounds are registered in the SoundManager.
	/// </summary>
	public class SoundNames
	{
		/// <summary>
		/// A model's own sound, unique across models: "Car" and "engine" give "Car_engine".
		/// </summary>
		public static string GetModelSoundId(string modelId, string soundId)
		{
			return modelId + "_" + soundId;
		}
	}
}
