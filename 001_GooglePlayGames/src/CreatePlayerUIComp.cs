/*
 * Runs the character-creation screen, which has a user-terms panel, a gender picker and a name
 * panel; all of their buttons are wired at construction to children of the BaseUI found by path.
 * Most steps move the screen on by playing a GuiState animation on that UI. The chosen gender is
 * kept in mGender and does two jobs: it picks random names from per-gender lists parsed from a
 * language-specific XML config, and it is sent as an int with the name to
 * PlayerDataService.CreatePlayer once the name passes its checks. When PlayerDataService raises
 * OnCreatePlayer, a message box is shown; confirming it switches to the Menu scene and starts the
 * progress reporting in OnUpdate. Progress through these steps is logged to the server.
 */
using System;
using Cyterix;
using CyterixSTL;

internal class CreatePlayerUIComp : AdvanceComponent
{
    /// <summary>
    /// The values are cast to int for CreatePlayer and SelfPlayerData.Gender, so Male is sent as 0
    /// and Female as 1; reordering the members changes what is sent.
    /// </summary>
    public enum GenderType
    {
        Male,
        Female,
    }

    /// <summary>
    /// Both bounds are counted in bytes of Encoding.Default, not in characters.
    /// </summary>
    private const int mMinNameLength = 2;
    private const int mMaxNameLength = 16;

    private BaseUI mUi;
    private EditText mInputName_Text;
    private GenderType mGender;

    /// <summary>
    /// CreateFastNameList fills this from the loaded config. It stays null until a first Name entry
    /// is parsed, and it only has keys for genders that had names.
    /// </summary>
    private Dictionary<GenderType, List<string>> mFastNameList;

    /// <summary>
    /// Set once the success message is confirmed; while true, OnUpdate copies the table load
    /// progress onto the loading screen.
    /// </summary>
    private bool mIsLoading = false;

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        mInputName_Text = (EditText)mUi.GetChild("PlayerName_Panel/NameBg_Image/InputName_Text");

        //設定性別UI
        Button btn = (Button)mUi.GetChild("IntroPlayerBg_Image/OK_Button");
        btn.OnMouseClick = OnSelectGenderOKButtonClick;
        btn = (Button)mUi.GetChild("Male_Button");
        btn.OnMouseClick = OnMaleButtonClick;
        btn = (Button)mUi.GetChild("Female_Button");
        btn.OnMouseClick = OnFemaleButtonClick;
        // The arrow buttons reuse the gender handlers: left selects Female and right selects Male.
        btn = (Button)mUi.GetChild("LeftArrow_Button");
        btn.OnMouseClick = OnFemaleButtonClick;
        btn = (Button)mUi.GetChild("RightArrow_Button");
        btn.OnMouseClick = OnMaleButtonClick;

        //設定角色名稱UI
        btn = (Button)mUi.GetChild("PlayerName_Panel/FastSetName_Button");
        btn.OnMouseClick = OnFastSetNameButtonClick;
        btn = (Button)mUi.GetChild("PlayerName_Panel/OK_Button");
        btn.OnMouseClick = OnPlayerNameOKButtonClick;
        btn = (Button)mUi.GetChild("PlayerName_Panel/Return_Button");
        btn.OnMouseClick = OnReturnButtonClick;

        //設定用戶服務條款UI
        btn = (Button)mUi.GetChild("UserTerm_Panel/UserTerm_Button");
        btn.OnMouseClick = OpenUserTermUrl;
        btn = (Button)mUi.GetChild("UserTerm_Panel/Agree_Button");
        btn.OnMouseClick = ToCreatePlayer;

        // Because the screen starts on Male, a first click on Male plays no animation;
        // SelectGender only acts when the gender changes.
        mGender = GenderType.Male;

