/*
 * Runs the login screen and the loading that follows it. It fetches the dynamic config and two
 * manifests, handles the SmartFox login reply, and then loads player data, asset bundles and
 * tables before changing scene. OnUpdate drives two phases each frame: first a config-and-manifest
 * bar fed by the Init coroutine, then, once StartLoading sets mIsLoading, a state machine that
 * goes asset_bundle, table, none while StartLoadData waits on that state. Any load failure sets
 * mLoadFailed, which freezes both phases until the player confirms a dialog that retries.
 * TableExporter skips the layout and the per-frame work, and it loads tables when login finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using Cyterix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 主頁面 Mono 腳本
/// </summary>
[AddComponentMenu("Main/LoginMain")]
public class LoginMain : InstanceService<LoginMain>
{
    // const
    private const int FakeTableCount = 50;

    /// <summary>
    /// 登入時的 Log 訊息最小差距行為 (百分比)
    /// </summary>
    private const float mLogProgressSpce = 0.05f;

    /// <summary>
    /// Set in the inspector. Game and Admin pick the login layout in OnInit. TableExporter skips
    /// the layout and VersionService, and OnUpdate returns at once for it.
    /// </summary>
    public LoginUIType _LoginType;

    // Delegate
    public delegate void OnServerMaintainFunPtr();

    /// <summary>
    /// ServerMaintain calls this only when a handler is attached.
    /// </summary>
    public OnServerMaintainFunPtr OnServerMaintain;

    /// <summary>
    /// 讀取設定檔
    /// </summary>
    private bool mLoadingConfig;

    /// <summary>
    /// 設定檔是否完成
    /// </summary>
    private bool mConfigLoaded;

    /// <summary>
    /// 讀取失敗
    /// </summary>
    private bool mLoadFailed;

    /// <summary>
    /// 顯示檔名
    /// </summary>
    private bool mIsShowFileName;

    /// <summary>
    /// 主場景 Load 完成時呼叫
    /// </summary>
    public UnityAction OnGameWorldLoaded;

    // Constructor
    protected override void OnConstructor()
    {
        SetServiceType(ServiceType.Behavier);
    }

    /// <summary>
    /// VersionService is registered for every type except TableExporter. Its only use in this class
    /// is the version check in Init, and the exporter never reaches Init because OnUpdate returns
    /// early for it.
    /// </summary>
    protected override void OnPreInit()
    {
        if (_LoginType != LoginUIType.TableExporter)
        {
            Register(typeof(VersionService));
        }
    }

    protected override void OnInit()
    {
        // These handlers feed the config-and-manifest phase: device list parsing, retry dialogs
        // for failed bundles and configs, and game world table data. OnCompDestroy removes each of
        // them again.
        ResourceGroupService.Instance.OnLoadConfigCallback += OnLoadConfigCallback;
        ResourceGroupService.Instance.OnLoadAssetBundleFailedCallback += OnLoadAssetBundleFailed;
        ResourceGroupService.Instance.OnLoadConfigsFailedCallback += OnLoadConfigsFailed;
        ResourceGroupService.Instance.OnLoadGameWorldDataComplete += OnLoadGameWorldDataComplete;
        TableService.Instance.OnLoadTableTimeOutEvent += OnLoadTableTimeOutEvent;

        // 註冊封包監聽
        if (!SmartFoxService.IsNull())
        {
            // Both login message types go to OnLoginResponse, which acts only on
            // PlynetAccountLogin. The handlers are registered only when the SmartFox service
            // exists.
            SmartFoxService.Instance.RegisterMessageHandler(MessageType.AccountLogin, OnLoginResponse);
            SmartFoxService.Instance.RegisterMessageHandler(MessageType.PlynetAccountLogin, OnLoginResponse);
            SmartFoxService.Instance.RegisterMessageHandler(MessageType.OnDisconnection, OnConncetionLost);
        }

        if (_LoginType != LoginUIType.TableExporter)
        {
            // Game shows the player login layout; Admin shows the admin one.
            LayoutService.Instance.LoadLayout(_LoginType == LoginUIType.Game ? "LoginMainUI" : "AdminLogin");
        }
        else
        {
            // The exporter has no login layout, so StartLoading runs straight from the
            // login-finished event.
            LoginService.Instance.OnLoginFinished += StartLoading;
            RegisterTable.Register();
        }
    }

    /// <summary>
    /// Has no body; OnCompDestroy removes it from the Facebook and Android login events.
    /// </summary>
    private void OnLoginFinish()
    {
    }

    /// <summary>
    /// Every removal is guarded by an IsNull check, because a service may already be gone when this
    /// component is destroyed.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(MessageType.AccountLogin, OnLoginResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(MessageType.PlynetAccountLogin, OnLoginResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(MessageType.OnDisconnection, OnConncetionLost);
        }

        if (!LoginService.IsNull())
        {
            LoginService.Instance.OnLoginFacebookFinished -= OnLoginFinish;
            LoginService.Instance.OnLoginAndroidFinished -= OnLoginFinish;
        }

        if (!ResourceGroupService.IsNull())
        {
            ResourceGroupService.Instance.OnLoadConfigCallback -= OnLoadConfigCallback;
            ResourceGroupService.Instance.OnLoadAssetBundleFailedCallback -= OnLoadAssetBundleFailed;
            ResourceGroupService.Instance.OnLoadConfigsFailedCallback -= OnLoadConfigsFailed;
            ResourceGroupService.Instance.OnLoadGameWorldDataComplete -= OnLoadGameWorldDataComplete;
        }

        if (!TableService.IsNull())
        {
            TableService.Instance.OnLoadTableTimeOutEvent -= OnLoadTableTimeOutEvent;
        }
    }

    /// <summary>
    /// 完成登入態封包
    /// </summary>
    private bool mIsLoadingAssetBundles = true;

    /// <summary>
    /// Only the Plynet reply does anything here. IsLogining is cleared on both success and failure,
    /// but only success calls OnLoginFinished, which for the exporter is StartLoading.
    /// </summary>
    private void OnLoginResponse(CyterixMessageObject mo)
    {
        if (mo.MSGType == MessageType.AccountLogin)
        {
        }
        else if (mo.MSGType == MessageType.PlynetAccountLogin)
        {
            var alr = mo as LoginEndResponse;

            if (!alr.success)
            {
                if (!LoginService.IsNull())
                {
                    LoginService.Instance.IsLogining = false;
                }

                return;
            }

            if (!LoginService.IsNull())
            {
                LoginService.Instance.IsLogining = false;
                LoginService.Instance.OnLoginFinished();
            }
        }
    }


    /// <summary>
    /// 開始讀取資料
    /// </summary>
    public void StartLoading()
    {
        // mIsLoading switches on the loading state machine in OnUpdate. Admin sets it too, though
        // that path changes scene at once instead of loading data.
        mIsLoading = true;
        LoginService.Instance.IsRequestingDataToServer = true;
        if (_LoginType == LoginUIType.Admin)
            SceneService.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Admin));
        else StartCoroutine(StartLoadData());
    }

    /// <summary>
    /// 讀取狀態
    /// </summary>
    private LoadingState mLoadingState;

    /// <summary>
    /// 開始讀取資料
    /// </summary>
    private IEnumerator StartLoadData()
    {
        // Starting in asset_bundle makes OnUpdate show the short bar and wait for player data and
        // all bundles. OnUpdate then switches to table, which releases the wait loop below. The
        // exporter goes straight to table because it loads no player data.
        mLoadingState = LoadingState.asset_bundle;
        if (_LoginType != LoginUIType.TableExporter)
        {
            yield return StartCoroutine(PlayerDataService.Instance.StartLoadData());
        }
        else
        {
            mLoadingState = LoadingState.table;
        }

        while (mLoadingState != LoadingState.table) yield return false;
        // Tables load only after the state reaches table. The flag tells TableService whether this
        // run is the exporter.
        yield return StartCoroutine(TableService.Instance.LoadTables(_LoginType == LoginUIType.TableExporter));
    }

    /// <summary>
    /// Socket中斷時，所要呼叫的
    /// </summary>
    protected void OnConncetionLost(CyterixMessageObject mo)
    {
        // Stops every coroutine started on this component, including Init and StartLoadData. It
        // also clears the loading and logging-in flags so OnUpdate's state machine goes idle.
        StopAllCoroutines();
        mIsLoading = false;
        if (!LoginService.IsNull()) LoginService.Instance.IsLogining = false;
    }

    /// <summary>
    /// 登入
    /// </summary>
    public void DirectLogin()
    {
        // Uses the zone from GameSettingComp. The server address is whatever SmartFoxService
        // already holds, which Login sets first.
        StartCoroutine(LoginService.Instance.Login(GameSettingComp.Instance._LoginZone));
    }

    /// <summary>
    /// 登入
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="port"></param>
    /// <param name="acc"></param>
    /// <param name="pwd"></param>
    public void Login(string ip, int port, string acc, string pwd)
    {
        if (!SmartFoxService.IsNull())
        {
            // IP and port are stored only when the SmartFox service exists; otherwise the login
            // still starts with the address unchanged.
            SmartFoxService.Instance.IP = ip;
            SmartFoxService.Instance.Port = port;
        }

        DirectLogin();
    }

    /// <summary>
    /// 讀取 Table 超時
    /// </summary>
    private void OnLoadTableTimeOutEvent()
    {
        // Clearing mIsLoading stops the per-frame progress and state updates after a table
        // timeout. The load coroutines themselves are not stopped here.
        mIsLoading = false;
    }

    /// <summary>
    /// 讀取動態設定檔
    /// </summary>
    private void LoadDynamicConfig()
    {
        // The last callback acts as the failure handler. It sets mLoadFailed to freeze OnUpdate,
        // closes the loading view, and shows a dialog whose OK clears the flag and calls this
        // method again. Retries therefore repeat for as long as the player confirms.
        StartCoroutine(ResourceGroupService.Instance.LoadConfig("dynamic_config.xml", GameSettingComp.Instance._Version,
            null, webData =>
            {
                mLoadFailed = true;

                LoadingService.Instance.Close();
                GameMessageBox.Instance.Show(
                    StaticTextConfig.GetStaticText(StaticTextConfig.TitleMainLoadFailed),
                    GameMessageBox.Type.ok, GameMessageBox.SkinType.warning,
                    a =>
                    {
                        mLoadFailed = false;
                        LoadDynamicConfig();
                    });
            }));
    }

    /// <summary>
    /// Each step waits on the one before: dynamic config, then the version check, then the asset
    /// bundle manifest, then the table asset manifest. Skipping the version check for development
    /// devices depends on OnLoadConfigCallback having read the Devices node before
    /// IsLoadConfigComplete turns true.
    /// </summary>
    private IEnumerator Init()
    {
        LoadDynamicConfig();

        while (!ResourceGroupService.Instance.IsLoadConfigComplete) yield return false;

        if (!mIsDevelopDevice) yield return StartCoroutine(VersionService.Instance.CheckGameVersion());
        
        // The coroutine treats a non-null manifest as loaded. If loading fails,
        // OnLoadManifestFailed offers a retry and the loop keeps waiting.
        ResourceGroupService.Instance.StartLoadAssetBundleManifest(GameSettingComp.Instance._Version,
            null, OnLoadManifestFailed);
        while (CyterixNetwork.Manifest == null) yield return false;
        
        ResourceGroupService.Instance.StartLoadTableAssetManifest(GameSettingComp.Instance._Version,
            null, OnLoadManifestFailed);
        while (CyterixNetwork.TableAssetManifest == null) yield return false;
    }

    /// <summary>
    /// mLoadFailed pauses OnUpdate until the player presses OK. The same manifest request is then
    /// retried with its WebData.
    /// </summary>
    private void OnLoadManifestFailed(CyterixNetwork.WebData webData)
    {
        mLoadFailed = true;
        LoadingService.Instance.Close();
        GameMessageBox.Instance.Show(
            StaticTextConfig.GetStaticText(StaticTextConfig.TitleMainLoadFailed),
            GameMessageBox.Type.ok, GameMessageBox.SkinType.warning,
            a =>
            {
                mLoadFailed = false;
                ResourceGroupService.Instance.RetryLoadManifest(webData);
            });
    }

    /// <summary>
    /// The false result goes back to ResourceGroupService as the callback's return value. The retry
    /// itself happens only when the dialog is confirmed.
    /// </summary>
    private bool OnLoadAssetBundleFailed(CyterixNetwork.WebData webData)
    {
        mLoadFailed = true;
        LoadingService.Instance.Close();
        GameMessageBox.Instance.Show(
            StaticTextConfig.GetStaticText(StaticTextConfig.TitleMainLoadFailed),
            GameMessageBox.Type.ok, GameMessageBox.SkinType.warning,
            a =>
            {
                mLoadFailed = false;
                ResourceGroupService.Instance.RetryLoadAssetBundle(webData);
            });

        return false;
    }

    /// <summary>
    /// Retries the failed config file by name once the player confirms.
    /// </summary>
    private bool OnLoadConfigsFailed(string file_name)
    {
        mLoadFailed = true;
        LoadingService.Instance.Close();
        GameMessageBox.Instance.Show(
            StaticTextConfig.GetStaticText(StaticTextConfig.TitleMainLoadFailed),
            GameMessageBox.Type.ok, GameMessageBox.SkinType.warning,
            a =>
            {
                mLoadFailed = false;
                ResourceGroupService.Instance.RetryLoadDynamicConfig(file_name);
            });

        return false;
    }

    /// <summary>
    /// The raw string is written into the game_world_data table before OnGameWorldLoaded listeners
    /// run, so they can read it at once.
    /// </summary>
    private void OnLoadGameWorldDataComplete(string data)
    {
        var table = TableService.Instance.GetTable(typeof(game_world_data));
        var t = (game_world_data)table;
        t.SetTableData(data);
        if (OnGameWorldLoaded != null)
            OnGameWorldLoaded.Invoke();
    }

    // Update
    protected override void OnUpdate(float dt)
    {
        // The exporter does all its loading through StartLoadData and never uses the progress
        // views below.
        if (_LoginType == LoginUIType.TableExporter)
        {
            return;
        }
        
        // 載入所有的設定檔 
        if (!mLoadingConfig)
        {
            // mLoadingConfig is not cleared anywhere in this class, so Init starts once for the
            // life of the component.
            mLoadingConfig = true;
            StartCoroutine(Init());
        }

        // 讀取失敗
        if (mLoadFailed) return;

        if (!mConfigLoaded)
        {
            // The total is every config file plus the two manifests. For example, 8 configs with 5
            // loaded and only the bundle manifest in gives count 6, total 10 and a bar at 0.6.
            // Once the bar reaches 1, the view closes and this block stops running.
            mTotal = ResourceGroupService.Instance.LoadingConfigCount + 2;
            mManifestProgress =
                (CyterixNetwork.Manifest == null ? 0 : 1) + (CyterixNetwork.TableAssetManifest == null ? 0 : 1);
            mCount = ResourceGroupService.Instance.LoadedConfigCount + mManifestProgress;
            mProgress = mCount / (float)mTotal;

            LoadingService.Instance.Show(LoadingType.Long, mProgress);
            LoadingService.Instance.SetLoadingText(3, mCount.ToString(), mTotal.ToString());

            if (mProgress >= 1f)
            {
                LoadingService.Instance.Close();
                mConfigLoaded = true;
            }
        }


        // Nothing below runs until StartLoading sets mIsLoading. The flag is cleared by the none
        // state, a table timeout or a lost connection.
        if (!mIsLoading) return;

        // File name texts shown on the previous frame are hidden first. They are shown again below
        // only if a matching file is still downloading, so they vanish once no match remains.
        if (mIsShowFileName)
        {
            mIsShowFileName = false;
            LoadingService.Instance.HideLoadingText(1);
            LoadingService.Instance.HideLoadingText(2);
        }

        switch (mLoadingState)
        {
            // The joined server id, if a server was selected, is saved before leaving, so it is kept
            // for the next start.
            case LoadingState.none:
                var lss = LoginService.Instance.SelectedGameSV;
                if (lss != null) OptionService.Instance.SetOption<int>("CurrentJoinedGameSVId", lss.id);
                LoginService.Instance.isFirstLogin = false;
                LoginService.Instance.IsRequestingDataToServer = false;
                // Loading ends here. With no player data the view just closes and the scene stays.
                // Otherwise, an empty or null name leads to the CreatePlayerData scene and any
                // other name to Menu.
                mIsLoading = false;
                //初始資料table如是空 則table資料有問題
                //如果有初始資料則載入主頁面
                if (PlayerDataService.Instance.SelfPlayerData == null ||
                    PlayerDataService.Instance.SelfPlayerData.CurrentPlayerData == null)
                {
                    LoadingService.Instance.Close();
                }
                else
                {
                    if (string.IsNullOrEmpty(PlayerDataService.Instance.SelfName))
                        SceneService.Instance.ChangeScene(
                            CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.CreatePlayerData));
                    else
                        SceneService.Instance.ChangeScene(
                            CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu));
                }

                break;
            case LoadingState.asset_bundle:
            case LoadingState.table:
                // Bundle progress counts only once PlayerDataService has started loading bundles;
                // before that it is 0.
                mAssetBundleProgress = PlayerDataService.Instance.StartLoadAssetBundles
                    ? ResourceGroupService.Instance.GetLoadProgressForAssetBundles()
                    : 0f;
                mTableProgress = TableService.Instance.GetLoadProgressForTables();
                // The bar mixes real bundle files with tables scaled to a fixed FakeTableCount of
                // units, whatever the real table count.
                mTotal = ResourceGroupService.Instance.TotalDownLoadFile + FakeTableCount;
                mTableCount = TableService.Instance.StaticTableCount;
                mTableLoadedCount = TableService.Instance.TableLoadedCount;
                mAssetLoadedCount = ResourceGroupService.Instance.LoadedAssetBundleCount;
                // Tables are scaled with integer division, and a zero table count adds nothing
                // instead of dividing by zero. For example, with 30 bundle files all loaded and 20
                // of 40 tables: count = 30 + 20*50/40 = 55 and total = 80.
                mCount = mAssetLoadedCount + (mTableCount == 0 ? 0 : mTableLoadedCount * FakeTableCount / mTableCount);
                // Each part is weighted by its share of the total. In the example above, with
                // bundle progress 1 and table progress 0.5, progress = 1*30/80 + 0.5*25/80 =
                // 0.53125. Each product is a float before its division, so nothing is truncated
                // here.
                mProgress = mAssetBundleProgress * mAssetLoadedCount / mTotal +
                            mTableProgress * (mCount - mAssetLoadedCount) / mTotal;

                // For a new player, one line goes to the server each time the bar passes the next
                // step. mLogProgress starts at 0, moves 0.05 at a time, and is capped at 1.
                if (PlayerDataService.Instance.IsNewPlayer && mProgress >= mLogProgress)
                {
                    DebugService.Instance.LogToServer(
                        "CreatePlayerSteps:" +
                        CreatePlayerSteps.loading_asset_bundle + " / " +
                        string.Format("{0:0}%", mLogProgress * 100));

                    mLogProgress = Mathf.Min(mLogProgress + mLogProgressSpce, 1f);
                }

                LoadingService.Instance.Show(LoadingType.Short, mProgress);
                LoadingService.Instance.SetLoadingText(3, mCount.ToString(), mTotal.ToString());

                // The name and percent show only while the bundle being downloaded is also the
                // file being loaded. The percent is truncated, so 0.456 shows 45.
                if (ResourceGroupService.Instance.DownLoadingAssetBundleName.Equals(
                    ResourceGroupService.Instance.LoadingFileName))
                {
                    mIsShowFileName = true;
                    LoadingService.Instance.SetLoadingText(1,
                        ResourceGroupService.Instance.DownLoadingAssetBundleName);
                    LoadingService.Instance.SetLoadingText(2,
                        ((int)(ResourceGroupService.Instance.LoadingFileProgress * 100)).ToString());
                }

                // Moving to table here is what lets StartLoadData begin loading tables. Both the
                // player data and every bundle file must be done first.
                if (PlayerDataService.Instance.IsLoadCompleted &&
                    mAssetLoadedCount == ResourceGroupService.Instance.TotalDownLoadFile)
                {
                    mLoadingState = LoadingState.table;
                }

                // This check comes after the table check, so a full bar moves straight to none in
                // the same frame once the state is table; a bar still full from an earlier login's
                // tables does not leave before this login's player data has loaded.
                if (mProgress >= 1f && mLoadingState == LoadingState.table)
                {
                    mLoadingState = LoadingState.none;
                }

                break;
        }
    }

    /// <summary>
    /// 伺服器維護
    /// </summary>
    /// <param name="data"></param>
    private void ServerMaintain(object data)
    {
        // Forwards to OnServerMaintain only when a handler is set; the data argument is not used.
        if (OnServerMaintain != null)
        {
            OnServerMaintain();
        }
    }

    /// <summary>
    /// 讀取狀態
    /// </summary>
    private enum LoadingState
    {
        /// <summary>
        /// 什麼都沒有
        /// </summary>
        none,

        /// <summary>
        /// 等待
        /// </summary>
        wait,

        /// <summary>
        /// 讀取 Asset bundle 中
        /// </summary>
        asset_bundle,

        /// <summary>
        /// 讀取表格中
        /// </summary>
        table,
    }

    /// <summary>
    /// Login UI 類型
    /// </summary>
    public enum LoginUIType
    {
        /// <summary>
        /// Player login layout with the full config, player data, bundle and table loading.
        /// </summary>
        Game,
        /// <summary>
        /// Admin login layout; StartLoading goes straight to the admin scene.
        /// </summary>
        Admin,
        /// <summary>
        /// Loads only tables, with no layout, no config phase and no player data.
        /// </summary>
        TableExporter
    }


    /// <summary>
    /// Gates the loading state machine in OnUpdate; StartLoading sets it.
    /// </summary>
    private bool mIsLoading;

    /// <summary>
    /// Asset Bundle 讀取進度
    /// </summary>
    private float mAssetBundleProgress;

    /// <summary>
    /// Table 讀取進度
    /// </summary>
    private float mTableProgress;

    /// <summary>
    /// 總共要載入幾個檔案
    /// </summary>
    private int mTotal;

    /// <summary>
    /// 有幾個 Table
    /// </summary>
    private int mTableCount;

    /// <summary>
    /// 已載入幾個 Table
    /// </summary>
    private int mTableLoadedCount;

    /// <summary>
    /// 已讀取幾個 Asset Bundle
    /// </summary>
    private int mAssetLoadedCount;

    /// <summary>
    /// 載入進度文字
    /// </summary>
    private int mCount;

    /// <summary>
    /// 進度條百分比
    /// </summary>
    private float mProgress;

    /// <summary>
    /// How many of the two manifests are present, 0 to 2. It is added to the loaded config count
    /// for the first bar.
    /// </summary>
    private int mManifestProgress;

    /// <summary>
    /// 遊戲版號進度
    /// </summary>
    private int mGameVersionProgress;

    /// <summary>
    /// Next progress threshold at which a new player's loading step is logged to the server.
    /// </summary>
    private float mLogProgress;

    /// <summary>
    /// Set by OnLoadConfigCallback when this device's identifier is listed in the Devices config
    /// node. Init skips the version check when it is set.
    /// </summary>
    private bool mIsDevelopDevice;

    public bool IsDevelopDevice
    {
        get { return mIsDevelopDevice; }
    }

    /// <summary>
    /// Only a node tagged Devices is read. Each child tagged Device with non-empty text is compared
    /// to this device's identifier, and the first match sets mIsDevelopDevice. A Devices node with
    /// no children leaves the flag as it was.
    /// </summary>
    private void OnLoadConfigCallback(SecurityElement configNode)
    {
        if (configNode.Tag == "Devices")
        {
            var name = MobileSdkPlugin.GetDeviceIdentifier();
            var childrens = configNode.Children;
            var count = childrens == null ? 0 : childrens.Count;
            for (var i = 0; i < count; i++)
            {
                var child = childrens[i] as SecurityElement;
                if (child == null ||
                    !child.Tag.Equals("Device") || string.IsNullOrEmpty(child.Text))
                    continue;
                if (name.Equals(child.Text))
                {
                    mIsDevelopDevice = true;
                    break;
                }
            }
        }
    }
}
