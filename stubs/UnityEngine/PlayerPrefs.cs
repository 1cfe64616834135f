// Stand-in for UnityEngine.PlayerPrefs: preferences kept in memory (Save writes nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> sPrefs = new Dictionary<string, object>();

		public static bool HasKey(string key) { return sPrefs.ContainsKey(key); }
		public static void DeleteKey(string key) { sPrefs.Remove(key); }
		public static void DeleteAll() { sPrefs.Clear(); }
		public static void Save() { }

		public static void SetInt(string key, int value) { sPrefs[key] = value; }
		public static void SetFloat(string key, float value) { sPrefs[key] = value; }
		public static void SetString(string key, string value) { sPrefs[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return sPrefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}
}
