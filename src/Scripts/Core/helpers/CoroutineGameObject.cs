using System.Collections;
using UnityEngine;

namespace Scripts.Core.helpers
{
	/// <summary>
	/// Runs scene loads and asset unloads for callers that are not MonoBehaviours (NavigationProxy)
	/// and reports them by events, from a later frame than the call. Kept across scene loads.
	/// </summary>
	public class CoroutineGameObject : MonoBehaviour
	{
		public delegate void LoadEvent();
		public delegate void ProgressEvent(float progress);

		public event LoadEvent OnSceneLoaded;
		public event ProgressEvent OnSceneLoadProgress;
		public event LoadEvent OnAssetsUnloaded;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void LoadScene(string sceneName)
		{
			StartCoroutine(LoadLevel(sceneName));
		}

		public void UnloadUnusedAssets()
		{
			StartCoroutine(Unload());
		}

		private IEnumerator LoadLevel(string sceneName)
		{
			AsyncOperation load = Application.LoadLevelAsync(sceneName);
			while (!load.isDone)
			{
				if (OnSceneLoadProgress != null)
				{
					OnSceneLoadProgress(load.progress);
				}
				yield return null;
			}
			if (OnSceneLoadProgress != null)
			{
				OnSceneLoadProgress(1f);
			}
			if (OnSceneLoaded != null)
			{
				OnSceneLoaded();
			}
		}

		private IEnumerator Unload()
		{
			yield return Resources.UnloadUnusedAssets();
			if (OnAssetsUnloaded != null)
			{
				OnAssetsUnloaded();
			}
		}
	}
}
