// Stand-in for UnityEngine.PlayerPrefs: preferences kept in memory and, once the host names a file (the Player does),
// written to that file on each change and read back from it on the next start, as a device keeps them between runs.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> sPrefs = new Dictionary<string, object>();
		static string sFile;

		/// <summary>The file the preferences persist in; null keeps them in memory only (tests).</summary>
		public static string File
		{
			get { return sFile; }
			set
			{
				sFile = value;
				sPrefs.Clear();
				if (sFile == null || !System.IO.File.Exists(sFile)) return;
				foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(sFile)))
					sPrefs[p.Key] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.TryGetInt32(out int i) && !p.Value.GetRawText().Contains(".") ? i : (object)p.Value.GetSingle();
			}
		}

		static void Changed()
		{
			if (sFile == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(sFile));
			System.IO.File.WriteAllText(sFile, JsonSerializer.Serialize(sPrefs));
		}

		public static bool HasKey(string key) { return sPrefs.ContainsKey(key); }
		public static void DeleteKey(string key) { sPrefs.Remove(key); Changed(); }
		public static void DeleteAll() { sPrefs.Clear(); Changed(); }
		public static void Save() { Changed(); }

		public static void SetInt(string key, int value) { sPrefs[key] = value; Changed(); }
		public static void SetFloat(string key, float value) { sPrefs[key] = value; Changed(); }
		public static void SetString(string key, string value) { sPrefs[key] = value; Changed(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}
}
