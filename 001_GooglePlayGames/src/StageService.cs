/*
 * Keeps the client's picture of the player's adventure map and missions, and runs the server
 * exchanges that fill it. A successful start-adventure response seeds locked areas, per-area and
 * per-place new-mission counts, the main line, event-mission places and timed future missions.
 * Per-place and per-area list requests then fill a place-to-mission dictionary, and mission-end
 * responses update, finish or add missions and adjust those counts. Each network reply is accepted
 * only while its wait flag is set, and is then handled in a coroutine that first waits until the
 * network service reports all messages received. OnUpdate counts the start and end timers down
 * about once a second, and UI listeners learn of changes through the delegates and events declared
 * at the top.
 */
using UnityEngine;
using System.Collections;
using CyterixSTL;
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Derives from InstanceService&lt;StageService&gt;. Its OnConstructor, OnInit, OnUpdate and
/// OnCompDestroy overrides build the collections, register the six server handlers, tick the
/// mission timers and unregister the handlers again.
/// </summary>
public class StageService : InstanceService<StageService> 
{
    /// <summary>
    /// Raised by RefreshAreaAndPlaceUI and by TriggerNewMissions, after mMainLineAreaId and
    /// mMainLinePlaceId may have changed.
    /// </summary>
    public delegate void OnRefreshMainLineFptr();
    public event OnRefreshMainLineFptr OnRefreshMainLine;

    /// <summary>
    /// Raised only from RefreshAreaAndPlaceUI, after the event-mission area map may have changed.
    /// </summary>
    public delegate void OnRefreshEventFptr();
    public event OnRefreshEventFptr OnRefreshEvent;

    /// <summary>
    /// Raised from RefreshAreaAndPlaceUI, from TriggerNewMissions, and from StartAdventure when the
    /// world map page is not showing.
    /// </summary>
    public delegate void OnRefreshNewMissionCountFptr();
    public event OnRefreshNewMissionCountFptr OnRefreshNewMissionCount;

    /// <summary>
    /// A plain delegate field rather than an event, so outside code can assign it directly.
    /// RefreshAreaAndPlaceUI invokes it first, before any other refresh notification.
    /// </summary>
    public delegate void OnRefreshLockAreaFptr();
    public OnRefreshLockAreaFptr OnRefreshLockArea;

    /// <summary>
    /// Invoked at the end of successful mission-end handling. It gets the completed row, which can
    /// be null, the server's clearing-UI flag, and whether a raids ticket count came back.
    /// </summary>
    public delegate void OnRefreshPlayerMissionsFptr( player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids );
    public OnRefreshPlayerMissionsFptr OnPlayerMissionsComplete;

    public delegate void OnRefreshStartPosFptr();
    public event OnRefreshStartPosFptr OnRefreshStartPos;

    public delegate void OnRefreshMissionContentFptr( int mission_id );
    public OnRefreshMissionContentFptr OnRefreshMissionContent;

    /// <summary>
    /// OnStartAdventure fires when adventure data is ready away from the world map.
    /// OnGetPlaceMission and OnGetEventMission fire once a place or area list can be shown.
    /// OnStartMission fires after a successful start-mission reply.
    /// </summary>
    public delegate void OnEventFptr();
    public event OnEventFptr OnStartAdventure;
    public event OnEventFptr OnGetPlaceMission;
    public event OnEventFptr OnGetEventMission;
    public event OnEventFptr OnStartMission;

    /// <summary>
    /// The callback returns a place id, which StartAdventure stores in ActiveAdsPlaceId. A negative
    /// id shows an error, a positive id requests that place's missions, and zero keeps the normal
    /// page flow.
    /// </summary>
    public delegate int OnForceActionAfterStartAdventureResponseFptr();
    public event OnForceActionAfterStartAdventureResponseFptr OnForceActionAfterStartAdventureResponse;

    public delegate void OnRefreshAdventurePreparationFptr();
    /// <summary>
    /// Invoked only by RefreshAdventurePreparation, which just relays the call.
    /// </summary>
    public OnRefreshAdventurePreparationFptr OnRefreshAdventurePreparation;

    public delegate void OnSetNowShowTeamFptr( int teamNum );
    public OnSetNowShowTeamFptr OnSetNowShowTeam;

    public delegate void OnRefreshContinuityRaidsApFptr();
    public OnRefreshContinuityRaidsApFptr OnRefreshContinuityRaidsAp;

    #region START ADVENTURE. DATA
    /// <summary>
    /// Becomes true when a start-adventure reply succeeds. While it is true,
    /// SendStartAdventureRequest skips the server and OnUpdate runs the timers. OnUpdate sets it
    /// back to false when either the day or the refresh countdown runs out, so the next request
    /// fetches fresh data.
    /// </summary>
    private bool mIsStartAdventureResponseReceive = false;
    public bool IsStartAdventureResponseReceive { get { return mIsStartAdventureResponseReceive; } }

    /// <summary>
    /// Holds the place ids whose mission list has already been received. Membership lets
    /// SendGetPlayerMissionListRequest answer from the cache. The list is cleared on every
    /// successful start-adventure reply.
    /// </summary>
    private List<int> mIsGetMissionListResponseReceive;
    public List<int> IsGetMissionListResponseReceive { get { return mIsGetMissionListResponseReceive; } }

    /// <summary>
    /// Holds the area ids whose event-mission list has been received. An area is added on every
    /// reply for it, including empty ones, and the list is cleared on each successful
    /// start-adventure reply.
    /// </summary>
    private List<int> mIsGetEventMissionListResponseReceive;

    /// <summary>
    /// Filled from the start-adventure reply. An area id is removed when a mission-end reply lists
    /// it in unLockAreas.
    /// </summary>
    private List<int> mLockAreaList;
    public List<int> LockAreaList{get{ return mLockAreaList; }}
	
	/// <summary>
	/// IsTeachMission compares against this place id. IsStartTeachMission and GetTeachMission use
	/// TeachService.TeachMissionPlace instead.
	/// </summary>
	private const int mTeachMissionPlaceId = 100;

    /// <summary>
    /// Maps an area id to its count of new MAIN, STORY and ELITE missions. It starts as the sum of
    /// that area's place counts, AddMission raises it, and it drops when such a mission is first
    /// cleared or expires without being cleared.
    /// </summary>
    private Dictionary<int, int> mAreaNewMissionCountDictionary;
    public Dictionary<int, int> AreaNewMissionCountDictionary { get { return mAreaNewMissionCountDictionary; } }

    /// <summary>
    /// Maps a place id to its new-mission count. A key with value 0 still marks a place that has
    /// playable missions. Removing the key is how the class records that nothing is left in
    /// progress there.
    /// </summary>
    private Dictionary<int, int> mPlaceNewMissionCountDictionary;
    public Dictionary<int, int> PlaceNewMissionCountDictionary { get { return mPlaceNewMissionCountDictionary; } }

	/// <summary>
	/// Both countdowns are in seconds and come from the start-adventure reply. OnUpdate subtracts
	/// the accumulated real time from them about once a second.
	/// </summary>
	private float mNextDayLeftTime;
	private float mNextRefreshTime;

    /// <summary>
    /// Set from the reply's mainLinePlaceId, or from the most recently added MAIN mission.
    /// FinishMission resets both values to -1 when a non-teach main mission ends.
    /// </summary>
    private int mMainLineAreaId;
    public int MainLineAreaId { get { return mMainLineAreaId; } }

    private int mMainLinePlaceId;
    public int MainLinePlaceId { get { return mMainLinePlaceId; } }

    /// <summary>
    /// Maps an area id to the place ids in that area that hold event missions. HasEventMission and
    /// GetEventMissions read it, and AddMission and FinishMission keep it current.
    /// </summary>
    private Dictionary<int, List<int>> mEventMissionDictionary;
    public Dictionary<int, List<int>> EventMissionDictionary { get { return mEventMissionDictionary; } }

    /// <summary>
    /// A two-level map: place id, then mission id, then the stored row. AddMissionWithoutUpdateInfo
    /// inserts into it and FinishMission removes from it. Later server rows are merged into the
    /// stored object rather than replacing it.
    /// </summary>
    private Dictionary<int, Dictionary<int, player_mission.row>> mMissionDictionary;
    public Dictionary<int, Dictionary<int, player_mission.row>> MissionDictionary { get { return mMissionDictionary; } }

    /// <summary>
    /// Future missions whose start countdown is still running. OnUpdate moves each one into the
    /// mission dictionary through AddMission once _start_left_time reaches 0.
    /// </summary>
    private List<player_mission.row> mNotYetStartMissionData;
    /// <summary>
    /// Rows with a positive end countdown. When a row's countdown reaches 0, OnUpdate finishes the
    /// stored mission with the same id. A future mission can sit in both lists.
    /// </summary>
    private List<player_mission.row> mWillEndMissionData;

	/// <summary>
	/// These are sentinel place ids. EventMissionPlaceId marks the event list as the current
	/// selection. SkipPlaceId makes SendGetPlayerMissionListRequest record the selection and send
	/// nothing. GetPlaceRow() returns null for either one, because neither is positive.
	/// </summary>
	public const int EventMissionPlaceId = -2;
	public const int SkipPlaceId = -1;
    #endregion

    #region GET PLAYER MISSION LIST. DATA
    private int mSelectedAreaId;
    public int SelectedAreaId { get { return mSelectedAreaId; } set { mSelectedAreaId = value; } }

