/*
 * Runs the area (gate) selection page, which has two gates: one for area id 2 and one for area id
 * 3. The constructor builds a Gate record for each button and subscribes to StageService and
 * MenuMainUIComp events. OnInit then fills in the area names and refreshes the lock, new-mission,
 * main-line and event markers. Clicking a gate records it in mEnterGate and sends a
 * start-adventure request. When the service raises OnStartAdventure, StartGateEffect plays the
 * gate animation, and OnGateEffectFinish switches to the next page once that animation ends. The
 * return button plays a Return animation, and its finish leads back to the world map page.
 */
using System;
using Cyterix;
using CyterixSTL;

/// <summary>
/// 章節選擇UI控制
/// </summary>
class AreaSelectUIComp : CyterixComponent
{
    /// <summary>次元1幻想世界 id = 2 </summary>
    public const int FantasyGateId = 2;
    /// <summary>次元2人間界 id = 3 </summary>
    public const int HumanGateId = 3;

    BaseUI mUI;
    Panel mArea_Panel;

    Gate mFantasyGate;
    Gate mHumanGate;
    BaseUI mGateEffectPanel;
    Image mGateEffectImage;
    Gate mEnterGate;

    /// <summary>
    /// Area id whose main-line marker is shown now; it is -1 until a main-line area above 1 is
    /// seen, so the first refresh has nothing to hide.
    /// </summary>
    private int sourceMainLineAreaId;

    MenuMainUIComp.PageType mPageType;
    List<int> mAreaIdList;
    TableService.Table mAreaTable;

    /// <summary>
    /// Blocks repeated gate clicks while a start request is pending; it is cleared on a Fantasy
    /// gate click and set again in OnInit and whenever the page becomes visible.
    /// </summary>
    bool canGateClick;

    private string mSelectPlaceText = "選擇地區";

    /// <summary>
    /// Struct of the widgets under one gate button, plus the texture frame name that the gate
    /// effect image copies.
    /// </summary>
    struct Gate
    {
        public Button GateButton;
        public BaseUI MissionCount;
        public EditText MissionCountText;
        public BaseUI Mainline;
        public BaseUI EventTag;
        public EditText AreaNameText;
        public string GateTextureFrameName;
    }

    protected override void OnConstructor()
    {
        // Sends value 1 to the adventure UI visibility event, which is the same value
        // OnVisibleChange sends when the page is shown.
        Cyterix.InstanceService<GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event",1, true);
        mUI = GetComponent<BaseUI>();
        mArea_Panel = (Panel)mUI.GetChild("Area_Panel");
        // 幻想世界
        Button FantasyWorldGateway_Button = (Button)mArea_Panel.GetChild("FantasyWorldGateway_Button");
        mFantasyGate = NewGate(FantasyWorldGateway_Button);
        // 人間界
        Button HumanWorldGateway_Button = (Button)mArea_Panel.GetChild("HumanWorldGateway_Button");
        mHumanGate = NewGate(HumanWorldGateway_Button);
        // 特效
        mGateEffectPanel = mArea_Panel.GetChild("GateEffect_Panel");
        mGateEffectPanel.OnPlayAnimationFinish = OnGateEffectFinish;
        mGateEffectImage = (Image)mGateEffectPanel.GetChild("wroldball01");

        mSelectPlaceText = NameConvention.GetMessageStr(TextConfig.SelectArea);
        SetTitle(mSelectPlaceText);
        

        mFantasyGate.GateButton.OnMouseClick = OnFantasyWorldGatewayButtonClick;
        mHumanGate.GateButton.OnMouseClick = OnHumanWorldGatewayButtonClick;
        // Plain assignment, unlike the += subscriptions below, so it replaces any other handler on
        // OnRefreshLockArea.
        InstanceService<StageService>.Instance.OnRefreshLockArea = OnRefreshLockArea;
        InstanceService<StageService>.Instance.OnRefreshNewMissionCount += OnRefreshAllAreaNewMissionCount;
        InstanceService<StageService>.Instance.OnRefreshMainLine += OnRefreshMainLine;
        InstanceService<StageService>.Instance.OnRefreshEvent += OnRefreshEvent;
        InstanceService<StageService>.Instance.OnStartAdventure += OnStartAdventureEvent;
        InstanceService<StageService>.Instance.OnGetPlaceMission += OnGetPlaceMissionEvent;
        Button GoHmoe_Button = (Button)mArea_Panel.GetChild("GoHmoe_Button");
        GoHmoe_Button.OnMouseClick = OnReturnButtonClick;

        mUI.OnVisibleChange = OnVisibleChange;
        MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
        MenuMainUIComp.Instance.OnDeRecordSubPage += OnDeRecordSubPage;
    }

