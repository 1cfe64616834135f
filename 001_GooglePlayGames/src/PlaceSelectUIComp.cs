/*
 * Drives the place-selection map of the adventure screen. It builds the place buttons from the map
 * panel's children and keeps their enabled state, new-mission badges, event tags and main-line
 * highlight in step with StageService refresh events. It also lets the player drag the map within
 * limits worked out from the panel size and the UI resolution. Clicking a place asks StageService
 * for that place's mission list, and the mission or event mission reply opens the normal or elite
 * mission sub-page. The Elite Trial and event mission buttons hide while a mission sub-page is
 * recorded, and they come back, with the title and area restored, when the sub-page record returns
 * to None.
 */
using UnityEngine;
using System.Collections;

using Cyterix;
using CyterixSTL;

using System.Linq;

class PlaceSelectUIComp : AdvanceComponent
{
    //最多顯示出來的NewMissionCount, ex: 如果超過99只會顯示99其他都一樣當作99處理
    const int mMaxNewMissionCount = 99;

    //Component
    BaseUI mUI;
    //找子元件type
    Button mPlaceSelectMap_Button;
    BaseUI mPlaceSelectMap_Panel;
    Button mEliteTrial_Button;
    BaseUI mEliteTrialStatus;
    Button mEventMissionButton;
    BaseUI mEventMissionCount;                    //place select的活動指標
    EditText mEventMissionCountText;                 //event mission指標上面的數量
    Button mCampsite_Button;
    Button mPortal_Button;
    /// <summary>
    /// Map location buttons from Place_02_Button onward, one for each count in the map panel's
    /// CustomValue; GetPlaceButton searches these by CustomValue.
    /// </summary>
    Button[] mLocationButtonList;
    //Data
    string mPlaceName;
    List<int> mPlaceIdList;

    //Move param
    Vector2 mMousePosition;
    /// <summary>
    /// True while no drag is in progress, so the next OnMouseDown only records an anchor instead of
    /// moving the map.
    /// </summary>
    bool mMoveStop = true;

    /// <summary>
    /// Place button highlighted as the main line; when it is set, OnRefreshStartPos centres the map
    /// on it.
    /// </summary>
    Button mMainLineButton;
    /// <summary>
    /// Half the map panel size, and how far the map may shift each way from centred; both are set
    /// by CountMapCenterAndMoveRange.
    /// </summary>
    Vector2 mMapCenterPos;
    Vector2 mMoveLimitRange;

    TableService.Table mPlaceTable;

    /// <summary>
    /// Area selected before the Elite Trial click, restored when the sub-page record returns to
    /// None; 0 means there is nothing to restore.
    /// </summary>
    int mLastAreaId;

    /// <summary>
    /// Values compared both with place ids and with mUI.CustomValue, which tells whether this UI
    /// serves the place-select page or the human-world page.
    /// </summary>
    private enum Place
    {
        Elite = 1,
        PlaceSelect = 2,
        HumanWorld = 3,
    }

