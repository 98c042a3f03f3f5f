using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads files one after another through WWW, by URL or by bare path, and hands out each result
/// under the id LoadFile returned: the text of the file, the asset bundle of a .unity3d file, or
/// null when the load fails. Kept across scene loads.
/// </summary>
public class ExternalFileLoader : MonoBehaviour
{
	public delegate void FileLoadedHandler(int loadId, object content);
	public delegate void QueueEmptyHandler();

	public event FileLoadedHandler OnFileLoaded;
	public event QueueEmptyHandler OnQueueEmpty;

	private static ExternalFileLoader _instance;

	private Queue<KeyValuePair<int, string>> queue = new Queue<KeyValuePair<int, string>>();
	private int lastLoadId;
	private WWW current;

	/// <summary>
	/// Created on first access, so no scene needs to hold the loader.
	/// </summary>
	public static ExternalFileLoader Instance
	{
		get
		{
			if (_instance == null) {
				GameObject go = new GameObject("_ExternalFileLoader");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<ExternalFileLoader>();
			}
			return _instance;
		}
	}

	public bool isLoading { get; private set; }

	/// <summary>
	/// Progress of the file in flight, or of the last file once it is done.
	/// </summary>
	public float currentFileProgress
	{
		get { return current != null ? current.progress : 0f; }
	}

	/// <summary>
	/// Ids start at 1, so an id a caller has not set yet (0) never matches a load.
	/// </summary>
	public int LoadFile(string urlOrPath)
	{
		lastLoadId++;
		queue.Enqueue(new KeyValuePair<int, string>(lastLoadId, urlOrPath));
		if (!isLoading) {
			isLoading = true;
			StartCoroutine(LoadQueue());
		}
		return lastLoadId;
	}

	/// <summary>
	/// Files queued by a handler during OnFileLoaded are loaded in the same run; OnQueueEmpty is
	/// raised once nothing is left.
	/// </summary>
	private IEnumerator LoadQueue()
	{
		while (queue.Count > 0) {
			KeyValuePair<int, string> file = queue.Dequeue();
			// WWW needs a scheme: a bare path is read as a local file.
			current = new WWW(file.Value.Contains("://") ? file.Value : "file://" + file.Value);
			yield return current;

			object content = null;
			if (string.IsNullOrEmpty(current.error)) {
				if (file.Value.EndsWith(".unity3d"))
					content = current.assetBundle;
				else
					content = current.text;
			} else {
				Debug.LogWarning("ExternalFileLoader could not load " + file.Value + ": " + current.error);
			}

			if (OnFileLoaded != null)
				OnFileLoaded(file.Key, content);
		}
		isLoading = false;
		if (OnQueueEmpty != null)
			OnQueueEmpty();
	}
}
