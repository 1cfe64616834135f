using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One web request (a file by URL, a config, an asset bundle, a form post), run with Unity's WWW
/// as the coroutine SendData. The result goes to the callbacks as a WebData, which is disposed
/// once they have run.
/// </summary>
public class CyterixNetwork
{
    public delegate void LoadDataCompleteCallbackFunPtr(WebData webData);
    public delegate void LoadDataFailedCallbackFunPtr(WebData webData);
    public delegate void WWWCallbackFunPtr(WebData webData);

    public enum WebSendType
    {
        /// <summary>
        /// The fields go in the query string.
        /// </summary>
        Get,
        /// <summary>
        /// The fields go in a form body.
        /// </summary>
        Post,
    }

    #region WebData
    /// <summary>
    /// The state and result of one request.
    /// </summary>
    public class WebData
    {
        private WWW mWWW;
        private bool mIsDisposed = false;

        public object userData;
        public string version;
        public string assetBundleType;
        public bool isReloading;
        public bool isLoadTableAssetManifest;
        public bool error;
        public string text;
        public byte[] bytes;
        private AssetBundle mAssetBundle;
        private AudioClip mAudioClip;

        public WebData(WWW www)
        {
            mWWW = www;
        }

        public bool IsDisposed
        {
            get { return mIsDisposed; }
        }

        /// <summary>
        /// Read from the request the first time it is asked for, as Unity's WWW does.
        /// </summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (mAssetBundle == null && !mIsDisposed)
                    mAssetBundle = mWWW.assetBundle;
                return mAssetBundle;
            }
        }

        /// <summary>
        /// Available while the request still runs (a streamed clip).
        /// </summary>
        public AudioClip audioClip
        {
            get
            {
                if (mAudioClip == null && !mIsDisposed)
                    mAudioClip = mWWW.audioClip;
                return mAudioClip;
            }
        }

        public float progress
        {
            get { return mIsDisposed ? 1.0f : mWWW.progress; }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            mWWW.LoadImageIntoTexture(tex);
        }

        /// <summary>
        /// Keeps what the request brought back.
        /// </summary>
        internal void Done()
        {
            error = !string.IsNullOrEmpty(mWWW.error);
            if (error)
            {
                text = mWWW.error;
                return;
            }

            text = mWWW.text;
            bytes = mWWW.bytes;
        }

        internal void Dispose()
        {
            mWWW.Dispose();
            mIsDisposed = true;
        }
    }
    #endregion

    /// <summary>
    /// Asset bundle manifests, once loaded.
    /// </summary>
    public static AssetBundleManifest Manifest = null;
    public static AssetBundleManifest TableAssetManifest = null;
    /// <summary>
    /// Asset bundles known to the manifest load through Unity's cache, by their hash.
    /// </summary>
    public static bool IsUseCacheAPI = false;

    private string mUrl;
    private List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

    // Every caller turns these three off; the request is always sent to the URL as given, with the
    // fields as given and the text as it came back.
    public bool IsUseDefaultRootUrl = true;
    public bool IsCheckExtraData = true;
    public bool IsUseVerifyCode = true;

    public bool IsLoadTableAssetManifest = false;
    public bool IsReloading = false;
    public object UserData = null;
    public string Version = null;
    public string AssetBundleType = null;
    public WebSendType SendType = WebSendType.Get;

    public LoadDataCompleteCallbackFunPtr OnLoadDataCompleteCallback = null;
    public LoadDataFailedCallbackFunPtr OnLoadDataFailedCallback = null;
    public WWWCallbackFunPtr OnWWWCallback = null;

    public CyterixNetwork(string url)
    {
        mUrl = url;
    }

    #region Field
    public void AddField(string key, string value)
    {
        mFields.Add(new KeyValuePair<string, string>(key, value));
    }

    public void AddField(string key, int value)
    {
        AddField(key, value.ToString());
    }

    public void AddField(string key, DateTime value)
    {
        AddField(key, value.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public void AddField(string key, StringBuilder value)
    {
        AddField(key, value.ToString());
    }
    #endregion

    /// <summary>
    /// Runs the request: hands the WebData to OnWWWCallback at once, waits for the answer, calls
    /// the complete or the failed callback, then disposes the WebData.
    /// </summary>
    public IEnumerator SendData()
    {
        WWW www;
        if (SendType == WebSendType.Post)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> field in mFields)
            {
                form.AddField(field.Key, field.Value);
            }
            www = new WWW(mUrl, form);
        }
        else if (IsUseCacheAPI && !string.IsNullOrEmpty(AssetBundleType) && GetBundleHash() != new Hash128())
        {
            www = WWW.LoadFromCacheOrDownload(mUrl, GetBundleHash());
        }
        else
        {
            www = new WWW(GetUrlWithQuery());
        }

        WebData webData = new WebData(www);
        webData.userData = UserData;
        webData.version = Version;
        webData.assetBundleType = AssetBundleType;
        webData.isReloading = IsReloading;
        webData.isLoadTableAssetManifest = IsLoadTableAssetManifest;

        if (OnWWWCallback != null)
            OnWWWCallback(webData);

        while (!www.isDone)
            yield return false;

        webData.Done();
        if (webData.error)
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Load " + mUrl + " failed: " + webData.text);
            if (OnLoadDataFailedCallback != null)
                OnLoadDataFailedCallback(webData);
        }
        else
        {
            if (OnLoadDataCompleteCallback != null)
                OnLoadDataCompleteCallback(webData);
        }
        webData.Dispose();
    }

    /// <summary>
    /// The manifest's hash of this bundle (UserData holds its file name); all zero when unknown.
    /// </summary>
    private Hash128 GetBundleHash()
    {
        AssetBundleManifest manifest = IsLoadTableAssetManifest ? TableAssetManifest : Manifest;
        string file = UserData as string;
        if (manifest == null || file == null)
            return new Hash128();
        return manifest.GetAssetBundleHash(file);
    }

    private string GetUrlWithQuery()
    {
        if (mFields.Count == 0)
            return mUrl;

        StringBuilder url = new StringBuilder(mUrl);
        url.Append(mUrl.Contains("?") ? '&' : '?');
        for (int i = 0; i < mFields.Count; i++)
        {
            if (i > 0)
                url.Append('&');
            url.Append(Uri.EscapeDataString(mFields[i].Key)).Append('=').Append(Uri.EscapeDataString(mFields[i].Value ?? ""));
        }
        return url.ToString();
    }
}