    protected override void OnInit()
    {
        canGateClick = true;
        mAreaTable = InstanceService<TableService>.Instance.GetTable(typeof(area));
        foreach (area.row areaRow in mAreaTable.GetAllTableRow())
        {
            // Rows for areas without a gate get a default Gate whose fields are null, so the null
            // check skips them.
            Gate gate = GetGate(areaRow.id);
            if (gate.AreaNameText == null)
                continue;
            gate.AreaNameText.Text = Singleton<TextService>.Instance.GetText(areaRow.text_id);
        }
        sourceMainLineAreaId = -1;
        // These refreshes read mAreaTable, so they must run after it is loaded above.
        OnRefreshAllAreaNewMissionCount();
        OnRefreshLockArea();
        OnRefreshMainLine();
        OnRefreshEvent();
        RefreshElitETrial();

        // An ActiveAdsPlaceId of 1 asks to open the place mission page directly;
        // OnGetPlaceMissionEvent lets this through even when the area page is not current.
        if(InstanceService<StageService>.Instance.ActiveAdsPlaceId == 1)
            OnGetPlaceMissionEvent();

    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // Sends 1 when the page is shown and 2 when it is hidden.
        InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event", isVisible ? 1 : 2, true);

        if(isVisible)
        {
            canGateClick = true;
            SetTitle(mSelectPlaceText);

            // IsNull is checked first so that no LoadingService is touched when none is in place.
            if (!InstanceService<LoadingService>.IsNull() && InstanceService<LoadingService>.Instance.IsShow)
                InstanceService<LoadingService>.Instance.Close();
        }
    }

    protected override void OnCompDestroy()
    {
        if(MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
            MenuMainUIComp.Instance.OnDeRecordSubPage -= OnDeRecordSubPage;
        }
        

        // When StageService is gone, the unsubscriptions below are skipped.
        if (InstanceService<StageService>.IsNull())
        { return; }
        InstanceService<StageService>.Instance.OnRefreshNewMissionCount -= OnRefreshAllAreaNewMissionCount;
        InstanceService<StageService>.Instance.OnRefreshMainLine -= OnRefreshMainLine;
        InstanceService<StageService>.Instance.OnRefreshEvent -= OnRefreshEvent;
        InstanceService<StageService>.Instance.OnStartAdventure -= OnStartAdventureEvent;
        InstanceService<StageService>.Instance.OnGetPlaceMission -= OnGetPlaceMissionEvent;
    }

    /// <summary>
    /// Finds the named children under a gate button; each child must exist, or the calls on it will
    /// fail.
    /// </summary>
    Gate NewGate(Button button)
    {
        Gate gate;
        gate.GateButton = button;
        gate.Mainline = button.GetChild("Mainline_Panel");
        gate.MissionCount = button.GetChild("MissionCount_Image");
        gate.MissionCountText = gate.MissionCount.GetComponentInChildren<EditText>();
        gate.EventTag = button.GetChild("EventTag_Panel");
        gate.AreaNameText = button.GetChild("Title_Panel").GetComponentInChildren<EditText>();
        var gatewayImage = (Image)button.GetChild("Gateway_Image");
        // Stores the gate image's frame name now so that StartGateEffect can show the same picture
        // on the effect image.
        gate.GateTextureFrameName = gatewayImage.TextureFrameName;
        return gate;
    }

