// Stand-in for UnityEngine.WWW: a real download (file:// read from disk, http:// and https:// on loopback only, through HttpClient) running in
// the background. Yielding a WWW in a coroutine waits until it is done: it is an IEnumerator whose MoveNext is true while loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IEnumerator, IDisposable
	{
		sealed class Response
		{
			public byte[] Bytes = new byte[0];
			public string Error;
		}

		static readonly HttpClient sHttp = new HttpClient();

		readonly Task<Response> mTask;
		AssetBundle mAssetBundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			mTask = Fetch(url, postData, headers);
		}

		WWW(string url, string cacheKey)
		{
			this.url = url;
			byte[] cached;
			mTask = Caching.TryGet(cacheKey, out cached)
				? Task.FromResult(new Response { Bytes = cached })
				: Fetch(url, null, null).ContinueWith(t => { if (t.Result.Error == null) Caching.Store(cacheKey, t.Result.Bytes); return t.Result; });
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.Key(url, version.ToString())); }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, Caching.Key(url, hash.ToString())); }

		static async Task<Response> Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			var r = new Response();
			try
			{
				// Android's URL into the APK's built-in assets ("jar:file://<dataPath>!/assets/NAME"): here they are the project's Resources/Config files.
				if (url.StartsWith("jar:file://") && url.Contains("!/assets/")) url = "file://" + Path.Combine(Host.RootFolder, "Resources", "Config", url.Substring(url.IndexOf("!/assets/") + 9));
				var uri = new Uri(url);
				if (uri.IsFile)
					r.Bytes = await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
				// Only loopback is reached: an outside host (Google's token exchange, Facebook's graph) answers as unreachable.
				else if (!uri.IsLoopback)
					r.Error = "Cannot resolve destination host (" + uri.Host + ")";
				else
				{
					var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage response = await sHttp.SendAsync(request).ConfigureAwait(false))
					{
						r.Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!response.IsSuccessStatusCode) r.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				r.Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
			}
			return r;
		}

		public string url { get; private set; }
		public bool isDone { get { return mTask.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		// Null while loading and after a success.
		public string error { get { return isDone ? mTask.Result.Error : null; } }
		public byte[] bytes { get { return isDone ? mTask.Result.Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		// A new texture of the downloaded image each time.
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public AudioClip audioClip { get { return isDone ? new AudioClip() : null; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (mAssetBundle == null && isDone && error == null) mAssetBundle = AssetBundle.LoadFromMemory(bytes);
				return mAssetBundle;
			}
		}

		public void Dispose() { }

		#region IEnumerator: a coroutine yielding this waits until the download is done
		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
		#endregion
	}
}
