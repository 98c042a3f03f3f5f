using UnityEngine;

namespace Scripts.Core.helpers
{
	/// <summary>
	/// Loads a list of assets from Resources, reporting each one found under its id and then the
	/// end of the list, also when some were missing.
	/// </summary>
	public class ResourceLoader
	{
		public delegate void FileLoadedEvent(string id, Object asset);
		public delegate void QueueEmptyEvent();

		public event FileLoadedEvent OnFileLoaded;
		public event QueueEmptyEvent OnQueueEmpty;

		private static ResourceLoader _instance;

		public static ResourceLoader Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ResourceLoader();
				}
				return _instance;
			}
		}

		public void LoadResources(string[] ids, string[] resourcePaths)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				Object asset = Resources.Load(resourcePaths[i]);
				if (asset == null)
				{
					Debug.LogError("ResourceLoader >> No resource found at: " + resourcePaths[i]);
				}
				else if (OnFileLoaded != null)
				{
					OnFileLoaded(ids[i], asset);
				}
			}
			if (OnQueueEmpty != null)
			{
				OnQueueEmpty();
			}
		}
	}
}