    /// <summary>
    /// SendGetPlayerMissionListRequest sets this before any request is sent. The reply handler then
    /// files the received list under this place, because the reply itself is not checked for a
    /// place id.
    /// </summary>
    private int mSelectedPlaceId;
    public int SelectedPlaceId { get { return mSelectedPlaceId; } }

    /// <summary>
    /// SendStartMissionRequest and OnStartMissionResponse both read MissionRow from this, so it
    /// must be set before a start-mission request. StartTeachMission, StartMission and outside
    /// callers set it.
    /// </summary>
    private player_mission.row mCurrentPlayerMission;
    public player_mission.row CurrentPlayerMission { get { return mCurrentPlayerMission; } set { mCurrentPlayerMission = value; } }

    /// <summary>
    /// False when no mission is current. Otherwise it compares the current mission's place with
    /// mTeachMissionPlaceId.
    /// </summary>
    public bool IsTeachMission
    {
        get
        {
            return CurrentPlayerMission != null && CurrentPlayerMission.MissionRow.place_id == mTeachMissionPlaceId;
        }
    }

    /// <summary>
    /// Loaded from the miscellaneous config on each successful start-adventure reply, and stays 0
    /// until then.
    /// </summary>
    public int MaxMissionStar;

    /// <summary>
    /// Used both as the place id for the elite title lookup and as the ActiveAdsPlaceId value that
    /// sends the ad flow to the area page instead of the place page.
    /// </summary>
    public const int EliteMissionAreaAndPlaceId = 1;
    private string mEliteMissionTitle;

    /// <summary>
    /// The arena regional type takes priority over any mission. Missing mission, mission row or
    /// scene row falls back to 1. Otherwise battle_idx is clamped to at least 1, so 0 gives 1 and 3
    /// gives 3.
    /// </summary>
    public int BattleSceneIndex
    {
        get
        {
            if( BattleContentService.Instance.RegionalType == RegionalLevel.Arena )
            {
                return 15;
            }
            else if (CurrentPlayerMission == null || CurrentPlayerMission.MissionRow == null || CurrentPlayerMission.MissionRow.SceneRow == null)
            {
                return 1;
            }
            return Mathf.Max(1, CurrentPlayerMission.MissionRow.SceneRow.battle_idx);
        }
    }
    /// <summary>
    /// Works the same way as BattleSceneIndex, but uses trace_idx and has no arena case.
    /// </summary>
    public int TraceSceneIndex
    {
        get
        {
            if (CurrentPlayerMission == null || CurrentPlayerMission.MissionRow == null || CurrentPlayerMission.MissionRow.SceneRow == null)
            {
                return 1;
            }
            return Mathf.Max(1, CurrentPlayerMission.MissionRow.SceneRow.trace_idx);
        }
    }

    /// <summary>
    /// Looks up the place row with id 1 on first use and caches its text. Because the check is
    /// IsNullOrEmpty, an empty text is looked up again on every call.
    /// </summary>
    public string EliteMissionTitle
    {
        get
        {
            if( string.IsNullOrEmpty( mEliteMissionTitle ) )
            {
                place.row row = (place.row)mPlaceTable.Find(EliteMissionAreaAndPlaceId);
                mEliteMissionTitle = TextService.Instance.GetText(row.text_id);
            }

            return mEliteMissionTitle;
        }
    }
    #endregion

    #region MISSION END. DATA
    /// <summary>
    /// A new instance is built on every successful mission-end reply, so readers always see the
    /// latest result.
    /// </summary>
    private MissionEndData mMissionEndData;
    public MissionEndData MissionEndData { get { return mMissionEndData; } }

    /// <summary>
    /// SendRaidsRequest sets this. It is cleared only when a mission-end error arrives in raids
    /// mode, and it decides whether that error box sends the player back to the menu.
    /// </summary>
    private bool mIsRaids;
    public bool IsRaids { get { return mIsRaids; } set { mIsRaids = value; } }
    #endregion

    #region TABLE
    /// <summary>
    /// Both tables are fetched in OnInit. Every Find call in this class depends on OnInit having
    /// run first.
    /// </summary>
    private Table mMissionTable;
    private Table mPlaceTable;
    #endregion

    #region TRACE
    private int mTracePetId;
    public int TracePetId { get { return 100500; } }

    /// <summary>
    /// Invoked after a trace reply succeeds, with the pet id and probability from that reply.
    /// </summary>
    public delegate void StartTraceFunPtr(int petID, float probabilty);
    public StartTraceFunPtr OnStartTrace;
    #endregion

    #region NETWORK
    private bool mAutoOpenUI;
    /// <summary>
    /// Holds the place id requested through the start-adventure callback, with 0 meaning the normal
    /// flow. While it is positive, mission-list results switch pages with a fade. StartAdventure
    /// and ShowActiveAdsPlaceIdError reset it to 0.
    /// </summary>
    private int mActiveAdsPlaceId;
    public int ActiveAdsPlaceId
    {
        get { return mActiveAdsPlaceId; }
        set
        {
            mActiveAdsPlaceId = value;
        }
    }

    /// <summary>
    /// Set when a mission-end or raids request goes out. OnMissionEndResponse ignores messages
    /// while it is false, and StartMissionEnd clears it once the message is taken for processing.
    /// </summary>
    private bool mIsWaitMissionEndResponse;
    public bool IsWaitMissionEndResponse
    {
        get{ return mIsWaitMissionEndResponse; }
        set{ mIsWaitMissionEndResponse = value; }
    }

    /// <summary>
    /// Each flag guards its reply handler. It is set when the request is sent and cleared when the
    /// coroutine starts working, so unsolicited replies of that type are dropped.
    /// </summary>
    private bool mIsWaitStartAdventureResponse;
    private bool mIsWaitStartTraceResponse;
    private bool mIsWaitGetPlayerMissionListResponse;
    private bool mIsWaitGetPlayerEventMissionListResponse;


    #endregion

    /// <summary>
    /// Maps an area id to the player_mission row ids, not the mission ids, of event missions
    /// counted as new. An area key exists only while its list is non-empty once removals start,
    /// which HasNewEventMission relies on.
    /// </summary>
    private Dictionary<int, List<int>> mNewEventMissionMap;
    /// <summary>
    /// Mission ids known to be cleared, filled by SetMissionComplete and UpdateMission.
    /// IsMissionComplete checks this list first. Nothing in this class ever clears it.
    /// </summary>
    private List<int> mCompletedMissionIdList = new List<int>();

    #region LuckySoul
    private List<int> mLuckySoulContent;

    /// <summary>
    /// Creates the list on first access, so this getter never returns null.
    /// </summary>
    public List<int> LuckySoulContent
    {
        get
        {
            if (mLuckySoulContent == null)
            {
                mLuckySoulContent = new List<int>();
            }
            return mLuckySoulContent;
        }
    }
    #endregion

    /// <summary>
    /// Only the new-event map is created here. All other collections are created in OnInit.
    /// </summary>
    protected override void OnConstructor()
    {
        mNewEventMissionMap = new Dictionary<int, List<int>>();
    }