    //System
    protected override void OnConstructor()
    {
        // Sends value 1 (shown) for the adventure UI; OnVisibleChange sends 1 or 2 later on.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event", 1, true);
        mUI = GetComponent<BaseUI>();

        
        mPlaceSelectMap_Button = (Button)mUI.GetChild("PlaceSelectMap_Button");
        mPlaceSelectMap_Panel = mUI.GetChild("PlaceSelectMap_Panel");
        mPlaceSelectMap_Panel.OnPlayAnimationFinish = OnMapPlayAnimationFinish;

        
        mEliteTrial_Button = (Button)mUI.GetChild("EliteTrial_Button");
        mEliteTrial_Button.OnMouseClick = OnEliteTrialButtonClick;
        mEliteTrialStatus = mEliteTrial_Button.GetChild("Status_Image");

        
        mEventMissionButton = (Button)mUI.GetChild("EventMission_Button");
        mEventMissionButton.OnMouseClick = OnEventMissionButtonClick;
        mEventMissionCount = mEventMissionButton.GetChild("MissionCount_Image");
        mEventMissionCountText = mEventMissionCount.GetComponentInChildren<EditText>();

        
        mPortal_Button = (Button)mPlaceSelectMap_Panel.GetChild("Place_00_Button");
        mPortal_Button.OnMouseClick = OnReturnButtonClick;

        
        // Location buttons are named by number from 02: i = 0 gives Place_02_Button and i = 8
        // gives Place_10_Button. Number 00 is the portal and 01 the campsite, and both are fetched
        // separately.
        int buildingCount = mPlaceSelectMap_Panel.CustomValue;
        mLocationButtonList = new Button[buildingCount];
        for (int i = 0; i < buildingCount; i++)
        {
            int num = i + 2;
            mLocationButtonList[i] = (Button)mPlaceSelectMap_Panel.GetChild(num < 10 ? "Place_0" + num + "_Button" : "Place_" + num + "_Button");
            mLocationButtonList[i].OnMouseClick = OnPlaceButtonClick;
        }

        if (mPlaceSelectMap_Button != null)
        {
            // Both release and exit end a drag, so re-entering the map does not jump it by the
            // distance the pointer travelled outside.
            mPlaceSelectMap_Button.OnMouseDown = OnPlaceSelectMapButtonDown;
            mPlaceSelectMap_Button.OnMouseRelease = OnPlaceSelectMapButtonRelease;
            mPlaceSelectMap_Button.OnMouseExit = OnPlaceSelectMapButtonRelease;
        }

        
        mCampsite_Button = (Button)mPlaceSelectMap_Panel.GetChild("Place_01_Button");
        if (mCampsite_Button != null)
        {
            mCampsite_Button.OnMouseClick = OnPlaceButtonClick;
        }

        
        // These subscriptions are undone in OnCompDestroy; OnGetPlaceMission and OnGetEventMission
        // share one handler.
        InstanceService<StageService>.Instance.OnRefreshNewMissionCount += OnRefreshAllPlaceNewMissionCount;
        InstanceService<StageService>.Instance.OnRefreshMainLine += OnRefreshMainLine;
        InstanceService<StageService>.Instance.OnRefreshEvent += OnRefreshEvent;
        InstanceService<StageService>.Instance.OnRefreshStartPos += OnRefreshStartPos;
        GameUIEvent.OnResetPlaceMapPos += OnRefreshStartPos;

        InstanceService<StageService>.Instance.OnStartAdventure += OnStartAdventureEvent;
        InstanceService<StageService>.Instance.OnGetPlaceMission += OnGetPlaceMissionEvent;
        InstanceService<StageService>.Instance.OnGetEventMission += OnGetPlaceMissionEvent;

        mUI.OnVisibleChange = OnVisibleChange;

        MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
        MenuMainUIComp.Instance.OnDeRecordSubPage += OnDeRecordSubPage;

        mPlaceTable = InstanceService<TableService>.Instance.GetTable(typeof(place));
    }

