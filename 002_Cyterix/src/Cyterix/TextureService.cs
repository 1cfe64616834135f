/*
 * Caches textures in mResources, keyed by file or URL, and loads them either from bundled
 * resources or from URLs. A URL load returns a placeholder at once; OnLoadFromUrlComplete fills it
 * in when LoadFromUrl finishes. The placeholder's name holds its fallback resource name, and a
 * name equal to the URL marks it as loaded. While IsWaiting is true, URLs are queued; completions
 * and failures are counted, and once waiting ends and every queued URL is counted,
 * OnLoadWaitingTextureAllComplete gets LoadStage and the queue resets. The cache is cleared on
 * scene change.
 */
using static CyterixNetwork;
using CyterixSTL;
namespace Cyterix
{
    public class TextureService : ResourceService<TextureService>
    {
        public enum PathType
        {
            Texture,
            Ui,
        }
        /// <summary>
        /// When true, the two-argument LoadTexture takes the URL path.
        /// </summary>
        private bool mUseUrl = false;
        /// <summary>
        /// URLs requested while IsWaiting was true; mWaitingCompleteCount counts how many of them
        /// have finished or failed.
        /// </summary>
        private List<string> mWaitingList = new List<string>();
        private int mWaitingCompleteCount = 0;
        private int mCurrentStage = 0;
        public delegate void OnLoadWaitingTextureAllCompleteFunPtr(int currentStage);
        public OnLoadWaitingTextureAllCompleteFunPtr OnLoadWaitingTextureAllComplete;
        private bool mIsWaiting = false;
        public delegate void OnLoadTextureFinishFunPtr(UnityEngine.Texture texture);
        public OnLoadTextureFinishFunPtr OnLoadTextureFinish;
        protected override ResourceGroupService.ResourceGroup GetResourceGroup()
        {
            return ResourceGroupService.ResourceGroup.Texture;
        }
        protected override void OnChangedSceneComplete()
        {
            mResources.Clear();
        }
        public bool UseUrl { get => mUseUrl; set => mUseUrl = value; }
        /// <summary>
        /// Example: with UseUrl on, ("bg.png", Ui) loads UiUrl + "bg.png". With UseUrl off,
        /// "ui/bg.png" becomes the resource path "ui/bg". An empty file on the URL path maps to the
        /// "null" key, which gets a placeholder but is never downloaded.
        /// </summary>
        public UnityEngine.Texture LoadTexture(string file, PathType pathType)
        {
            if (mUseUrl)
            {
                if (file == null || file == "")
                {
                    return LoadUrlTexture("null");
                }
                string url = "";
                if (pathType == PathType.Texture)
                {
                    url = Singleton<UrlService>.Instance.TextureUrl;
                }
                else if (pathType == PathType.Ui)
                {
                    url = Singleton<UrlService>.Instance.UiUrl;
                }
                return LoadUrlTexture(url + file);
            }
            else
            {
                int fLen = file.LastIndexOf(".");
                // Requiring fLen > 0 keeps a name that starts with its only dot, such as ".png",
                // whole.
                if (fLen > 0)
                {
                    file = file.Substring(0, fLen);
                }
                return LoadResourceTexture(file);
            }
        }
        /// <summary>
        /// A non-zero size selects the URL path regardless of UseUrl and sizes the placeholder; no
        /// fallback name is given.
        /// </summary>
        public UnityEngine.Texture LoadTexture(string file, Int2 urlTextureSize, PathType pathType)
        {
            if (urlTextureSize != Int2.zero)
            {
                if (file == null || file == "")
                {
                    return LoadUrlTexture("null");
                }
                string url = "";
                if (pathType == PathType.Texture)
                {
                    url = Singleton<UrlService>.Instance.TextureUrl;
                }
                else if (pathType == PathType.Ui)
                {
                    url = Singleton<UrlService>.Instance.UiUrl;
                }
                return LoadUrlTexture(url + file, urlTextureSize, "", false);
            }
            else
            {
                int fLen = file.LastIndexOf(".");
                if (fLen > 0)
                {
                    file = file.Substring(0, fLen);
                }
                return LoadResourceTexture(file);
            }
        }

        public int LoadStage { get => mCurrentStage; set => mCurrentStage = value; }

        /// <summary>
        /// Setting this to false runs the check at once, so the callback can fire immediately, even
        /// when nothing was queued.
        /// </summary>
        public bool IsWaiting
        {
            get => mIsWaiting;
            set
            {
                mIsWaiting = value;
                if (!mIsWaiting)
                {
                    CheckLoadWaitingTextureAllComplete();
                }
            }
        }