        // The whole string is lowercased, so a language value of "ZH_TW" would give
        // "fastnamelist_zh_tw".
        string path = string.Format("fastnamelist_{0}", InstanceService<SingletonService>.Instance._Language).ToLower();
        // Loading runs as a coroutine, so mFastNameList can still be null when the screen first
        // shows. ParseFastNameConfig is the callback that receives the loaded text.
        StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources(path, ParseFastNameConfig));
        // This uses the same IsNull guard as the removal in OnCompDestroy, which keeps subscribing
        // and unsubscribing paired.
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnCreatePlayer += OnCreateSucceed;
        }

        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.CreatePlayer);

        //LogToServer
        Singleton<DebugService>.Instance.LogToServer(string.Format("CreatePlayerSteps:{0}", CreatePlayerSteps.go_into_create_player));
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnCreatePlayer -= OnCreateSucceed;
        }
    }

    protected override void OnUpdate(float dt)
    {
        if (mIsLoading)
        {
            float progress = InstanceService<TableService>.Instance.GetLoadProgressForTables();
            InstanceService<LoadingService>.Instance.Show(LoadingType.Loading, progress);
            // The cast truncates, so a progress of 0.457 shows as "45". Polling stops once
            // progress reaches 1.0.
            InstanceService<LoadingService>.Instance.SetLoadingText(0, ((int)(progress * 100.0f)).ToString());
            if (progress >= 1.0f)
            {
                mIsLoading = false;
            }
        }
    }

    #region SelectGender
    private void OnMaleButtonClick(Button button)
    {
        SelectGender(GenderType.Male);
    }

    private void OnFemaleButtonClick(Button button)
    {
        SelectGender(GenderType.Female);
    }

    private void OnSelectGenderOKButtonClick(Button button)
    {
        mUi.PlayEffectAnimation(GuiState.OK);
        // OK always plays first, followed by Active for Male or Over for Female.
        if (mGender == GenderType.Male)
        {
            mUi.PlayEffectAnimation(GuiState.Active);
        }
        else
        {
            mUi.PlayEffectAnimation(GuiState.Over);
        }
    }
    #endregion

    #region SetPlayerName
    private void OnFastSetNameButtonClick(Button button)
    {
        // This lookup needs the config to have loaded with at least one name for the current
        // gender.
        List<string> fastNameList = mFastNameList[mGender];
        string name = (string)CyterixUtils.Random(fastNameList);
        // If the pick matches the current text, only one redraw is made, so a name can still
        // repeat; with a one-name list it always does.
        if (!mInputName_Text.Text.Equals(name))
        {
            mInputName_Text.Text = name;
        }
        else
        {
            mInputName_Text.Text = (string)CyterixUtils.Random(fastNameList);
        }
    }

    private void OnReturnButtonClick(Button button)
    {
        mInputName_Text.Text = string.Empty;
        mUi.PlayEffectAnimation(GuiState.Return);
    }

    private void OnPlayerNameOKButtonClick(Button button)
    {
        // Under UTF-8, an ASCII name passes with 2 to 16 letters. CJK characters take 3 bytes
        // each, so 5 of them pass (15 bytes) and 6 fail (18 bytes).
        if (System.Text.Encoding.Default.GetBytes(mInputName_Text.Text).Length > mMaxNameLength
            || System.Text.Encoding.Default.GetBytes(mInputName_Text.Text).Length < mMinNameLength)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.NameWordNumLimt),
                GameMessageBox.Type.ok, OnClearName);
            return;
        }

        // If FilterText changed the text, the name held a filtered word. Each failed check shows
        // its own message, clears the name through OnClearName and returns, so only the first
        // failure is reported.
        if (Singleton<TextService>.Instance.FilterText(mInputName_Text.Text) != mInputName_Text.Text)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.NameContainBadWord),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnClearName);
            return;
        }

        if (!Singleton<TextService>.Instance.IsMatchRegex(mInputName_Text.Text, "CharacterNameBlock"))
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.NameSpecialWordLimt),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnClearName);
            return;
        }

        Singleton<DebugService>.Instance.LogToServer(string.Format("CreatePlayerSteps:{0}", CreatePlayerSteps.start_create_player));
        // Only a name that passed all three checks gets here. The result comes back later through
        // OnCreatePlayer, which calls OnCreateSucceed.
        InstanceService<PlayerDataService>.Instance.CreatePlayer(mInputName_Text.Text, (int)mGender);
    }

    private void OnClearName(object userData)
    {
        mInputName_Text.Text = string.Empty;
    }
    #endregion

    #region Helper
    private void SelectGender(GenderType gender)
    {
        // Nothing plays when the gender is unchanged; a switch plays Down for Male or Up for
        // Female.
        if (gender != mGender)
        {
            if (gender == GenderType.Male)
            {
                mGender = GenderType.Male;
                mUi.PlayEffectAnimation(GuiState.Down);
            }
            else
            {
                mGender = GenderType.Female;
                mUi.PlayEffectAnimation(GuiState.Up);
            }
        }
    }

    private void OnCreateSucceed()
    {
        Singleton<DebugService>.Instance.LogToServer(string.Format("CreatePlayerSteps:{0}", CreatePlayerSteps.create_player_success));
        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.CreatePlayerSucceed)
            , GameMessageBox.Type.ok, OnCreateSucceedMessageCheck);
    }

    private void OnCreateSucceedMessageCheck(object userdata)
    {
        // The gender is written into the local player data before the Menu scene is loaded.
        InstanceService<PlayerDataService>.Instance.SelfPlayerData.Gender = (int)mGender;
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Menu);
        InstanceService<LoadingService>.Instance.Show(LoadingType.BlackLoading);
        InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu));
        // Set last, so OnUpdate starts reporting table load progress only after the scene change
        // has been requested.
        mIsLoading = true;
    }

    /// <summary>
    /// 解析fastnamelist檔案
    /// </summary>
    private void ParseFastNameConfig(string content)
    {
        // Mono's SecurityParser builds a SecurityElement tree from the text. Names are read only
        // when the root is tagged FastNameListFilter, in a shape like
        // <FastNameListFilter><Male><Name>..</Name></Male></FastNameListFilter>.
        Mono.Xml.SecurityParser xmlFile = new Mono.Xml.SecurityParser();
        xmlFile.LoadXml(content);
        System.Security.SecurityElement root = xmlFile.ToXml();
        if (root.Tag == "FastNameListFilter")
        {
            foreach (System.Security.SecurityElement node in root.Children)
            {
                CreateFastNameList(node);
            }
        }
    }

    /// <summary>
    /// 創建fastnamelist列表
    /// </summary>
    private void CreateFastNameList(System.Security.SecurityElement genderNode)
    {
        // Child elements other than Male or Female are skipped, and so are non-Name entries inside
        // them.
        GenderType type;
        if (genderNode.Tag == "Male")
        {
            type = GenderType.Male;
        }
        else if (genderNode.Tag == "Female")
        {
            type = GenderType.Female;
        }
        else
        {
            return;
        }
        foreach (System.Security.SecurityElement node in genderNode.Children)
        {
            if (node.Tag == "Name")
            {
                // The dictionary is created on the first Name found. Names are appended, so
                // duplicates are kept, and a second load would add the same names again.
                if (mFastNameList == null)
                {
                    mFastNameList = new Dictionary<GenderType, List<string>>();
                }
                if (!mFastNameList.ContainsKey(type))
                {
                    List<string> newFastNameList = new List<string>();
                    newFastNameList.Add(node.Text);
                    mFastNameList.Add(type, newFastNameList);
                }
                else
                {
                    mFastNameList[type].Add(node.Text);
                }
            }
        }
    }
    #endregion

    #region UserTerm
    private void OpenUserTermUrl(object userData)
    {
        mUi.PlayEffectAnimation(GuiState.Select);
        // The terms link is looked up by the "UserTermUrl" key and opened with Unity's
        // Application.OpenURL.
        string url = Singleton<UrlService>.Instance.GetUrlPath("UserTermUrl");
        UnityEngine.Application.OpenURL(url);
    }

    private void ToCreatePlayer(object userData)
    {
        // Agreeing creates nothing here; it only logs the select_character step and plays the Exit
        // animation.
        Singleton<DebugService>.Instance.LogToServer(string.Format("CreatePlayerSteps:{0}", CreatePlayerSteps.select_character));
        mUi.PlayEffectAnimation(GuiState.Exit);
    }
    #endregion
}
