/*
 * Keeps a catalog of game resources and the asset bundles that hold them, and loads assets from
 * Resources folders or downloaded bundles. An XML config, and the JSON configs it lists, fill two
 * shared maps: declarations per resource group, and, per bundle type, a map from bundle file to
 * its load status, left null until a load is set up. Bundles are fetched either as an ordered
 * batch queue, which the completion and failure handlers advance one file at a time, or on demand
 * with their manifest dependencies first. LoadResource then searches the group's declarations and
 * falls back to General. Failed downloads retry up to a shared limit before a caller callback
 * decides what happens next.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security;
using Mono.Xml;
using CyterixJson;
using System.Security.Cryptography;
using System.IO;
using CyterixSTL;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;

namespace Cyterix
{
    /// <summary>
    /// All state lives in instance fields shared by overlapping coroutines. The flags
    /// mIsLoadingAssetBundles and mIsLoadingFromURL, rather than locks, keep the batch queue and
    /// on-demand loads to one file at a time each.
    /// </summary>
    public class ResourceGroupService : InstanceService<ResourceGroupService>
    {
        /// <summary>
        /// Receives each top-level child of the XML config root whose tag is neither Resources nor
        /// Configs.
        /// </summary>
        public delegate void OnLoadConfigFunPtr(SecurityElement configNode);
        /// <summary>
        /// Receives the raw text of a config read from Resources, in place of ParseConfig parsing
        /// it.
        /// </summary>
        public delegate void OnLoadConfigFromResourcesFunPtr(string config_text);
        /// <summary>
        /// Receives the raw JSON text of the game world data config before its Resources section is
        /// read.
        /// </summary>
        public delegate void OnLoadGameWorldDataCompleteFunPtr(string data);
        /// <summary>
        /// Given a config file name once its retries run out; returning true lets LoadConfigs move
        /// on, and false holds it on that file.
        /// </summary>
        public delegate bool OnLoadConfigsFailedFunPtr(string file_name);

        public delegate void OnLoadAssetBundleFinishFunPtr();
        /// <summary>
        /// Given the failed request once it is no longer retried; true advances the batch queue,
        /// and false leaves the head where it is.
        /// </summary>
        public delegate bool OnLoadAssetBundleFailedFunPtr(CyterixNetwork.WebData webData);
        /// <summary>
        /// Given the file name, without directories, of a bundle written to local storage.
        /// </summary>
        public delegate void OnSaveAssetBundleCompleteFunPtr(string fileName);

        /// <summary>
        /// Given the manifest request, either on success or after its retries fail.
        /// </summary>
        public delegate void OnLoadManifestFunPtr(CyterixNetwork.WebData webData);

        /// <summary>
        /// Given the asset found (possibly null), its group, and the file name with any leading
        /// directories stripped.
        /// </summary>
        public delegate void OnLoadResourceFromUrlFunPtr(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file);

        /// <summary>
        /// One config entry. For Asset entries, path is a Resources folder; for AssetBundle
        /// entries, it is the bundle file key. isAutoLoad decides whether a typed batch load queues
        /// the entry. The default value, with a null path and isAutoLoad false, is what
        /// GetResourceDeclaration returns on a miss.
        /// </summary>
        public struct ResourceDeclaration
        {
            public string path;
            public ResourceGroupService.ResourceType type;
            public bool isAutoLoad;

            public ResourceDeclaration(string path, ResourceGroupService.ResourceType type, bool isAutoLoad)
            {
                this.path = path;
                this.type = type;
                this.isAutoLoad = isAutoLoad;
            }
        }

        /// <summary>
        /// Load state of one bundle file, created lazily by NewAssetBundleStatus. A null entry in
        /// the map means the file is registered but was never set up, or has already been unloaded.
        /// </summary>
        public class AssetBundleStatus : System.IDisposable
        {
            /// <summary>
            /// Passed to AssetBundle.Unload in Dispose; true, the default, also destroys objects
            /// already loaded from the bundle.
            /// </summary>
            private bool mIsUnloadAllLoadedObjects = true;
            public bool IsUnloadAllLoadedObjects
            {
                get
                {
                    return mIsUnloadAllLoadedObjects;
                }
                set
                {
                    mIsUnloadAllLoadedObjects = value;
                }
            }
            public AssetBundle assetBundle;
            public CyterixNetwork.WebData webData;
            /// <summary>
            /// Loaded means the WebData handed over by OnWWWCallback reports itself disposed.
            /// Without that handover, the status stays unloaded even after the bundle is assigned.
            /// </summary>
            public bool IsLoaded
            {
                get
                {
                    return webData != null && webData.IsDisposed;
                }
            }
            /// <summary>
            /// Checked only in OnLoadAssetBundleComplete, where a true value writes the downloaded
            /// bytes to local storage once and is then cleared.
            /// </summary>
            public bool IsNeedSave;

            #region IDisposable 成员

            /// <summary>
            /// Drops the WebData reference and unloads the bundle, so IsLoaded turns false and
            /// later lookups through this status return null.
            /// </summary>
            public void Dispose()
            {
                if (webData != null)
                {
                    webData = null;
                }
                if (assetBundle != null)
                {
                    assetBundle.Unload(mIsUnloadAllLoadedObjects);
                    assetBundle = null;
                }
            }

            #endregion
        }

        /// <summary>
        /// One batch queue entry. type names the mAssetBundles map that holds the file, and
        /// needUnload unloads the bundle right after its download, keeping only the cached copy.
        /// </summary>
        public struct AssetBundleInfo
        {
            public string file;
            public string type;
            public string version;
            public bool needUnload;

            public AssetBundleInfo(string file = "", string type = "", string version = "", bool needUnload = false)
            {
                this.file = file;
                this.type = type;
                this.version = version;
                this.needUnload = needUnload;
            }
        }

        /// <summary>
        /// Config tags are converted to these values by name through CyterixConvert.ToEnum, so a
        /// tag must name a member. Differently spelled members, such as Scene and SCENE or None and
        /// NONE, are separate groups.
        /// </summary>
        public enum ResourceGroup
        {
            General = 0,
            Model,
            Material,
            Texture,
            Font,
            Audio,
            Text,
            Layout,
            Fx,
            // The groups the game's resource configs name.
            Scene,
            SCENE,
            common,
            Package,
            ANIM,
            GameCommon,
            StorySceneTable,
            Gui,
            GuiSharedResource,
            GENERAL_AVATAR_TEXTURE,
            PetTextures,
            FIXED_BG,
            GameUpdate,
            RE_Prefab,
            bgm,
            Gug_Common,
            None,
            AudioFile,
            Other,
            NONE,
            UIPet,
            pet,
            CardAsset,
            Fx_Card_Reward,
        }

        /// <summary>
        /// Asset entries are loaded with Resources.Load from the declared folder; AssetBundle
        /// entries are looked up in the bundle maps.
        /// </summary>
        public enum ResourceType
        {
            Asset = 0,
            AssetBundle,
        }
        
        /// <summary>
        /// Maps each group to its declarations, which LoadResource searches in order. Both config
        /// parsers fill it, and it grows at run time when unknown groups or bundles are met.
        /// </summary>
        private MultiMap<ResourceGroupService.ResourceGroup, ResourceGroupService.ResourceDeclaration> mResourceGroups = new MultiMap<ResourceGroupService.ResourceGroup, ResourceDeclaration>();
        /// <summary>
        /// Maps bundle type name, then bundle file key, to a status. The parsers register files
        /// with a null status, and a status object appears only when a load is set up.
        /// </summary>
        private Dictionary<string, Dictionary<string,ResourceGroupService.AssetBundleStatus>> mAssetBundles = new Dictionary<string, Dictionary<string, ResourceGroupService.AssetBundleStatus>>();
        /// <summary>
        /// Filled by the on-demand LoadAssetBundle and emptied by the completion, failure and
        /// nothing-to-load paths. While a file is listed here, other on-demand callers wait and
        /// AddLoadingQueue does not queue it.
        /// </summary>
        private List<string> mLoadingAssetBundles = new List<string>();            //正在下载的资源列表
        /// <summary>
        /// Entries are only appended; mLoadedAssetBundleCount indexes the current head, and only
        /// ClearLoadedAssetBundleCount empties the list.
        /// </summary>
        private List<AssetBundleInfo> mAssetBundleLoadingQueue = new List<AssetBundleInfo>();   //骨骼和资源下载队列

        /// <summary>
        /// Set false by LoadConfig before a download and set true at the end of ParseConfig.
        /// </summary>
        private bool mIsLoadConfigComplete;
        public bool IsLoadConfigComplete
        {
            get
            {
                return mIsLoadConfigComplete;
            }
        }

        private const string mAttributeAssetBundleType = "Type";
        private const string mAttributeIsAutoLoad = "IsAutoLoad";
        private const string mAttributeAssetBundleFiles = "files";
        private const string mAttributeUseLang = "UseLang";
        private const string mAttributeIsTable = "IsTable";
        /// <summary>
        /// Advanced only by StartNextQueue and by the cached-unload shortcut in LoadAssetBundles,
        /// each time together with a move to the next queue entry.
        /// </summary>
        private int mLoadedAssetBundleCount;        //已经加载骨骼和资源个数
        public int LoadedAssetBundleCount
        {
            get
            {
                return mLoadedAssetBundleCount;
            }
        }
        /// <summary>
        /// True while a queue entry is downloading. The handlers clear it only for the queue head,
        /// so loads of other files do not release the batch.
        /// </summary>
        private bool mIsLoadingAssetBundles = false;
        /// <summary>
        /// Name of the queue entry being fetched, or empty when that entry was already cached.
        /// </summary>
        private string mDownLoadingAssetBundle = "";

        /// <summary>
        /// Captured from the queue head by GetLoadProgressForAssetBundles, so the two properties
        /// below change only while that method is being polled.
        /// </summary>
        private CyterixNetwork.WebData mWebData;
        /// <summary>
        /// Returns 0 with no captured request or on error, 1 once the request is disposed, and
        /// otherwise the request's own progress.
        /// </summary>
        public float LoadingFileProgress
        {
            get
            {
                if (mWebData == null)
                    return 0f;
                if (mWebData.error)
                    return 0f;
                if (mWebData.IsDisposed)
                    return 1f;
                return mWebData.progress;
            }
        }

        public string LoadingFileName
        {
            get
            {
                if (mWebData == null)
                    return "";
                // This is the file name set as UserData when the request was created.
                return mWebData.userData.ToString();
            }
        }

        /// <summary>
        /// Counts every queue entry, including those already done, so it pairs with
        /// LoadedAssetBundleCount.
        /// </summary>
        public int TotalDownLoadFile
        {
            get
            {
                return mAssetBundleLoadingQueue.Count;
            }
        }

        /// <summary>
        /// Disposes every status, unloading each bundle according to its own
        /// IsUnloadAllLoadedObjects, then clears both catalogs; the batch queue and its counters
        /// are left untouched.
        /// </summary>
        protected override void OnCompDestroy()
        {
            foreach (Dictionary<string, AssetBundleStatus> map in mAssetBundles.Values)
            {
                foreach (AssetBundleStatus status in map.Values)
                {
                    if (status != null)
                    {
                        status.Dispose();
                    }
                }
            }
            mAssetBundles.Clear();
            mResourceGroups.Clear();
        }

        /// <summary>
        /// Resets batch state before a new batch: the queue is emptied, the head index returns to 0
        /// and a pending finish callback is dropped. A download still running from the old queue
        /// then ends without advancing anything, because StartNextQueue finds no entries.
        /// </summary>
        public void ClearLoadedAssetBundleCount()
        {
            OnLoadAssetBundleFinish = null;
            mIsLoadingAssetBundles = false;
            mLoadedAssetBundleCount = 0;
            mAssetBundleLoadingQueue.Clear();
        }

        /// <summary>
        /// Weights the current file's own progress at 90 percent and whole finished files at 10
        /// percent. With 4 entries, 1 done and the head at 0.5, loaded is 1.5, giving 1.5/4*0.9 +
        /// 1/4*0.1 = 0.3625. Returns 0 until the config is parsed, and 1 when the queue is empty or
        /// done.
        /// </summary>
        public float GetLoadProgressForAssetBundles()
        {
            if (mIsLoadConfigComplete)
            {
                if (mAssetBundleLoadingQueue.Count > 0)
                {
                    float totalCount = mAssetBundleLoadingQueue.Count;

                    // A head index past the end is logged but still reads as complete.
                    if (totalCount <= mLoadedAssetBundleCount)
                    {
                        if (totalCount < mLoadedAssetBundleCount)
                            Debug.LogWarning("call 'ClearLoadedAssetBundleCount()' before load AssetBundles!");
                        return 1f;
                    }

                    float loaded = 0f;
                    AssetBundleInfo assetBundleInfo = mAssetBundleLoadingQueue[mLoadedAssetBundleCount];
                    Dictionary<string, ResourceGroupService.AssetBundleStatus> map;
                    // If the head's status cannot be found, loaded stays 0 and only the 10 percent
                    // share for finished files is returned; with 4 entries and 1 done, that is
                    // 0.025.
                    if (mAssetBundles.TryGetValue(assetBundleInfo.type, out map))
                    {
                        ResourceGroupService.AssetBundleStatus status;
                        if (map.TryGetValue(assetBundleInfo.file, out status))
                        {
                            CyterixNetwork.WebData data = status.webData;
                            loaded = mLoadedAssetBundleCount + (data == null ? 0f : data.IsDisposed ? 1f : data.progress);

                            // Only running requests are captured; after a file finishes, the
                            // properties keep reporting the previous request until a new running
                            // one is seen here.
                            if (data != null && !data.IsDisposed)
                            {
                                mWebData = data;
                            }
                        }
                    }

                    return loaded / totalCount * 0.9f + mLoadedAssetBundleCount / totalCount * 0.1f;
                }
                else
                {
                    return 1f;
                }
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Invoked by ParseConfig for unrecognized top-level nodes; when unset, those nodes are
        /// ignored.
        /// </summary>
        public OnLoadConfigFunPtr OnLoadConfigCallback;

        /// <summary>
        /// Parses the XML config. Under Resources, each child tag names a group, and each of its
        /// children is a ResourceType tag whose text is a path. Configs children are JSON config
        /// files, loaded one by one before parsing continues. Completion is flagged at the end even
        /// when the root tag does not match.
        /// </summary>
        private IEnumerator ParseConfig(string content)
        {
            SecurityParser doc = new SecurityParser();
            doc.LoadXml(content);
            SecurityElement rootNode = doc.ToXml();

            if (rootNode.Tag == "MelviNixGameConfig")
            {
                foreach (SecurityElement configNode in rootNode.Children)
                {
                    if (configNode.Tag == "Resources")
                    {
                        if (configNode.Children != null)
                        {
                            foreach (SecurityElement configXml in configNode.Children)
                            {
                                // Comment nodes appear as children with this tag and carry no
                                // declaration.
                                if (configXml.Tag == "#comment")
                                    continue;
                                // One try block covers a whole group. A bad group or type tag logs
                                // an error and skips the rest of that group's entries, while the
                                // next group is still read.
                                try
                                {
                                    ResourceGroupService.ResourceGroup resourceGroup = (ResourceGroupService.ResourceGroup)CyterixConvert.ToEnum(typeof(ResourceGroupService.ResourceGroup), configXml.Tag);
                                    foreach (SecurityElement resourceConfigXml in configXml.Children)
                                    {
                                        if (resourceConfigXml.Tag == "#comment")
                                            continue;
                                        ResourceGroupService.ResourceType resourceType = (ResourceGroupService.ResourceType)CyterixConvert.ToEnum(typeof(ResourceGroupService.ResourceType), resourceConfigXml.Tag);
                                        string sIsAutoLoad = resourceConfigXml.Attribute(mAttributeIsAutoLoad);
                                        // A missing IsAutoLoad attribute means true.
                                        bool isAutoLoad = string.IsNullOrEmpty(sIsAutoLoad) ? true : CyterixConvert.ToBool(sIsAutoLoad);
                                        ResourceDeclaration resourceDeclaration = new ResourceDeclaration(resourceConfigXml.Text, resourceType, isAutoLoad);
                                        // The path is made language-specific before it is
                                        // registered anywhere, so the catalog, the table list and
                                        // the bundle map all share the same adjusted key.
                                        resourceDeclaration.path = ParseLanguage(resourceConfigXml.Attribute(mAttributeUseLang), resourceDeclaration.path);
                                        AddTableAssetFileName(resourceConfigXml.Attribute(mAttributeIsTable), resourceDeclaration.path);

                                        mResourceGroups.Add(resourceGroup, resourceDeclaration);
                                        if (resourceType == ResourceType.AssetBundle)
                                        {
                                            //AssetBundle类型声明, 有类型解析出类型， 无类型则为Init类型
                                            string sType = resourceConfigXml.Attribute(mAttributeAssetBundleType);
                                            sType = string.IsNullOrEmpty(sType) ? AssetBundleType.InitGame.ToString() : sType;
                                            // The same path is stored both in the group and, with
                                            // a null status, in the bundle map of its type.
                                            AddAssetBundle(sType, resourceDeclaration.path);
                                        }
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, e.Message);
                                }
                            }
                        }
                    }
                    else if (configNode.Tag == "Configs")
                    {
                        // Waits for every listed JSON config before later siblings are handled and
                        // before completion is flagged.
                        yield return StartCoroutine(LoadConfigs(configNode.Children));
                    }
                    else if (OnLoadConfigCallback != null)
                    {
                        OnLoadConfigCallback(configNode);
                    }
                }
            }
            mIsLoadConfigComplete = true;
        }

        /// <summary>
        /// Searches all groups linearly for the first declaration with this path; values that are
        /// not a List of declarations are skipped. A miss returns the default struct, whose
        /// isAutoLoad is false, so AddLoadingQueue treats undeclared files as not auto-loaded.
        /// </summary>
        private ResourceDeclaration GetResourceDeclaration(string path)
        {
            var enumerator = mResourceGroups.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                List<ResourceDeclaration> list = enumerator.Current as List<ResourceDeclaration>;
                if (list != null)
                {
                    for (int index = 0; index < list.Count; index++)
                    {
                        ResourceDeclaration declaration = list[index];
                        if (declaration.path.Equals(path))
                            return declaration;
                    }
                }
            }
            return new ResourceDeclaration();
        }

        private string ParseLanguage(string sUseLang, string path)
        {
            // An absent or empty UseLang attribute leaves the path unchanged.
            if (!string.IsNullOrEmpty(sUseLang))
            {
                return ParseLanguage(CyterixConvert.ToBool(sUseLang), path);
            }
            return path;
        }

        /// <summary>
        /// Inserts the current FontService.Language before the extension. With Language en,
        /// ui/main.prefab becomes ui/main_en.prefab, and icon becomes icon_en.
        /// </summary>
        private string ParseLanguage(bool useLang, string path)
        {
            if (!useLang)
                return path;

            string[] list = path.Split('.');
            if (list.Length >= 2)
            {
                return list[0] + "_" + FontService.Language + "." + list[1];
            }

            return list[0] + "_" + FontService.Language;
        }

        //下载配置文件相关
        #region
        public static int MAX_REDOWND_COUNT = 60;
        /// <summary>
        /// Number of JSON configs listed under Configs; LoadConfigs waits until mConfigIndex
        /// reaches it.
        /// </summary>
        private int mConfigCount = 0;
        public int LoadingConfigCount
        {
            get
            {
                return mConfigCount;
            }
        }
        /// <summary>
        /// Index of the config being loaded. ParseConfigByJson advances it on any response, and
        /// OnLoadConfigsFailed advances it when the retries run out and the callback allows.
        /// </summary>
        private int mConfigIndex = 0;
        public int LoadedConfigCount
        {
            get
            {
                return mConfigIndex;
            }
        }

        public string DownLoadingAssetBundleName
        {
            get
            {
                return mDownLoadingAssetBundle;
            }
        }

        /// <summary>
        /// Last file name that failed, and its consecutive failure count. The config, bundle and
        /// manifest failure handlers all share these, so the count restarts at 0 whenever a
        /// different name fails.
        /// </summary>
        private string mReloadFile;
        private int mRedownloadCount;

        /// <summary>
        /// load configs
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        private IEnumerator LoadConfigs(ArrayList arrayList)
        {
            // Loads the configs strictly one after another: a download starts only when
            // mConfigIndex changes, and the loop polls once a frame until the index passes the
            // end. If the failure callback returns false, the index stays put and the loop keeps
            // waiting until a RetryLoadDynamicConfig download gets a response.
            if (arrayList != null)
            {
                int lastIndex = -1;
                mConfigIndex = 0;
                mConfigCount = arrayList.Count;
                while (mConfigIndex < mConfigCount)
                {
                    if (lastIndex != mConfigIndex)
                    {
                        lastIndex = mConfigIndex;
                        // Each child's text is a config file name.
                        SecurityElement configNode = arrayList[lastIndex] as SecurityElement;
                        StartCoroutine(LoadConfigByJson(configNode.Text));
                    }
                    yield return false;
                }
            }
        }

        /// <summary>
        /// json读取配置文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private IEnumerator LoadConfigByJson(string file)
        {
            // The file name rides along as UserData, so the failure handler can retry the same
            // file and ParseConfigByJson can recognize the world data file.
            string configFile = GetPath(file);
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "configFile? " + configFile);
            CyterixNetwork net = new CyterixNetwork(configFile);
            net.IsCheckExtraData = false;
            net.IsUseDefaultRootUrl = false;
            net.IsUseVerifyCode = false;
            net.OnLoadDataCompleteCallback = ParseConfigByJson;
            net.OnLoadDataFailedCallback = OnLoadConfigsFailed;
            net.UserData = file;
            yield return StartCoroutine(net.SendData());
        }

        //下载配置时问题报错
        private void OnLoadConfigsFailed(CyterixNetwork.WebData webData)
        {
            // Retries the same file while its consecutive failure count is at most
            // MAX_REDOWND_COUNT. The first failure counts 0, so with a limit of 60 the 62nd
            // failure is the first one handed to the callback, after 61 retries.
            string file_name = webData.userData as string;
            if (string.IsNullOrEmpty(mReloadFile) || mReloadFile != file_name)
            {
                mRedownloadCount = 0;
            }
            else
            {
                ++mRedownloadCount;
            }

            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, string.Format("Load {0} fail!, redownload count {1}", file_name, mRedownloadCount));
            if (mRedownloadCount <= MAX_REDOWND_COUNT)
            {
                mReloadFile = file_name;
                StartCoroutine(LoadConfigByJson(file_name));
            }
            else
            {
                bool is_next = true;
                if (OnLoadConfigsFailedCallback != null)
                    is_next = OnLoadConfigsFailedCallback(file_name);
                // With no callback set, the loader moves on to the next config.
                if(is_next)
                    ++mConfigIndex;
            }
        }
        public void RetryLoadDynamicConfig(string file_name)
        {
            if (string.IsNullOrEmpty(file_name))
                return;

            // Clearing the remembered name makes the next failure of this file count from 0 again.
            mReloadFile = "";
            StartCoroutine(LoadConfigByJson(file_name));
        }

        /// <summary>
        /// Handles one JSON config response. The index is advanced first, so even unparsable text
        /// lets LoadConfigs move on. Under Resources, only AssetBundle entries are read, nested as
        /// bundle type, then group, then a list of attribute objects whose files array holds the
        /// paths.
        /// </summary>
        private void ParseConfigByJson(CyterixNetwork.WebData webData)
        {
            ++mConfigIndex;
            Hashtable json = (Hashtable)CyterixJson.JSON.JsonDecode(webData.text);
            if (json == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "json parse fail! configFile? " + webData.userData);
                return;
            }
            // The raw text is passed on before the Resources section is read.
            if (webData.userData.Equals("game_world_data.txt"))
            {
                if (OnLoadGameWorldDataComplete != null)
                    OnLoadGameWorldDataComplete(webData.text);
            }
            foreach (string key in json.Keys)
            {
                if (key.Equals("Resources"))
                {
                    Hashtable group = (Hashtable)json[key];
                    foreach (System.Collections.DictionaryEntry entry in group)
                    {
                        ResourceType type = (ResourceType)CyterixConvert.ToEnum(typeof(ResourceType), entry.Key.ToString());
                        if (type == ResourceType.AssetBundle)
                        {
                            Hashtable resourceGroup = (Hashtable)entry.Value;
                            foreach (System.Collections.DictionaryEntry info in resourceGroup)
                            {
                                string sType = info.Key.ToString();

                                Hashtable fileInfo = (Hashtable)info.Value;
                                foreach (System.Collections.DictionaryEntry data in fileInfo)
                                {
                                    ResourceGroup resourceGroup2 = (ResourceGroup)CyterixConvert.ToEnum(typeof(ResourceGroup), data.Key.ToString());
                                    ArrayList files = (ArrayList)data.Value;
                                    foreach (Hashtable attribute in files)
                                    {
                                        // Defaults for keys an attribute object omits: no language
                                        // suffix, auto-load, and not a table asset. Without a
                                        // files key, nothing is registered.
                                        bool useLang = false;
                                        bool isAutoLoad = true;
                                        bool is_table = false;
                                        ArrayList values = null;

                                        foreach (System.Collections.DictionaryEntry dictionaryEntry in attribute)
                                        {
                                            // Keys other than these four are ignored.
                                            switch (dictionaryEntry.Key.ToString())
                                            {
                                                case mAttributeUseLang:
                                                    useLang = CyterixConvert.ToBool(dictionaryEntry.Value.ToString());
                                                    break;
                                                case mAttributeIsAutoLoad:
                                                    isAutoLoad = CyterixConvert.ToBool(dictionaryEntry.Value.ToString());
                                                    break;
                                                case mAttributeAssetBundleFiles:
                                                    values = (ArrayList)dictionaryEntry.Value;
                                                    break;
                                                case mAttributeIsTable:
                                                    is_table = CyterixConvert.ToBool(dictionaryEntry.Value.ToString());
                                                    break;
                                            }
                                        }

                                        if (values != null)
                                        {
                                            foreach (string s in values)
                                            {
                                                // Each file takes its attribute object's flags, is
                                                // language-adjusted, and is then registered both
                                                // under its bundle type and in its group.
                                                var resourceDeclaration = new ResourceDeclaration(s, type, isAutoLoad);
                                                resourceDeclaration.path = ParseLanguage(useLang, resourceDeclaration.path);
                                                AddTableAssetFileName(is_table, resourceDeclaration.path);

                                                AddAssetBundle(sType, resourceDeclaration.path);

                                                mResourceGroups.Add(resourceGroup2, resourceDeclaration);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers a bundle path under a type with a null status, creating the type map on first
        /// use; NewAssetBundleStatus makes the status object later.
        /// </summary>
        private void AddAssetBundle(string sType, string path)
        {
            Dictionary<string, AssetBundleStatus> map;
            if (mAssetBundles.ContainsKey(sType))
            {
                map = mAssetBundles[sType];
            }
            else
            {
                map = new Dictionary<string, AssetBundleStatus>();
                mAssetBundles.Add(sType, map);
            }

            map.Add(path, null);
        }

        private void OnLoadConfigComplete(CyterixNetwork.WebData webData)
        {
            // This is LoadConfig's default completion; the parse ends by setting
            // mIsLoadConfigComplete.
            StartCoroutine(ParseConfig(webData.text));
        }

        private void OnLoadAssetBundleComplete(CyterixNetwork.WebData webData)
        {
            // Stores the bundle in its status, saves the bytes if asked, releases on-demand
            // waiters and moves the batch queue on. The status is looked up by the type and file
            // carried on the request, so a load started under one type is matched only in that
            // type's map.
            string file = (string)webData.userData;
            // Cleared first, for the queue head only, so that StartNextQueue can start the next download.
            if (mLoadedAssetBundleCount < mAssetBundleLoadingQueue.Count && mAssetBundleLoadingQueue[mLoadedAssetBundleCount].file == file)
                mIsLoadingAssetBundles = false;
            Dictionary<string, ResourceGroupService.AssetBundleStatus> map = GetAssetBundles(webData.assetBundleType);
            if (map == null || !map.ContainsKey(file))
            {
                CyterixDebug.Log(
                    CyterixDebug.Type.System,
                    CyterixDebug.Level.Warning,
                    "load " + file + " assetBundle complete but not in dictionary!"
                    );
            }
            else
            {
                ResourceGroupService.AssetBundleStatus status = map[file];
                status.assetBundle = webData.assetBundle;
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, "load " + file + " assetBundle complete");

                // The saved name is the part after the last slash: bundles/ui/shop.unity3d is
                // saved as shop.unity3d.
                if (status.IsNeedSave)
                {
                    //save assetBundle data
                    string fileName = file.Substring(file.LastIndexOf("/") + 1);
                    SaveAssetBundleData(fileName, status);
                    status.IsNeedSave = false;
                }
            }

            // Removing the file ends the wait in the on-demand LoadAssetBundle and lets
            // AddLoadingQueue queue the file again later.
            if (mLoadingAssetBundles.Contains(file))
            {
                mLoadingAssetBundles.Remove(file);
            }

            //load next assetBundle file
            StartNextQueue(file);
        }

        /// <summary>
        /// Assigned by LoadAssetBundles, added to by DownLoadAssetBundles, and cleared once it
        /// fires.
        /// </summary>
        public event OnLoadAssetBundleFinishFunPtr OnLoadAssetBundleFinish;
        public OnLoadConfigsFailedFunPtr OnLoadConfigsFailedCallback;
        public OnLoadGameWorldDataCompleteFunPtr OnLoadGameWorldDataComplete;
        public OnLoadAssetBundleFailedFunPtr OnLoadAssetBundleFailedCallback;

        private void OnLoadAssetBundleFailed(CyterixNetwork.WebData webData)
        {
            // Retries only requests created with IsReloading, which batch loads use; on-demand and
            // dependency loads pass false and go straight to giving up. Failures are counted as in
            // OnLoadConfigsFailed.
            string file = webData.userData as string;
            if (string.IsNullOrEmpty(mReloadFile) || mReloadFile != file)
            {
                mRedownloadCount = 0;
            }
            else
            {
                ++mRedownloadCount;
            }

            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Load AssetBundle " + file + " failed!!! redownload count: " + mRedownloadCount);
            if (webData.isReloading && mRedownloadCount <= MAX_REDOWND_COUNT)
            {
                mReloadFile = file;
                StartCoroutine(LoadAssetBundle(file, webData.assetBundleType, webData.isReloading, webData.version));
            }
            else
            {
                // Cleared for the queue head only, as on completion.
                if (mLoadedAssetBundleCount < mAssetBundleLoadingQueue.Count && mAssetBundleLoadingQueue[mLoadedAssetBundleCount].file == file)
                    mIsLoadingAssetBundles = false;
                if (mLoadingAssetBundles.Contains(file))
                {
                    mLoadingAssetBundles.Remove(file);
                }

                // Without a callback, the queue moves on. A false return leaves the head
                // unchanged, so the batch resumes only when this file is loaded through
                // RetryLoadAssetBundle or a new LoadAssetBundles call restarts the head.
                bool is_next = true;
                if (OnLoadAssetBundleFailedCallback != null)
                {
                    is_next = OnLoadAssetBundleFailedCallback(webData);
                }

                if (is_next)
                {
                    StartNextQueue(file);
                }
            }
        }

        /// <summary>
        /// 重试下载资源包
        /// </summary>
        /// <param name="webData"></param>
        public void RetryLoadAssetBundle(CyterixNetwork.WebData webData)
        {
            // Reissues the failed request with the same type, reload flag and version; clearing
            // the remembered name resets its failure count.
            if (webData == null)
                return;

            mReloadFile = "";
            string file = webData.userData as string;

            StartCoroutine(LoadAssetBundle(file, webData.assetBundleType, webData.isReloading, webData.version));
        }

        public event OnSaveAssetBundleCompleteFunPtr OnSaveAssetBundleCompleteCallback;
        private void SaveAssetBundleData(string fileName, AssetBundleStatus assetBundleStatus)
        {
            string path = GetDataPath(true, false) + fileName;

            //create file
            FileStream fs = new FileStream(path, FileMode.Create);
            fs.Write(assetBundleStatus.webData.bytes, 0, assetBundleStatus.webData.bytes.Length);
            fs.Close();

            Debug.Log("File: " + assetBundleStatus.webData.userData + " is Save in Android in " + path);

            if(OnSaveAssetBundleCompleteCallback != null)
                    OnSaveAssetBundleCompleteCallback(fileName);
        }

    	private void OnWWWCallback(CyterixNetwork.WebData webData)
    	{
            // Links the request's WebData to an existing status, which IsLoaded depends on; a
            // missing status or an unknown type leaves nothing linked.
            string file = webData.userData as string;
            if (string.IsNullOrEmpty(file))
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "file is empty!!!");
                return;
            }
            
            if (mAssetBundles.ContainsKey(webData.assetBundleType))
            {
                Dictionary<string, AssetBundleStatus> temp = mAssetBundles[webData.assetBundleType];
                if (temp.ContainsKey(file))
                {
                    AssetBundleStatus status = temp[file];
                    if (status != null)
                    {
                        status.webData = webData;
                    }
                }
            }
    	}

        /// <summary>
        /// Waits until ParseConfig sets the flag, unless a custom callback is given.
        /// </summary>
        public IEnumerator LoadConfig(string file, string version = "", CyterixNetwork.LoadDataCompleteCallbackFunPtr callback = null, CyterixNetwork.LoadDataFailedCallbackFunPtr failed_callback = null)
        {
            // An empty file name does nothing. The URL comes from GetPath, where the version
            // becomes a query only in the web player; here it is also set on the request.
            if (!string.IsNullOrEmpty(file))
            {
                string configFile = GetPath(file, version);
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "configFile? " + configFile);
                CyterixNetwork net = new CyterixNetwork(configFile);
                net.IsCheckExtraData = false;
                net.IsUseDefaultRootUrl = false;
                net.IsUseVerifyCode = false;
                net.OnLoadDataCompleteCallback = callback == null ? OnLoadConfigComplete : callback;
                net.OnLoadDataFailedCallback = failed_callback;
                net.Version = version;
                // Reset before sending, so the wait below cannot pass on an earlier config's
                // completion.
                mIsLoadConfigComplete = false;
                yield return StartCoroutine(net.SendData());
                while (!mIsLoadConfigComplete && callback == null)
                    yield return false;
            }
        }

        public IEnumerator LoadConfigFromResources(string file, OnLoadConfigFromResourcesFunPtr callback = null)
        {
            string path = string.Format("Config/{0}", file);
            TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "LoadConfigFromResources fail! ");
                yield break;
            }

            if (callback == null)
                yield return StartCoroutine(ParseConfig(textAsset.text));
            else
                callback(textAsset.text);
        }

        public string GetDataPath(bool isFromURL = false, bool isLoadData = true)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor
              || Application.platform == RuntimePlatform.OSXEditor)
            {
                string str = isLoadData ? "file://" : "";
                return str + Application.dataPath + "/AssetBundles/" + InstanceService<SingletonService>.Instance._BuildTarget + "/";
            }
            else
            {
                if (isFromURL)
                {
                    string str = isLoadData ? "file://" : "";
                    return str + Application.persistentDataPath + "/";
                }
                else
                    return "jar:file://" + Application.dataPath + "!/assets/";
            }
        }

        private string GetiPhonePath()
        {
            // Cuts the last five characters of dataPath, then its last path segment, and appends
            // Documents: /a/b/App/Data becomes /a/b/App, then /a/b, then /a/b/Documents/.
            string path_temp = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path_temp = path_temp.Substring(0, path_temp.LastIndexOf('/'));
            return path_temp + "/Documents/";
        }

        //判断文件是否已经存在本地
        public bool IsHaveFile(string fileName, bool isFromURL = false)
        {
            string fileFullName = GetDataPath(isFromURL, false) + fileName;
            return System.IO.File.Exists(fileFullName);
        }

        private string GetPath(string file, string version = null, bool is_table_asset = false)
        {
            // Builds the download URL. In the web player, it sits next to the page, with ?version=
            // when a version is given. In download mode, table assets live under
            // TableAssetUrl<target>/tables/ and others under DataUrl<target>/. Otherwise it is the
            // packaged or editor folder. Outside the web player, the version is not part of the
            // URL and is set on the request instead.
            if (Application.isWebPlayer)
            {
                return Path.Combine(Path.GetDirectoryName(Application.absoluteURL) ?? "", file) + (string.IsNullOrEmpty(version) ? "" : "?version=" + version);
            }
            else
            {
                if (InstanceService<SingletonService>.Instance._UseDownload)
                {
                    if (is_table_asset)
                        return string.Format("{0}{1}/tables/{2}", Singleton<UrlService>.Instance.TableAssetUrl, InstanceService<SingletonService>.Instance._BuildTarget, file);
                    else
                        return string.Format("{0}{1}/{2}", Singleton<UrlService>.Instance.DataUrl, InstanceService<SingletonService>.Instance._BuildTarget, file);
                }
                else
                {
                    return GetDataPath(false) + file;
                }
            }
        }

        private void NewAssetBundleStatus(string key, Dictionary<string, AssetBundleStatus> map)
        {
            // Makes sure the key has a status object. An existing one is kept, so its loaded
            // bundle and WebData survive; null entries are replaced.
            if (map.ContainsKey(key))
            {
                AssetBundleStatus status = map[key];
                if (status == null)
                {
                    map[key] = new AssetBundleStatus();
                }
            }
            else
            {
                map.Add(key, new AssetBundleStatus());
            }
        }

        private IEnumerator LoadAssetBundle(string file, string assetBundleType, bool is_reloading = false, string version = null)
        {
            // Starts one bundle download once Unity's cache is ready. The file goes in UserData
            // and the type in AssetBundleType, which the completion, failure and WWW handlers use
            // to find the status. Table assets use the table manifest and the table URL. In the
            // editor, a file absent from the manifest only logs a warning.
            if (!string.IsNullOrEmpty(file))
            {
                while (!Caching.ready)
                    yield return false;

                bool is_table = IsTableAsset(file);
                if (CyterixUtils.IsInWindowEditor)
                {
                    AssetBundleManifest manifest = is_table ? CyterixNetwork.TableAssetManifest : CyterixNetwork.Manifest;
                    if (manifest != null)
                    {
                        Hash128 hash128 = manifest.GetAssetBundleHash(file);
                        if (Hash128IsInvalid(hash128))
                        {
                            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("the asset '{0}' not in Manifest!", file));
                        }
                    }
                }

                string url = GetPath(file, version, is_table);
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "LoadAssetBundle " + url + " assetBundleType: " + assetBundleType + " version:" + version);
                CyterixNetwork net = new CyterixNetwork(url);
                net.IsReloading = is_reloading;
                net.IsCheckExtraData = false;
                net.IsUseDefaultRootUrl = false;
                net.IsUseVerifyCode = false;
                net.Version = version;
                net.UserData = file;
                net.IsLoadTableAssetManifest = is_table;
                net.AssetBundleType = assetBundleType;
                net.OnLoadDataCompleteCallback = OnLoadAssetBundleComplete;
                net.OnLoadDataFailedCallback = OnLoadAssetBundleFailed;
                net.OnWWWCallback = OnWWWCallback;
                yield return StartCoroutine(net.SendData());
            }
        }

        private bool IsTableAsset(string file)
        {
            // Matches by substring: a file counts as a table asset when any registered table file
            // name occurs within it.
            return Contains(file, mTableAssetFileNames);
        }

        private void AddTableAssetFileName(string is_table, string file_name)
        {
            // A missing or empty attribute means not a table.
            bool b_is_table = !string.IsNullOrEmpty(is_table) && CyterixConvert.ToBool(is_table);
            AddTableAssetFileName(b_is_table, file_name);
        }

        private void AddTableAssetFileName(bool is_table, string file_name)
        {
            // Each name is kept once.
            if (is_table && !mTableAssetFileNames.Contains(file_name))
            {
                mTableAssetFileNames.Add(file_name);
            }
        }

        private CyterixSTL.List<string> mTableAssetFileNames = new CyterixSTL.List<string>();     //资源包文件名中，带 tb_key 的文件名列表

        #region 下载 AssetBundle

        private CyterixSTL.List<string> mSkipDownloadAssetBundleTypes = new CyterixSTL.List<string>();
        public void AddSkipDownloadAssetBundleType(string assetBundleType)
        {
            // Types are matched by substring in IsSkipDownload, so one added name skips every type
            // containing it, both in the InitGame batch and in IsNeedDownLoad.
            mSkipDownloadAssetBundleTypes.Add(assetBundleType);
        }
        private bool IsSkipDownload(string key)
        {
            return Contains(key, mSkipDownloadAssetBundleTypes);
        }
        private bool Contains(string key, CyterixSTL.List<string> list)
        {
            // Returns true on the first list entry that is a substring of key; an empty list gives
            // false.
            bool is_find = false;
            for (int i = 0; i < list.Count; i++)
            {
                string temp = list[i];
                if (key.Contains(temp))
                {
                    is_find = true;
                    break;
                }
            }
            return is_find;
        }

        public void LoadAssetBundles(string assetBundleType, string version = null, OnLoadAssetBundleFinishFunPtr call = null)
        {
            // Queues a batch and starts it; the finish callback replaces any earlier one. InitGame
            // queues every registered type in sorted order except skipped ones, and its
            // non-InitGame types are queued download-only. Any other known type queues its
            // auto-load files to stay loaded. An unknown type queues nothing, so the callback
            // fires at once, or when a running batch ends.
            OnLoadAssetBundleFinish = call;

            if (assetBundleType == AssetBundleType.InitGame.ToString())
            {
                CyterixSTL.List<string> list = mAssetBundles.SortedKey;
                int count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    string type = list[i];
                    if (!IsSkipDownload(type))
                    {
                        AddLoadingQueue(type, version, true);
                    }
                }
            }
            else if (mAssetBundles.ContainsKey(assetBundleType))
            {
                AddLoadingQueue(assetBundleType, version, false);
            }

            LoadAssetBundles();
        }

        private void AddLoadingQueue(string type, string version, bool justDownLoad)
        {
            // Appends, in sorted key order, the type's files that are neither loaded nor in an
            // on-demand load, creating their status objects. needUnload depends on the case:
            // InitGame files are unloaded unless declared auto-load, download-only files are
            // always unloaded, and a plain typed load queues only auto-load files and keeps them
            // loaded.
            Dictionary<string, AssetBundleStatus> temp;
            if (!mAssetBundles.TryGetValue(type, out temp))
                return;
            CyterixSTL.List<string> list = temp.SortedKey;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                string file = list[i];
                ResourceGroupService.ResourceDeclaration declaration = GetResourceDeclaration(file);
                if (type == AssetBundleType.InitGame.ToString())
                {
                    NewAssetBundleStatus(file, temp);
                    if (!temp[file].IsLoaded
                        && !mLoadingAssetBundles.Contains(file))
                    {
                        mAssetBundleLoadingQueue.Add(new AssetBundleInfo(file, type, version, !declaration.isAutoLoad));
                    }
                }
                else if (justDownLoad)
                {
                    NewAssetBundleStatus(file, temp);
                    if (!temp[file].IsLoaded
                        && !mLoadingAssetBundles.Contains(file))
                    {
                        mAssetBundleLoadingQueue.Add(new AssetBundleInfo(file, type, version, true));
                    }
                }
                else if (declaration.isAutoLoad)
                {
                    NewAssetBundleStatus(file, temp);
                    if (!temp[file].IsLoaded
                       && !mLoadingAssetBundles.Contains(file))
                    {
                        mAssetBundleLoadingQueue.Add(new AssetBundleInfo(file, type, version));
                    }
                }
            }
        }

        private void LoadAssetBundles()
        {
            int queueCount = mAssetBundleLoadingQueue.Count;
            // Starts the head entry unless a download is already running; the running chain
            // reaches entries appended meanwhile through StartNextQueue. Once the head index has
            // passed the end, the finish callback fires a single time and is cleared.
            if (mIsLoadingAssetBundles)
            {
                return;
            }
            if (queueCount == 0 || mLoadedAssetBundleCount >= queueCount)
            {
                //清空且结束回调
                if (OnLoadAssetBundleFinish != null)
                {
                    OnLoadAssetBundleFinish();
                }
                OnLoadAssetBundleFinish = null;
                return;
            }
            AssetBundleInfo data = mAssetBundleLoadingQueue[mLoadedAssetBundleCount];
            // A download-only entry already in the cache needs no request. Its status is disposed
            // and cleared, and the queue moves on at once through a recursive call.
            if (data.needUnload && IsVersionCached(data.file, data.version))
            {
                UnLoadAssetBundle(mAssetBundles[data.type], data.file);
                mLoadedAssetBundleCount++;
                LoadAssetBundles();
                return;
            }
            // The name is exposed only when a real download is needed.
            mDownLoadingAssetBundle = IsVersionCached(data.file, data.version) ? "" : data.file;
            mIsLoadingAssetBundles = true;
            // Batch loads pass true for is_reloading, so their failures are retried.
            StartCoroutine(LoadAssetBundle(data.file, data.type, true, data.version));
        }

        private void StartNextQueue(string file)
        {
            // Advances only when the finished file is the queue head, unloading it first if it was
            // queued download-only. Files finished by on-demand or dependency loads do not match
            // and only log a warning.
            if (mLoadedAssetBundleCount < mAssetBundleLoadingQueue.Count)
            {
                AssetBundleInfo data = mAssetBundleLoadingQueue[mLoadedAssetBundleCount];
                if (data.file == file)
                {
                    if (data.needUnload)
                    {
                        UnLoadAssetBundle(data.type, file);
                    }
                    mLoadedAssetBundleCount++;
                    LoadAssetBundles();
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, string.Format("the file is not same! file: {0}, queue: {1}, load count: {2}", file, data.file, mLoadedAssetBundleCount));
                }
            }
        }

        private bool IsQueuedInBatch(string file)
        {
            // True only while a batch runs and the file sits at or after the head, meaning the
            // batch will still load it.
            if (!mIsLoadingAssetBundles)
                return false;
            for (int i = mLoadedAssetBundleCount; i < mAssetBundleLoadingQueue.Count; i++)
            {
                if (mAssetBundleLoadingQueue[i].file == file)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 现有资源的 version 是否全部为目标 version
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool IsNeedDownLoad(string version)
        {
            // Returns true as soon as any registered file in a non-skipped type is not cached for
            // this version. Returns false when all are cached or nothing is registered.
            CyterixSTL.List<string> list = mAssetBundles.SortedKey;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                string type = list[i];
                if (IsSkipDownload(type))
                {
                    continue;
                }
                Dictionary<string, AssetBundleStatus> temp;
                if (mAssetBundles.TryGetValue(type, out temp))
                {
                    CyterixSTL.List<string> files = temp.SortedKey;
                    int fileCount = files.Count;
                    for (int j = 0; j < fileCount; j++)
                    {
                        string file = files[j];
                        if (!IsVersionCached(file, version))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        //Sync Load Resource from Url
        public IEnumerator LoadAssetBundle(string assetBundleType, ResourceGroup group, string file, string version = null)
        {
            // Loads one bundle on demand, with its dependencies, one call at a time.
            // mIsLoadingFromURL makes later callers wait, and a file already in
            // mLoadingAssetBundles is waited on instead of being fetched twice. Afterwards,
            // mIsDestroyed tells whether the bundle object is absent. An empty type searches every
            // type in sorted order; an unknown type leaves mIsDestroyed false.
            if (!string.IsNullOrEmpty(file))
            {
                while (!Caching.ready)
                    yield return false;

                while (mIsLoadingFromURL)
                    yield return false;

                mIsLoadingFromURL = true;
                if (mLoadingAssetBundles.Contains(file))
                {
                    //等待前一个加载完毕
                    while (mLoadingAssetBundles.Contains(file))
                        yield return false;
                }
                else
                {
                    AssetBundleStatus status = null;
                    // Takes the status from the first type, in sorted order, that lists the file.
                    CyterixSTL.List<string> path = mAssetBundles.SortedKey;
                    int len = path.Count;
                    for (int i = 0; i < len; i++)
                    {
                        string key = path[i];
                        Dictionary<string, AssetBundleStatus> temp = mAssetBundles[key];
                        if (temp.ContainsKey(file))
                        {
                            status = temp[file];
                            break;
                        }
                    }

                    if (status != null)
                    {
                        // A declared file whose status exists is waited on while the running batch
                        // still has it queued; otherwise it is loaded here.
                        while (!status.IsLoaded && IsQueuedInBatch(file))
                            yield return false;
                    }
                    if (status == null || !status.IsLoaded)
                    {
                        // These are warnings only; the load goes ahead either way.
                        if (!string.IsNullOrEmpty(assetBundleType))
                        {
                            if (CyterixUtils.IsInWindowEditor && !IsVersionCached(file, version))
                                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("the file {0} not in config!!! type: {1} / group: {2}", file, assetBundleType, group));

                            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("make sure use 'LoadAssetBundles({0})' before load asset: {1}", assetBundleType, file));
                        }
                        // Added before the dependency chain so that a second caller for the same
                        // file waits. The completion or failure handler removes it, or
                        // LoadAllDependencies does when nothing needs loading.
                        mLoadingAssetBundles.Add(file);
                        yield return StartCoroutine(LoadAllDependencies(assetBundleType, group, file, version));
                    }
                }
                // Released only after the whole dependency chain returns, so on-demand loads never
                // overlap.
                mIsLoadingFromURL = false;
                mIsDestroyed = false;

                if (string.IsNullOrEmpty(assetBundleType))
                {
                    CyterixSTL.List<string> path = mAssetBundles.SortedKey;
                    int len = path.Count;
                    for (int i = 0; i < len; i++)
                    {
                        string key = path[i];
                        Dictionary<string, AssetBundleStatus> temp = mAssetBundles[key];
                        if (temp.ContainsKey(file))
                        {
                            AssetBundleStatus status = temp[file];
                            mIsDestroyed = (status == null || status.assetBundle == null);
                            break;
                        }
                    }
                }
                else if (mAssetBundles.ContainsKey(assetBundleType))
                {
                    Dictionary<string, AssetBundleStatus> temp = mAssetBundles[assetBundleType];
                    if (temp.ContainsKey(file))
                    {
                        AssetBundleStatus status = temp[file];
                        mIsDestroyed = (status == null || status.assetBundle == null);
                    }
                }
            }
        }

        /// <summary>
        /// Upper bound in seconds for a random delay before an on-demand download in
        /// LoadResourceFromUrl; 0 or less means no delay.
        /// </summary>
        public float _DelaySendSecond = -1f;

        public IEnumerator LoadResourceFromUrl(string assetBundleType, ResourceGroup group, string file, string version = null, OnLoadResourceFromUrlFunPtr callback = null)
        {
            if (string.IsNullOrEmpty(file))
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "LoadResourceFromUrl fail! file name is null or empty");
                yield break;
            }

            UnityEngine.Object res = LoadResource(group, file, assetBundleType, false);
            if (res == null)
            {
                if (_DelaySendSecond > 0f)
                {
                    // The delay is drawn by CyterixUtils.Random between 0.1 and _DelaySendSecond.
                    float sec = CyterixUtils.Random(0.1f, _DelaySendSecond);
                    yield return new WaitForSeconds(sec);
                }
                yield return StartCoroutine(LoadAssetBundle(assetBundleType, group, string.Format("{0}.unity3d", file), version));
                res = LoadResource(group, file, assetBundleType, false);
            }

            if (callback != null)
            {
                // Only a slash after the first character triggers the trim: ui/icons/sword gives
                // sword.
                if (file.LastIndexOf("/") > 0)
                    file = file.Substring(file.LastIndexOf("/") + 1);
                // The callback receives the asset, looked up again after any download.
                callback(res, group, file);
            }
        }

        /// <summary>
        /// Set by the on-demand LoadAssetBundle after each call, and by the bundle lookup whenever
        /// it meets a status without a bundle.
        /// </summary>
        public bool IsDestroyed
        {
            get
            {
                return mIsDestroyed;
            }
        }

        /// <summary>
        /// As above, for an asset kept in a bundle of another name: that bundle is fetched first
        /// when the asset is not loaded yet.
        /// </summary>
        public IEnumerator LoadResourceFromUrl(string assetBundleType, ResourceGroup group, string file, string version, OnLoadResourceFromUrlFunPtr callback, string assetBundleName)
        {
            if (!string.IsNullOrEmpty(assetBundleName) && !string.IsNullOrEmpty(file) && LoadResource(group, file, assetBundleType, false) == null)
                yield return StartCoroutine(LoadAssetBundle(assetBundleType, group, string.Format("{0}.unity3d", assetBundleName), version));
            yield return StartCoroutine(LoadResourceFromUrl(assetBundleType, group, file, version, callback));
        }

        /// <summary>
        /// The asset if it is already at hand (in Resources or a loaded bundle), without a
        /// download; null otherwise.
        /// </summary>
        public UnityEngine.Object GetLoadedResource(ResourceGroup group, string file, string assetBundleType = null)
        {
            return LoadResource(group, file, assetBundleType, false);
        }

        /// <summary>
        /// Looks the asset up on the next frame and hands the result, null when it is not at hand,
        /// to the callback with the group and file. With isAnyGroup, a miss in the group is looked
        /// up in the bundle named assetBundleName.
        /// </summary>
        public void LoadResourceAsync(ResourceGroup group, string file, OnLoadResourceFromUrlFunPtr callback, string assetBundleType, string assetBundleName, bool isAnyGroup)
        {
            StartCoroutine(WaitLoadResourceAsync(group, file, callback, assetBundleType, assetBundleName, isAnyGroup));
        }

        private IEnumerator WaitLoadResourceAsync(ResourceGroup group, string file, OnLoadResourceFromUrlFunPtr callback, string assetBundleType, string assetBundleName, bool isAnyGroup)
        {
            // The one-frame wait makes the callback run after LoadResourceAsync has returned,
            // never inside it.
            yield return null;
            UnityEngine.Object res = LoadResource(group, file, assetBundleType, false);
            if (res == null && isAnyGroup && !string.IsNullOrEmpty(assetBundleName))
                res = LoadResourceByAssetBundleStatus(group, assetBundleName, file, assetBundleType);
            if (callback != null)
                callback(res, group, file);
        }

        public UnityEngine.Object LoadResource(ResourceGroup group, string file, string assetBundleType = null, bool showLog = true)
        {
            if (!mResourceGroups.ContainsKey(group))
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "There's no " + group + " ResourceGroup!!!");
                ResourceDeclaration declaration = new ResourceDeclaration(group.ToString(), ResourceType.Asset, true);
                mResourceGroups.Add(group, declaration);
            }

            UnityEngine.Object asset = null;
            CyterixSTL.List<ResourceDeclaration> list = mResourceGroups[group];
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                ResourceDeclaration declaration = list[i];
                if (declaration.type == ResourceType.Asset)
                {
                    if (group == ResourceGroup.Texture)
                        asset = Resources.Load(declaration.path + "/" + file, typeof(Texture));
                    else
                        asset = Resources.Load(declaration.path + "/" + file);

                    if (asset != null)
                    {
                        break;
                    }
                }
                else
                {
                    asset = LoadResourceByAssetBundleStatus(group, declaration.path, file, assetBundleType);
                    if (asset != null)
                    {
                        // In the editor, shaders of assets taken from bundles are refreshed by
                        // name before use.
                        if (CyterixUtils.IsInWindowEditor)
                            SetShader(asset, group);
                        break;
                    }
                }
            }

            if (asset == null)
            {
                if (showLog)
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("the file '{0}' loading fail! group:{1}, assetBundleType:{2}", file, group, assetBundleType));

                // General has no further fallback.
                if (group == ResourceGroup.General)
                    return null;
                //获取general库的
                list = mResourceGroups[ResourceGroup.General];
                count = list.Count;
                for (int i = 0; i < count; i++)
                {
                    ResourceDeclaration declaration = list[i];
                    if (declaration.type == ResourceType.Asset)
                    {
                        if (group == ResourceGroup.Texture)
                            asset = Resources.Load(declaration.path + "/" + file, typeof(Texture));
                        else
                            asset = Resources.Load(declaration.path + "/" + file);

                        if (asset != null)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // The fallback ignores assetBundleType and searches bundles of every type.
                        asset = LoadResourceByAssetBundleStatus(group, declaration.path, file);
                        if (asset != null)
                        {
                            if (CyterixUtils.IsInWindowEditor)
                                SetShader(asset, group);
                            break;
                        }
                    }
                }
            }

            return asset;
        }

        private UnityEngine.Object LoadResourceByAssetBundleStatus(ResourceGroup group, string path, string file, string assetBundleType = null)
        {
            Dictionary<string, AssetBundleStatus> map;
            // With a known type, only that type's map is searched. With no type or an unknown one,
            // each map is tried in turn and the first hit wins.
            if (!string.IsNullOrEmpty(assetBundleType) && mAssetBundles.ContainsKey(assetBundleType))
            {
                map = mAssetBundles[assetBundleType];
                return LoadResource(group, path, file, map);
            }

            foreach (Dictionary<string, AssetBundleStatus> data in mAssetBundles.Values)
            {
                if (data != null)
                {
                    UnityEngine.Object asset = LoadResource(group, path, file, data);
                    if (asset != null)
                        return asset;
                }
            }

            return null;
        }

        /// <summary>
        /// 每次1个
        /// </summary>
        /// <param name="group"></param>
        /// <param name="path"></param>
        /// <param name="file"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        private UnityEngine.Object LoadResource(ResourceGroup group, string path, string file, Dictionary<string, AssetBundleStatus> map)
        {
            // path is the bundle key; an unregistered key or a null status gives null without any
            // log.
            if (!map.ContainsKey(path))
                return null;
            AssetBundleStatus status = map[path];
            if (status == null)
                return null;
            // A status without a bundle, either set up but not yet downloaded or disposed
            // directly, sets mIsDestroyed.
            if (status.assetBundle == null)
            {
                mIsDestroyed = true;
                return null;
            }
            if (group == ResourceGroup.Texture)
                return status.assetBundle.LoadAsset(file, typeof(Texture));
            return status.assetBundle.LoadAsset(file);
        }

        /// <summary>
        /// Held by the on-demand LoadAssetBundle for its whole run.
        /// </summary>
        private bool mIsLoadingFromURL = false;
        /// <summary>
        /// Read through IsDestroyed.
        /// </summary>
        private bool mIsDestroyed = false;

        private void SetShader(UnityEngine.Object obj, ResourceGroup resourceGroup)
        {
            // Refreshes a Material directly, or, for a GameObject, the shared materials of every
            // Renderer and the material of every Projector in it, inactive children included;
            // other object types are left alone.
            switch (resourceGroup)
            {
                case ResourceGroup.Texture:
                case ResourceGroup.Layout:
                case ResourceGroup.Text:
                case ResourceGroup.Audio:
                    return;
            }

            if (obj is Material)
            {
                SetShader(new Material[] { obj as Material });
            }
            else if (obj is GameObject)
            {
                GameObject gameObj = (GameObject)obj;
                Renderer[] renderers = gameObj.GetComponentsInChildren<Renderer>(true);
                int len = renderers.Length;
                while (len > 0)
                {
                    --len;
                    SetShader(renderers[len].sharedMaterials);
                }

                Projector[] projectors = gameObj.GetComponentsInChildren<Projector>(true);
                int len2 = projectors.Length;
                while (len2 > 0)
                {
                    --len2;
                    SetShader(new Material[] { projectors[len2].material });
                }
            }
        }

        private void SetShader(Material[] materials)
        {
            // Replaces each shader with the one Shader.Find returns for the same name, so the
            // material uses the shader loaded in the running player. A name that cannot be found
            // is logged and left as it is.
            int len = materials.Length;
            while (len > 0)
            {
                --len;
                Material material = materials[len];
                if (material == null || material.shader == null)
                    continue;
                string shaderName = material.shader.name;
                Shader shader = Shader.Find(shaderName);
                if (shader != null)
                    material.shader = shader;
                else
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "unable to refresh shader: " + shaderName + " in material " + material.name);
            }
        }

        #region 加载 AssetBundle 的 manifest
        /// <summary>
        /// Only one callback pair is held, so starting another manifest load replaces the callbacks
        /// of one still running.
        /// </summary>
        private OnLoadManifestFunPtr OnLoadManifestComplete;
        private OnLoadManifestFunPtr OnLoadManifestFailed;

        public void StartLoadAssetBundleManifest(string version, OnLoadManifestFunPtr complete_callback, OnLoadManifestFunPtr failed_callback)
        {
            CyterixNetwork net = NewManifestNetwork(false, version, complete_callback, failed_callback);
            StartCoroutine(net.SendData());
        }

        public void StartLoadTableAssetManifest(string version, OnLoadManifestFunPtr complete_callback, OnLoadManifestFunPtr failed_callback)
        {
            CyterixNetwork net = NewManifestNetwork(true, version, complete_callback, failed_callback);
            StartCoroutine(net.SendData());
        }

        private CyterixNetwork NewManifestNetwork(bool is_table_asset, string version, OnLoadManifestFunPtr complete_callback, OnLoadManifestFunPtr failed_callback)
        {
            // The manifest bundle is named tables for table assets and after the build target
            // otherwise; in download mode that gives TableAssetUrl<target>/tables/tables or
            // DataUrl<target>/<target>. The URL doubles as UserData, so failure counting is keyed
            // by it.
            string file = is_table_asset ? "tables" : InstanceService<SingletonService>.Instance._BuildTarget.ToString("");
            var url = GetPath(file, version, is_table_asset);

            CyterixNetwork net = new CyterixNetwork(url);
            net.IsCheckExtraData = false;
            net.IsUseDefaultRootUrl = false;
            net.IsUseVerifyCode = false;
            net.UserData = url;
            net.Version = version;
            net.IsLoadTableAssetManifest = is_table_asset;
            net.OnLoadDataCompleteCallback = OnLoadAssetBundleManifestComplete;
            net.OnLoadDataFailedCallback = OnLoadAssetBundleManifestFailed;

            OnLoadManifestComplete = complete_callback;
            OnLoadManifestFailed = failed_callback;

            return net;
        }

        private void OnLoadAssetBundleManifestComplete(CyterixNetwork.WebData webData)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "Load Asset Bundle Manifest Complete!");
            AssetBundle bundle = webData.assetBundle;
            // Reads the asset named AssetBundleManifest and stores it on CyterixNetwork for later
            // hash and dependency lookups. The bundle is then unloaded with false, so the manifest
            // object survives.
            AssetBundleManifest manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            if (webData.isLoadTableAssetManifest)
                CyterixNetwork.TableAssetManifest = manifest;
            else
                CyterixNetwork.Manifest = manifest;

            bundle.Unload(false);

            if (OnLoadManifestComplete != null)
                OnLoadManifestComplete(webData);
        }

        private void OnLoadAssetBundleManifestFailed(CyterixNetwork.WebData webData)
        {
            // Counts failures as the other handlers do and retries with the stored callbacks.
            // There is no IsReloading check here, so every manifest failure is retried until the
            // limit.
            string file_name = webData.userData as string;
            if (string.IsNullOrEmpty(mReloadFile) || mReloadFile != file_name)
            {
                mRedownloadCount = 0;
            }
            else
            {
                ++mRedownloadCount;
            }
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Load Asset Bundle Manifest Failed!, redownload count " + mRedownloadCount);
            if (mRedownloadCount <= MAX_REDOWND_COUNT)
            {
                mReloadFile = file_name;
                if (webData.isLoadTableAssetManifest)
                    StartLoadTableAssetManifest(webData.version, OnLoadManifestComplete, OnLoadManifestFailed);
                else
                    StartLoadAssetBundleManifest(webData.version, OnLoadManifestComplete, OnLoadManifestFailed);
            }
            else
            {
                if (OnLoadManifestFailed != null)
                    OnLoadManifestFailed(webData);
            }
        }

        /// <summary>
        /// 重试下载 Manifest 文件
        /// </summary>
        /// <param name="webData"></param>
        public void RetryLoadManifest(CyterixNetwork.WebData webData)
        {
            if (webData == null)
                return;

            // Clearing the remembered name restarts the failure count; the stored callbacks are
            // reused.
            mReloadFile = "";
            if (webData.isLoadTableAssetManifest)
                StartLoadTableAssetManifest(webData.version, OnLoadManifestComplete, OnLoadManifestFailed);
            else
                StartLoadAssetBundleManifest(webData.version, OnLoadManifestComplete, OnLoadManifestFailed);
        }

        #endregion

        /// <summary>
        /// 检查和加载 AssetBundle 的依赖资源包
        /// </summary>
        /// <param name="assetBundleType"></param>
        /// <param name="group"></param>
        /// <param name="file"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private IEnumerator LoadAllDependencies(string assetBundleType, ResourceGroup group, string file, string version)
        {
            // Loads each dependency the manifest lists, in order and one at a time, before the
            // file itself; without a manifest, no dependencies are loaded. Dependency loads pass
            // is_reloading false, so a failed dependency is not retried.
            AssetBundleManifest manifest = IsTableAsset(file) ? CyterixNetwork.TableAssetManifest : CyterixNetwork.Manifest;

            if (manifest != null)
            {
                string[] dependents = manifest.GetAllDependencies(file);
                int len = dependents.Length;
                for (int i = 0; i < len; i++)
                {
                    string temp = dependents[i];
                    if (temp.Equals(file))
                        continue;
                    //是否在 AssetBundle 列表里
                    bool isHave = false;
                    string type;

                    CyterixSTL.List<string> path = mAssetBundles.SortedKey;
                    int pathLen = path.Count;
                    for (int j = 0; j < pathLen; j++)
                    {
                        type = path[j];
                        Dictionary<string, AssetBundleStatus> temp2 = mAssetBundles[type];
                        if (temp2.ContainsKey(temp))
                        {
                            isHave = true;
                            AssetBundleStatus status = temp2[temp];
                            // Dependencies already loaded are skipped; the first type, in sorted
                            // order, that lists one decides its type.
                            if (status != null && status.IsLoaded)
                                break;
                            NewAssetBundleStatus(temp, temp2);
                            yield return StartCoroutine(LoadAssetBundle(temp, type, false, version));
                            break;
                        }
                    }
                    // A dependency missing from every config is declared in General and filed
                    // under the given type, or under Dynamic when none is given.
                    if (!isHave)
                    {
                        //打包到这个目录的AssetBundle(调试模式一部分)
                        ResourceDeclaration declaration = new ResourceDeclaration(temp, ResourceType.AssetBundle, true);
                        mResourceGroups.Add(ResourceGroup.General, declaration);
                        //分类
                        string type2 = string.IsNullOrEmpty(assetBundleType) ? AssetBundleType.Dynamic.ToString() : assetBundleType;
                        if (mAssetBundles.ContainsKey(type2))
                        {
                            Dictionary<string, AssetBundleStatus> temp2 = mAssetBundles[type2];
                            NewAssetBundleStatus(temp, temp2);
                        }
                        else
                        {
                            Dictionary<string, AssetBundleStatus> temp2 = new Dictionary<string, AssetBundleStatus>();
                            temp2.Add(temp, new AssetBundleStatus());
                            mAssetBundles.Add(type2, temp2);
                        }

                        yield return StartCoroutine(LoadAssetBundle(temp, type2, false, version));
                    }
                }
            }

            // AddAssetBundle also resolves an empty type to the one the file is registered under,
            // or to Dynamic.
            if (AddAssetBundle(assetBundleType, group, file, out assetBundleType))
            {
                yield return StartCoroutine(LoadAssetBundle(file, assetBundleType, false, version));
            }
            else
            {
                // With nothing to load, no completion handler runs, so the loading mark is removed
                // here to release waiting callers.
                mLoadingAssetBundles.Remove(file);
            }
        }

        /// <summary>
        /// 判断并添加到资源列表中
        /// </summary>
        /// <param name="assetBundleType"></param>
        /// <param name="group"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        private bool AddAssetBundle(string assetBundleType, ResourceGroup group, string file, out string type)
        {
            // Returns whether the file still needs loading and sets type to the map it belongs to.
            // With no type, the first registered type listing the file decides, and an unlisted
            // file goes to Dynamic. For a known type, the file is declared in the group only if it
            // is new. Every other case declares and registers the file, creating the type map when
            // needed, and returns true.
            type = assetBundleType;
            if (string.IsNullOrEmpty(assetBundleType))
            {
                CyterixSTL.List<string> loadListSortedKey = mAssetBundles.SortedKey;
                int count = loadListSortedKey.Count;
                for (int i = 0; i < count; i++)
                {
                    string key = loadListSortedKey[i];
                    Dictionary<string, AssetBundleStatus> temp = mAssetBundles[key];
                    if (temp.ContainsKey(file))
                    {
                        type = key;
                        NewAssetBundleStatus(file, temp);
                        return !temp[file].IsLoaded;
                    }
                }
                if (string.IsNullOrEmpty(type))
                {
                    type = AssetBundleType.Dynamic.ToString();
                }
            }
            else if (mAssetBundles.ContainsKey(assetBundleType))
            {
                Dictionary<string, AssetBundleStatus> temp = mAssetBundles[assetBundleType];
                if (!temp.ContainsKey(file))
                {
                    ResourceDeclaration declaration = new ResourceDeclaration(file, ResourceType.AssetBundle, true);
                    mResourceGroups.Add(group, declaration);
                }
                NewAssetBundleStatus(file, temp);

                return !temp[file].IsLoaded;
            }
            //打包到这个目录的AssetBundle(调试模式一部分)
            ResourceDeclaration declaration2 = new ResourceDeclaration(file, ResourceType.AssetBundle, true);
            mResourceGroups.Add(group, declaration2);
            Dictionary<string, AssetBundleStatus> temp2;
            if (!mAssetBundles.TryGetValue(type, out temp2))
            {
                temp2 = new Dictionary<string, AssetBundleStatus>();
                mAssetBundles.Add(type, temp2);
            }

            NewAssetBundleStatus(file, temp2);

            return true;
        }

        /// <summary>
        /// 卸载整个assetBundle
        /// </summary>
        /// <param name="assetBundleType"></param>
        public void UnLoadAssetBundles(string assetBundleType)
        {
            // Unloads every file of the type. The keys remain with null statuses, so the files can
            // be loaded again later.
            Dictionary<string, AssetBundleStatus> temp = GetAssetBundles(assetBundleType);
            if (temp == null)
                return;

            CyterixSTL.List<string> sortedKeys = temp.SortedKey;
            int len = sortedKeys.Count;
            for (int i = 0; i < len; i++)
            {
                string file = sortedKeys[i];
                UnLoadAssetBundle(temp, file);
            }
        }

        /// <summary>
        /// 卸载内存中的assetBundle
        /// </summary>
        /// <param name="assetBundleType"></param>
        /// <param name="file"></param>
        public void UnLoadAssetBundle(string assetBundleType, string file)
        {
            // An unknown type logs a warning in GetAssetBundles and does nothing else.
            Dictionary<string, AssetBundleStatus> temp = GetAssetBundles(assetBundleType);
            UnLoadAssetBundle(temp, file);
        }

        /// <summary>
        /// 卸载内存中的assetBundle
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="file"></param>
        private void UnLoadAssetBundle(Dictionary<string, AssetBundleStatus> temp, string file)
        {
            // Disposing unloads the bundle according to its IsUnloadAllLoadedObjects setting.
            // NewAssetBundleStatus replaces the null entry with a fresh status when the file is
            // next queued or loaded.
            if (temp == null)
                return;
            AssetBundleStatus status = temp[file];
            if (status == null)
                return;

            status.Dispose();
            temp[file] = null;
        }

        /// <summary>
        /// just download
        /// </summary>
        /// <param name="assetBundleType"></param>
        /// <param name="call"></param>
        public void DownLoadAssetBundles(string assetBundleType, string version = null, OnLoadAssetBundleFinishFunPtr call = null)
        {
            // An unknown type warns and calls back at once. Otherwise the callback is added to the
            // finish event instead of replacing it, and the type is queued download-only; for
            // InitGame, needUnload still follows isAutoLoad as in AddLoadingQueue.
            Dictionary<string, AssetBundleStatus> map = GetAssetBundles(assetBundleType);
            if (map == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("asset data is null! asset type is '{0}'", assetBundleType));
                if (call != null)
                    call();
                return;
            }
            OnLoadAssetBundleFinish += call;
            AddLoadingQueue(assetBundleType, version, true);

            LoadAssetBundles();
        }

        /// <summary>
        /// file 版本是否被正确下载
        /// </summary>
        /// <param name="file"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private bool IsVersionCached(string file, string version)
        {
            // Builds the URL exactly as LoadAssetBundle does, so the cache lookup uses the same
            // key. With a manifest, the bundle's hash is the version; without one, the version
            // string is converted to an int.
            bool is_table = IsTableAsset(file);
            string url = GetPath(file, version, is_table);

            AssetBundleManifest manifest = is_table ? CyterixNetwork.TableAssetManifest : CyterixNetwork.Manifest;
            if (manifest != null)
            {
                Hash128 hash128 = manifest.GetAssetBundleHash(file);
                if (CyterixUtils.IsInWindowEditor && Hash128IsInvalid(hash128))
                {
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, string.Format("the asset '{0}' not in Manifest!", file));
                }
                if (Caching.IsVersionCached(url, hash128))
                {
                    return true;
                }
            }
            else
            {
                if (Caching.IsVersionCached(url, CyterixConvert.ToInt(version)))
                {
                    return true;
                }
            }

            return false;
        }

        private bool Hash128IsInvalid(Hash128 hash128)
        {
            // Compares the hash's string form with one fixed value, and only that value counts as
            // invalid. The result decides only whether the not-in-manifest warning is logged.
            if (hash128.ToString().Equals("00000000000000002205931901000000"))
                return true;
            return false;
        }

        private Dictionary<string, AssetBundleStatus> GetAssetBundles(string assetBundleType)
        {
            // Returns null, with a warning, for an unknown type, so callers must check.
            if (mAssetBundles.ContainsKey(assetBundleType))
                return mAssetBundles[assetBundleType];
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "No Data! AssetBundleType=" + assetBundleType);
            return null;
        }

        /// <summary>
        /// 创建资源包表，在配置文件中没有的表
        /// </summary>
        /// <param name="type"></param>
        public void CreateAssetBundleType(string type)
        {
            // Lets bundles of types named in no config be registered later through
            // CreateAssetBundleFile; an existing type is kept as it is.
            if (mAssetBundles.ContainsKey(type))
                return;
            mAssetBundles.Add(type, new Dictionary<string, AssetBundleStatus>());
        }

        public void CreateAssetBundleFile(string type, string file, ResourceGroup group)
        {
            if (!mAssetBundles.ContainsKey(type))
                return;
            Dictionary<string, AssetBundleStatus> dictionary = mAssetBundles[type];
            if (dictionary == null)
            {
                dictionary = new Dictionary<string, AssetBundleStatus>();
                mAssetBundles[type] = dictionary;
            }
            file += ".unity3d";
            if (!dictionary.ContainsKey(file))
            {
                ResourceDeclaration declaration2 = new ResourceDeclaration(file, ResourceType.AssetBundle, true);
                mResourceGroups.Add(group, declaration2);
                dictionary.Add(file, null);
            }
        }

        /// <summary>
        /// 获取 file 资源包所属的资源包类型
        /// </summary>
        /// <param name="file"></param>
        /// <param name="default_type"></param>
        /// <returns></returns>
        public string GetAssetBundleType(string file, string default_type = "")
        {
            // Appends .unity3d and returns the first type, in sorted order, that lists that key,
            // or default_type when none does.
            file = file + ".unity3d";
            CyterixSTL.List<string> types = mAssetBundles.SortedKey;
            int count = types.Count;
            Dictionary<string, AssetBundleStatus> temp;
            for (int i = 0; i < count; i++)
            {
                temp = mAssetBundles[types[i]];
                if (temp.ContainsKey(file))
                {
                    return types[i];
                }
            }
            return default_type;
        }
    }
}
