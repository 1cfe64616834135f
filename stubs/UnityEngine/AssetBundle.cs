// Stand-in for UnityEngine.AssetBundle: a bundle is a ZIP archive of named entries. An entry loads as a TextAsset (or, asked
// for a texture, as a texture of that image); "AssetBundleManifest" loads as an AssetBundleManifest. A name the bundle lacks
// loads like Resources.Load: a registered asset or a blank placeholder (art is never real here).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		bool mUnloaded;

		AssetBundle() { }

		// Bytes that are not a ZIP archive give an empty bundle.
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						byte[] data = ms.ToArray();
						bundle.mEntries[e.FullName] = data;
						bundle.mEntries[Path.GetFileName(e.FullName)] = data;
						bundle.mEntries[Path.GetFileNameWithoutExtension(e.FullName)] = data;
					}
			}
			catch (InvalidDataException) { }
			return bundle;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			if (mUnloaded) return null;
			byte[] data;
			if (!mEntries.TryGetValue(name, out data)) return Resources.Load(name, type);
			Object asset;
			var text = new TextAsset(data);
			if (type == typeof(AssetBundleManifest) || (name == "AssetBundleManifest" && type.IsAssignableFrom(typeof(AssetBundleManifest))))
				asset = new AssetBundleManifest(text.text);
			else if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(data);
				asset = tex;
			}
			else if (type.IsAssignableFrom(typeof(TextAsset)))
				asset = text;
			else
				return Resources.Load(name, type);
			asset.name = Path.GetFileNameWithoutExtension(name);
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects) { mUnloaded = true; mEntries.Clear(); }
	}
}
