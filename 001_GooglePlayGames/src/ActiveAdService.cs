/*
 * Keeps a local table of active ad rows and works out which rows are showing now. An update
 * request to the server fills the table, and the reply handler registered in OnInit replaces its
 * contents. OnUpdate runs three countdown timers. The update timer sends the next request. The
 * refresh timer rebuilds the showing list when the next ad starts or ends. The newest-ads timer
 * sets a force-update flag. Each rebuild sorts the showing list by priority and then id, and
 * notifies subscribers through events. ShowActiveAds and ShowActiveAdsTodayFirstTimeLogin first
 * request fresh data when the flag is set, then continue from the reply callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

public class ActiveAdService : InstanceService<ActiveAdService>
{
    public delegate void OnAdsDataResponseFunPtr();

    public delegate void OnActiveAdsShowingListRefreshFptr();

    public delegate void OnActiveAdsActionLinkFptr(AdRegionalType type, string value);

    public delegate void OnNewestAdsActiveFptr(bool isActive);

    /// <summary>
    /// Extra delay in seconds. It is added to the server countdown, and it is also the retry
    /// interval after a failed reply.
    /// </summary>
    private const float mUpdateDelayTime = 30f;
    /// <summary>
    /// One-shot callback for the next server reply; it is cleared after it runs.
    /// </summary>
    private ActiveAdService.OnAdsDataResponseFunPtr OnAdsDataResponseCallback;

    private long mTodayUpdateTime;
    public long TodayUpdateTime { get { return mTodayUpdateTime;} set {mTodayUpdateTime = value; }}

    public event OnActiveAdsShowingListRefreshFptr OnActiveAdsShowingListRefresh;

    public event OnActiveAdsActionLinkFptr OnActiveAdsActionLink;

    public event OnNewestAdsActiveFptr OnNewestAdsActive;

    private CountDownTimer mNewsActiveAdsTimer;

    private TableService.Table mActiveAdsTable = null;

    private CyterixSTL.List<active_ads.row> mShowingList;
    private CyterixSTL.List<active_ads.row> mRemoveList;

    private CountDownTimer mUpdateTimer;
    private CountDownTimer mRefeashTimer;

    private long mLastRefreshTime;

    public long LastRefreshTime
    {
        get { return mLastRefreshTime; }
    }

    /// <summary>
    /// Set when the newest-ads countdown ends. It means local data is stale until the next server
    /// reply.
    /// </summary>
    private bool mNeedForceUpdate = false;

    public bool CanEnableActiveAds
    {
        get
        {
            // While a forced update is pending, an empty list can still gain rows from the coming
            // reply, so the feature stays enabled.
            if (mNeedForceUpdate)
                return true;

            return mShowingList.Count > 0;
        }
    }

    protected override void OnConstructor()
    {
    }

    protected override void OnInit()
    {
        mActiveAdsTable = InstanceService<TableService>.Instance.GetTable(typeof (active_ads));
        mShowingList = new CyterixSTL.List<active_ads.row>();
        mRemoveList = new CyterixSTL.List<active_ads.row>();
        mUpdateTimer = new CountDownTimer();
        mRefeashTimer = new CountDownTimer();
        mNewsActiveAdsTimer = new CountDownTimer();

        // The reply handler exists only if the messaging service exists. Without it the table is
        // never filled and no refresh is ever scheduled.
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACTIVE_ADS_UPDATE),
                OnActiveAdsUpdateResponse);
        }
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACTIVE_ADS_UPDATE),
                OnActiveAdsUpdateResponse);
        }
    }

    protected override void OnUpdate(float dt)
    {
        // Every timer is skipped until OnInit has fetched the table.
        if (mActiveAdsTable == null)
            return;

        // The callback that ends this countdown is passed in SetupNewestAdsActiveCountDown; this
        // line only advances it.
        if (!mNewsActiveAdsTimer.IsTimeUp())
            mNewsActiveAdsTimer.Update(dt);

        if (!mRefeashTimer.IsTimeUp())
        {
            mRefeashTimer.Update(dt);
            // Fires once, on the frame the timer runs out. RefreshShowingList restarts it for the
            // next boundary.
            if (mRefeashTimer.IsTimeUp())
            {
                RefreshShowingList();
            }
        }

        if (!mUpdateTimer.IsTimeUp())
        {
            mUpdateTimer.Update(dt);
            // The automatic request passes no callback, so it also clears any callback still
            // waiting for a reply.
            if (mUpdateTimer.IsTimeUp())
                UpdateActiveAds();
        }
    }

    private void OnActiveAdsUpdateResponse(CyterixMessageObject mo)
    {
        ActiveAdsUpdateResponse response = (ActiveAdsUpdateResponse)mo;

        // On a server error the table is left as it was, and another request is scheduled
        // mUpdateDelayTime (30 s) from now.
        if (response.error_code > 0)
        {
            mUpdateTimer.mTime = mUpdateDelayTime;
            mUpdateTimer.Restart();
        }
        else
        {
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);

            // A good reply replaces all rows, so ads the server left out disappear even before
            // their end time.
            mActiveAdsTable.RemoveAll();
            if (response.active_ads_rows != null &&
                response.active_ads_rows.Length > 0)
            {
                foreach (var item in response.active_ads_rows)
                {
                    mActiveAdsTable.Add(item);
                }
            }

            SetUpdateTimer(response.update_countdown);
            RefreshShowingList();
        }

        // The callback runs after both success and failure, then is cleared so it runs at most
        // once per request.
        if (OnAdsDataResponseCallback != null)
        {
            OnAdsDataResponseCallback();
            OnAdsDataResponseCallback = null;
        }

        mNeedForceUpdate = false;
    }

    /// <summary>
    /// Rebuilds the showing list from the table. Rows whose end time has passed are removed. Rows
    /// whose start time has passed are shown. The refresh timer is set to the nearest future start
    /// or end.
    /// </summary>
    private void RefreshShowingList()
    {
        // The current time in seconds: GetUtcNowTime divided by 1000, plus ServerTimeZoneOffset
        // hours at 3600 s each. For example, an offset of 8 adds 28800.
        mLastRefreshTime = CyterixUtils.GetUtcNowTime() / 1000 +
                           CyterixUtils.ServerTimeZoneOffset * 3600;
        // When the table is empty, only mLastRefreshTime changes. The list, the refresh timer and
        // the events are left untouched.
        if (mActiveAdsTable.Count > 0)
        {
            mShowingList.Clear();
            mRemoveList.Clear();
            mRefeashTimer.Stop();
            // Starts from the update timer's mTimer value and is lowered to the nearest boundary.
            // Example: now = 1000, row A runs 900–1300, row B runs 1100–2000. A is shown and gives
            // 300. B is not shown yet and gives 100. With a larger mTimer, the refresh timer gets
            // 100.
            long refreshTime = (long)mUpdateTimer.mTimer;

            foreach (active_ads.row item in mActiveAdsTable.GetAllTableRow())
            {
                if (item.GetEndTimestamp() <= mLastRefreshTime)
                {
                    mRemoveList.Add(item);
                    continue;
                }
                if (item.GetStartTimestamp() <= mLastRefreshTime)
                {
                    mShowingList.Add(item);
                }

                // Boundaries already past give zero or less and are ignored, so only future starts
                // and ends can shorten the wait.
                var temptime = item.GetEndTimestamp() - mLastRefreshTime;

                if (temptime > 0 && refreshTime > temptime)
                    refreshTime = temptime;

                temptime = item.GetStartTimestamp() - mLastRefreshTime;

                if (temptime > 0 && refreshTime > temptime)
                    refreshTime = temptime;
            }

            mRefeashTimer.mTime = refreshTime;
            mRefeashTimer.Restart();

            // Expired rows are removed after the loop, so the table does not change while its rows
            // are being enumerated.
            if (mRemoveList.Count > 0)
            {
                for (int i = 0; i < mRemoveList.Count; i++)
                {
                    mActiveAdsTable.RemoveRow(mRemoveList[i]);
                }
                mRemoveList.Clear();
            }

            mShowingList.Sort(PriorityComparer.Instance);

            if (OnActiveAdsShowingListRefresh != null)
                OnActiveAdsShowingListRefresh();

            // Subscribers to OnNewestAdsActive hear false only when nothing is showing. A
            // non-empty list raises no such event here.
            if (mShowingList.Count == 0)
            {
                if (OnNewestAdsActive != null)
                    OnNewestAdsActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier pending callback. It clears the force flag at once, so calls made
    /// before the reply skip a second request.
    /// </summary>
    private void UpdateActiveAds(OnAdsDataResponseFunPtr callback = null)
    {
        OnAdsDataResponseCallback = callback;
        ActiveAdsUpdateRequest request = new ActiveAdsUpdateRequest();
        NetworkService.Instance.SendServerMessage(request, true, false);

        mNeedForceUpdate = false;
    }

    private void OnNewestAdsActiveCountdownOver()
    {
        mNeedForceUpdate = true;
        if (OnNewestAdsActive != null)
            OnNewestAdsActive(true);
    }

    /// <summary>
    /// Opens the ads UI when rows are showing. Otherwise it shows a message box with text 70004.
    /// </summary>
    private void OpenActiveAdsUi()
    {
        if (mShowingList.Count > 0)
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", 1, true);
        }
        else
        {
            InstanceService<GameMessageBox>.Instance.Show(
                Singleton<TextService>.Instance.GetText(70004),
                GameMessageBox.Type.ok);
        }
    }

    public void SetupNewestAdsActiveCountDown(long cd)
    {
        mNewsActiveAdsTimer.SetTime(cd, true, OnNewestAdsActiveCountdownOver);
    }

    public void ShowActiveAds()
    {
        if (mNeedForceUpdate)
            UpdateActiveAds(OpenActiveAdsUi);
        else
            OpenActiveAdsUi();
    }

    public void ShowActiveAdsTodayFirstTimeLogin()
    {
        if (MenuMainUIComp.Instance.CurrentPage != MenuMainUIComp.PageType.WorldMapUIVisible ||
			InstanceService<StageService>.Instance.IsStartTeachMission() || 
			InstanceService<DailyRewardService>.Instance.CanGetDailyReward())
            return ;
		
        if(mNeedForceUpdate)
        {
            // Passes itself as the callback. After the reply clears the force flag, the method
            // runs again and takes the normal path.
            OnAdsDataResponseFunPtr recallback = ShowActiveAdsTodayFirstTimeLogin;
            UpdateActiveAds(recallback);
            return ;
        }
		
		// A per-server, per-account option key. It stores which TodayUpdateTime value has already
		// shown the ads, so the UI opens at most once per value.
		string option_key = 
			InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + 
			InstanceService<PlayerDataService>.Instance.AccountId +
            "_ActiveAdsUpdateTime";
        
        string todayUpdateTime = Singleton<OptionService>.Instance.GetOption(option_key, "0");

        // The stored value defaults to "0". The ads open only when it differs from the current
        // TodayUpdateTime.
        if (todayUpdateTime != InstanceService<ActiveAdService>.Instance.TodayUpdateTime.ToString())
        {
            // Uses the current list without refreshing it. The option is saved only when the UI
            // really opened, so an empty list lets a later login try again.
            if (InstanceService<ActiveAdService>.Instance.RefreshAndGetShowingList().Count > 0)
            {                
                InstanceService<GuiService>.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", 1, true);	
                Singleton<OptionService>.Instance.SetOption<string>(option_key, InstanceService<ActiveAdService>.Instance.TodayUpdateTime.ToString());            
            }
        }
    }

    public void SetUpdateTimer(float cd)
    {
        // Waits the server's countdown plus the 30 s delay. For example, cd = 600 gives a 630 s
        // wait.
        mUpdateTimer.mTime = cd + mUpdateDelayTime;
        mUpdateTimer.Restart();
    }

    /// <summary>
    /// Returns the live list instance, not a copy. Changes made by a caller change the service's
    /// list.
    /// </summary>
    public CyterixSTL.List<active_ads.row> RefreshAndGetShowingList(bool refresh = false)
    {
        if (refresh)
            RefreshShowingList();

        return mShowingList;
    }

    public void ActiveAdsActionLink(AdRegionalType type, string value)
    {
        if (OnActiveAdsActionLink != null)
            OnActiveAdsActionLink(type, value);
    }

    /// <summary>
    /// Orders rows by ascending priority, and by ascending id when priorities tie. If either row is
    /// null the rows count as equal.
    /// </summary>
    private class PriorityComparer : IComparer<active_ads.row>
    {
        public static readonly PriorityComparer Instance = new PriorityComparer();

        public int Compare(active_ads.row row_x, active_ads.row row_y)
        {
            if (row_x != null && row_y != null)
            {
                int result = row_x.priority.CompareTo(row_y.priority);
                if (result == 0)
                    result = row_x.id.CompareTo(row_y.id);
                return result;
            }
            return 0;
        }
    }
}
