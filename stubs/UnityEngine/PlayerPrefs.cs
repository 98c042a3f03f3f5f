// Stand-in for the engine (UnityEngine): PlayerPrefs, typed values by key, kept in a file in
// Application.persistentDataPath and written on every change, so a save outlives a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> [type ("int", "float", "string"), value]
		static Dictionary<string, string[]> s_values = new Dictionary<string, string[]>();

		static PlayerPrefs() { Host.Touch(); }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			s_values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string[]>();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(s_values)); }

		static string Get(string key, string type)
		{
			string[] v;
			return s_values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}

		static void Set(string key, string type, string value)
		{
			s_values[key] = new[] { type, value };
			// Every change is written to the file at once in this stub, unlike Unity, which keeps
			// changes in memory until Save is called or the application quits normally.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

		public static bool HasKey(string key) { return s_values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (s_values.Remove(key)) Save();
		}

		public static void DeleteAll()
		{
			s_values.Clear();
			Save();
		}
	}
}
