// Stand-in for the engine (UnityEngine): WWW and AssetBundle. WWW reads file:// URLs and bare paths
// from disk and http(s):// URLs with HttpClient; a request is done from the frame after it was
// made (the host waits for an HTTP answer then), so every run is the same. A folder named
// <name>.unity3d is an asset bundle whose files are its assets, loaded as Resources loads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_url;
		readonly int m_frame;
		Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error, m_text;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		AssetBundle m_bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			m_frame = Time.s_frame;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				m_task = Task.Run(() => Fetch(postData, headers));
			else if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				m_error = "Unsupported URL";
			else
				Read(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url);
		}

		void Read(string path)
		{
			if (Directory.Exists(path) && path.TrimEnd('/').EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase))
				m_bundle = new AssetBundle(path.TrimEnd('/'));
			else if (File.Exists(path))
				m_bytes = File.ReadAllBytes(path);
			else
				m_error = "Couldn't open file " + path;
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, m_url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> got = new Dictionary<string, string>();
					got["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_headers = got;
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		void Finish()
		{
			if (m_task == null) return;
			try { m_task.Wait(); }
			catch (Exception e) { m_error = e.Message; }
			m_task = null;
		}

		public string url { get { return m_url; } }
		public bool isDone
		{
			get
			{
				if (Time.s_frame <= m_frame) return false;
				Finish();
				return true;
			}
		}
		/// <summary>
		/// This stub only ever gives 0 or 1, flipping when isDone turns true; Unity reports partial
		/// progress while a download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { Finish(); return m_error; } }
		public byte[] bytes { get { Finish(); return m_bytes; } }
		public string text
		{
			get
			{
				Finish();
				if (m_text == null)
					using (StreamReader r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) m_text = r.ReadToEnd();
				return m_text;
			}
		}
		public Dictionary<string, string> responseHeaders { get { Finish(); return m_headers; } }
		public AssetBundle assetBundle { get { Finish(); return m_bundle; } }
		/// <summary>
		/// Does nothing here, so an HTTP request already started still runs to its end; Unity's
		/// Dispose aborts an unfinished download and frees it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}

	public class AssetBundle : Object
	{
		internal string m_dir;
		readonly List<Object> m_loaded = new List<Object>();

		public AssetBundle() { }
		internal AssetBundle(string dir)
		{
			m_dir = dir;
			m_name = Path.GetFileName(dir);
		}

		// The asset named as the bundle (without ".unity3d"), if there is one.
		public Object mainAsset { get { return Load(Path.GetFileNameWithoutExtension(m_name)); } }

		string Find(string name, Type type)
		{
			string chosen = null;
			foreach (string file in Resources.Files(m_dir, true))
			{
				string relative = file.Substring(m_dir.Length + 1);
				string bare = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)
					&& !string.Equals(bare, name, StringComparison.OrdinalIgnoreCase)) continue;
				Type natural = Resources.NaturalType(file);
				if (natural != null && type.IsAssignableFrom(natural)) return file;
				if (chosen == null) chosen = file;
			}
			return chosen;
		}

		Object Take(Object asset)
		{
			if (asset != null && !m_loaded.Contains(asset)) m_loaded.Add(asset);
			return asset;
		}

		public bool Contains(string name) { return !m_destroyed && Find(name, typeof(Object)) != null; }

		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			if (m_destroyed) return null;
			string file = Find(name, type);
			return file == null ? null : Take(Resources.LoadFile(file, type));
		}
		public Object LoadAsset(string name) { return Load(name); }
		public Object LoadAsset(string name, Type type) { return Load(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return (T)Load(name, typeof(T)); }

		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type)
		{
			List<Object> found = new List<Object>();
			if (m_destroyed) return found.ToArray();
			foreach (string file in Resources.Files(m_dir, true))
			{
				Type natural = Resources.NaturalType(file) ?? typeof(GameObject);
				if (type.IsAssignableFrom(natural)) found.Add(Take(Resources.LoadFile(file, natural)));
			}
			return found.ToArray();
		}
		public Object[] LoadAllAssets() { return LoadAll(); }
		public Object[] LoadAllAssets(Type type) { return LoadAll(type); }
		public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAll(typeof(T)), o => (T)o); }

		// Unload(true) also destroys what was loaded from the bundle.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in m_loaded)
				{
					Resources.UnloadAsset(o);
					Object.DestroyNow(o, true);
				}
			m_loaded.Clear();
			m_destroyed = true;
		}
	}
}
