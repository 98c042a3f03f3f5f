// Stand-in for the engine (UnityEngine): Resources and TextAsset. Resources.Load(path) reads
// Assets/Resources/<path>.<ext> (names match without regard to case). A text file is a TextAsset;
// any other file is a blank placeholder of the asked type (without one, of the type its extension
// names: .prefab GameObject, .png Texture2D, .mat Material, .wav AudioClip, ...) named after the file.
// A .prefab file's lines name the components its root carries (by class name, from any loaded
// assembly, so the game's own too); an empty .prefab is a bare GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		string m_text;

		public string text
		{
			get
			{
				if (m_text == null)
					using (StreamReader r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) m_text = r.ReadToEnd();
				return m_text;
			}
		}
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_text = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		static Resources() { Host.Touch(); }

		static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered;
			if (Host.resources.TryGetValue(path, out registered) && systemTypeInstance.IsInstanceOfType(registered)) return registered;
			int slash = path.LastIndexOf('/');
			string dir = ResolveDir(Root, slash < 0 ? "" : path.Substring(0, slash));
			if (dir == null) return null;
			string name = path.Substring(slash + 1);
			string chosen = null;
			foreach (string file in Files(dir, false))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
				Type natural = NaturalType(file);
				if (natural != null && systemTypeInstance.IsAssignableFrom(natural)) return LoadFile(file, systemTypeInstance);
				if (chosen == null) chosen = file;
			}
			return chosen == null ? null : LoadFile(chosen, systemTypeInstance);
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

		// Every asset of the type under the folder and its subfolders (by the type their extension names).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string dir = ResolveDir(Root, path.Trim('/'));
			if (dir == null)
			{
				Object one = Load(path, systemTypeInstance);
				if (one != null) found.Add(one);
				return found.ToArray();
			}
			foreach (string file in Files(dir, true))
			{
				Type natural = NaturalType(file) ?? typeof(GameObject);
				if (systemTypeInstance.IsAssignableFrom(natural)) found.Add(LoadFile(file, natural));
			}
			return found.ToArray();
		}

		/// <summary>
		/// Only drops the object from the load cache, so a later Load builds a new one and nothing
		/// is freed; Unity's UnloadAsset unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(s_cache))
				if (ReferenceEquals(entry.Value, assetToUnload)) s_cache.Remove(entry.Key);
		}

		/// <summary>
		/// Frees nothing and returns an operation that is already done, unlike Unity, which unloads
		/// unreferenced assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }

		#region Files
		internal static string ResolveDir(string root, string relative)
		{
			string dir = root;
			foreach (string part in relative.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Directory.Exists(dir)) return null;
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				dir = next;
			}
			return Directory.Exists(dir) ? dir : null;
		}

		internal static List<string> Files(string dir, bool recursive)
		{
			List<string> files = new List<string>(Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
			files.RemoveAll(f => f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase));
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		internal static Type NaturalType(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (Array.IndexOf(s_text, ext) >= 0) return typeof(TextAsset);
			switch (ext)
			{
				case ".prefab": case ".fbx": case ".obj": return typeof(GameObject);
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".bmp": case ".gif": return typeof(Texture2D);
				case ".rendertexture": return typeof(RenderTexture);
				case ".mat": return typeof(Material);
				case ".shader": return typeof(Shader);
				case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": return typeof(AudioClip);
				case ".anim": return typeof(AnimationClip);
				case ".mesh": return typeof(Mesh);
				default: return null;
			}
		}

		// The asset a file holds, as the type asked for; the same object for the same file and type.
		internal static Object LoadFile(string file, Type asked)
		{
			Type natural = NaturalType(file);
			Type type = natural != null && asked.IsAssignableFrom(natural) ? natural
				: asked == typeof(Object) ? typeof(GameObject) : asked;
			if (type.IsAbstract) return null;
			string key = file + "|" + type.FullName;
			Object asset;
			if (s_cache.TryGetValue(key, out asset) && Object.Alive(asset)) return asset;
			string name = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(TextAsset))
				asset = new TextAsset { m_name = name, m_bytes = File.ReadAllBytes(file) };
			else if (type == typeof(GameObject))
			{
				GameObject prefab = new GameObject(name, false);
				if (string.Equals(Path.GetExtension(file), ".prefab", StringComparison.OrdinalIgnoreCase))
					foreach (string line in File.ReadAllLines(file))
						if (line.Trim().Length > 0) prefab.AddComponent(line.Trim());
				asset = prefab;
			}
			else if (typeof(Component).IsAssignableFrom(type))
				asset = new GameObject(name, false).AddComponent(type);
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.m_name = name;
			}
			s_cache[key] = asset;
			return asset;
		}
		#endregion
	}
}
