// Stand-in for UnityEngine.AssetBundleManifest: bundle hashes and dependencies, read from a plain text asset with one
// bundle a line: "<bundle name> <hash, 32 hex digits> [<dependency> ...]" (blank lines and lines starting with '#' are skipped).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundleManifest : Object
	{
		readonly Dictionary<string, Hash128> mHashes = new Dictionary<string, Hash128>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		internal AssetBundleManifest(string text)
		{
			name = "AssetBundleManifest";
			foreach (string raw in (text ?? "").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				mHashes[parts[0]] = parts.Length > 1 ? Hash128.Parse(parts[1]) : new Hash128();
				mDependencies[parts[0]] = parts.Length > 2 ? parts[2..] : new string[0];
			}
		}

		// The all-zero hash for a bundle the manifest does not list.
		public Hash128 GetAssetBundleHash(string assetBundleName) { Hash128 h; return mHashes.TryGetValue(assetBundleName, out h) ? h : new Hash128(); }
		public string[] GetAllDependencies(string assetBundleName)
		{
			var all = new List<string>();
			var todo = new Queue<string>();
			todo.Enqueue(assetBundleName);
			while (todo.Count > 0)
			{
				string[] deps;
				if (!mDependencies.TryGetValue(todo.Dequeue(), out deps)) continue;
				foreach (string d in deps)
					if (!all.Contains(d) && !string.Equals(d, assetBundleName, StringComparison.OrdinalIgnoreCase)) { all.Add(d); todo.Enqueue(d); }
			}
			return all.ToArray();
		}
	}
}
