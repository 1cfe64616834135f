// Stand-in for UnityEngine.Caching: the download cache of WWW.LoadFromCacheOrDownload, kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Kept only in memory, so unlike Unity's disk cache nothing survives the run.
		/// </summary>
		static readonly Dictionary<string, byte[]> sCache = new Dictionary<string, byte[]>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version) { return sCache.ContainsKey(Key(url, version.ToString())); }
		public static bool IsVersionCached(string url, Hash128 hash) { return sCache.ContainsKey(Key(url, hash.ToString())); }

		internal static string Key(string url, string version) { return url + "#" + version; }
		internal static bool TryGet(string key, out byte[] bytes) { return sCache.TryGetValue(key, out bytes); }
		internal static void Store(string key, byte[] bytes) { sCache[key] = bytes; }
	}
}
