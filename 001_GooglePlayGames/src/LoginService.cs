/*
 * Runs the client side of logging in to a SmartFox-based server and reports each outcome either to
 * the hosting web page or through in-game message boxes. OnConstructor can take the login flow and
 * credentials from URL parameters. OnInit registers the server message handlers and the
 * SmartFoxService events. The Login coroutine picks the server address, then either reuses a saved
 * game-server login code or starts a fresh zone login; OnBeforeLogin and GetLoginData fill in the
 * account and password for that attempt. Replies go to OnLoginResponse and OnConncetionResponse,
 * and a countdown timer turns a silent server into a failed connection. The game-world path chains
 * OnFirstLoginSuccess, OnLoginLoginServerEnd, SelectGameServer and
 * OnPlayerSelectGameServerResponse back into Login.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using Cyterix;

public class LoginService : InstanceService<LoginService>
{
    private const string AutoLoginKeyName = "IsAutoLogin";

    // 最小密碼長度
    private const int mMinNameLength = 6;

    // 最大密碼長度
    private const int mMaxNameLength = 12;

    /// <summary>
    /// Passed to mWaitLoginTimer.SetTime in OnInit. The timer counts down by the dt handed to
    /// OnUpdate, and when it runs out OnLoginTimeUp reports a failed connection.
    /// </summary>
    private const float mLoginAllowWaitTime = 180;

    #region 外部註冊事件

    // 登入成功訊息
    public OnLoginFinishedFptr OnLoginFinished;

    public OnLoginFinishedFptr OnSecondLoginFinished;

    // 臉書登入成功
    public OnLoginFacebookFinishFptr OnLoginFacebookFinished;

    // android登入成功
    public OnLoginAndroidFinishPtr OnLoginAndroidFinished;

    /// <summary>
    /// Raised at the end of Logout, after the SmartFox logout has started and, for google_plus,
    /// after the Google sign-out.
    /// </summary>
    public OnLogoutFunPtr OnLogout;

    /// <summary>
    /// Raised by OnVaildFailedClick. That handler serves the OK button of both the
    /// validation-failed box and the server-full box.
    /// </summary>
    public OnLoginVaildFailedFptr OnLoginVaildFailed;

    /// <summary>
    /// Raised by OnAccLockClick when the player confirms the ACC_LOCK message.
    /// </summary>
    public OnLoginAccLockFptr OnLoginAccLock;

    /// <summary>
    /// Raised by OnReLoginOk right after a new Login coroutine has been started.
    /// </summary>
    public OnReLoginFunPtr OnReLoginEvent;

    /// <summary>
    /// Raised at the end of ShowReLoginMessage, but only while the OK-button relogin box is marked
    /// as showing.
    /// </summary>
    public OnReLoginFunPtr OnShowReloginUIEvent;

    /// <summary>
    /// Raised when a LOGIN message of exactly type LoginResponse reports success.
    /// </summary>
    public OnReLoginFunPtr OnReLoginSuccessEvent;

    #endregion 外部註冊事件

    #region 資料

    /// <summary>
    /// Filled from the URL in the cyterix flow. GetLoginData overwrites it on every login attempt,
    /// and SelectGameServer sends it as the nick.
    /// </summary>
    private string mAccount;

    /// <summary>
    /// Holds the full password string that the server receives. GetLoginData builds it as
    /// "password=" plus a token, followed by the parameters from NameConvention.
    /// </summary>
    private string mPassword;
    /// <summary>
    /// Stored by BindAcount so that OnBindAcountResponse can apply and save the same login type
    /// when the bind succeeds.
    /// </summary>
    private LoginType mBindType;

    #region Web登入用參數

    /// <summary>
    /// Backs the LoginType property. It picks the credential branch in GetLoginData and decides
    /// whether OnBeforeLogin waits for the Google auth chain.
    /// </summary>
    private LoginType mLoginWebType;
    /// <summary>
    /// In the android branch of GetLoginData, mAccessToken becomes the password and mWebId becomes
    /// the account.
    /// </summary>
    private string mAccessToken;
    private string mWebId;
    private string mWebName;

    #endregion Web登入用參數

    /// <summary>
    /// An empty mIP or a zero mPort counts as unset, and Login then falls back to GameSettingComp
    /// or to the current SmartFoxService address. A value set once stays for later calls unless
    /// SelectedGameSV replaces it.
    /// </summary>
    private string mIP = string.Empty;
    private int mPort;

    /// <summary>
    /// Its string form is passed to NameConvention.GetLoginPasswordParameters when the password is
    /// built.
    /// </summary>
    private QuickLoginType mQuickLoginType;

    /// <summary>
    /// Replaced on every OnFirstLoginSuccess. OnLoginLoginServerEnd and SelectGameServer index into
    /// this array by position.
    /// </summary>
    private game_world_server.row[] mGameWorldServerRows;

    /// <summary>
    /// Filled by OnPlayerSelectGameServerResponse. When it holds an address, a login code and a
    /// nonzero create time, Login reconnects with the code instead of the account.
    /// </summary>
    public GameServerInfo GameServerInfoData = new GameServerInfo();

    /// <summary>
    /// Starts true. OnLoadConfig clears it when the config's IsDebugLogin is true, and IsLoginByUrl
    /// additionally requires the Login scene.
    /// </summary>
    private bool mIsLoginByUrl = true;

    /// <summary>
    /// 是否設定帳號
    /// </summary>
    private bool mSetAccLockTxt;

    /// <summary>
    /// 是否正在顯示的ReLogin訊息框
    /// </summary>
    private bool mIsShowingReloginGameMessageBox;

    /// <summary>
    /// 是否正在執行登入
    /// </summary>
    private bool mIsLogining;

    /// <summary>
    /// 是否已經登入成功過一次
    /// </summary>
    private bool mIsReLogin;

    private bool mIsFirstLogin = true;

    #endregion 資料

    #region 誤差配置

    // 等待登入回應限制時間
    private CountDownTimer mWaitLoginTimer = new CountDownTimer();

    #endregion 誤差配置

    /// <summary>
    /// Falls back to cyterix when there is no GameSettingComp. A login_flow URL parameter can override
    /// it in OnConstructor.
    /// </summary>
    private LoginFlow mLoginFlow = Cyterix.InstanceService<GameSettingComp>.IsNull()? LoginFlow.cyterix : Cyterix.InstanceService<GameSettingComp>.Instance._LoginFlow ;

    #region ICyterixService 方法

    /// <summary>
    /// Besides outside callers, this is set by StartLoginGameServiceWithGooglePlus,
    /// OnBindAcountResponse and SetCurrentGameSVLoginType.
    /// </summary>
    public LoginType LoginType
    {
        get { return mLoginWebType; }
        set { mLoginWebType = value; }
    }

    public string AccessToken
    {
        get { return mAccessToken; }
        set { mAccessToken = value; }
    }

    public string WebId
    {
        get { return mWebId; }
        set { mWebId = value; }
    }

    public string WebName
    {
        get { return mWebName; }
        set { mWebName = value; }
    }

    public string Account
    {
        get { return mAccount; }
        set { mAccount = value; }
    }

    public string Password
    {
        get { return mPassword; }
        set { mPassword = value; }
    }

    /// <summary>
    /// Outside TableExporter or a develop device, Login refuses to run while this is null or in the
    /// Maintain state. Its GetSVIdForOption() plus the LoginType type name forms the option key
    /// that stores the login type for each server.
    /// </summary>
    public game_world_data.row SelectedGameSV { get; set; }

    /// <summary>
    /// When this is true, login results go to the hosting page through Application.ExternalCall
    /// instead of message boxes. Example: with the debug flag off but a scene other than Login, it
    /// is false.
    /// </summary>
    public bool IsLoginByUrl
    {
        get { return mIsLoginByUrl && Cyterix.InstanceService<SceneService>.Instance.CurrentScene == SceneConfig.Login.ToString(); }
    }

    public QuickLoginType QuickLoginType
    {
        get { return mQuickLoginType; }
        set { mQuickLoginType = value; }
    }


    public LoginFlow CurrentLoginFlow
    {
        get { return mLoginFlow; }
    }
    #endregion ICyterixService 方法

    /// <summary>
    /// While false, every message coroutine waits at its start, and OnConncetionResponse only hides
    /// the Waiting box before returning.
    /// </summary>
    private bool mIsNotifyConnectFail = true;

    public bool IsNotifyConnectFail
    {
        get { return mIsNotifyConnectFail; }
        set { mIsNotifyConnectFail = value; }
    }
    ///////////////////////////////InstanceService的方法::start

    protected override void OnConstructor()
    {
        // This runs before any config callback, so at this point mIsLoginByUrl is still true and
        // the result depends only on the current scene.
        if (IsLoginByUrl)
        {
            // A null result leaves in place the flow taken from GameSettingComp. Only the cyterix
            // flow reads credentials from the URL.
            object loginFlowValueObj = CyterixConvert.ToEnum(typeof(LoginFlow), Cyterix.Singleton<UrlService>.Instance.GetSrcValue("login_flow"));
            if (loginFlowValueObj != null)
            {
                mLoginFlow = (LoginFlow)loginFlowValueObj;
                switch (mLoginFlow)
                {
                    case LoginFlow.cyterix:
                        mAccount = Cyterix.Singleton<UrlService>.Instance.GetSrcValue("account");
                        mPassword = Cyterix.Singleton<UrlService>.Instance.GetSrcValue("password");
                        // An empty URL password is replaced by the literal text "null", so the
                        // password is never sent empty.
                        if (mPassword == string.Empty)
                        { 
                            mPassword = "null";
                        }
                        break;
                }
            }

            // OnLoadConfig removes itself after its first call.
            Cyterix.InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += OnLoadConfig;
        }
    }

    /// <summary>
    /// Every message handler and event is bound to the single SmartFoxService instance. Without
    /// that service no server callbacks arrive, but the timeout timer is still wired up.
    /// </summary>
    protected override void OnInit()
    {
        // 若沒有網路服務component則略過
        if (!Cyterix.InstanceService<SmartFoxService>.IsNull())
        {
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.LOGIN, OnLoginResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.LOGIN_END, OnLoginResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.CONNECTION, OnConncetionResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.CONNECTION_LOST, OnConncetionResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.ACCESS_ERROR, OnAccessError);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CustomMessageType.EVENT_BIND_ACCOUNT.ConvertCustomEnum<MessageType>(), OnBindAcountResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.SELECT_SERVER_RESPONSE, OnPlayerSelectGameServerResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(MessageType.FORCE_LOGOUT, this.OnForceLogout);

            Cyterix.InstanceService<SmartFoxService>.Instance.OnFirstLoginSuccess += OnFirstLoginSuccess;
            Cyterix.InstanceService<SmartFoxService>.Instance.OnLoginLoginServerEnd += OnLoginLoginServerEnd;
            Cyterix.InstanceService<SmartFoxService>.Instance.OnBeforeLogin += OnBeforeLogin;
        }

        // A timeout is turned into a failed-connection report through OnLoginTimeUp.
        mWaitLoginTimer.OnCountDownFinish = OnLoginTimeUp;
        mWaitLoginTimer.SetTime(mLoginAllowWaitTime);
    }

    protected override void OnUpdate(float dt)
    {
        // 倒數登入訊息
        if (!mWaitLoginTimer.IsTimeUp())
        {
            // The timer advances only while it is still counting. Once it is stopped or has
            // finished, it waits here until Restart is called.
            mWaitLoginTimer.Update(dt);
        }
    }

    /// <summary>
    /// Removes message handlers and event subscriptions that OnInit added, so the destroyed service
    /// stops receiving them.
    /// </summary>
    protected override void OnCompDestroy()
    {
        // 若沒有網路服務component則略過
        if (!Cyterix.InstanceService<SmartFoxService>.IsNull())
        {
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(MessageType.LOGIN, OnLoginResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(MessageType.LOGIN_END, OnLoginResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(MessageType.CONNECTION, OnConncetionResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(MessageType.CONNECTION_LOST, OnConncetionResponse);
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(MessageType.ACCESS_ERROR, OnAccessError);
            Cyterix.InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_BIND_ACCOUNT.ConvertCustomEnum<MessageType>(), OnBindAcountResponse);

            Cyterix.InstanceService<SmartFoxService>.Instance.OnFirstLoginSuccess -= OnFirstLoginSuccess;
            Cyterix.InstanceService<SmartFoxService>.Instance.OnLoginLoginServerEnd -= OnLoginLoginServerEnd;
            Cyterix.InstanceService<SmartFoxService>.Instance.OnBeforeLogin -= OnBeforeLogin;
        }
    }
    ///////////////////////////////InstanceService的方法::end

    /// <summary>
    /// 在連線時收到礦工登入，這個時候要彈出一個訊息通知重新整理畫面.
    /// </summary>
    /// <param name="mo"></param>
    private void OnAccessError(CyterixMessageObject mo)
    {
        // The Waiting box is hidden at once. The access-error notice itself may be delayed by the
        // coroutine's waits, and an exception from starting it is only logged.
        Cyterix.InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        try
        {
            StartCoroutine(ShowAccessErrorMessage());
        }
        catch (Exception e)
        {
            CyterixDebug.Log(CyterixDebug.Type.EXCEPTION, CyterixDebug.Level.ERROR, e.Message);
        }
    }

    /// <summary>
    /// 讀取成功後載入
    /// </summary>
    /// <param name="configNode"></param>
    private void OnLoadConfig(System.Security.SecurityElement configNode)
    {
        // Only a node tagged LoginSetup is read. An IsDebugLogin value of true turns URL login
        // off. The handler unsubscribes on its first call whatever the tag, so only one config
        // node is ever examined.
        if (configNode.Tag == "LoginSetup")
        {
            foreach (System.Security.SecurityElement se in configNode.Children)
            {
                if (se.Tag == "IsDebugLogin")
                {
                    mIsLoginByUrl = !CyterixConvert.ToBool(se.Text);
                }
            }
        }

        Cyterix.InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= OnLoadConfig;
    }

    /// <summary>
    /// 收到登入回應
    /// </summary>
    /// <param name="mo">訊息物件</param>
    protected void OnLoginResponse(CyterixMessageObject mo)
    {
        // A successful LOGIN leaves the timer running, because the attempt counts as complete only
        // at LOGIN_END. The exact-type check means that a subclass of LoginResponse skips the page
        // call, the box hiding and the event.
        if (mo.MSGType == MessageType.LOGIN)
        {
            var login = mo as LoginResponse;
            if (!login.success)
            {
                mWaitLoginTimer.Stop();
            }
            else if (mo.GetType() == typeof(LoginResponse))
            {// 檢查是否為fake data
                if (IsLoginByUrl)
                {
                    Application.ExternalCall("OnLoginResponse");
                }
                else if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
                {
                    Cyterix.InstanceService<GameMessageBox>.Instance.Hide();
                }
                if (OnReLoginSuccessEvent != null)
                {
                    OnReLoginSuccessEvent();
                }
            }
        }
        else if (mo.MSGType == MessageType.LOGIN_END)
        {
            // Every LOGIN_END stops the timeout and, at the end, clears mIsReLogin, whether it
            // succeeded or failed.
            var login = mo as LoginEndResponse;
            mWaitLoginTimer.Stop();
            if (login.success)
            {
                //此時代表正確進入遊戲了
                //關閉可能仍在彈出中的ReLoginMessageBox
                if (mIsShowingReloginGameMessageBox)
                {
                    mIsShowingReloginGameMessageBox = false;
                    Cyterix.InstanceService<GameMessageBox>.Instance.Hide();
                }

                // On success the login type is saved for the selected server, and
                // SetCurrentGameSVLoginType later restores it.
                if (Cyterix.InstanceService<LoginService>.Instance.SelectedGameSV != null)
                {
                    Cyterix.Singleton<OptionService>.Instance.SetOption(
                            Cyterix.InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + typeof(LoginType).ToString(), Cyterix.InstanceService<LoginService>.Instance.LoginType);
                }
            }
            else
            {
                // Cancels any message coroutine already pending on this component before the
                // matching notice is started, so only one failure notice runs.
                StopAllCoroutines();
                if (IsLoginByUrl)
                {
                    Application.ExternalCall("OnLoginResponse", login.error);
                }
                else if (!string.IsNullOrEmpty(login.error) && login.error.Equals("ACC_LOCK"))
                {
                    StartCoroutine(ShowLoginRefuseMessage());
                }
                else if (!string.IsNullOrEmpty(login.error) && login.error.Equals("ACC_VALID_FAILED"))
                {
                    StartCoroutine(ShowLoginValidFailedMessage());
                }
                else if (!string.IsNullOrEmpty(login.error) && login.error.Equals("ACC_CHANGE"))
                {
                    StartCoroutine(ShowAccessErrorMessage());
                }
                else if (!string.IsNullOrEmpty(login.error) && login.error.Equals("ZONE_FULL"))
                {
                    StartCoroutine(ShowServerFullMessage());
                }
                else if (!string.IsNullOrEmpty(login.error) && login.error.Equals("VERSION_ERROR"))
                {
                    StartCoroutine(ShowErrorMessage(login.error));
                }
                else
                {
                    StartCoroutine(ShowReLoginMessage(false));
                }
            }
            mIsReLogin = false;
        }
    }

    /// <summary>
    /// Like the other notice coroutines, this waits until IsNotifyConnectFail is true. It then
    /// closes the loading views, disconnects with APP_UPDATE and waits for the message box to
    /// initialise, giving up if a login succeeds in the meantime. Only VERSION_ERROR has a case.
    /// </summary>
    private IEnumerator ShowErrorMessage(string error)
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }

        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }

        // 若沒有網路服務component則略過
        if (!Cyterix.InstanceService<SmartFoxService>.IsNull())
        {
            Cyterix.InstanceService<SmartFoxService>.Instance.DisconnectFromServer(SFSStatus.APP_UPDATE);
        }

        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }

            switch (error)
            {
                case "VERSION_ERROR":
                    ShowVersionErrorMessage();
                    break;
            }
        }
    }

    /// <summary>
    /// The OK callback opens the AppUrl address and then shows this same box again, so the player
    /// cannot dismiss it and keep going.
    /// </summary>
    public void ShowVersionErrorMessage()
    {
        Cyterix.InstanceService<GameMessageBox>.Instance.Show(
        StaticTextConfig.GetStaticText(StaticTextConfig.VersionError),
        GameMessageBox.Type.ok,
        GameMessageBox.SkinType.warning,
       (object a) =>
       {
           var appUrl = Cyterix.Singleton<UrlService>.Instance.GetUrlPath("AppUrl");
           Application.OpenURL(appUrl);
           ShowVersionErrorMessage();
       });
    }

    /// <summary>
    /// Runs after the login-server step. It applies only when a game-server address is known but no
    /// login code is held yet (CreateTime 0 and LoginCode empty), and a server list has been
    /// received.
    /// </summary>
    private void OnLoginLoginServerEnd()
    {
        if (!string.IsNullOrEmpty(GameServerInfoData.IP) && GameServerInfoData.Port !=0 && GameServerInfoData.CreateTime == 0
            && string.IsNullOrEmpty(GameServerInfoData.LoginCode) && mGameWorldServerRows != null
            && mGameWorldServerRows.Length != 0)
        {
            for (int i = 0; i < mGameWorldServerRows.Length; i++)
            {
                var row = mGameWorldServerRows[i];
                // Example: an IP and port that match row 2, whose state is Normal, lead to
                // SelectGameServer(2) after the calling thread blocks for 500 ms. If no row
                // matches and is Normal, the maintenance message is shown instead.
                if (row.ip.Equals(GameServerInfoData.IP) && row.port == GameServerInfoData.Port && row.state == (int)game_world_server.State.Normal)
                {
                    System.Threading.Thread.Sleep(500);
                    SelectGameServer(i);
                    return;
                }
            }

            Cyterix.InstanceService<GameMessageBox>.Instance.Show(StaticTextConfig.GetStaticText(StaticTextConfig.ServerMaintain), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
    }

    /// <summary>
    /// 重新載入場景
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReloadScene()
    {
        // Waits for any scene load in progress to finish, then asks SceneService to load the
        // current scene again.
        while (Cyterix.InstanceService<SceneService>.Instance.IsLoadingScene)
        {
            yield return false;
        }

        Cyterix.InstanceService<SceneService>.Instance.ChangeScene(Cyterix.InstanceService<SceneService>.Instance.CurrentScene);
    }

    /// <summary>
    /// 通知重新登入
    /// </summary>
    public void ReLogin(bool isConnectionLost)
    {
        StartCoroutine(ShowReLoginMessage(isConnectionLost));
    }

    /// <summary>
    /// This and the text properties below read StaticTextConfig on every access, so each message is
    /// looked up when it is built.
    /// </summary>
    private string ReLoginTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.ReLogin);
        }
    }

    public string TryReLoginTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.ConnectionTryReLogin);
        }
    }

    private string AccLockTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.AccountLock);
        }
    }
    private string AccVaildFailedTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.AccountVaildFailed);
        }
    }

    public string ConnectionLostTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.ConnectionLost);
        }
    }

    public string ConnectionFailedTxt
    {
        get
        {
            return StaticTextConfig.GetStaticText(StaticTextConfig.ConnectionFailed);
        }
    }

    private string AccessErrorText
    {
        get { return StaticTextConfig.GetStaticText(StaticTextConfig.AccessError); }
    }

    public bool IsRequestingDataToServer { get; set; }

    /// <summary>
    /// Shows one of two notices. After a lost connection, where SmartFoxService reports neither a
    /// failed relogin nor a forced logout, a box without buttons is shown and mIsReLogin is set.
    /// Every other case gets an OK box whose button runs OnReLoginOk.
    /// </summary>
    private IEnumerator ShowReLoginMessage(bool isConnectionLost)
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }

        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }

        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }

            if (isConnectionLost)
            {
                if (!Cyterix.InstanceService<SmartFoxService>.Instance.IsReLoginFailed && !Cyterix.InstanceService<SmartFoxService>.Instance.IsForcedLogout)
                {
                    // A relogin box that is already showing keeps the button-less lost-connection
                    // text from covering it.
                    if (!mIsShowingReloginGameMessageBox)
                    {
                        mIsReLogin = true;
                        Cyterix.InstanceService<GameMessageBox>.Instance.Show(ConnectionLostTxt + "\n" + ReLoginTxt, GameMessageBox.Type.none, GameMessageBox.SkinType.diconnection_warning);
                    }
                }
                else
                {
                    var text = ConnectionFailedTxt + "\n" + TryReLoginTxt;
                    Cyterix.InstanceService<GameMessageBox>.Instance.Show(text,
                                GameMessageBox.Type.ok,
                                GameMessageBox.SkinType.diconnection_warning,
                                new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(OnReLoginOk), null);
                    mIsShowingReloginGameMessageBox = true;
                }
            }
            else
            {
                var text = ConnectionFailedTxt + "\n" + TryReLoginTxt;
                Cyterix.InstanceService<GameMessageBox>.Instance.Show(text,
                            GameMessageBox.Type.ok,
                            GameMessageBox.SkinType.diconnection_warning,
                            new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(OnReLoginOk), null);
                mIsShowingReloginGameMessageBox = true;
            }
        }

        // Also true when an earlier OK box is still flagged, so the event can fire for a
        // connection-lost call that showed nothing new.
        if (mIsShowingReloginGameMessageBox && OnShowReloginUIEvent != null)
        {
            OnShowReloginUIEvent();
        }
    }

    /// <summary>
    /// Disconnects before showing the account-lock text. The OK button then raises OnLoginAccLock
    /// through OnAccLockClick.
    /// </summary>
    private IEnumerator ShowLoginRefuseMessage()
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }

        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }


        // 若沒有網路服務component則略過
        if (!Cyterix.InstanceService<SmartFoxService>.IsNull())
        {
            Cyterix.InstanceService<SmartFoxService>.Instance.DisconnectFromServer(SFSStatus.APP_UPDATE);
        }

        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(
                ConnectionFailedTxt + "\n" + AccLockTxt,
                GameMessageBox.Type.ok,
                GameMessageBox.SkinType.warning,
                OnAccLockClick);
        }
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine. So when
    /// IsNotifyConnectFail is already true, this check sees mIsReLogin before OnLoginResponse
    /// clears it, and a failed validation during a relogin stays silent.
    /// </summary>
    private IEnumerator ShowLoginValidFailedMessage()
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }
        if (IsReLogin)
        {
            yield break;
        }

        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }


        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(
                ConnectionFailedTxt + "\n" + AccVaildFailedTxt,
                GameMessageBox.Type.ok,
                GameMessageBox.SkinType.warning,
                OnVaildFailedClick);
        }
    }

    private void OnVaildFailedClick(object userData)
    {
        if (OnLoginVaildFailed != null)
        {
            OnLoginVaildFailed();
        }
    }

    private void OnAccLockClick(object userData)
    {
        if (OnLoginAccLock != null)
        {
            OnLoginAccLock();
        }
    }

    /// <summary>
    /// Disconnects, then offers OK and Cancel. OK starts a relogin through OnReLoginOk, and Cancel
    /// asks the page to go back to its home through OnReLoginCancel.
    /// </summary>
    public IEnumerator ShowAccessErrorMessage()
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }

        // 若沒有網路服務component則略過
        if (!Cyterix.InstanceService<SmartFoxService>.IsNull())
        {
            Cyterix.InstanceService<SmartFoxService>.Instance.DisconnectFromServer(SFSStatus.APP_UPDATE);
        }

        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }


        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }

            Cyterix.InstanceService<GameMessageBox>.Instance.Show(AccessErrorText + "\n" + TryReLoginTxt, GameMessageBox.Type.ok_cancel, OnReLoginOk, OnReLoginCancel);
        }
    }

    /// <summary>
    /// This notice does not disconnect. Its OK button reuses OnVaildFailedClick, so confirming it
    /// raises OnLoginVaildFailed.
    /// </summary>
    private IEnumerator ShowServerFullMessage()
    {
        while (!IsNotifyConnectFail)
        {
            yield return false;
        }


        if (!Cyterix.InstanceService<LoadingService>.IsNull())
        {
            Cyterix.InstanceService<LoadingService>.Instance.Close(LoadingType.TopProgress);
            Cyterix.InstanceService<LoadingService>.Instance.Close();
        }

        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            while (!Cyterix.InstanceService<GameMessageBox>.Instance.IsInited)
            {
                if (IsLogin)
                {
                    yield break;
                }
                yield return false;
            }
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(
                StaticTextConfig.GetStaticText(StaticTextConfig.ServerFull),
                GameMessageBox.Type.ok,
                GameMessageBox.SkinType.warning,
                OnVaildFailedClick);
        }
    }

    /// <summary>
    /// Logs out and, outside the web player, returns to the login scene.
    /// </summary>
    private void OnAccountChangeClick(object userdata)
    {
        LogoutGame();
    }

    /// <summary>
    /// 連線結果
    /// </summary>
    /// <param name="mo"></param>
    protected void OnConncetionResponse(CyterixMessageObject mo)
    {
        if (!IsNotifyConnectFail)
        {
            if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
            {
                Cyterix.InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
            }
            return;
        }

        if (mo.MSGType == MessageType.CONNECTION_LOST)
        {
            // Pending notices are cancelled, so that only the lost-connection report shows.
            StopAllCoroutines();
            if (IsLoginByUrl)
            {
                Application.ExternalCall("OnLoginResponse", "CONN_LOST_ERR");
            }
            else
            {
                StartCoroutine(ShowReLoginMessage(true));
            }
        }
        else
        {
            // Only CONNECTION messages reach this branch. A failed connect is reported as CONN_ERR
            // to the page, or as a non-lost retry prompt in the game.
            var conn = mo as Connection;
            if (!conn.success)
            {
                StopAllCoroutines();
                if (IsLoginByUrl)
                {
                    Application.ExternalCall("OnLoginResponse", "CONN_ERR");
                }
                else
                {
                    StartCoroutine(ShowReLoginMessage(false));
                }
            }
        }
    }

    /// <summary>
    /// 這是遊戲中最主要的登入函式.
    /// </summary>
    /// <param name="zone"></param>
    /// <returns></returns>
    public IEnumerator Login(string zone)
    {
        if (Cyterix.InstanceService<LoginMain>.IsNull() || (Cyterix.InstanceService<LoginMain>.Instance._LoginType != LoginMain.LoginUIType.TableExporter && !Cyterix.InstanceService<LoginMain>.Instance.IsDevelopDevice))
        {
            if (SelectedGameSV == null || SelectedGameSV.state == (int)game_world_server.State.Maintain)
            {
                Cyterix.InstanceService<GameMessageBox>.Instance.Show(StaticTextConfig.GetStaticText(StaticTextConfig.ServerMaintain), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                yield break;
            }
        }

        bool isConnectToGameServer = false;

        // A reconnection to the game server needs all four values. Example: with
        // _LoginTokenRemainTime set to 60 the limit is 60000, so a code created 45000 units ago is
        // reused, and one created 70000 units ago is cleared so the account login runs instead.
        if (!GameServerInfoData.IP.Equals(string.Empty) && GameServerInfoData.Port != 0
                   && !GameServerInfoData.LoginCode.Equals(string.Empty) && GameServerInfoData.CreateTime != 0)
        {
            //為遊戲服務器重連
            long timeDiff = CyterixUtils.GetUtcNowTime() - GameServerInfoData.CreateTime;
            if (timeDiff > Cyterix.InstanceService<GameSettingComp>.Instance._LoginTokenRemainTime * 1000)
            {
                // Only the code and time are cleared, while IP and Port stay, which puts the data
                // back into the state that OnLoginLoginServerEnd acts on.
                GameServerInfoData.CleanLoginCodeAndCreateTime();
            }
            else
            {
                isConnectToGameServer = true;
            }
        }

        // A selected server always overrides the stored address. Without one, the values from an
        // earlier call remain.
        if (SelectedGameSV != null)
        {
            mIP = SelectedGameSV.ip;
            mPort = SelectedGameSV.port;
        }

        // Fallback order: the GameSettingComp address, when it is set, is pushed into
        // SmartFoxService first, and whatever SmartFoxService then holds is used.
        if (mIP == string.Empty)
        {
            if (!Cyterix.InstanceService<GameSettingComp>.IsNull() && !string.IsNullOrEmpty(Cyterix.InstanceService<GameSettingComp>.Instance._ServerIP))
            {
                Cyterix.InstanceService<SmartFoxService>.Instance.IP = Cyterix.InstanceService<GameSettingComp>.Instance._ServerIP;
            }
            mIP = Cyterix.InstanceService<SmartFoxService>.Instance.IP;
        }

        if (mPort == 0)
        {
            if (!Cyterix.InstanceService<GameSettingComp>.IsNull() && Cyterix.InstanceService<GameSettingComp>.Instance._ServerPort > 0)
            {
                Cyterix.InstanceService<SmartFoxService>.Instance.Port = Cyterix.InstanceService<GameSettingComp>.Instance._ServerPort;
            }

            mPort = Cyterix.InstanceService<SmartFoxService>.Instance.Port;
        }

        // Both values are written back, so the SmartFox login below connects to the address
        // resolved here.
        Cyterix.InstanceService<SmartFoxService>.Instance.IP = mIP;
        Cyterix.InstanceService<SmartFoxService>.Instance.Port = mPort;

        if (mLoginFlow != LoginFlow.cyterix)
        {
            // The random key is turned off for every flow except cyterix, and it is never turned back
            // on here.
            Cyterix.InstanceService<SmartFoxService>.Instance.UseRandomKey = false;
        }

        //開始登入連線
        mWaitLoginTimer.Restart();
        // The Waiting box stays until a reply handler or a notice hides it.
        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 0f);
        }

        // The reconnection path sends the saved login code. The other path logs in to the given
        // zone with the account and password.
        if (isConnectToGameServer)
        {
            yield return StartCoroutine(Cyterix.InstanceService<SmartFoxService>.Instance.Login(GameServerInfoData.IP, GameServerInfoData.Port, GameServerInfoData.LoginCode));
        }
        else
        {
            yield return StartCoroutine(Cyterix.InstanceService<SmartFoxService>.Instance.Login(zone, Account, Password));
        }
    }

    /// <summary>
    /// The message coroutines read this while waiting for the message box, and stop without showing
    /// anything once a login has succeeded.
    /// </summary>
    public bool IsLogin
    {
        get
        {
            return Cyterix.InstanceService<SmartFoxService>.Instance.IsLogin;
        }
    }

    /// <summary>
    /// 是否正在執行登入
    /// </summary>
    public bool IsLogining
    {
        get
        {
            return mIsLogining;
        }
        set
        {
            mIsLogining = value;
        }
    }

    public bool isFirstLogin
    {
        get
        {
            return mIsFirstLogin;
        }
        set
        {
            mIsFirstLogin = value;
        }
    }

    public bool IsReLogin
    {
        get
        {
            return mIsReLogin;
        }
    }

    /// <summary>
    /// Starts another full Login with the zone from GameSettingComp, marked as a relogin. The
    /// timeout is restarted first, and the button-less ReLogin text replaces the prompt.
    /// </summary>
    private void OnReLoginOk(object userData)
    {
        mWaitLoginTimer.Restart();

        if (!Cyterix.InstanceService<GameMessageBox>.IsNull())
        {
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(ReLoginTxt, GameMessageBox.Type.none);
        }

        mIsReLogin = true;
        StartCoroutine(Login(Cyterix.InstanceService<GameSettingComp>.Instance._LoginZone));
        if (OnReLoginEvent != null)
        {
            OnReLoginEvent();
        }

        mIsShowingReloginGameMessageBox = false;
    }

    /// <summary>
    /// Inside the Windows editor there is no hosting page, so Cancel does nothing there.
    /// </summary>
    private void OnReLoginCancel(object userData)
    {
        if (!CyterixUtils.IsInWindowEditor)
        {
            Application.ExternalCall("BackToHome");
        }
    }

    /// <summary>
    /// The SDK type is set before the Facebook coroutine starts.
    /// </summary>
    public void LoginFaceBook()
    {
        MobileSdkPlugin.SocialSDKType = MobileSdkPlugin.SocialType.Facebook;
        StartCoroutine(LoginingFaceBook());
    }

    private IEnumerator LoginingFaceBook()
    {
        yield break;
    }
    

    /// <summary>
    /// Raises OnLoginFacebookFinished whenever this callback is invoked.
    /// </summary>
    private void OnLoadFaceBookInfoComplete(CyterixNetwork.WebData webdata)
    {
        if (OnLoginFacebookFinished != null)
        {
            OnLoginFacebookFinished();
        }
    }

    public void BindAcount(bool isfirststep, bool useNewSave = false)
    {
    }

    /// <summary>
    /// Sends a first-step bind request. The log records only whether the access token is empty,
    /// never the token itself.
    /// </summary>
    public void BindAcount(string bindAccount, LoginType bindType, string accessToken = "")
    {
        mBindType = bindType;
        CyterixDebug.Log(CyterixDebug.Type.PROCEDURE, CyterixDebug.Level.INFO,
                         "LoginSerivce : BindAcount => bindAccount = " + bindAccount + " bindType = " + bindType
                         + " is AccessToken Empty = " + string.IsNullOrEmpty(accessToken));

        BindAccountRequest req = new BindAccountRequest();
        req.bindingaccount = bindAccount;
        req.bindingType = bindType;
        req.accessToken = accessToken;
        req.isFirstStep = true;
        NetworkService.Instance.SendServerMessage(req, true);
    }

    /// <summary>
    /// On success, the login type is adopted and saved for the selected server, and OK leads to
    /// OnReloginClick. If the account already exists, the Google session is signed out and a
    /// duplicate message is shown. If neither flag is set, only the loading and Waiting views are
    /// closed.
    /// </summary>
    private void OnBindAcountResponse(CyterixMessageObject mo)
    {
        Cyterix.InstanceService<LoadingService>.Instance.Close();
        var res = (BindAccountResponse)mo;
        Cyterix.InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);

        if (res.is_binding_ok == true)
        {
            LoginType = mBindType;
            Cyterix.Singleton<OptionService>.Instance.SetOption(SelectedGameSV.GetSVIdForOption() + typeof(LoginType).ToString(), mBindType);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(
                Cyterix.Singleton<TextService>.Instance.GetText(TextConfig.AccountBindGooglePlusSuccess),
                GameMessageBox.Type.ok,
                GameMessageBox.SkinType.warning,
                OnReloginClick);
        }
        else if (res.is_have_account == true)
        {
            Cyterix.InstanceService<GooglePlayGameUnityService>.Instance.Logout();
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(
                Cyterix.Singleton<TextService>.Instance.GetText(TextConfig.AccountBindFailedDuplicateData),
                GameMessageBox.Type.cancel,
                GameMessageBox.SkinType.warning);
        }

    }
    private void OnUseOldSave(object userdata)
    {
        BindAcount(false, false);
    }

    private void OnUseNewSave(object userdata)
    {
        BindAcount(false, true);
    }

    /// <summary>
    /// 主要給綁定帳號商用的重新登入
    /// 還需要評估是否跟原本的重新登入介面合併
    /// </summary>
    /// <param name="userdata"></param>
    private void OnReloginClick(object userdata)
    {
        Cyterix.InstanceService<LoadingService>.Instance.Show(LoadingType.TopProgress);
        StartCoroutine(Cyterix.InstanceService<SmartFoxService>.Instance.Logout());
        Cyterix.InstanceService<SceneService>.Instance.ChangeScene(CustomSceneConfig.Login.ConvertCustomEnum<CustomSceneConfig>().ToString());
    }

    /// <summary>
    /// The Google sign-out happens only when the current type is google_plus.
    /// </summary>
    public void Logout()
    {
        StartCoroutine(Cyterix.InstanceService<SmartFoxService>.Instance.Logout());
        if (LoginType == global::LoginType.google_plus)
        {
            Cyterix.InstanceService<GooglePlayGameUnityService>.Instance.Logout();
        }

        if (OnLogout != null)
        {
            OnLogout();
        }
    }

    /// <summary>
    /// The object parameter lets this method serve directly as a message-box button callback.
    /// </summary>
    public void LogoutGame(object userData = null)
    {
        Logout();
        ToLoginPage();
    }

    /// <summary>
    /// In the web player nothing happens here. Elsewhere the progress view is shown before the
    /// Login scene is loaded.
    /// </summary>
    private void ToLoginPage()
    {
        if (Application.isWebPlayer)
        {
        }
        else
        {
            if (!Cyterix.InstanceService<LoadingService>.IsNull())
            {
                Cyterix.InstanceService<LoadingService>.Instance.Show(LoadingType.TopProgress);
            }
            Cyterix.InstanceService<SceneService>.Instance.ChangeScene(CustomSceneConfig.Login.ConvertCustomEnum<SceneConfig>());
        }
    }

    /// <summary>
    /// Runs before each SmartFox login. For google_plus it waits until the auth chain sets
    /// mIsGoogleLoginFinished, which success and failure both do, and then GetLoginData fills data
    /// in either case.
    /// </summary>
    private IEnumerator OnBeforeLogin(bool isReLogin, bool isFirstStep, string zone, SmartFoxService.BeforeLoginData data)
    {
        if (LoginType == LoginType.google_plus)
        {
            mIsGoogleLoginFinished = false;
            mIsGoogleRelogin = isReLogin;
            StartGetGoogleServerAuthCode();
            while (!mIsGoogleLoginFinished)
            {
                yield return false;
            }
        }
        else if (Cyterix.InstanceService<LoginService>.Instance.LoginType != LoginType.none)
        {
        }

        GetLoginData(data);
    }

    /// <summary>
    /// Builds the nick and pass for the coming login. Types other than machine, android and
    /// google_plus leave both the account and the token empty, so the password carries only its
    /// prefix and parameters.
    /// </summary>
    private void GetLoginData(SmartFoxService.BeforeLoginData data)
    {
        string account = string.Empty;
        string password = string.Empty;

        if (Cyterix.InstanceService<LoginService>.Instance.LoginType == LoginType.machine)
        {
            // In the Windows editor a forced test account replaces the saved one. Otherwise a new
            // account is generated from _TestAccount, or from "Test" without GameSettingComp, and
            // saved under the device identifier.
            if (CyterixUtils.IsInWindowEditor)
            {
                var savedAccount = Cyterix.Singleton<OptionService>.Instance.GetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, string.Empty);

                if (!Cyterix.InstanceService<GameSettingComp>.IsNull() && Cyterix.InstanceService<GameSettingComp>.Instance._IsForceUseTestAccount)
                {
                    savedAccount = Cyterix.InstanceService<GameSettingComp>.Instance._TestAccount;
                }

                if (!string.IsNullOrEmpty(savedAccount))
                {
                    account = savedAccount;
                }
                else
                {
                    if (!Cyterix.InstanceService<GameSettingComp>.IsNull())
                    {
                        account = Cyterix.InstanceService<GameSettingComp>.Instance._TestAccount;
                    }
                    else
                    {
                        account = "Test";
                    }

                    account = CreateAccount(account);
                    Cyterix.Singleton<OptionService>.Instance.SetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, account);
                }
            }
            else
            {
                // On a device, the account saved under the device identifier is reused. The first
                // run derives it from the identifier and saves it.
                var savedAccount = Cyterix.Singleton<OptionService>.Instance.GetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, string.Empty);
                if (!string.IsNullOrEmpty(savedAccount))
                {
                    account = savedAccount;
                }
                else
                {
                    account = MobileSdkPlugin.GetDeviceIdentifier();
                    // Example: a 40-character identifier keeps its first 32 characters before
                    // CreateAccount appends its suffix.
                    if (account.Length > 32)
                    {
                        account = account.Substring(0, 32);
                    }

                    account = CreateAccount(account);
                    Cyterix.Singleton<OptionService>.Instance.SetOption(MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.account, account);
                }
            }
        }
        else if (Cyterix.InstanceService<LoginService>.Instance.LoginType == LoginType.android)
        {//防沉迷登入
            account = Cyterix.InstanceService<LoginService>.Instance.WebId;
            password = Cyterix.InstanceService<LoginService>.Instance.AccessToken;
        }
        else if (Cyterix.InstanceService<LoginService>.Instance.LoginType == LoginType.google_plus)
        {
            // The account is the type name itself, "google_plus", and the Google access token
            // serves as the password.
            account = Cyterix.InstanceService<LoginService>.Instance.LoginType.ToString();
            password = Cyterix.InstanceService<GooglePlayGameUnityService>.Instance.AccessToken;
            // An empty Google token sets isContiuneLogin to false.
            data.isContiuneLogin = !string.IsNullOrEmpty(password);
        }

        Account = account;
        // Example: for token T the password is "password=T" followed by whatever
        // GetLoginPasswordParameters returns for "login", the account, the login type and the
        // quick-login type.
        Password = "password=" + password;
        Password += NameConvention.GetLoginPasswordParameters("login", account, Cyterix.InstanceService<LoginService>.Instance.LoginType.ToString(), Cyterix.InstanceService<LoginService>.Instance.QuickLoginType.ToString());
        data.nick = Account;
        data.pass = Password;
    }

    /// <summary>
    /// Appends the current UTC time as 14 digits, with hh as a 12-hour value, followed by the
    /// random number written as one to three lowercase hex digits. Example: "Test" plus those
    /// digits plus "a3".
    /// </summary>
    private string CreateAccount(string value)
    {
        return value + CyterixUtils.GetUtcNow().ToString("yyyyMMddhhmmss") + Convert.ToString(CyterixUtils.Random(0, 4095), 16);
    }

    ///////////////////////////////回呼函式::start

    /// <summary>
    /// 當登入超時時呼叫
    /// </summary>
    private void OnLoginTimeUp()
    {
        var conn = new Connection();
        conn.success = false;
        OnConncetionResponse(conn);
    }

    ///////////////////////////////回呼函式::end

    /// <summary>
    /// 確認帳號與密碼長度
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public bool CheckAccountAndPasswordLength(string str)
    {
        Regex regex = new Regex("^.{" + mMinNameLength + "," + mMaxNameLength + "}$");
        return regex.IsMatch(str);
    }

    /// <summary>
    /// Needs at least one digit and one ASCII letter, within 6 to 12 characters in total. Example:
    /// "abc123" passes, "abcdef" fails.
    /// </summary>
    public bool CheckAccountFormat(string str)
    {
        Regex regex = new Regex("^(?=.*\\d)(?=.*[a-zA-Z]).{6,12}$");
        return regex.IsMatch(str);
    }

    /// <summary>
    /// The lookahead needs only one ASCII letter or digit somewhere, and any other characters fill
    /// the rest of the 6 to 12. Example: "!!!!!a" passes, "!!!!!!" fails.
    /// </summary>
    public bool CheckPasswordFormat(string str)
    {
        //密碼 英+數字 a-z A-Z \d
        Regex regex = new Regex("^(?=.*[a-zA-Z\\d]).{6,12}$");
        return regex.IsMatch(str);
    }

    public bool CheckEmailFormat(string str)
    {
        Regex regex = new Regex("^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
        return regex.IsMatch(str);
    }

    /// <summary>
    /// Without the Google service the attempt fails at once through GoogleLoginFailed, which still
    /// releases the wait in OnBeforeLogin. During a relogin no Waiting box is shown.
    /// </summary>
    private void StartGetGoogleServerAuthCode()
    {
        if (!Cyterix.InstanceService<GooglePlayGameUnityService>.IsNull())
        {
            if (!mIsGoogleRelogin)
            {
                Cyterix.InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, Cyterix.InstanceService<GameSettingComp>.Instance._WaitingDelayTime);
            }
            Cyterix.InstanceService<GooglePlayGameUnityService>.Instance.GetServerAuthCode(OnGetGoogleServerAuthCodeFinish);
        }
        else
        {
            GoogleLoginFailed();
        }
    }

    /// <summary>
    /// After the auth code arrives, the access token is checked before the login may go on.
    /// </summary>
    private void OnGetGoogleServerAuthCodeFinish(bool success)
    {
        CyterixDebug.Log(CyterixDebug.Type.PROCEDURE, CyterixDebug.Level.INFO,
                         "LoginSerivce : OnGetGoogleServerAuthCodeFinish => Login is success = " + success);
        if (success)
        {
            Cyterix.InstanceService<GooglePlayGameUnityService>.Instance.IsAccessTokenReady(StartLoginGameServiceWithGooglePlus);
        }
        else
        {
            GoogleLoginFailed();
        }
    }

    /// <summary>
    /// Marking the type as google_plus and setting the finished flag lets OnBeforeLogin move on to
    /// GetLoginData.
    /// </summary>
    private void StartLoginGameServiceWithGooglePlus(bool success)
    {
        CyterixDebug.Log(CyterixDebug.Type.PROCEDURE, CyterixDebug.Level.INFO,
                         "LoginSerivce : StartLoginGameServiceWithGooglePlus => Login is success = " + success);
        if (success)
        {
            Cyterix.InstanceService<LoginService>.Instance.LoginType = LoginType.google_plus;
            mIsGoogleLoginFinished = true;
        }
        else
        {
            GoogleLoginFailed();
        }
    }

    /// <summary>
    /// The finished flag is set first so that OnBeforeLogin never waits forever. During a relogin
    /// no failure message is shown and the event is not raised.
    /// </summary>
    private void GoogleLoginFailed()
    {
        mIsGoogleLoginFinished = true;
        if (mIsReLogin)
        {
            return;
        }
        Cyterix.InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        Cyterix.InstanceService<GameMessageBox>.Instance.Show(StaticTextConfig.GetStaticText(StaticTextConfig.AccountLoginFailedCantLoginGooglePlus), GameMessageBox.Type.ok);

        if (OnGoogleLoginFailed != null)
        {
            OnGoogleLoginFailed();
        }
    }

    public OnGoogleLoginFailedFptr OnGoogleLoginFailed;
    private bool mIsGoogleLoginFinished;
    private bool mIsGoogleRelogin;

    public delegate void OnGoogleLoginFailedFptr();

    public delegate void OnLoginAccLockFptr();

    // android登入成功的事件委派
    public delegate void OnLoginAndroidFinishPtr();

    // 臉書登入成功的事件委派
    public delegate void OnLoginFacebookFinishFptr();

    // 登入成功的事件委派
    public delegate void OnLoginFinishedFptr();

    public delegate void OnLoginVaildFailedFptr();

    public delegate void OnLogoutFunPtr();

    public delegate void OnReLoginFunPtr();

    /// <summary>
    /// cyterix is the only flow that reads account and password from the URL and keeps the random
    /// key setting as it is. Every other flow turns the random key off in Login.
    /// </summary>
    public enum LoginFlow
    {
        cyterix,
        mobile
    };

    #region 強制登出

    /// <summary>
    /// The box has no buttons, so the reason text stays on screen.
    /// </summary>
    private void OnForceLogout(CyterixMessageObject mo)
    {
        ForceLogoutResponse res = (ForceLogoutResponse)mo;

        if (res != null)
        {
            Debug.Log("OnForceLogout,msg:" + res.type);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show("Error : " + res.type, GameMessageBox.Type.none, GameMessageBox.SkinType.warning);
        }
    }
    #endregion

    #region 遊戲世界

    /// <summary>
    /// GetGameWorldResponse。
    /// </summary>
    private void OnFirstLoginSuccess(CyterixMessageObject mo)
    {
        Debug.Log("loginService:OnFirstLoginSuccess");
        LoginServerResponse res = (LoginServerResponse)mo;
        mGameWorldServerRows = res.game_world_server_rows;
    }

    /// <summary>
    /// SelectGameServer。
    /// </summary>
    /// <param name="id">
    /// A <see cref="System.Int32"/>
    /// </param>
    public void SelectGameServer(int id)
    {
        game_world_server.row row = mGameWorldServerRows[id];

        if (row != null)
        {
            SelectGameServerRequest req = new SelectGameServerRequest();
            req.ip = row.ip;
            req.nick = this.Account;
            req.port = row.port;
            Cyterix.InstanceService<SmartFoxService>.Instance.SendServerMessage(req);
        }
    }

    /// <summary>
    /// OnPlayerSelectGameServerResponse。
    /// </summary>
    private void OnPlayerSelectGameServerResponse(CyterixMessageObject mo)
    {
        SelectGameServerResponse res = (SelectGameServerResponse)mo;

        if (res != null)
        {
            if (res.success)
            {
                GameServerInfoData.SetData(res.ip, res.port, res.pass, res.create_time);
                StartCoroutine(Login(Cyterix.InstanceService<GameSettingComp>.Instance._LoginZone));
            }
            else
            {
                Cyterix.InstanceService<GameMessageBox>.Instance.Show("warning, not send to sv success!", GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }

    #endregion 遊戲世界

    public void SetCurrentGameSVLoginType()
    {
        // Only google_plus and machine are restored. Any other saved value, or no selected server, becomes none.
        LoginType preSavedValue = SelectedGameSV == null ? LoginType.none : Cyterix.Singleton<OptionService>.Instance.GetOption(SelectedGameSV.GetSVIdForOption() + typeof(LoginType).ToString(), LoginType.none);
        switch (preSavedValue)
        {
            case LoginType.google_plus:
                this.LoginType = LoginType.google_plus;
                break;
            case LoginType.machine:
                this.LoginType = LoginType.machine;
                break;
            default:
                this.LoginType = LoginType.none;
                break;
        }
    }

    /// <summary>
    /// Values can change only through SetData and CleanLoginCodeAndCreateTime. An empty string or
    /// zero means the value is unset.
    /// </summary>
    public class GameServerInfo
    {
        public GameServerInfo()
        {
            IP = string.Empty;
            Port = 0;
            LoginCode = string.Empty;
            CreateTime = 0;
        }

        public String IP
        {
            get;
            private set;
        }

        public int Port
        {
            get;
            private set;
        }

        public String LoginCode
        {
            get;
            private set;
        }

        public long CreateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps IP and Port. The cleared state then matches the condition in
        /// OnLoginLoginServerEnd, which selects the same server again.
        /// </summary>
        public void CleanLoginCodeAndCreateTime()
        {
            LoginCode = string.Empty;
            CreateTime = 0;
        }


        /// <summary>
        /// Replaces all four values together, so the reconnect check in Login always sees values
        /// that belong to one another.
        /// </summary>
        public void SetData(String ip, int port, String login_code, long create_time)
        {
            IP = ip;
            Port = port;
            LoginCode = login_code;
            CreateTime = create_time;
        }

    }
}