    void OnFantasyWorldGatewayButtonClick(Button button)
    {
        // Sets the flag before sending the request, so a second click before a refresh is ignored.
        if (!canGateClick) { return; }
        canGateClick = false;
        mEnterGate = mFantasyGate;
        InstanceService<StageService>.Instance.SelectedAreaId = FantasyGateId;
        InstanceService<StageService>.Instance.SendStartAdventureRequest();
    }

    void OnHumanWorldGatewayButtonClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.Stage, CyterixDebug.Level.Info, "AreaSelectUIComp => OnHumanWorldGatewayButtonClick");
        mEnterGate = mHumanGate;
        InstanceService<StageService>.Instance.SelectedAreaId = HumanGateId;
        InstanceService<StageService>.Instance.SendStartAdventureRequest();
    }

    void OnReturnButtonClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.Stage, CyterixDebug.Level.Info, "AreaSelectUIComp => OnReturnButtonClick");
        // 播關閉特效
        mGateEffectPanel.PlayEffectAnimation(GuiState.Return);
    }

    /// <summary>
    /// The default case returns an empty Gate with all fields null; callers tell it apart by
    /// null-checking the field they need.
    /// </summary>
    Gate GetGate(int area_id)
    {
        switch (area_id)
        {
            case FantasyGateId:
                return mFantasyGate;
            case HumanGateId:
                return mHumanGate;
            default:
                return new Gate();
        }
    }

    void OnRefreshLockArea()
    {
        List<int> lockAreaList = InstanceService<StageService>.Instance.LockAreaList;
        foreach (area.row areaRow in mAreaTable.GetAllTableRow())
        {
            Gate gate = GetGate(areaRow.id);
            if (gate.GateButton == null)
                continue;
            if (lockAreaList.Contains(areaRow.id))
            {
                // Chooses between two GuiState values by adding the integer form of a bool to
                // Gate_unlocked; areas in the lock list get the false offset and all others get
                // the true offset.
                gate.GateButton.PlayEffectAnimation(GuiState.Gate_unlocked + CyterixConvert.ToInt(false));
            }
            else
            {
                gate.GateButton.PlayEffectAnimation(GuiState.Gate_unlocked + CyterixConvert.ToInt(true));
            }
        }
    }

    void OnRefreshAllAreaNewMissionCount()
    {
        Dictionary<int, int> areaNewMissionCountDictionary = InstanceService<StageService>.Instance.AreaNewMissionCountDictionary;
        foreach (int areaId in areaNewMissionCountDictionary.Keys)
        {
            // Area id 1 and lower have no gate, so their counts are skipped.
            if (areaId <= 1) // id = 1 // 沒有Gate, 不用更新任務數
            { continue; }
            int newMissionCount = areaNewMissionCountDictionary[areaId];
            Gate gate = GetGate(areaId);
            if (gate.MissionCount == null)
                continue;
            if (newMissionCount > 0)
            {
                gate.MissionCount.IsVisible = true;
                // The badge shows at most 99: a count of 150 shows "99" and a count of 7 shows
                // "7".
                gate.MissionCountText.Text = Math.Min(newMissionCount, 99).ToString(string.Empty);
            }
            else
            {
                gate.MissionCount.IsVisible = false;
            }
        }
    }

    void OnRefreshMainLine()
    {
        // Hides the previous main-line marker before showing the new one, so at most one gate
        // shows it.
        if (sourceMainLineAreaId > 1)
        {
            Gate oldMainLineGate = GetGate(sourceMainLineAreaId);
            if (oldMainLineGate.Mainline != null)
            {
                oldMainLineGate.Mainline.IsVisible = false;
            }
        }
        int newMainlineAreaId = InstanceService<StageService>.Instance.MainLineAreaId;
        // When the new id is 1 or lower, the stored id stays as it was and no marker is shown.
        if (newMainlineAreaId > 1)
        {
            sourceMainLineAreaId = newMainlineAreaId;
            Gate newMainLine = GetGate(newMainlineAreaId);
            if (newMainLine.Mainline != null)
            {
                newMainLine.Mainline.IsVisible = (newMainlineAreaId == -1) ? false : true;
            }
        }
    }

    void OnRefreshEvent()
    {
        Dictionary<int, List<int>> eventMissionDictionary = InstanceService<StageService>.Instance.EventMissionDictionary;
        foreach (area.row areaRow in mAreaTable.GetAllTableRow())
        {
            Gate gate = GetGate(areaRow.id);
            if (gate.EventTag == null)
                continue;
            if (eventMissionDictionary.ContainsKey(areaRow.id))
            {
                gate.EventTag.IsVisible = true;
            }
            else
            {
                gate.EventTag.IsVisible = false;
            }
        }
    }

    void RefreshElitETrial()
    {
    }

    /// <summary>
    /// Moves the effect panel onto the chosen gate, gives it that gate's picture, and plays the
    /// animation that OnGateEffectFinish waits for; the other gate plays its end animation.
    /// </summary>
    void StartGateEffect()
    {
        mGateEffectImage.TextureFrameName = mEnterGate.GateTextureFrameName;
        mGateEffectPanel.Pos = mEnterGate.GateButton.Pos;
        mGateEffectPanel.PlayEffectAnimation(GuiState.Gate_unlocked);
        // Equals on a struct compares field values, so a copy of a gate matches the field it came
        // from.
        if (mEnterGate.Equals(mFantasyGate))
        {
            mHumanGate.GateButton.PlayEffectAnimation(GuiState.AdventureButtonEnd);
        }
        if (mEnterGate.Equals(mHumanGate))
        {
            mFantasyGate.GateButton.PlayEffectAnimation(GuiState.AdventureButtonEnd);
        }
    }

    /// <summary>
    /// Runs when any animation on the effect panel finishes; only Gate_unlocked (after a gate was
    /// entered) and Return (after the home button) lead to a page change.
    /// </summary>
    private void OnGateEffectFinish(GuiState guiState)
    {
        if (guiState == GuiState.Gate_unlocked)
        {
            if (mEnterGate.Equals(mFantasyGate))
            {
                mGateEffectPanel.PlayEffectAnimation(GuiState.FantasyWorld);
                MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.PlaceSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeInNoSound, MenuMainUIComp.MainUIEffectState.FadeOut, true);
            }
            else if (mEnterGate.Equals(mHumanGate))
            {
                mGateEffectPanel.PlayEffectAnimation(GuiState.Human_world);
                MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.HumanWorldUIVisible, MenuMainUIComp.MainUIEffectState.FadeInNoSound, MenuMainUIComp.MainUIEffectState.FadeOut, true);
            }
        }
        else if (guiState == GuiState.Return)
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.WorldMapUIVisible, MenuMainUIComp.MainUIEffectState.FadeInNoSound, MenuMainUIComp.MainUIEffectState.FadeOut, true);
        }
    }

    private void OnStartAdventureEvent()
    {
        // Plays the gate effect only while this page is current, so a start-adventure event raised
        // from another page draws nothing here.
        if (MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.AreaSelectUIVisible))
        {
            StartGateEffect();
        }
    }

    void SetTitle(string title)
    {
        AdventureUIComp.Instance.SetTitleText(title);
    }

    void OnGetPlaceMissionEvent()
    {
        // 僅當主頁面在mission 或是有ads需要開啟任務時才觸發
        if (!MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.AreaSelectUIVisible) &&
            InstanceService<StageService>.Instance.ActiveAdsPlaceId != 1)
            return;

        place.row placeRow = InstanceService<StageService>.Instance.GetPlaceRow();
        if (placeRow == null)
            return;

        MenuMainUIComp.Instance.RecordSubPageVisible(
            MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible, true, false
        );

        // Clears the ads request after it is used, so later place-mission events need this page to
        // be current again.
        InstanceService<StageService>.Instance.ActiveAdsPlaceId = 0;
    }

    void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (!mUI.IsVisible) { return; }
    }

    void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (!mUI.IsVisible) { return; }
    }
}
