/*
 * Runs the title and login screen. Tapping the background either starts a login coroutine for the
 * stored login type or, when there is none, plays Press; the demo and Google buttons then log in
 * with the chosen type. Once LoginMain raises OnGameWorldLoaded, the active game_world_data rows
 * fill a sorted server list box. The highest group id is stored on that list box for the items to
 * compare against, and the focused row becomes LoginService.SelectedGameSV. The background button
 * (mUi.IsEnable) is turned off while a login or a server choice is in progress; failure callbacks
 * and the OK, Cancel or Return buttons turn it back on.
 */
using UnityEngine;
using UnityEngine.Events;
using Cyterix;

internal class LoginMainUIComp : CyterixComponent
{
    /// <summary>
    /// The background is itself a Button, and the list and panel controls are found under it by
    /// path.
    /// </summary>
    private Button mUi;
    private Button mSelectedGameSVButton;
    private EditText mSelectedGameSVIDText;
    private EditText mSelectedGameSVNameText;
    private ListBox mGameSVListBox;

    protected override void OnConstructor()
    {
        mUi = GetComponent<Button>();
        mUi.OnMouseClick = OnBackgroundButtonClick;

        Button loginTypeButton = (Button)mUi.GetChild("LoginType/DemoLogin_Button");
        loginTypeButton.OnMouseClick = OnDemoLoginButtonClick;
        loginTypeButton = (Button)mUi.GetChild("LoginType/GoogleLogin_Button");
        loginTypeButton.OnMouseClick = OnGoogleLoginButtonClick;
        loginTypeButton = (Button)mUi.GetChild("LoginType/ReturnToTouch_Button");
        loginTypeButton.OnMouseClick = OnReturnToTouch_ButtonClick;

        mSelectedGameSVButton = (Button)mUi.GetChild("GameSVButton");
        mSelectedGameSVButton.OnMouseClick = OnSelectedGameSVButtonClick;
        mSelectedGameSVIDText = (EditText)mSelectedGameSVButton.GetChild("Image/ServerIdText");
        mSelectedGameSVNameText = (EditText)mSelectedGameSVButton.GetChild("Image/ServerNameText");

        mGameSVListBox = (ListBox)mUi.GetChild("GameSVSelectBG1/GameSVListBox");
        mGameSVListBox.OnItemExecute = OnItemExecute;
        // Sort uses this comparer, which puts higher group_id first and then higher id.
        GameWorldDataComparer mGameWorldDateComparer = new GameWorldDataComparer();
        mGameSVListBox.SortComparer = mGameWorldDateComparer;

        loginTypeButton = (Button)mUi.GetChild("GameSVSelectBG1/Ok_Button");
        loginTypeButton.OnMouseClick = OnSelectGameSVOKClick;
        loginTypeButton = (Button)mUi.GetChild("GameSVSelectBG1/Cancel_Button");
        loginTypeButton.OnMouseClick = OnSelectGameSVCancelClick;

        EditText buildVersionText = (EditText)mUi.GetChild("Version_Text");
        buildVersionText.Text = "v" + Application.version;

        buildVersionText = (EditText)mUi.GetChild("CopyrightNotice_Text");
        buildVersionText.Text = StaticTextConfig.GetStaticText(StaticTextConfig.CopyRight);

        // These are assigned rather than added, so they replace any earlier handlers on
        // LoginService. The LoginMain event below uses += and is removed in OnCompDestroy.
        InstanceService<LoginService>.Instance.OnLoginFinished = OnLoginComplete;
        InstanceService<LoginService>.Instance.OnLoginVaildFailed = OnLoginVaildFailed;
        InstanceService<LoginService>.Instance.OnLoginAccLock = OnLoginAccLock;
        InstanceService<LoginService>.Instance.OnGoogleLoginFailed = OnGoogleLoginFailed;
        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Title);
        InstanceService<LoginMain>.Instance.OnGameWorldLoaded += OnGameWorldLoaded;
    }

    #region GameWorldLoaded
    private void OnGameWorldLoaded()
    {
        // The saved option is matched against the row id, not group_id, and defaults to 0.
        int groupId = Singleton<OptionService>.Instance.GetOption<int>("CurrentJoinedGameSVId", 0);
        bool focusItemDataDone = false;
        TableService.Table gameworldDataTable = InstanceService<TableService>.Instance.GetTable(typeof(game_world_data));
        // With the self-server setting on, one extra row is added to the table. It is built from
        // the configured IP and port, with id 0 and state 1, so it passes the state filter.
        if (InstanceService<GameSettingComp>.Instance._UseSelfGameServerData)
        {
            game_world_data.row row = new game_world_data.row();
            row.ip = InstanceService<GameSettingComp>.Instance._ServerIP;
            row.port = InstanceService<GameSettingComp>.Instance._ServerPort;
            row.id = 0;
            row.max_user = 50;
            row.state = 1;
            row.title = row.ip;

            gameworldDataTable.Add(row);
        }
        // maxGroupId is taken over every row, including rows with state 0 or below that are not
        // listed.
        int maxGroupId = 0;
        foreach (TableService.TableRow tableRow in gameworldDataTable.GetAllTableRow())
        {
            game_world_data.row dataRow = (game_world_data.row)tableRow;
            if (dataRow.group_id > maxGroupId)
            {
                maxGroupId = dataRow.group_id;
            }
            if (dataRow.state > 0)
            {
                mGameSVListBox.AddItem(dataRow);
                // Focus moves to each listed row until one matches the saved id. With active ids
                // 1, 2, 3 and a saved 2, row 2 is focused; with a saved 9, the last listed row, 3,
                // stays focused.
                if (!focusItemDataDone)
                {
                    InstanceService<LoginService>.Instance.SelectedGameSV = dataRow;
                    mGameSVListBox.FocusData = dataRow;
                    if (groupId == dataRow.id)
                    {
                        focusItemDataDone = true;
                    }
                }
            }
        }
        // Sorting happens after all rows are added, and CustomValue is set before UpdateAllItem so
        // each item can compare its group_id with it.
        mGameSVListBox.Sort();
        mGameSVListBox.CustomValue = maxGroupId;
        mGameSVListBox.UpdateAllItem();
        UpdateSelectedGameSVInfo();
        mUi.PlayEffectAnimation(GuiState.Release);
        // OnServerMaintain is subscribed only once the world list has loaded.
        InstanceService<LoginMain>.Instance.OnServerMaintain += OnServerMaintain;
    }
    #endregion

    protected override void OnCompDestroy()
    {
        if (!InstanceService<LoginMain>.IsNull())
        {
            InstanceService<LoginMain>.Instance.OnServerMaintain-=OnServerMaintain;
            InstanceService<LoginMain>.Instance.OnGameWorldLoaded-=OnGameWorldLoaded;
        }
    }

    #region LoginType
    private void OnBackgroundButtonClick(Button button)
    {
        // On a device that is not a development device, taps are ignored until VersionService
        // reports the game version running; in that case the background stays enabled.
        if (!InstanceService<LoginMain>.Instance.IsDevelopDevice)
        {
            if (!InstanceService<VersionService>.Instance.IsGameVersionRun)
            {
                return;
            }
        }
        // Whether Press plays or the login coroutine starts, the background is disabled until a
        // callback or the Return button enables it again.
        InstanceService<LoginService>.Instance.SetCurrentGameSVLoginType();
        if (InstanceService<LoginService>.Instance.LoginType == LoginType.none)
        {
            mUi.PlayEffectAnimation(GuiState.Press);
        }
        else
        {
            StartCoroutine(InstanceService<LoginService>.Instance.Login(InstanceService<GameSettingComp>.Instance._LoginZone));
        }
        mUi.IsEnable = false;
    }

    private void OnDemoLoginButtonClick(Button button)
    {
        Login(LoginType.machine);
    }

    private void OnGoogleLoginButtonClick(Button button)
    {
        Login(LoginType.google_plus);
    }

    private void OnReturnToTouch_ButtonClick(Button button)
    {
        mUi.PlayEffectAnimation(GuiState.Release);
        mUi.IsEnable = true;
    }

    /// <summary>
    /// 用登錄方式登入，若偵測到第一次更新，會顯示對話框要玩家選擇是否更新全部版本
    /// </summary>
    private void Login(LoginType login_type)
    {
        InstanceService<LoginService>.Instance.LoginType = login_type;
        // first_time_run defaults to true, so the download prompt appears until either answer
        // clears it. Both answers also store the asset bundle choice, notify OnSelectDownload and
        // then log in.
        bool firstTimeRun = Singleton<OptionService>.Instance.GetOption<bool>(OptionService.Option.first_time_run, true);
        if (firstTimeRun)
        {
            string str = StaticTextConfig.GetStaticText(StaticTextConfig.DownloadAllAssetBundleStage);
            InstanceService<GameMessageBox>.Instance.Show(str,
                GameMessageBox.Type.ok_cancel,
                GameMessageBox.SkinType.none,
                delegate(object a)
                {
                    Singleton<OptionService>.Instance.SetOption<bool>(OptionService.Option.download_all_asset_bundle_stage, true);
                    Singleton<OptionService>.Instance.SetOption<bool>(OptionService.Option.first_time_run, false);
                    if (GameUIEvent.OnSelectDownload != null)
                    {
                        GameUIEvent.OnSelectDownload(true);
                    }
                    StartCoroutine(InstanceService<LoginService>.Instance.Login(InstanceService<GameSettingComp>.Instance._LoginZone));
                },
                delegate(object a)
                {
                    Singleton<OptionService>.Instance.SetOption<bool>(OptionService.Option.download_all_asset_bundle_stage, false);
                    Singleton<OptionService>.Instance.SetOption<bool>(OptionService.Option.first_time_run, false);
                    if (GameUIEvent.OnSelectDownload != null)
                    {
                        GameUIEvent.OnSelectDownload(false);
                    }
                    StartCoroutine(InstanceService<LoginService>.Instance.Login(InstanceService<GameSettingComp>.Instance._LoginZone));
                });
        }
        else
        {
            StartCoroutine(InstanceService<LoginService>.Instance.Login(InstanceService<GameSettingComp>.Instance._LoginZone));
        }
    }

    private void ReadyToLogin()
    {
        // Does nothing while a login is running or already done. Otherwise it forces a machine
        // login, saves that login type under a key made of the server's option id followed by
        // LoginType's full type name, and calls DirectLogin.
        if (InstanceService<LoginService>.IsNull())
        {
            return;
        }
        if (!InstanceService<LoginService>.Instance.IsLogining && !InstanceService<LoginService>.Instance.IsLogin)
        {
            InstanceService<LoginService>.Instance.IsLogining = true;
            InstanceService<LoginService>.Instance.LoginType = LoginType.machine;
            Singleton<OptionService>.Instance.SetOption<LoginType>(
                InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + typeof(LoginType).ToString(), InstanceService<LoginService>.Instance.LoginType);
            InstanceService<LoginMain>.Instance.DirectLogin();
        }
    }

    #region Callback
    private void OnLoginComplete()
    {
        // Success hands off to LoginMain, while the failure callbacks only re-enable the
        // background.
        InstanceService<LoginMain>.Instance.StartLoading();
    }

    private void OnLoginVaildFailed()
    {
        mUi.IsEnable = true;
    }

    private void OnLoginAccLock()
    {
        mUi.IsEnable = true;
    }
    #endregion
    #endregion

    #region SelectGameSV
    private void OnSelectedGameSVButtonClick(Button button)
    {
        mUi.PlayEffectAnimation(GuiState.ExitComplete);
        // The background is disabled while the server list is open; OK or Cancel enables it again.
        mUi.IsEnable = false;
    }

    private void OnGoogleLoginFailed()
    {
        mUi.IsEnable = true;
    }

    private void OnSelectGameSVOKClick(Button button)
    {
        mUi.PlayEffectAnimation(GuiState.Release);
        // OK commits the focused row as SelectedGameSV.
        UpdateSelectedGameSVInfo();
        mUi.IsEnable = true;
    }

    private void OnSelectGameSVCancelClick(Button button)
    {
        mUi.PlayEffectAnimation(GuiState.Release);
        // Cancel moves the focus back to the committed SelectedGameSV and refreshes both the
        // previous and the restored item so their highlight changes.
        object oriData = mGameSVListBox.FocusData;
        mGameSVListBox.FocusData = InstanceService<LoginService>.Instance.SelectedGameSV;
        mGameSVListBox.UpdateItem(oriData);
        mGameSVListBox.UpdateItem(mGameSVListBox.FocusData);
        mUi.IsEnable = true;
    }

    private void UpdateSelectedGameSVInfo()
    {
        // FocusData is null when no server has state above 0; the texts are then left as they are.
        InstanceService<LoginService>.Instance.SelectedGameSV = (game_world_data.row)mGameSVListBox.FocusData;
        if (InstanceService<LoginService>.Instance.SelectedGameSV == null)
        {
            return;
        }
        // The "00" format pads the id: id 3 shows as "03." and 123 as "123.".
        mSelectedGameSVIDText.Text = string.Format("{0}.", InstanceService<LoginService>.Instance.SelectedGameSV.id.ToString("00"));
        mSelectedGameSVNameText.Text = InstanceService<LoginService>.Instance.SelectedGameSV.title;
    }

    private void OnItemExecute(ListItem listItem, object userData)
    {
        // Tapping a row only moves the focus; SelectedGameSV changes only on OK. Both the previous
        // and the tapped item are refreshed so each one replays Press or Release.
        object oriData = mGameSVListBox.FocusData;
        mGameSVListBox.FocusData = userData;
        mGameSVListBox.UpdateItem(oriData);
        mGameSVListBox.UpdateItem(userData);
    }

    private void OnServerMaintain()
    {
        mUi.IsEnable = true;
        if (!mSelectedGameSVButton.IsVisible)
        {
            mUi.PlayEffectAnimation(GuiState.Release);
        }
    }
    #endregion
}