    /// <summary>
    /// Handlers are registered only when SmartFoxService exists, but the collections and tables are
    /// set up either way. The two timer lists are created later, by the start-adventure reply.
    /// </summary>
    protected override void OnInit()
    {
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_START_ADVENTURE.ConvertMessageType(), OnStartAdventureResponse);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_GET_PLAYER_MISSION_LIST.ConvertMessageType(), OnGetPlayerMissionListResponse);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_START_MISSION.ConvertMessageType(), OnStartMissionResponse);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_START_TRACE.ConvertMessageType(), OnStartTraceResponse);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_MISSION_END.ConvertMessageType(), OnMissionEndResponse);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_GET_PLAYER_EVENT_MISSION_LIST.ConvertMessageType(), OnGetPlayerEventMissionListResponse);
        }

        mMissionDictionary = new Dictionary<int, Dictionary<int, player_mission.row>>();
        mIsGetMissionListResponseReceive = new List<int>();
        mIsGetEventMissionListResponseReceive = new List<int>();

        mMissionTable = TableService.Instance.GetTable(typeof(mission));
        mPlaceTable = TableService.Instance.GetTable(typeof(place));
        mAreaNewMissionCountDictionary = new Dictionary<int, int>();
        mPlaceNewMissionCountDictionary = new Dictionary<int, int>();
        mLockAreaList = new List<int>();
        mEventMissionDictionary = new Dictionary<int, List<int>>();
    }

    /// <summary>
    /// Unregisters exactly the six type-and-handler pairs registered in OnInit, so the two lists
    /// must be changed together.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_START_ADVENTURE.ConvertMessageType(), OnStartAdventureResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_GET_PLAYER_MISSION_LIST.ConvertMessageType(), OnGetPlayerMissionListResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_START_MISSION.ConvertMessageType(), OnStartMissionResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_START_TRACE.ConvertMessageType(), OnStartTraceResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_MISSION_END.ConvertMessageType(), OnMissionEndResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_GET_PLAYER_EVENT_MISSION_LIST.ConvertMessageType(), OnGetPlayerEventMissionListResponse);
        }
    }

    #region EVENT_START_ADVENTURE
    /// <summary>
    /// Reuses the cached adventure data when a previous reply succeeded and no countdown has
    /// expired. Otherwise it sends a request and arms the wait flag that lets
    /// OnStartAdventureResponse accept the reply.
    /// </summary>
    public void SendStartAdventureRequest( OnForceActionAfterStartAdventureResponseFptr callback = null )
    {
        // Plain assignment replaces any previous subscribers. Calling with no argument clears the
        // callback, so StartAdventure then treats the place id as 0.
        OnForceActionAfterStartAdventureResponse = callback;

        if (IsStartAdventureResponseReceive)
        {
            StartAdventure();
        }
        else
        {
            StartAdventureRequest request = new StartAdventureRequest();
            request.IsWaitForResponse = true;
            mIsWaitStartAdventureResponse = true;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    /// <summary>
    /// Replies arriving with no pending request are dropped. Stopping any running coroutine of the
    /// same name first ensures only the newest message is processed.
    /// </summary>
    private void OnStartAdventureResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitStartAdventureResponse)
            return;

        StopCoroutine("StartAdventureResponse");
        StartCoroutine("StartAdventureResponse", mo);
    }
    
    /// <summary>
    /// Yields once per frame until the network service reports all messages received, and only then
    /// applies this reply.
    /// </summary>
    private IEnumerator StartAdventureResponse(CyterixMessageObject  mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        mIsWaitStartAdventureResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);

        var response = (StartAdventureResponse)mo;
        // An error_message of 0 means success. Any other value shows a warning whose OK button
        // returns to the menu.
        if (response.error_message == 0)
        {
            MaxMissionStar = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Max_Mission_Star);
            mIsStartAdventureResponseReceive = true;
            // Clearing before refilling keeps data from an earlier adventure from mixing in. The
            // mission dictionary itself is not cleared here.
            mAreaNewMissionCountDictionary.Clear();
            mPlaceNewMissionCountDictionary.Clear();
            mLockAreaList.Clear();
            mEventMissionDictionary.Clear();
            mNewEventMissionMap.Clear();
            if (response.lockAreaId != null)
            {
                foreach (var area_id in response.lockAreaId)
                {
                    mLockAreaList.Add(area_id);
                }
            }
            // place_ids and new_mission_count are index-aligned. For example, places {11, 12} with
            // counts {2, 0} give place 11 = 2, place 12 = 0 and an area total of 2. Dictionary.Add
            // throws if the same area appears twice in one reply.
            foreach (var data in response.newMissionCountData)
            {
                int totalAreaNewMissionount = 0;
                for (int i = 0; i < data.place_ids.Length; i++)
                {
                    var placeCount = data.new_mission_count[i];
                    if (mPlaceNewMissionCountDictionary.ContainsKey(data.place_ids[i]))
                    {
                        mPlaceNewMissionCountDictionary[data.place_ids[i]] = placeCount;
                    }
                    else
                    {
                        mPlaceNewMissionCountDictionary.Add(data.place_ids[i], placeCount);
                    }
                    totalAreaNewMissionount += placeCount;
                }
                mAreaNewMissionCountDictionary.Add(data.area_id, totalAreaNewMissionount);

                // Event mission ids are appended per area and later removed one by one by
                // RemoveNewEventMission.
                if (data.new_event_mission_ids != null && data.new_event_mission_ids.Length > 0)
                {
                    List<int> newEventMissionList;
                    if (!mNewEventMissionMap.TryGetValue(data.area_id, out newEventMissionList))
                    {
                        newEventMissionList = new List<int>();
                        mNewEventMissionMap.Add(data.area_id, newEventMissionList);
                    }
                    newEventMissionList.AddRange(data.new_event_mission_ids);
                }
            }

            // The lists are rebuilt on every reply. A row with a positive end time goes into both
            // lists and is counted down by both loops in OnUpdate.
            mNotYetStartMissionData = new List<player_mission.row>();
            mWillEndMissionData = new List<player_mission.row>();
            if (response.futureMissions != null)
            {
                foreach (var row in response.futureMissions)
                {
                    mNotYetStartMissionData.Add(row);
                    if (row._end_left_time > 0)
                    {
                        mWillEndMissionData.Add(row);
                    }
                }
            }

			int mainLinePlaceId = response.mainLinePlaceId;

            // Only a positive main-line place updates the main line. Otherwise the previous area
            // and place ids stay as they were.
            if (response.mainLinePlaceId > 0)
            {
                TableService.TableRow placeRow = mPlaceTable.Find(mainLinePlaceId);
                mMainLineAreaId = ((place.row)placeRow).area_id;
                mMainLinePlaceId = mainLinePlaceId;
            }

            // Restarts both countdowns from the server's values, which OnUpdate then decrements.
            mNextDayLeftTime = response.nextDayLeftTime;
            mNextRefreshTime = response.next_refresh_time;

            // Rebuilds the area-to-event-places map. A duplicate area id in the reply would throw
            // in Dictionary.Add.
            if (response.eventMissionData != null)
            {
                foreach (var eventMission in response.eventMissionData)
                {
                    var eventMissionList = new List<int>();
                    foreach (var place_id in eventMission.place_ids)
                    {
                        eventMissionList.Add(place_id);
                    }
                    mEventMissionDictionary.Add(eventMission.area_id, eventMissionList);
                }
            }

            // Emptying both received lists forces the next place or area selection to fetch fresh
            // missions.
            mIsGetMissionListResponseReceive.Clear();
            mIsGetEventMissionListResponseReceive.Clear();
            // The UI is refreshed before StartAdventure, so listeners see the new counts before
            // any page changes.
            RefreshAreaAndPlaceUI();
            StartAdventure();
        }
        else
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_message), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
        }
    }
    /// <summary>
    /// 
    /// 若此時切換場景，PlaceSelectUIComp的start會發生execUnLoad 這個function 沒有執行完全的問題，導致mMaxIndex 沒有被recycle 的問題，
    /// 故把切場景換位置到這邊，讓mMaxIndex.recycle正常執行
    /// 
    /// </summary>

    private void StartAdventure()
    {
        // On the world map, this chooses where to go using the callback's place id. Anywhere else,
        // it only notifies count listeners and OnStartAdventure.
        if (MenuMainUIComp.Instance && MenuMainUIComp.Instance.CurrentPage.Equals(MenuMainUIComp.PageType.WorldMapUIVisible))
        {
            // Reset first, so an id from an earlier adventure cannot carry over when there is no
            // callback.
            ActiveAdsPlaceId = 0;
            if (OnForceActionAfterStartAdventureResponse != null)
            {
                ActiveAdsPlaceId = OnForceActionAfterStartAdventureResponse();
            }

            // Negative ids show an error, and ShowActiveAdsPlaceIdError also resets the id to 0.
            // Positive ids load that place's missions, and the page changes once they are
            // available.
            if (ActiveAdsPlaceId < 0)
            {
                ShowActiveAdsPlaceIdError();
            }
            else if (ActiveAdsPlaceId > 0)
            {
                SendGetPlayerMissionListRequest(ActiveAdsPlaceId);
            }
            else
            {
                // During the adventure tutorial or a main-menu click, it jumps straight to place
                // selection without the effect and returns, skipping the area page.
                if (!TeachService.IsNull())
                {
                    if (TeachService.Instance.IsAdventureTeach() || TeachService.Instance.IsMainMenuClick())
                    {
                        MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.PlaceSelectUIVisible);
                        return;
                    }
                }
                MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.AreaSelectUIVisible);
            }
        }
        else
        {
            if (OnRefreshNewMissionCount != null)
            {
                OnRefreshNewMissionCount();
            }

            if( OnStartAdventure != null )
            {
                OnStartAdventure();
            }
        }
    }
    #endregion

    #region EVENT_GET_PLAYER_MISSION_LIST
    /// <summary>
    /// Serves a place's missions from the cache when they were already received. Otherwise it
    /// requests them and lets GetPlayerMissionListResponse finish the job.
    /// </summary>
    public void SendGetPlayerMissionListRequest(int place_id)
    {
        // Recorded before anything else, including SkipPlaceId, because the reply coroutine files
        // its result under whatever place is selected.
        mSelectedPlaceId = place_id;

        if (place_id == SkipPlaceId)
        {
            return;
        }

        if (mIsGetMissionListResponseReceive.Contains(place_id))
        {
            // A cached place with no stored missions shows the none-in-place message and stops
            // before any ad or listener handling.
            if (!mMissionDictionary.ContainsKey(place_id) || mMissionDictionary[place_id].Count == 0)
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.NoneMissionInPlace, false));
                return;
            }
            // In the ad flow, id 1 goes to the area page and any other positive id goes to the
            // place page. Both use a fade-in and fade-out.
            if (ActiveAdsPlaceId > 0)
            {
                GuiService.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", 2, true);
                if (ActiveAdsPlaceId != EliteMissionAreaAndPlaceId)
                {
                    MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.PlaceSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut, false);
                }
                else
                {
                    MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.AreaSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut, false);
                }
            }

            if( OnGetPlaceMission != null )
            {
                OnGetPlaceMission();
            }
        }
        else
        {
            // This place has not been fetched since the last start-adventure reply.
            var request = new GetPlayerMissionListRequest();
            request.place_id = place_id;
            request.IsWaitForResponse = true;
            mIsWaitGetPlayerMissionListResponse = true;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    /// <summary>
    /// Drops replies when no list request is pending, and restarts the processing coroutine for the
    /// newest message.
    /// </summary>
    private void OnGetPlayerMissionListResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitGetPlayerMissionListResponse)
            return;

        StopCoroutine("GetPlayerMissionListResponse");
        StartCoroutine("GetPlayerMissionListResponse", mo);
    }

    private IEnumerator GetPlayerMissionListResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        mIsWaitGetPlayerMissionListResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);

        var response = (GetPlayerMissionListResponse)mo;
        if (response.error_message == 0)
        {
            // The place is marked as received even when its list is empty, so the next selection
            // uses the cache and shows the none message without another request.
            mIsGetMissionListResponseReceive.Add(mSelectedPlaceId);
            // An empty list shows the ad error when an ad place is active, and the plain none
            // message otherwise. It also removes the place's count key, so the place stops showing
            // as having missions.
            if (response.playerMissions.Length == 0)
            {
                if (ActiveAdsPlaceId != 0)
                {
                    ShowActiveAdsPlaceIdError();
                }
                else
                {
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.NoneMissionInPlace, false));
                }
                
                if (mPlaceNewMissionCountDictionary.ContainsKey(mSelectedPlaceId))
                {
                    mPlaceNewMissionCountDictionary.Remove(mSelectedPlaceId);
                }
                RefreshAreaAndPlaceUI();

                yield break;
            }

            if (ActiveAdsPlaceId > 0)
            {
                GuiService.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", 2, true);
                if (ActiveAdsPlaceId != EliteMissionAreaAndPlaceId)
                {
                    MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.PlaceSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut, false);
                }
                else
                {
                    MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.AreaSelectUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut, false);
                }
            }

            // Merges the rows into the mission dictionary. New rows are stored without touching
            // the new-mission counts.
            UpdateMission(response.playerMissions);

            if( OnGetPlaceMission != null )
            {
                OnGetPlaceMission();
            }
        }
        else if (ActiveAdsPlaceId != 0)
        {
            ShowActiveAdsPlaceIdError();
        }
        else
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_message), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
        }
    }
    #endregion

    #region EVENT GET PLAYER EVENTMISSION LIST

    /// <summary>
    /// A cached area answers from mEventMissionDictionary, not from the fetched rows. An area that
    /// was fetched but has no event places shows the none-in-area message.
    /// </summary>
    public void SendGetPlayerEventMissionListRequest(int area_id)
    {
        if (!mIsGetEventMissionListResponseReceive.Contains(area_id))
        {
            var request = new GetPlayerEventMissionListRequest();
            request.area_id = area_id;
            request.IsWaitForResponse = true;
            mIsWaitGetPlayerEventMissionListResponse = true;
            NetworkService.Instance.SendServerMessage(request);
        }
        else
        {
            // The event list is marked as the current selection, even when the area turns out to
            // have no event missions.
            mSelectedPlaceId = StageService.EventMissionPlaceId;
            if (!HasEventMission(area_id))
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.NoneEventMissionInArea, false));
                return;
            }
            if (OnGetEventMission != null)
            {
                OnGetEventMission();
            }
        }
    }

    /// <summary>
    /// Same guard and coroutine restart as the other list handler.
    /// </summary>
    private void OnGetPlayerEventMissionListResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitGetPlayerEventMissionListResponse)
            return;

        StopCoroutine("GetPlayerEventMissionListResponse");
        StartCoroutine("GetPlayerEventMissionListResponse", mo);
    }

    /// <summary>
    /// This reply has no error check. The area is marked as received on every reply, and an empty
    /// or null mission array shows the none-in-place message without changing the selection.
    /// </summary>
    private IEnumerator GetPlayerEventMissionListResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        mIsWaitGetPlayerEventMissionListResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);

        var response = (GetPlayerEventMissionListResponse)mo;
        mIsGetEventMissionListResponseReceive.Add(response.area_id);
        var playerMissions = response.playerMissions;
        if (playerMissions == null || playerMissions.Length == 0)
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.NoneMissionInPlace, false));
        }
        else
        {
            UpdateMission(playerMissions);
            // The selection is switched to the event sentinel only after the rows are merged, so
            // OnGetEventMission listeners see both changes.
            mSelectedPlaceId = EventMissionPlaceId;
            if (OnGetEventMission != null)
            {
                OnGetEventMission();
            }
        }
    }
    #endregion

    #region EVENT_START_MISSION
    /// <summary>
    /// No wait flag is armed. OnStartMissionResponse handles every start-mission message it
    /// receives, and it reads mCurrentPlayerMission, so that must be set first.
    /// </summary>
    public void SendStartMissionRequest(int team_id, int mission_id, bool isTeachMission = false)
    {

        // The teach waiting box is shown only for a teach mission that does not need a scene
        // change, which matches the condition under which the reply hides it.
        if (!MissionEventService.Instance.IsNeedChangeScene(mCurrentPlayerMission.MissionRow) && isTeachMission)
        {
            GameMessageBox.Instance.Show(GameMessage.TeachWaiting, GameMessageBox.Type.none, 0f);
        }

        var request = new StartMissionRequest();
        request.team_id = team_id;
        request.mission_id = mission_id;
        request.IsWaitForResponse = true;

        // Friend fields are filled only when a friend was chosen. is_friend is the inverse of the
        // stranger flag.
        var friendInfo = BattleContentService.Instance.FriendInfo;
        if (friendInfo != null)
        {
            request.friend_id = friendInfo.account_id;
            request.is_friend = !friendInfo.is_stranger;
		}

        NetworkService.Instance.SendServerMessage( request );
        // The battle team id is recorded locally right after sending, without waiting for the
        // reply.
        BattleContentService.Instance.BattlePlayerTeamID = team_id;
    }

    /// <summary>
    /// Runs at once, with no wait guard or coroutine, unlike the other reply handlers.
    /// </summary>
    private void OnStartMissionResponse(CyterixMessageObject mo)
    {
        var response = (StartMissionResponse)mo;

        if (response.error_message == 0)
        {
            // Waiting boxes are hidden here only when no scene change is needed. Otherwise they
            // stay up across the scene change.
            if (!MissionEventService.Instance.IsNeedChangeScene(mCurrentPlayerMission.MissionRow))
            {
                GameMessageBox.Instance.Hide(GameMessage.Waiting);
                if (IsStartTeachMission())
                {
                    GameMessageBox.Instance.Hide(GameMessage.TeachWaiting);
                }
            }

            if (LoadingService.Instance.IsShow)
            {
                LoadingService.Instance.Close();
            }

            // Updates AP from the reply, starts the current mission's events and marks the chosen
            // friend as used, in that order.
            PlayerDataService.Instance.SetAP(response.action_point, response.ap_left_time);
            StartMission(CurrentPlayerMission);
            PlayerFriendService.Instance.SetFriendIsUsed();
            // These optional reply fields are applied only when positive, so a 0 leaves the
            // existing values alone.
            if (response.invite_battle_update > 0)
            {
                PlayerDataService.Instance.SetInviteBattleUpdate(response.invite_battle_update);
            }
            if (response.invite_battle_countdown > 0)
            {
                PlayerFriendService.Instance.SetInviteBattleCooldown(response.invite_battle_countdown);
            }
            if (response.friend_point > 0)
            {
                PlayerDataService.Instance.AddSelfResource(ResourceType.friend_point, response.friend_point);
            }
            if (OnStartMission != null)
            {
                OnStartMission();
            }
        }
        else
        {
            GameMessageBox.Instance.Hide(GameMessage.Waiting);
            // One error code is shown through a different message lookup. Two others also mark the
            // chosen friend as used before the usual message. Every error path offers a return to
            // the menu.
            if (response.error_message == 60099)
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(70004, false, 60099), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
            }
            else
            {
                if (response.error_message == 60021 || response.error_message == 60036)
                {
                    PlayerFriendService.Instance.SetFriendIsUsed();
                }
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_message), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
            }
        }
    }
    #endregion

    #region EVENT_RAIDS
    /// <summary>
    /// A raids reply is handled by the mission-end handler. Setting IsRaids and the mission-end
    /// wait flag here is what lets StartMissionEnd accept and classify it. It requires
    /// mCurrentPlayerMission to be set.
    /// </summary>
    public void SendRaidsRequest(int continuityRaidsNumber = 1)
    {
        var request = new RaidsRequest();
        request.mission_id = mCurrentPlayerMission.mission_id;
        request.continuityRaidsNumber = continuityRaidsNumber;
        IsRaids = true;
        IsWaitMissionEndResponse = true;

        NetworkService.Instance.SendServerMessage(request);
    }

    #endregion

    /// <summary>
    /// True only when the current mission is in TeachService.TeachMissionPlace and
    /// IsMissionComplete does not yet report it as complete.
    /// </summary>
    public bool IsStartTeachMission()
    {
        if (CurrentPlayerMission != null && mCurrentPlayerMission.MissionRow.place_id == TeachService.TeachMissionPlace)
        {
            return !IsMissionComplete(mCurrentPlayerMission.mission_id);
        }
        return false;
    }

    #region 教學
    /// <summary>
    /// Returns the first row with state 0 in the teach place, in the inner dictionary's enumeration
    /// order. It returns null when the place is absent or has no such row.
    /// </summary>
    public player_mission.row GetTeachMission()
    {
        if (mMissionDictionary == null)
            return null;

        Dictionary<int, player_mission.row> missionInfoDicitonary;
        if (mMissionDictionary.TryGetValue(TeachService.TeachMissionPlace, out missionInfoDicitonary))
        {
            foreach (var missionInfo in missionInfoDicitonary.Values)
            {
                if (missionInfo == null)
                    continue;

                // State 0 is the value this class treats as playable: OnUpdate sets it when a
                // start countdown ends, and UpdateMission finishes rows whose state is 1.
                if (missionInfo.state == 0)
                {
                    return missionInfo;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false while a tutorial is already running or when there is no playable teach
    /// mission. Otherwise it selects the mission and sends the start request, returning true before
    /// any reply arrives.
    /// </summary>
    public bool StartTeachMission()
    {
        if (!TeachService.IsNull() && TeachService.Instance.IsTeaching())
            return false;

        var teachMissionInfo = GetTeachMission();

        if (teachMissionInfo == null)
            return false;

        CurrentPlayerMission = teachMissionInfo;

        // The first-battle tutorial mission uses TeachService's team. Every other teach mission
        // uses team 1.
        int teamId = teachMissionInfo.mission_id == TeachService.TeachFirstBattleMissionId ? TeachService.TeachMissionTeam : 1;
        SendStartMissionRequest(teamId, teachMissionInfo.mission_id, true);

        return true;
    }
    #endregion

    #region Update
    /// <summary>
    /// Accumulates real time since the last tick. It is reset after each tick and on every frame
    /// while adventure data is not loaded.
    /// </summary>
    private float toatalDt = 0;

	/// <summary>
	/// Ignores dt and uses SingletonService's RealDeltaTime. Work is batched into about one-second
	/// ticks: frames of 0.4, 0.4 and 0.3 seconds give one tick at 1.1 seconds that subtracts 1.1
	/// from every countdown.
	/// </summary>
	protected override void OnUpdate(float dt)
    {

		if (mIsStartAdventureResponseReceive)
        {
            toatalDt += SingletonService.Instance.RealDeltaTime;

            if (toatalDt >= 1)
            {
                mNextDayLeftTime -= toatalDt;
                mNextRefreshTime -= toatalDt;
                // When the day countdown ends but the refresh countdown has not, the flag is
                // cleared and this tick still finishes. When the refresh countdown ends, it
                // returns before the mission timers, and the next frame's else branch resets the
                // accumulator.
                if (mNextDayLeftTime <= 0 || mNextRefreshTime <= 0)
                {
                    mIsStartAdventureResponseReceive = false;
                    if (mNextRefreshTime <= 0)
                    {
                        return;
                    }
                }

                var refreshAreaAndPlaceUI = false;
                List<player_mission.row> isStartMissionDataList = null;
                List<int> placeIDList = null;

                // Start timers: each row whose countdown reaches 0 gets state 0 and goes through
                // AddMission, which stores it and updates the counts.
                if (mNotYetStartMissionData.Count > 0)
                {
                    var notYetStartMissionDataItor = mNotYetStartMissionData.GetEnumerator();
                    isStartMissionDataList = new List<player_mission.row>();
                    while (notYetStartMissionDataItor.MoveNext())
                    {
                        var currentMissionRow = notYetStartMissionDataItor.Current;
                        if (currentMissionRow == null)
                            continue;

                        currentMissionRow._start_left_time -= toatalDt;
                        placeIDList = new List<int>();
                        if (currentMissionRow._start_left_time <= 0)
                        {
                            currentMissionRow.state = 0;
                            currentMissionRow._start_left_time = 0;

                            AddMission(currentMissionRow);
                            int placeId = currentMissionRow.MissionRow.place_id;
                            isStartMissionDataList.Add(currentMissionRow);
                            if (!placeIDList.Contains(placeId))
                            {
                                placeIDList.Add(placeId);
                            }
                            refreshAreaAndPlaceUI = true;
                        }
                    }
                    // Started rows are removed only after enumeration, because changing a List<T>
                    // while enumerating it throws InvalidOperationException.
                    for (int i = 0; i < isStartMissionDataList.Count; i++)
                    {
                        mNotYetStartMissionData.Remove(isStartMissionDataList[i]);
                    }
                    isStartMissionDataList.Clear();
                }

                // End timers: on expiry, the row's timer is reset and it is finished through
                // FinishMission.
                if (mWillEndMissionData.Count > 0)
                {
                    var willEndMissinoDataItor = mWillEndMissionData.GetEnumerator();
                    while (willEndMissinoDataItor.MoveNext())
                    {
                        var row = willEndMissinoDataItor.Current;
                        if (row == null)
                            continue;

                        row._end_left_time -= toatalDt;
                        if (row._end_left_time <= 0)
                        {
                            // Finishes the stored row with the same mission id, which may be a
                            // different object from the timer row. This is skipped when the
                            // mission is no longer stored or its state is already 1.
                            var missionRow = GetMissionById(row.mission_id);
                            if (missionRow != null && missionRow.state != 1)
                            {
                                missionRow._end_left_time = 0;
                                var row_mission_row = row.MissionRow;
                                var placeId = row_mission_row.place_id;
                                var placeRow = (place.row)mPlaceTable.Find(placeId);

                                FinishMission(missionRow);
                                // A mission that expires without ever being cleared was still
                                // counted as new, so its area and place counts for main, story and
                                // elite types are lowered here.
                                if (missionRow.clear_count == 0)
                                {
                                    if (row_mission_row.mission_type == MissionType.MAIN || row_mission_row.mission_type == MissionType.STORY || row_mission_row.mission_type == MissionType.ELITE)
                                    {
                                        if (mAreaNewMissionCountDictionary.ContainsKey(placeRow.area_id))
                                        {
                                            mAreaNewMissionCountDictionary[placeRow.area_id]--;
                                        }
                                        if (mPlaceNewMissionCountDictionary.ContainsKey(placeId))
                                        {
                                            mPlaceNewMissionCountDictionary[placeId]--;
                                        }
                                    }
                                }

                                if (placeIDList != null && !placeIDList.Contains(placeId))
                                {
                                    placeIDList.Add(placeId);
                                }
                            }

                            if (placeIDList != null)
                            {
                                foreach  (var placeID in placeIDList)
                                {
                                    CheckIsInProgressMissionInPlace(placeID);
                                }
                            }

                            // The started-rows list is reused to collect expired rows. Each one is
                            // removed from the end list after the loop, whether or not a stored
                            // mission was found.
                            if (isStartMissionDataList == null)
                            {
                                isStartMissionDataList = new List<player_mission.row>();
                            }

                            isStartMissionDataList.Add(row);
                            refreshAreaAndPlaceUI = true;
                        }

                    }

                    if (isStartMissionDataList != null)
                    {
                        for (int i = 0; i < isStartMissionDataList.Count; i++)
                        {
                            mWillEndMissionData.Remove(isStartMissionDataList[i]);
                        }
                    }
                }

                // At most one UI refresh per tick, however many missions started or ended.
                if (refreshAreaAndPlaceUI)
                {
                    RefreshAreaAndPlaceUI();
                }

                toatalDt = 0;
            }
        }
		else
		{
			toatalDt = 0;
		}
    }

	/// <summary>
	/// Notifies listeners in a fixed order: lock area, new counts, main line, then event areas.
	/// </summary>
	public void RefreshAreaAndPlaceUI()
    {
        if( OnRefreshLockArea != null )
        {
            OnRefreshLockArea();
        }
        if (OnRefreshNewMissionCount != null)
        {
            OnRefreshNewMissionCount();
        }
        if (OnRefreshMainLine != null)
        {
            OnRefreshMainLine();
        }
        if (OnRefreshEvent != null)
        {
            OnRefreshEvent();
        }
    }
    #endregion

    #region PLAYER MISSION
    /// <summary>
    /// Stores the row and then updates the bookkeeping. Main, story and elite missions raise the
    /// place and area counts, starting at 1. Event and free missions only ensure a place key with
    /// 0. Teach-place missions are stored with no count or main-line changes.
    /// </summary>
    public void AddMission(player_mission.row playerMissionRow)
    {
        var missionRow = playerMissionRow.MissionRow;
        var placeId = missionRow.place_id;

		// Dictionary.Add inside throws if this mission id is already stored at the place, so each
		// mission can be added only once.
		AddMissionWithoutUpdateInfo(placeId, playerMissionRow);

        if (placeId == TeachService.TeachMissionPlace)
        {
            return;
        }

        // Non-teach places must exist in the place table, because the row's area_id is read
        // without a null check.
        var placeRow = (place.row)mPlaceTable.Find(placeId);
        if (missionRow.mission_type == MissionType.MAIN || missionRow.mission_type == MissionType.STORY || missionRow.mission_type == MissionType.ELITE)
        {
            if (mAreaNewMissionCountDictionary.ContainsKey(placeRow.area_id))
            {
                mAreaNewMissionCountDictionary[placeRow.area_id]++;
            }
            else
            {
                mAreaNewMissionCountDictionary.Add(placeRow.area_id, 1);
            }
            if (mPlaceNewMissionCountDictionary.ContainsKey(placeId))
            {
                mPlaceNewMissionCountDictionary[placeId]++;
            }
            else
            {
                mPlaceNewMissionCountDictionary.Add(placeId, 1);
            }
        }
        else if (missionRow.mission_type == MissionType.EVENT || missionRow.mission_type == MissionType.FREE)
        {
            if (!mPlaceNewMissionCountDictionary.ContainsKey(placeId))
            {
                mPlaceNewMissionCountDictionary.Add(placeId, 0);
            }
        }

        // The most recently added MAIN mission becomes the main line.
        if (missionRow.mission_type == MissionType.MAIN) //找出MainLine
        {
            mMainLineAreaId = placeRow.area_id;
            mMainLinePlaceId = missionRow.place_id;
        }
        else if (missionRow.mission_type == MissionType.EVENT)//更新支線任務
        {
            if (!mEventMissionDictionary.ContainsKey(placeRow.area_id))
            {
                mEventMissionDictionary.Add(placeRow.area_id, new List<int>());
                mEventMissionDictionary[placeRow.area_id].Add(placeId);
            }
            else
            {
                var list = mEventMissionDictionary[placeRow.area_id];
                if (!list.Contains(placeId))
                {
                    list.Add(placeId);
                }
            }
            // A clear_date of 0, which IsMissionComplete does not treat as complete, marks the
            // event mission as new. The row id is stored so that RemoveNewEventMission can find
            // the same value.
            if (playerMissionRow.clear_date == 0)
            {
                List<int> newEventMissionList;
                if (!mNewEventMissionMap.TryGetValue(placeRow.area_id, out newEventMissionList))
                {
                    newEventMissionList = new List<int>();
                    mNewEventMissionMap.Add(placeRow.area_id, newEventMissionList);
                }
                if (!newEventMissionList.Contains(playerMissionRow.id))
                {
                    newEventMissionList.Add(playerMissionRow.id);
                }
            }
        }
    }

    /// <summary>
    /// Merges a server row into the stored row with the same mission id, which must already exist.
    /// For main, story and elite, a first clear (stored clear_count 0, incoming above 0) lowers the
    /// counts: place 12 from 2 to 1 and its area from 2 to 1. Incoming state 1 finishes the mission
    /// instead of copying fields.
    /// </summary>
    public void UpdateMission(player_mission.row row)
    {
        var missionRow = GetMissionById(row.mission_id);
        var mission_row = missionRow.MissionRow;
        int placeId = row.MissionRow.place_id;

        var placeRow = (place.row)mPlaceTable.Find(placeId);
        if (mission_row.mission_type == MissionType.MAIN || mission_row.mission_type == MissionType.STORY || mission_row.mission_type == MissionType.ELITE)
        {
            if (missionRow.clear_count == 0 && row.clear_count > 0)
            {
                // The area count is lowered only when the place key exists, and never below 0. The
                // place count has no such floor.
                if (placeRow != null && mPlaceNewMissionCountDictionary.ContainsKey(placeId))
                {
                    mPlaceNewMissionCountDictionary[placeId]--;
                    if (mAreaNewMissionCountDictionary.ContainsKey(placeRow.area_id) &&
                        mAreaNewMissionCountDictionary[placeRow.area_id] != 0)
                    {
                        mAreaNewMissionCountDictionary[placeRow.area_id]--;
                    }
                }
                if (!mCompletedMissionIdList.Contains(missionRow.mission_id))
                    mCompletedMissionIdList.Add(missionRow.mission_id);
            }
        }
        else
        {
            // For other mission types, a first clear only records completion and leaves the counts
            // alone.
            if (missionRow.clear_count == 0 && row.clear_count > 0 && !mCompletedMissionIdList.Contains(missionRow.mission_id))
            {
                mCompletedMissionIdList.Add(missionRow.mission_id);
            }
        }

        if (row.state == 1)
        {
            FinishMission(missionRow);
        }
        else
        {
            missionRow.clear_date = row.clear_date;
            missionRow.clear_count = row.clear_count;
            missionRow.vip_elite_count = row.vip_elite_count;
            missionRow.star = row.star;
            missionRow.state = row.state;
            // The end countdown is copied only when it is non-zero, so a reply without one does
            // not wipe a running countdown.
            if (Mathf.Abs(row._end_left_time) > 0)
            {
                missionRow._end_left_time = row._end_left_time;
            }
        }
    }

    /// <summary>
    /// New rows are stored without count or main-line changes, and known rows are merged. A row
    /// with a positive end time joins the end-timer list unless that mission id is already there,
    /// which keeps it from being counted down twice.
    /// </summary>
    private void UpdateMission(player_mission.row[] playerMissions)
    {
        for (int idx = 0; idx < playerMissions.Length; idx++)
        {
            var row = playerMissions[idx];
            int placeId = row.MissionRow.place_id;
            if (!mMissionDictionary.ContainsKey(placeId) || !mMissionDictionary[placeId].ContainsKey(row.mission_id))
            {
				AddMissionWithoutUpdateInfo(placeId, row);
                if (row._end_left_time > 0)
                {
                    mWillEndMissionData.Add(row);
                }
            }
            else
            {
                UpdateMission(row);
                var isInWillEndMissionData = false;
                foreach (var tmpRow in mWillEndMissionData)
                {
                    if (tmpRow.mission_id == row.mission_id)
                    {
                        isInWillEndMissionData = true;
                        break;
                    }
                }
                if (!isInWillEndMissionData && row._end_left_time > 0)
                {
                    mWillEndMissionData.Add(row);
                }
            }
        }
    }

	/// <summary>
	/// Creates the inner dictionary for a place on its first mission. Adding a mission id that is
	/// already present at the place throws.
	/// </summary>
	private void AddMissionWithoutUpdateInfo(int placeId, player_mission.row row)
	{
		if (!mMissionDictionary.ContainsKey(placeId))
		{
			var dic = new Dictionary<int, player_mission.row>();
			dic.Add(row.mission_id, row);

			mMissionDictionary.Add(placeId, dic);
		}
		else
		{
			mMissionDictionary[placeId].Add(row.mission_id, row);
		}
	}

    /// <summary>
    /// Removes the mission from its place. The place must already be in the dictionary, since the
    /// indexer is used without a check.
    /// </summary>
    private void FinishMission(player_mission.row playerMissionRow)
    {
        var missionRow = playerMissionRow.MissionRow;

        mMissionDictionary[missionRow.place_id].Remove(playerMissionRow.mission_id);

        // An event or free place whose last mission is gone loses its count key, so it no longer
        // shows as having missions.
        if (missionRow.mission_type == MissionType.EVENT || missionRow.mission_type == MissionType.FREE)//更新支線任務
        {
            if (mMissionDictionary[missionRow.place_id].Count == 0)
            {
                mPlaceNewMissionCountDictionary.Remove(missionRow.place_id);
            }
        }

        // Finishing a non-teach main mission clears the main line until another MAIN mission is
        // added or a start-adventure reply supplies one.
        if (missionRow.mission_type == MissionType.MAIN && missionRow.place_id != TeachService.TeachMissionPlace)
        {
            mMainLineAreaId = -1;
            mMainLinePlaceId = -1;
        }
        else if (missionRow.mission_type == MissionType.EVENT)
        {
            // The place stays in the area's event list only when the finished row's state is 0 and
            // another EVENT mission remains there. In every other case the place is dropped, and
            // the area is dropped once its list is empty.
            var missions = mMissionDictionary[missionRow.place_id];
            var isRemove = true;

            var missionIterator = missions.GetEnumerator();

            while (missionIterator.MoveNext())
            {
                if (playerMissionRow.state == 0)
                {
                    var missionInfo = missionIterator.Current;
                    if (missionInfo.Value.MissionRow.mission_type == MissionType.EVENT)
                    {
                        isRemove = false;
                        break;
                    }
                }
            }
            if (isRemove)
            {
                var placeRow = (place.row)mPlaceTable.Find(missionRow.place_id);
                if (mEventMissionDictionary.ContainsKey(placeRow.area_id) && mEventMissionDictionary[placeRow.area_id].Contains(missionRow.place_id))
                {
                    mEventMissionDictionary[placeRow.area_id].Remove(missionRow.place_id);
                }
                if (mEventMissionDictionary.ContainsKey(placeRow.area_id) && mEventMissionDictionary[placeRow.area_id].Count == 0)
                {
                    mEventMissionDictionary.Remove(placeRow.area_id);
                }
            }
            // The new mark is always removed for a finished event mission, whichever branch ran
            // above.
            RemoveNewEventMission(playerMissionRow);
        }
    }

    /// <summary>
    /// Keeps the place's count key only while some stored mission there has state 0. A newly added
    /// key starts at 0, and an existing count is left as it is. The place must already be in
    /// MissionDictionary, since the indexer is used.
    /// </summary>
    private void CheckIsInProgressMissionInPlace(int place_id)
    {
        var missions = MissionDictionary[place_id];
        bool has_my_turn = false;

        foreach (var item in missions.Keys)
        {
            var playerMissionRow = missions[item];
            if (playerMissionRow.state == 0)
            {
                has_my_turn = true;
                break;
            }
        }

        if (has_my_turn)
        {
            if (!mPlaceNewMissionCountDictionary.ContainsKey(place_id))
            {
                mPlaceNewMissionCountDictionary.Add(place_id, 0);
            }
        }
        else
        {
            if (mPlaceNewMissionCountDictionary.ContainsKey(place_id))
            {
                mPlaceNewMissionCountDictionary.Remove(place_id);
            }
        }
    }

    /// <summary>
    /// Finds the place through the static mission table, then looks in that place's stored
    /// missions. Returns null when the id is not in the table or the mission is not stored.
    /// </summary>
    public player_mission.row GetMissionById(int mission_id)
    {
        var missionRow = (mission.row)mMissionTable.Find(mission_id);
        if (missionRow != null &&
            mMissionDictionary.ContainsKey(missionRow.place_id) &&
            mMissionDictionary[missionRow.place_id].ContainsKey(mission_id))
        {
            return mMissionDictionary[missionRow.place_id][mission_id];
        }
        return null;
    }
    #endregion

    #region MISSION_COMPLETE
    /// <summary>
    /// Appends without checking for duplicates, and ignores a null array.
    /// </summary>
    public void SetMissionComplete( int[] mission_id )
    {
        if( mission_id != null )
        {
            for( int idx = 0; idx < mission_id.Length; ++idx )
            {
                mCompletedMissionIdList.Add( mission_id[idx] );
            }
        }
    }

    /// <summary>
    /// A mission counts as complete when it is listed, or when its stored row has a positive
    /// clear_date. A finished mission removed from the dictionary is found only through the list.
    /// </summary>
    public bool IsMissionComplete(int mission_id)
    {
        if (mCompletedMissionIdList.Contains(mission_id))
        {
            return true;
        }

        player_mission.row row = GetMissionById(mission_id);
        if (row != null && row.clear_date > 0)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region MISSION_END
    /// <summary>
    /// Sends nothing when INetworkService is absent, and the wait flag then stays as it was. The
    /// pet death count and log comment come from BattleContentService.
    /// </summary>
    public void SendMissionEndRequest(int battle_friend_id)
    {
        if (!INetworkService.IsNull())
        {
            var request = new MissionEndRequest();
            request.battle_friend_id = battle_friend_id;
            request.battle_self_pet_die_count = BattleContentService.Instance.NumberOfPetDie;
            request.IsWaitForResponse = true;
            IsWaitMissionEndResponse = true;
            request.log_comment = BattleContentService.Instance.LogComment;

            NetworkService.Instance.SendServerMessage(request);
        }
    }

    /// <summary>
    /// Public because it is registered as the mission-end handler. It drops messages while no
    /// mission-end or raids reply is expected.
    /// </summary>
    public void OnMissionEndResponse( CyterixMessageObject mo )
    {
        if( !mIsWaitMissionEndResponse )
            return;
        
        StopCoroutine( "StartMissionEnd" );
        StartCoroutine( "StartMissionEnd", mo );
    }

    /// <summary>
    /// Waits in two phases. After all messages arrive, it allows mission-end processing, then waits
    /// until the network service says processing may start.
    /// </summary>
    private IEnumerator StartMissionEnd( Cyterix.CyterixMessageObject mo )
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        NetworkService.Instance.CanMissionEndMsgProcess = true;

        while (!NetworkService.Instance.CanStartProcessMsg)
        {
            yield return false;
        }

        mIsWaitMissionEndResponse = false;
        MissionEndResponse response = (MissionEndResponse)mo;
        // The waiting box stays up when the tutorial will start another mission right after this
        // one completes.
        if (TeachService.IsNull() || !TeachService.Instance.IsStartMissionAfterMissionsComplete)
        {
            GameMessageBox.Instance.Hide(GameMessage.Waiting);
        }
        // If the message is null, the coroutine ends here, after the wait flag has already been
        // cleared.
        if (response != null)
        {
            if (response.error_code == 0)
            {
                bool isRaids = false;
                mMissionEndData = new MissionEndData();
                mMissionEndData.evaluation = response.evaluation;
                mMissionEndData.level = response.level;
                mMissionEndData.exp = response.exp;
                mMissionEndData.action_point = response.action_point;
                mMissionEndData.left_time = response.ap_left_time;
                mMissionEndData.pet_exp = response.pet_exp;
                mMissionEndData.rewardinfo = response.rewardinfo;
                mMissionEndData.lucky_soul_type = response.lucky_soul_type;
                mMissionEndData.lucky_soul_value = response.lucky_soul_value;
                mMissionEndData.pet_exp_items = response.pet_exp_items;
                mMissionEndData.is_give_star_reward = response.is_give_star_reward;
                CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Fatal,
                "StageService : StartMissionEnd => lv = " + mMissionEndData.level + " exp = " + mMissionEndData.exp
                + " pet_exp = " + mMissionEndData.pet_exp + ",reward == null = " + (response.rewardinfo == null) + ",eva:" + mMissionEndData.evaluation);

                // Resources and rewards are applied only when the clearing UI is shown. A
                // raids_ticket or action_point of -1 means the field was not sent, so isRaids
                // stays false and the AP is not changed.
                if (response.is_show_battle_clearing_ui)
                {
                    if (response.raids_ticket != -1)
                    {
                        isRaids = true;
                        PlayerDataService.Instance.SetSelfResource(ResourceType.raids_ticket, response.raids_ticket);
                    }

                    if (response.action_point != -1)
                    {
                        PlayerDataService.Instance.SetAP(response.action_point, response.ap_left_time);
                    }

                    if (!string.IsNullOrEmpty(response.upgrade_attitude_pets))
                    {
                        // The same comma-separated pet ids are parsed for the result data and also
                        // passed whole to the pet service.
                        mMissionEndData.petIDs = CyterixConvert.ToIntArray(response.upgrade_attitude_pets, ',');
                        PlayerPetService.Instance.UpgradePetAttitude(response.upgrade_attitude_pets);
                    }

                    if (mMissionEndData.rewardinfo != null)
                    {
                        RewardService.Instance.GiveItem(mMissionEndData.rewardinfo);
                    }

                    if (mMissionEndData.pet_exp_items != null)
                    {
                        RewardService.Instance.GiveItem(mMissionEndData.pet_exp_items);
                    }

                    // lucky_soul_type and lucky_soul_value are index-aligned, and the loop follows
                    // the type array's length. Coin and gem attributes grant the value as resource
                    // ids 2 and 1. The exp-rate attribute adds to lucky_soul_exp, which is added
                    // to player exp further down.
                    if (response.lucky_soul_type != null && response.lucky_soul_type.Length > 0 &&
                       response.lucky_soul_value != null && response.lucky_soul_value.Length > 0)
                    {
                        Table lucky_soul_table = TableService.Instance.GetTable(typeof(lucky_soul));
                        for (int i = 0; i < response.lucky_soul_type.Length; i++)
                        {
                            lucky_soul.row lucky_soul_row = (lucky_soul.row)lucky_soul_table.Find(mMissionEndData.lucky_soul_type[i]);
                            if (lucky_soul_row != null)
                            {
                                switch (lucky_soul_row.attribute)
                                {
                                    case lucky_soul.LuckySoulAttribute.add_coin_value:
                                        RewardService.Instance.GiveItem(ItemType.resource, 2, mMissionEndData.lucky_soul_value[i], null);
                                        break;

                                    case lucky_soul.LuckySoulAttribute.add_gem_value:
                                        RewardService.Instance.GiveItem(ItemType.resource, 1, mMissionEndData.lucky_soul_value[i], null);
                                        break;

                                    case lucky_soul.LuckySoulAttribute.increase_exp_rate:
                                        mMissionEndData.lucky_soul_exp += mMissionEndData.lucky_soul_value[i];
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }

                    }
                }

                // Gathers the places whose in-progress state must be rechecked: the completed
                // mission's place, plus the triggered missions' places added by
                // TriggerNewMissions.
                List<int> placeList = new List<int>();
                if (response.missionCompleted != null)
                {
                    UpdateMission(response.missionCompleted);
                    int place_id = response.missionCompleted.MissionRow.place_id;
                    if (!placeList.Contains(place_id))
                    {
                        placeList.Add(place_id);
                    }

                    // UpdateMission may already have removed the new mark through FinishMission. A
                    // second removal finds nothing, and the area map is left unchanged.
                    if (response.missionCompleted.MissionRow.mission_type == MissionType.EVENT)
                    {
                        RemoveNewEventMission(response.missionCompleted);
                    }
                }
                TriggerNewMissions(response.missionsTriggered, placeList);

                foreach (int place_id in placeList)
                {
                    CheckIsInProgressMissionInPlace(place_id);
                }

                // Unlocked areas are removed from the lock list here, but no lock-area
                // notification is sent from this method.
                if (response.unLockAreas != null)
                {
                    foreach (var area_id in response.unLockAreas)
                    {
                        if (mLockAreaList.Contains(area_id))
                        {
                            mLockAreaList.Remove(area_id);
                        }
                    }
                }

                if( response.tableinfo != null )
                {
                    TransactionService.Instance.AddPlayerStore( response.tableinfo );
                }
                // The level and exp before the update are captured before adding, so
                // MissionEndData holds both the before values and the gain. Lucky-soul exp is
                // added only when base exp is positive.
                if (mMissionEndData.exp > 0)
                {
                    mMissionEndData.before_player_level = PlayerDataService.Instance.SelfPlayerData.PlayerLevel;
                    mMissionEndData.before_player_exp = PlayerDataService.Instance.SelfPlayerData.PlayerExp;
                    PlayerDataService.Instance.SelfPlayerData.AddPlayeExp(mMissionEndData.exp + mMissionEndData.lucky_soul_exp);
                }
                // Records before-values for six team slots. BattlePetDatas is read at indexes 1 to
                // 6, which map to array slots 0 to 5. Empty slots record 0 and get no exp.
                if (response.pet_exp > 0)
                {
                    mMissionEndData.before_pet_level = new int[6];
                    mMissionEndData.before_pet_exp = new int[6];
                    var teamInfo = BattleContentService.Instance.BattlePetDatas;
                    for (int i = 0; i < 6;++i)
                    {
                        var petData = teamInfo[i+1];
                        if (petData == null)
                        {
                            mMissionEndData.before_pet_exp[i] = 0;
                            mMissionEndData.before_pet_level[i] = 0;
                        }
                        else
                        {
                            mMissionEndData.before_pet_exp[i] = petData.Exp;
                            mMissionEndData.before_pet_level[i] = petData.Level;
                            petData.AddExp(response.pet_exp);
                        }
                    }

                }

                if( OnPlayerMissionsComplete != null )
                {
                    OnPlayerMissionsComplete( response.missionCompleted, response.is_show_battle_clearing_ui, isRaids );
                }
            }
            else
            {
                // Outside raids, the error's OK returns to the menu. In raids mode, it clears
                // IsRaids and shows the error without leaving the scene.
                if (!IsRaids)
                {
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
                }
                else
                {
                    IsRaids = false;
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                }
            }
        }
    }
    #endregion

    /// <summary>
	/// 退回主選單
	/// </summary>
	private void OnBackToMenu( object userdata )
    {
        // Used as the OK callback of error boxes, so userdata is ignored. It switches the message
        // layout to the menu one and shows the loading screen at 0 before changing scene.
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName( CustomSceneConfig.Menu );
        LoadingService.Instance.Show( LoadingType.Loading, 0, false );
        LoadingService.Instance.SetLoadingText( 0, "0" );
        SceneService.Instance.ChangeScene( CustomSceneConfig.Menu.ConvertCustomEnum<SceneConfig>() );
    }

    #region EVENT_START_MISSION

    /// <summary>
    /// Makes the row current and then hands its mission row to MissionEventService, which needs the
    /// current mission set first.
    /// </summary>
    public void StartMission(player_mission.row player_mission_row)
    {
        mCurrentPlayerMission = player_mission_row;
        MissionEventService.Instance.StartMissionEvent(mCurrentPlayerMission.MissionRow);
    }
    #endregion

    #region PlaceData
    /// <summary>
    /// Only a positive selection is looked up. The -1 and -2 sentinels and 0 all give null.
    /// </summary>
    public place.row GetPlaceRow()
    {
        if (mSelectedPlaceId > 0)
        {
            return GetPlaceRow(mSelectedPlaceId);
        }
        return null;
    }

    public place.row GetPlaceRow(int id)
    {
        return (place.row)mPlaceTable.Find(id);
    }
    #endregion

    #region Trace

    /// <summary>
    /// When a teach mission event is prepared, it builds a local reply with the main pet and
    /// probability 100 and feeds it to the same handler without contacting the server. Otherwise it
    /// sends a real request.
    /// </summary>
    public void StartTrace( int current_mission_event_id )
    {
        mIsWaitStartTraceResponse = true;
        if (MissionEventService.Instance.IsHasPrepareMissionEvent(MissionEventType.Teach))
        {
            TeachService.Instance.IsTraceTeach = true;
            StartTraceResponse response = new StartTraceResponse();
            response.trace_pet_id = PlayerPetService.MainPetId;
            response.trace_probability = 100f;
            // The wait flag is already set, so this local reply passes the handler's guard. It
            // still waits for AllMessageRecive in the coroutine.
            OnStartTraceResponse(response);
        }
        else
        {
            var request = new StartTraceRequest();
            request.event_id = current_mission_event_id;
            request.IsWaitForResponse = true;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    /// <summary>
    /// Same guard and named-coroutine restart as the other handlers.
    /// </summary>
    private void OnStartTraceResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitStartTraceResponse)
            return;

        StopCoroutine("StartTraceResponse");
        StartCoroutine("StartTraceResponse", mo);
    }

    private IEnumerator StartTraceResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        mIsWaitStartTraceResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);

        var response = (StartTraceResponse)mo;
        // Only a positive error_code counts as a failure, which closes the loading screen and
        // offers a return to the menu. Zero or negative values take the success path.
        if (response.error_code > 0)
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnBackToMenu);
            LoadingService.Instance.Close();
        }
        else
        {
            // The loading screen is shown full, with the text set to 100, before trace listeners
            // run.
            LoadingService.Instance.Show(LoadingType.Loading, 1f, false);
            LoadingService.Instance.SetLoadingText(0, "100");

            if( OnStartTrace != null )
            {
                OnStartTrace( response.trace_pet_id, response.trace_probability);
            }
        }
    }
    #endregion

    public void RefreshAdventurePreparation()
    {
        if( OnRefreshAdventurePreparation != null )
        {
            OnRefreshAdventurePreparation();
        }
    }

    /// <summary>
    /// A null array does nothing and sends no notifications. Each triggered row goes through
    /// AddMission, so the counts and main line update. Its place is appended to placeList once,
    /// when a list is given. Only the count and main-line listeners are notified, not lock-area or
    /// event listeners.
    /// </summary>
    public void TriggerNewMissions(player_mission.row[] missionTriggeredArray, List<int> placeList = null)
    {
        if (missionTriggeredArray != null)
        {
            foreach (var missionTriggered in missionTriggeredArray)
            {
                AddMission(missionTriggered);
                int place_id = missionTriggered.MissionRow.place_id;
                if (placeList != null && !placeList.Contains(place_id))
                {
                    placeList.Add(place_id);
                }
            }

            if (OnRefreshNewMissionCount != null)
            {
                OnRefreshNewMissionCount();
            }
            if (OnRefreshMainLine != null)
            {
                OnRefreshMainLine();
            }
        }
    }

    /// <summary>
    /// Id 1 and any other non-negative id show the cannot-start text, and negative ids show the
    /// area-locked text. The id is always reset to 0 afterwards, so the next StartAdventure starts
    /// clean.
    /// </summary>
    private void ShowActiveAdsPlaceIdError()
    {
        if (ActiveAdsPlaceId == EliteMissionAreaAndPlaceId)
        {
            GameMessageBox.Instance.Show(TextService.Instance.GetText(TextConfig.MissionCantStart));
        }
        else if (ActiveAdsPlaceId < 0)
        {
            GameMessageBox.Instance.Show(TextService.Instance.GetText(TextConfig.AreaNotUnlockt));
        }
        else
        {
            GameMessageBox.Instance.Show(TextService.Instance.GetText(TextConfig.MissionCantStart));
        }
        ActiveAdsPlaceId = 0;
    }

    #region 未完成任務相關
    /// <summary>
    /// Finds the area through the place table and removes the row id from that area's new list.
    /// Returns quietly when the row, its mission row or the place row is missing.
    /// </summary>
    private void RemoveNewEventMission(player_mission.row playerMissionRow)
    {
        if (playerMissionRow == null || playerMissionRow.MissionRow == null)
        {
            return;
        }

        var placeRow = (place.row)mPlaceTable.Find(playerMissionRow.MissionRow.place_id);
        if (placeRow == null)
        {
            return;
        }

        List<int> newEventMissionList;
        if (mNewEventMissionMap.TryGetValue(placeRow.area_id, out newEventMissionList))
        {
            // The emptiness check runs only after a successful removal. The area key is dropped
            // once its list is empty, so HasNewEventMission turns false.
            if (newEventMissionList.Remove(playerMissionRow.id) && newEventMissionList.Count == 0)
            {
                mNewEventMissionMap.Remove(placeRow.area_id);
            }
        }
    }

    /// <summary>
    /// True while the area has at least one new event row id recorded.
    /// </summary>
    public bool HasNewEventMission(int area_id)
    {
        return mNewEventMissionMap.ContainsKey(area_id);
    }

    /// <summary>
    /// Returns the number of new event rows for the area, or 0 when the area has none.
    /// </summary>
    public int NewEventMissionCount(int area_id)
    {
        if (HasNewEventMission(area_id))
        {
            return mNewEventMissionMap[area_id].Count;
        }
        return 0;
    }
    #endregion


    /// <summary>
    /// Reads only the area-to-places map, not the stored missions, so it can be true while none of
    /// the listed places still hold an EVENT row.
    /// </summary>
    public bool HasEventMission(int area_id)
    {
        return mEventMissionDictionary.ContainsKey( area_id );
    }

    /// <summary>
    /// Collects the EVENT rows from every place listed for the area, keeping the first row for each
    /// mission id. For example, area 3 with places {31, 32}, where 31 holds 501 (EVENT) and 502
    /// (FREE), gives {501}. An unknown area returns null, and a known area may return an empty
    /// dictionary.
    /// </summary>
    public Dictionary<int, player_mission.row> GetEventMissions(int area_id)
    {
        List<int> ids;
        if( mEventMissionDictionary.TryGetValue( area_id, out ids ) )
        {
            var playerMissions = new Dictionary<int, player_mission.row>();
            for (int i = 0; i < ids.Count; i++)
            {
                Dictionary<int, player_mission.row> dict;
                if (MissionDictionary.TryGetValue(ids[i], out dict))
                {
                    foreach (var pair in dict)
                    {
                        if( !playerMissions.ContainsKey( pair.Key ) && pair.Value.MissionRow.mission_type == MissionType.EVENT )
                        {
                            playerMissions.Add( pair.Key, pair.Value );
                        }
                    }
                }
            }
            return playerMissions;
        }
        return null;
    }
}