    /// <summary>
    /// Checks that each singleton still exists before unsubscribing from it.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
            MenuMainUIComp.Instance.OnDeRecordSubPage -= OnDeRecordSubPage;
        }

        GameUIEvent.OnResetPlaceMapPos -= OnRefreshStartPos;

        //Event hendlers
        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnRefreshNewMissionCount -= OnRefreshAllPlaceNewMissionCount;
            InstanceService<StageService>.Instance.OnRefreshMainLine -= OnRefreshMainLine;
            InstanceService<StageService>.Instance.OnRefreshEvent -= OnRefreshEvent;
            InstanceService<StageService>.Instance.OnRefreshStartPos -= OnRefreshStartPos;

            InstanceService<StageService>.Instance.OnStartAdventure -= OnStartAdventureEvent;
            InstanceService<StageService>.Instance.OnGetPlaceMission -= OnGetPlaceMissionEvent;
            InstanceService<StageService>.Instance.OnGetEventMission -= OnGetPlaceMissionEvent;
        }
    }

    protected override void OnInit()
    {
        // Order matters: OnRefreshMainLine sets mMainLineButton and CountMapCenterAndMoveRange
        // sets the limits before OnRefreshStartPos uses both.
        InstanceService<MenuService>.Instance.OnCloseLoadingUI();
        OnRefreshAllPlaceNewMissionCount();
        OnRefreshMainLine();
        OnRefreshEvent();
        RefreshElitETrial();

        CountMapCenterAndMoveRange();
        OnRefreshStartPos();

        // A positive ActiveAdsPlaceId opens the mission sub-page at once. It is then set to -1, so
        // the next mission-list event that reaches the -1 check in OnGetPlaceMissionEvent only
        // resets it to 0 and opens no page.
        if (InstanceService<StageService>.Instance.ActiveAdsPlaceId > 0)
        {
            OnGetPlaceMissionEvent();
            InstanceService<StageService>.Instance.ActiveAdsPlaceId = -1;
        }
    }

    //function
    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // On show, retitles with the selected area's text (empty if the area row is missing) and
        // brings back the Elite Trial and event buttons.
        if (isVisible)
        {
            TableService.Table tableArea = InstanceService<TableService>.Instance.GetTable(typeof(area));
            var areaRow = (area.row)tableArea.Find(InstanceService<StageService>.Instance.SelectedAreaId);
            mPlaceName = areaRow != null ? TextService.Instance.GetText(areaRow.text_id) : string.Empty;
            SetTitle(mPlaceName);

            mEliteTrial_Button.IsVisible = true;
            mEventMissionButton.IsVisible = true;

            if (InstanceService<StageService>.Instance.SelectedPlaceId > 0)
            {
                //有可能玩家已經選了任務，所以再拿一次這個Place的任務
                InstanceService<StageService>.Instance.SendGetPlayerMissionListRequest(InstanceService<StageService>.Instance.SelectedPlaceId);
            }
        }

        // Sends 1 when shown and 2 when hidden.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event", (isVisible ? 1 : 2), true);
    }

    /// <summary>
    /// A button's CustomValue holds its place id. A positive id requests that place's missions;
    /// zero or less switches to the world map page and reports a main-function click.
    /// </summary>
    private void OnPlaceButtonClick(Button button)
    {
        int placeId = button.CustomValue;
        if (placeId > 0)
        {
            InstanceService<StageService>.Instance.SendGetPlayerMissionListRequest(placeId);
        }
        else
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.WorldMapUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut);
            if (GameUIEvent.OnMainFunctionClick != null)
            {
                GameUIEvent.OnMainFunctionClick(MainFunctionUIComp.FunctionButton.main);
            }
        }
    }

    private void OnReturnButtonClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.Test, CyterixDebug.Level.Less, "PlaceSelectUIComp => OnReturnButtonClick : mLastAreaId = " + mLastAreaId + " currentPage = " + MenuMainUIComp.Instance.CurrentPage);
        // Ignores the click when this UI's mode (2 = place select, 3 = human world) does not match
        // the current page.
        if (mUI.CustomValue == (int)Place.PlaceSelect && !MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.PlaceSelectUIVisible))
        {
            return;
        }
        if (mUI.CustomValue == (int)Place.HumanWorld && !MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.HumanWorldUIVisible))
        {
            return;
        }

        // Return closes the open sub-page first. Elite selection retitles and closes; mission
        // selection sends a start-adventure request with null and closes; otherwise it goes back
        // to area selection.
        switch (MenuMainUIComp.Instance.CurrentSubPage)
        {
            case MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible:
                {
                    TableService.Table tableArea = InstanceService<TableService>.Instance.GetTable(typeof(area));
                    var row = (area.row)tableArea.Find(InstanceService<StageService>.Instance.SelectedAreaId);
                    mPlaceName = (row != null) ? TextService.Instance.GetText(row.text_id) : string.Empty;
                    SetTitle(mPlaceName);

                    if (EliteMissionSelectUIComp.GetInstance() != null)
                    {
                        EliteMissionSelectUIComp.GetInstance().Close();
                    }
                }
                break;
            case MenuMainUIComp.SubPageType.MissionSelectUIVisible:
                {
                    InstanceService<StageService>.Instance.SendStartAdventureRequest(null);
                    MissionSelectUIComp.GetInstance().Close();
                }
                break;
            default:
                {
                    MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.AreaSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut);
                }
                break;
        }
    }

    #region DragMap

    /// <summary>
    /// Example: a 2000x1200 map at 1280x720 UI resolution gives centre (1000, 600) and limits (360,
    /// 240), so the map Pos may range from -2*limit to 0 on each axis. A map smaller than the
    /// screen gets limit 0 and cannot move.
    /// </summary>
    void CountMapCenterAndMoveRange()
    {
        float mapW = mPlaceSelectMap_Panel.Size.x;
        float mapH = mPlaceSelectMap_Panel.Size.y;
        float mapCenterX = mapW / 2;
        float mapCenterY = mapH / 2;
        mMapCenterPos = new Vector2(mapCenterX, mapCenterY);

        float screenW = InstanceService<SingletonService>.Instance.UIResolution.x;
        float screenH = InstanceService<SingletonService>.Instance.UIResolution.y;

        screenW = mapW < screenW ? mapW : screenW;
        screenH = mapH < screenH ? mapH : screenH;

        float moveLimitX = (mapW - screenW) / 2;
        float moveLimitY = (mapH - screenH) / 2;
        mMoveLimitRange = new Vector2(moveLimitX, moveLimitY);
    }

    /// <summary>
    /// During the teach mission the map is pinned at zero. With no main-line button it sits at
    /// -limit, the middle of its range.
    /// </summary>
    private void OnRefreshStartPos()
    {
        if (InstanceService<StageService>.Instance.IsStartTeachMission())
        {
            mPlaceSelectMap_Panel.Pos = Vector2.zero;
            return;
        }

        if (mMainLineButton == null)
        {
            mPlaceSelectMap_Panel.Pos = new Vector2(-mMoveLimitRange.x, -mMoveLimitRange.y);
        }
        else
        {
            float mainLineBtnPosX = mMainLineButton.Pos.x;
            float mainLineBtnPosY = mMainLineButton.Pos.y;
            float moveX = mMoveLimitRange.x;
            float moveY = mMoveLimitRange.y;

            // Offset of the main-line button from the map centre. With limit 360 and centre 1000,
            // button x 1200 gives offset 200 and Pos x -360-200 = -560. Button x 1500 gives 500,
            // beyond the limit, so Pos x snaps to the far edge -720; button x 500 gives -500 and
            // Pos x 0.
            float diffderentX = mainLineBtnPosX - mMapCenterPos.x;
            float diffderentY = mainLineBtnPosY - mMapCenterPos.y;
            float posX;
            float posY;

            if (Mathf.Abs(diffderentX) > moveX)
            {
                posX = diffderentX > 0 ? -(moveX * 2) : 0;
            }
            else
            {
                posX = -mMoveLimitRange.x - diffderentX;
            }

            if (Mathf.Abs(diffderentY) > moveY)
            {
                posY = diffderentY > 0 ? -(moveY * 2) : 0;
            }
            else
            {
                posY = -mMoveLimitRange.y - diffderentY;
            }

            mPlaceSelectMap_Panel.Pos = new Vector2(posX, posY);
        }
    }

    /// <summary>
    /// Drag steps are ignored during the teach mission. The first call after a release only anchors
    /// the pointer; each later call moves the map by the pointer delta, clamped to [-2*limit, 0],
    /// and re-anchors.
    /// </summary>
    private void OnPlaceSelectMapButtonDown(Button button)
    {
        if (InstanceService<StageService>.Instance.IsStartTeachMission())
        {
            return;
        }

        Vector2 mousePosition = Vector2.zero;
        float x = 0;
        float y = 0;
        if (mMoveStop)
        {
            mMousePosition = InstanceService<InputService>.Instance.MousePosition;
            mMoveStop = false;
            return;
        }

        mousePosition = InstanceService<InputService>.Instance.MousePosition;
        x = mousePosition.x - mMousePosition.x;
        y = mousePosition.y - mMousePosition.y;

        float mapPosX = mPlaceSelectMap_Panel.Pos.x;
        float mapPosY = mPlaceSelectMap_Panel.Pos.y;
        float targetX = mapPosX + x;
        float targetY = mapPosY + y;
        // Example: with limit x 360, Pos x -700 and delta -50, the target -750 is clamped to -720.
        if (targetX < -mMoveLimitRange.x * 2)       //left
        {
            targetX = -mMoveLimitRange.x * 2;
        }
        else if (targetX > 0)                      //right
        {
            targetX = 0;
        }

        if (targetY < -mMoveLimitRange.y * 2)     //top
        {
            targetY = -mMoveLimitRange.y * 2;
        }
        else if (targetY > 0)                     //bottom
        {
            targetY = 0;
        }
        var target = new Vector2(targetX, targetY);

        mPlaceSelectMap_Panel.Pos = target;
        mMousePosition = mousePosition;
    }

    private void OnPlaceSelectMapButtonRelease(Button button)
    {
        mMoveStop = true;
    }
    #endregion

    #region MissionNewCount

    /// <summary>
    /// Place id 1 maps to the Elite Trial button, and other ids are matched against the location
    /// buttons' CustomValue. The campsite and portal are not searched, and an unmatched id returns
    /// null.
    /// </summary>
    Button GetPlaceButton(int placeId)
    {
        switch (placeId)
        {
            case (int)Place.Elite:
                {
                    return mEliteTrial_Button;
                }
            default:
                {
                    for (int i = 0; i < mLocationButtonList.Length; i++)
                    {
                        if (placeId == mLocationButtonList[i].CustomValue)
                        {
                            return mLocationButtonList[i];
                        }
                    }
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// For each place table row that has a button, the button is enabled only if StageService lists
    /// a count for that place. For ids above 1, a badge shows counts above zero, capped at 99 (150
    /// shows 99). Afterwards the elite status and event mission button are refreshed.
    /// </summary>
    private void OnRefreshAllPlaceNewMissionCount()
    {
        Dictionary<int, int> placeNewMissionCountDictionary = InstanceService<StageService>.Instance.PlaceNewMissionCountDictionary;
        foreach (TableService.TableRow va in mPlaceTable.GetAllTableRow())
        {
            var placeRow = (place.row)va;

            Button button = GetPlaceButton(placeRow.id);
            if (button == null)
                continue;

            if (placeNewMissionCountDictionary.ContainsKey(placeRow.id))
            {
                CyterixDebug.Log(CyterixDebug.Type.Test, CyterixDebug.Level.Less, "PlaceSelectUIComp => OnRefreshAllPlaceNewMissionCount : placeRow id = " + placeRow.id);
                button.IsEnable = true;
                if (placeRow.id > (int)Place.Elite)
                {
                    int count = placeNewMissionCountDictionary[placeRow.id];
                    Image newMissionCountImage = (Image)button.GetChild("Other_Panel/MissionCount_Image");
                    if (count > 0)
                    {
                        newMissionCountImage.IsVisible = true;
                        EditText mNewMissionCountText = (EditText)newMissionCountImage.GetChild("MissionCount_Text");
                        mNewMissionCountText.Text = count < mMaxNewMissionCount ? count.ToString() : mMaxNewMissionCount.ToString();
                    }
                    else
                    {
                        newMissionCountImage.IsVisible = false;
                    }
                }
            }
            else
            {
                button.IsEnable = false;
            }
        }

        RefreshElitETrial();
        RefresEventMissionButton();
    }

    #endregion

    #region Main Line
    private void OnRefreshMainLine()
    {
        // The teach mission place id is mapped to 2 before the lookup; a non-positive id clears
        // the highlight.
        int mainLinePlaceId = InstanceService<StageService>.Instance.MainLinePlaceId == TeachService.TeachMissionPlace ? (int)Place.PlaceSelect : InstanceService<StageService>.Instance.MainLinePlaceId;
        Button mainLineButton = mainLinePlaceId > 0 ? GetPlaceButton(mainLinePlaceId) : null;
        // If the button is unchanged, nothing replays. Otherwise the new button gets SelectOn and
        // the old one SelectOff.
        if (mMainLineButton == mainLineButton)
        {
            return;
        }

        if (mainLineButton != null)
        {
            mainLineButton.PlayEffectAnimation(GuiState.SelectOn);
        }

        if (mMainLineButton != null)
        {
            mMainLineButton.PlayEffectAnimation(GuiState.SelectOff);
        }

        mMainLineButton = mainLineButton;
    }

    #endregion

    #region Event

    private void OnRefreshEvent()
    {
        Dictionary<int, List<int>> eventMissionDictionary = InstanceService<StageService>.Instance.EventMissionDictionary;
        SetPlaceEventVisible(eventMissionDictionary);
    }

    /// <summary>
    /// Looks up the event place list under this UI's mode value; with no entry, it returns and the
    /// tags keep their previous visibility. Otherwise each place button that has an EventTag_Panel
    /// shows it only if its id is in the list.
    /// </summary>
    private void SetPlaceEventVisible(Dictionary<int, List<int>> eventMissionDictionary)
    {
        if (eventMissionDictionary == null)
        {
            return;
        }

        List<int> placeActivity = null;
        if (eventMissionDictionary.Count > 0 && eventMissionDictionary.ContainsKey(mUI.CustomValue))
        {
            placeActivity = eventMissionDictionary[mUI.CustomValue];
        }
        else
        {
            return;
        }
        
        var worldLocationList = mPlaceTable.GetCollection();
        foreach (TableService.TableRow va in worldLocationList)
        {
            var placeRow = (place.row)va;
            Button button = GetPlaceButton(placeRow.id);
            if (button == null)
                continue;

            BaseUI eventTagPanel = button.GetChild("Other_Panel/EventTag_Panel");
            if (eventTagPanel == null)
            {
                continue;
            }

            if (placeActivity != null && placeActivity.Contains(placeRow.id))
            {
                eventTagPanel.IsVisible = true;
            }
            else
            {
                eventTagPanel.IsVisible = false;
            }
        }
    }

    #endregion

    #region Elite
    private void RefreshElitETrial()
    {
        var areaNewMissionCountDictionary = InstanceService<StageService>.Instance.AreaNewMissionCountDictionary;
        // Area key 1 holds the elite count; the status image shows only when that count is above
        // zero.
        mEliteTrialStatus.IsVisible = (areaNewMissionCountDictionary.ContainsKey(1) && areaNewMissionCountDictionary[1] > 0) ? true : false;
    }

    private void OnEliteTrialButtonClick(Button button)
    {
        // Remembers the current area so OnDeRecordSubPage can restore it after the elite sub-page
        // closes.
        mLastAreaId = InstanceService<StageService>.Instance.SelectedAreaId;
        InstanceService<StageService>.Instance.SendGetPlayerMissionListRequest((int)Place.Elite);
    }
    #endregion

    #region Adv Event
    private void OnStartAdventureEvent()
    {
        if (!MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.PlaceSelectUIVisible))
        {
            return;
        }
        if (!MenuMainUIComp.Instance.CurrentSubPage.Equals(MenuMainUIComp.SubPageType.MissionSelectUIVisible))
        {
            return;
        }

        SetTitle(mPlaceName);
    }

    private void OnGetPlaceMissionEvent()
    {
        // Off its own page, this UI handles the event only when ActiveAdsPlaceId is above 1: for
        // example, 5 passes, while 0 or -1 returns.
        if (mUI.CustomValue == (int)Place.PlaceSelect && !MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.PlaceSelectUIVisible))
        {
            if (InstanceService<StageService>.Instance.ActiveAdsPlaceId <= (int)Place.Elite)
            {
                return;
            }
        }

        if (mUI.CustomValue == (int)Place.HumanWorld && !MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.HumanWorldUIVisible))
        {
            if (InstanceService<StageService>.Instance.ActiveAdsPlaceId <= (int)Place.Elite)
            {
                return;
            }
        }

        // -1 is left by OnInit after an ads place was opened; it is consumed here once.
        if (InstanceService<StageService>.Instance.ActiveAdsPlaceId == -1)
        {
            InstanceService<StageService>.Instance.ActiveAdsPlaceId = 0;
            return;
        }

        // Selected place 1 opens the elite sub-page and any other place the normal mission
        // sub-page; the Elite Trial and event buttons hide behind it.
        bool isEliteMissionSelectUIVisible = InstanceService<StageService>.Instance.SelectedPlaceId != 1 ? false : true;

        var newPage = isEliteMissionSelectUIVisible ? MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible : MenuMainUIComp.SubPageType.MissionSelectUIVisible;
        MenuMainUIComp.Instance.RecordSubPageVisible(newPage, true, false);

        InstanceService<StageService>.Instance.ActiveAdsPlaceId = 0;

        mEliteTrial_Button.IsVisible = false;
        mEventMissionButton.IsVisible = false;
    }
    #endregion

    #region Other
    private void SetTitle(string title)
    {
        AdventureUIComp.Instance.SetTitleText(title);
    }
    /// <summary>
    /// Acts only when the popup-visible animation finishes. The campsite and portal show according
    /// to unlocked functions, then the location Other_Panels appear after 0.2 seconds.
    /// </summary>
    private void OnMapPlayAnimationFinish(GuiState guiState)
    {
        if (!guiState.Equals(GuiState.PopUpUIVisible))
        {
            return;
        }

        if (mCampsite_Button != null)
        {
            mCampsite_Button.IsVisible = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.mainmenu);
        }
        mPortal_Button.IsVisible = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.portal);

        StartCoroutine(ShowOtherPanel());
    }

    IEnumerator ShowOtherPanel()
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < mLocationButtonList.Length; i++)
        {
            mLocationButtonList[i].GetChild("Other_Panel").IsVisible = true;
        }
    }
    #endregion

    #region Record SubPage
    /// <summary>
    /// Ignored while hidden; opening a mission, elite mission or mission content sub-page hides the
    /// Elite Trial and event buttons.
    /// </summary>
    private void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (!mUI.IsVisible)
        {
            return;
        }

        if (subPage.Equals(MenuMainUIComp.SubPageType.MissionSelectUIVisible)
                || subPage.Equals(MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible)
                || subPage.Equals(MenuMainUIComp.SubPageType.MissionContentUIVisible))
        {
            mEliteTrial_Button.IsVisible = false;
            mEventMissionButton.IsVisible = false;
        }
    }

    /// <summary>
    /// When the record returns to None, it sends a start-adventure request with null, restores the
    /// title, shows the buttons again, and restores the area saved by the elite click if it is
    /// positive.
    /// </summary>
    private void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (!mUI.IsVisible)
        {
            return;
        }

        if (subPage.Equals(MenuMainUIComp.SubPageType.None))
        {
            InstanceService<StageService>.Instance.SendStartAdventureRequest(null);
            SetTitle(mPlaceName);

            mEliteTrial_Button.IsVisible = true;
            mEventMissionButton.IsVisible = true;

            if (mLastAreaId > 0)
            {
                InstanceService<StageService>.Instance.SelectedAreaId = mLastAreaId;
            }
        }
    }
    #endregion


    private void OnEventMissionButtonClick(Button button)
    {
        InstanceService<StageService>.Instance.SendGetPlayerEventMissionListRequest(InstanceService<StageService>.Instance.SelectedAreaId);
    }

    /// <summary>
    /// The badge shows only for counts above zero and is not capped; the button is enabled only
    /// when the selected area has event missions.
    /// </summary>
    private void RefresEventMissionButton()
    {
        var count = InstanceService<StageService>.Instance.NewEventMissionCount(InstanceService<StageService>.Instance.SelectedAreaId);
        mEventMissionCount.IsVisible = (count > 0);
        mEventMissionCountText.Text = count.ToString();

        mEventMissionButton.IsEnable = InstanceService<StageService>.Instance.HasEventMission(InstanceService<StageService>.Instance.SelectedAreaId);
    }
}
