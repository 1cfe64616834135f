// Stand-in for UnityEngine.Resources: loads text assets from the Resources/ folder at the work root; other
// assets (art, audio, prefabs) come from Host.Assets or as blank placeholders of the requested type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] sTextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".htm", ".html", ".yaml", "" };
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Host.Assets.TryGetValue(path, out Object registered) && systemTypeInstance.IsInstanceOfType(registered)) return registered;
			string key = path + "|" + systemTypeInstance.FullName;
			if (sLoaded.TryGetValue(key, out Object cached) && cached) return cached;
			Object asset = null;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null) asset = new TextAsset(File.ReadAllBytes(file));
			}
			// Where no registered asset or text file matches, this stub builds a blank placeholder
			// of the requested type, while Unity's Load returns null for a missing asset.
			if (asset == null) asset = Placeholder(systemTypeInstance, path);
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			sLoaded[key] = asset;
			return asset;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			string dir = Path.Combine(Host.RootFolder, "Resources", path);
			// Only text files are gathered here, so any other requested type gives an empty array,
			// whereas Unity loads every matching asset in the folder.
			if (Directory.Exists(dir) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				foreach (string f in Directory.GetFiles(dir))
					list.Add(Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), systemTypeInstance));
			Array arr = Array.CreateInstance(systemTypeInstance, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Object[])arr;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.Find(type, true); }
		/// <summary>
		/// Empty here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Unloads nothing here; Unity frees unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void Reset() { sLoaded.Clear(); }

		// Resources/<path> with a text extension or none; a case-insensitive match is accepted too.
		static string FindFile(string path)
		{
			string full = Path.Combine(Host.RootFolder, "Resources", path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				dir = MatchDirectory(Path.Combine(Host.RootFolder, "Resources"), path);
				if (dir == null) return null;
			}
			foreach (string ext in sTextExtensions)
				foreach (string f in Directory.GetFiles(dir))
					if (string.Equals(Path.GetFileName(f), stem + ext, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}
		static string MatchDirectory(string root, string path)
		{
			string[] parts = path.Split('/');
			string dir = root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string next = null;
				if (Directory.Exists(dir))
					foreach (string d in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				dir = next;
			}
			return dir;
		}

		// A blank object of the requested type, so code that loads art keeps running.
		static Object Placeholder(Type type, string path)
		{
			if (type == typeof(Object) || type == typeof(GameObject)) return Host.NewPrefab(Path.GetFileName(path));
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2);
			if (typeof(Component).IsAssignableFrom(type)) return Host.NewPrefab(Path.GetFileName(path)).AddComponent(type);
			if (type.IsAbstract || type == typeof(TextAsset)) return null;
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
		}
	}
}