        /// <summary>
        /// Only a URL in the list is counted, once per call. Failed loads come here too, so a
        /// failure does not stall the stage.
        /// </summary>
        private void CheckLoadWaitingTextureAllComplete(string file)
        {
            if (mWaitingList.Count > 0)
            {
                foreach (string fileName in mWaitingList)
                {
                    if (fileName == file)
                    {
                        mWaitingCompleteCount++;
                        break;
                    }
                }
                CheckLoadWaitingTextureAllComplete();
            }
        }
        /// <summary>
        /// Resetting after the callback lets the next stage start from an empty list.
        /// </summary>
        private void CheckLoadWaitingTextureAllComplete()
        {
            if (mIsWaiting)
            {
                return;
            }
            if (mWaitingCompleteCount >= mWaitingList.Count)
            {
                if (OnLoadWaitingTextureAllComplete != null)
                {
                    OnLoadWaitingTextureAllComplete(mCurrentStage);
                }
                mWaitingCompleteCount = 0;
                mWaitingList.Clear();
            }
        }
        /// <summary>
        /// userData carries the cache key. If the texture name still differs from the URL, this is
        /// its first arrival: an 8×8 result refills the texture from the resource named by
        /// texture.name, and any other size renames the texture to the URL. OnLoadTextureFinish
        /// fires only when the name already equals the URL, as with LoadUrlTexture(file), whose
        /// fallback name is the URL itself.
        /// </summary>
        protected override void OnLoadFromUrlComplete(WebData webData)
        {
            base.OnLoadFromUrlComplete(webData);
            string url = webData.userData as string;
            if (mResources.ContainsKey(url) && mResources[url] != null)
            {
                webData.LoadImageIntoTexture((UnityEngine.Texture2D)mResources[url]);
                UnityEngine.Texture2D texture = (UnityEngine.Texture2D)mResources[url];
                if (texture.name != url)
                {
                    //根据加载状态判断
                    if (texture.width == 8 && texture.height == 8)
                    {
                        UnityEngine.Texture2D tex = (UnityEngine.Texture2D)LoadResourceTexture(texture.name);
                        texture.LoadImage(tex.EncodeToPNG());
                    }
                    else
                    {
                        texture.name = url;
                    }
                }
                else
                {
                    if (OnLoadTextureFinish != null)
                    {
                        OnLoadTextureFinish(texture);
                    }
                }
                CheckLoadWaitingTextureAllComplete(url);
            }
        }
        protected override void OnLoadFromUrlFailed(WebData webData)
        {
            base.OnLoadFromUrlFailed(webData);
            string url = webData.userData as string;
            CheckLoadWaitingTextureAllComplete(url);
        }
        /// <summary>
        /// Uses the URL as its own fallback name.
        /// </summary>
        public UnityEngine.Texture LoadUrlTexture(string file)
        {
            return LoadUrlTexture(file, file);
        }
        public UnityEngine.Texture LoadUrlTexture(string file, string defaultWhenFailed)
        {
            return LoadUrlTexture(file, Int2.one, defaultWhenFailed, false);
        }
        /// <summary>
        /// A new key gets a placeholder of textureSize (1×1 by default): RGB24 for .jpg or .jpeg,
        /// otherwise ARGB32, with one clear pixel. The placeholder is pre-filled from the fallback
        /// resource when one exists. An existing key is downloaded again when its name is not the
        /// URL (not yet loaded, or fell back) or when isReLoad is set.
        /// </summary>
        public UnityEngine.Texture LoadUrlTexture(string file, Int2 textureSize, string defaultWhenFailed, bool isReLoad)
        {
            if (file == null || file == "")
            {
                CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "texture file name is null or empty!!!");
                file = "null";
            }
            if (!mResources.ContainsKey(file))
            {
                UnityEngine.Texture2D texture;
                if (file.IndexOf(".jpg") != -1 || file.IndexOf(".jpeg") != -1)
                {
                    texture = new UnityEngine.Texture2D(textureSize.x, textureSize.y, UnityEngine.TextureFormat.RGB24, false);
                }
                else
                {
                    texture = new UnityEngine.Texture2D(textureSize.x, textureSize.y, UnityEngine.TextureFormat.ARGB32, false);
                }
                //地址可能加密
                texture.name = defaultWhenFailed;
                texture.SetPixel(0, 0, UnityEngine.Color.clear);
                texture.Apply();
                mResources.Add(file, texture);
                if (!string.IsNullOrEmpty(texture.name))
                {
                    // tex is null when the resource lookup threw, so the placeholder keeps its
                    // clear pixel.
                    UnityEngine.Texture2D tex = (UnityEngine.Texture2D)LoadResourceTexture(texture.name);
                    if (tex != null)
                    {
                        texture.LoadImage(tex.EncodeToPNG());
                    }
                }
                //file can't be null
                if (file != "null")
                {
                    if (mIsWaiting)
                    {
                        mWaitingList.Add(file);
                    }
                    StartCoroutine(LoadFromUrl(file));
                }
            }
            else
            {
                UnityEngine.Texture texture = (UnityEngine.Texture)mResources[file];
                if (texture.name != file || isReLoad)
                {
                    texture.name = defaultWhenFailed;
                    //file can't be null
                    if (file != "null")
                    {
                        if (mIsWaiting)
                        {
                            mWaitingList.Add(file);
                        }
                        StartCoroutine(LoadFromUrl(file));
                    }
                }
            }
            return (UnityEngine.Texture)mResources[file];
        }
        /// <summary>
        /// A lookup that throws is logged, and null is returned.
        /// </summary>
        public UnityEngine.Texture LoadResourceTexture(string file)
        {
            file = CyterixConvert.FileNameAddSuffix(file, "");
            Load(file);
            UnityEngine.Texture texture = null;
            try
            {
                texture = (UnityEngine.Texture)mResources[file];
            }
            catch (System.Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, e.Message + " file:\"" + file + "\"");
            }
            return texture;
        }
        /// <summary>
        /// Multiplies every pixel of srcTex's top mip by color, component by component. For
        /// example, (1, 0.5, 0.5, 1) × (0.5, 1, 1, 1) gives (0.5, 0.5, 0.5, 1). The result is
        /// written into destTex, or into a new ARGB32 texture of srcTex's size. srcTex is returned
        /// unchanged when destTex has an unsupported format.
        /// </summary>
        public UnityEngine.Texture SetColor(UnityEngine.Texture srcTex, UnityEngine.Texture destTex, UnityEngine.Color color)
        {
            if (destTex == null)
            {
                destTex = new UnityEngine.Texture2D(srcTex.width, srcTex.height, UnityEngine.TextureFormat.ARGB32, false);
            }
            UnityEngine.Texture2D result = (UnityEngine.Texture2D)destTex;
            if (result.format != UnityEngine.TextureFormat.ARGB32 && result.format != UnityEngine.TextureFormat.RGB24 && result.format != UnityEngine.TextureFormat.Alpha8)
            {
                CyterixDebug.Log(CyterixDebug.Type.Graphics, CyterixDebug.Level.Warning, "This function works only on ARGB32, RGB24 and Alpha8 texture formats.");
                return srcTex;
            }
            UnityEngine.Color[] colors = ((UnityEngine.Texture2D)srcTex).GetPixels(0);
            for (int y = 0; y < colors.Length; y++)
            {
                colors[y] = colors[y] * color;
            }
            result.SetPixels(colors);
            result.Apply();
            return result;
        }
        /// <summary>
        /// A file the base load stored as null is replaced with a 1×1 clear texture, so later casts
        /// and lookups get a texture instead of null.
        /// </summary>
        protected override void Load(string file)
        {
            base.Load(file);
            if (mResources.ContainsKey(file) && mResources[file] == null)
            {
                UnityEngine.Texture2D tex = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
                tex.SetPixel(0, 0, UnityEngine.Color.clear);
                tex.Apply();
                mResources[file] = tex;
            }
        }

        public bool IsTextureExist(string file)
        {
            return mResources.ContainsKey(file);
        }

        /// <summary>
        /// Returns the cached entry when one exists. Otherwise it caches a clear 1×1 texture named
        /// after the file, copying defaultTex's image into it through a PNG round trip when
        /// defaultTex is given.
        /// </summary>
        public UnityEngine.Texture CreateTexture(string file, UnityEngine.Texture defaultTex)
        {
            if (IsTextureExist(file))
            {
                return (UnityEngine.Texture)mResources[file];
            }
            UnityEngine.Texture2D tex = null;
            if (file.IndexOf(".jpg") != -1 || file.IndexOf(".jpeg") != -1)
            {
                tex = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.RGB24, false);
            }
            else
            {
                tex = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
            }
            tex.name = file;
            tex.SetPixel(0, 0, UnityEngine.Color.clear);
            tex.Apply();
            if (defaultTex != null)
            {
                tex.Resize(defaultTex.height, defaultTex.width);
                tex.LoadImage(((UnityEngine.Texture2D)defaultTex).EncodeToPNG());
            }
            mResources.Add(file, tex);
            return tex;
        }
    }
}
