/*
 * Keeps the local player's profile and resource counters in step with the server and runs the
 * startup load. StartLoadData sends one load request and then waits until mLoadCount reaches
 * three. Two of those counts come from LoadPlayerData, one for the table-only response and one for
 * the player-info response. The third comes from the asset bundle download callbacks.
 * LoadDataComplete then binds the player's table rows and builds the timed resources. Resource
 * counters are read and written on the PlayerMisc row through GetSelfResource, SetSelfResource and
 * AddSelfResource, while handlers registered in OnInit apply server updates to tables, experience,
 * level and profile, and OnUpdate ticks timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using Cyterix;

/// <summary>
/// Runs as an InstanceService singleton, and its own code also reaches itself through
/// InstanceService&lt;PlayerDataService&gt;.Instance in several places, so that instance and this
/// are expected to be the same object.
/// </summary>
public class PlayerDataService : InstanceService<PlayerDataService>
{
    public delegate void OnChangeExpLevelFptr(int lastPlayerLevel);
    public delegate void OnChangeMainPetNickNameFptr();
    public delegate void OnDailyUpdateCountDownEndFunPtr();
    public delegate void OnLoadDataCompleteFunPtr();
    public delegate void OnPlayerResourceUpdateFptr();
    public delegate void OnRefreshNormalityInfoAPFptr();
    public delegate void OnUpdateNormalityGemFptr();
    public delegate void OnUpdateNormalityCoinFptr();
    public delegate void OnUpdateResourceFunPtr(ResourceType resourceType);
    public delegate void OnCreasePlayerFunPrt();

    /// <summary>
    /// Seconds added to the server-reported countdown before the daily timer fires, so
    /// OnDailyUpdateCountDownEnd is raised 30 seconds after the moment the server gave.
    /// </summary>
    private const float mUpdateDelayTime = 30f;
    private PlayerData mSelfPlayerData = new PlayerData();
    private PlayerData mEnemyPlayerData = new PlayerData();
    public static int PLAYERCARDLIMITATION = 99;
    /// <summary>
    /// Timed resources built by LoadDataComplete for skill point, action point and arena ticket.
    /// The list is null before then, so OnUpdate skips it, but GetPlayerResource and SetResource
    /// need it already built.
    /// </summary>
    private List<PlayerResource> mPlayerResources;
    /// <summary>
    /// Fixed account id under which SetNpcPlayerData and SetNpcPlayerPet keep the NPC's rows in the
    /// shared tables, apart from real accounts.
    /// </summary>
    const int mNpcAccountId = -999;


    public OnPlayerResourceUpdateFptr OnPlayerResourceUpdate;
    public OnChangeExpLevelFptr OnChangeExpLevel;
    public OnChangeMainPetNickNameFptr OnChangeMainPetNickName;
    public OnRefreshNormalityInfoAPFptr OnRefreshNormalityInfoAP;
    public OnUpdateNormalityGemFptr OnUpdateNormalityGem;
    public OnUpdateNormalityCoinFptr OnUpdateNormalityCoin;
    public OnUpdateResourceFunPtr OnUpdateSkillPoint;
    public OnPlayerResourceUpdateFptr OnUpdateArenaTicket;
    TableService.Table mPlayerDataTable;
    TableService.Table mPlayerContentTable;
    TableService.Table mPlayerMiscTable;
    TableService.Table mResourceTable;
    TableService.Table mLevelTable;
    public int _TmpLevel;

    CountDownTimer mDailyUpdateTimer;

    /// <summary>
    /// Completion counter polled by StartLoadData, which keeps waiting until it reaches 3.
    /// </summary>
    int mLoadCount;
    /// <summary>
    /// Set by CreatePlayer. OnCreatePlayerResponse ignores create responses while it is false, and
    /// CreatePlayerResponse clears it once it handles one.
    /// </summary>
    bool mWaitCreatePlayerData;

    /// <summary>
    /// Each of these flags admits one response of its kind. LoadPlayerData clears the flag on the
    /// first match and drops any later response of that kind without counting it.
    /// </summary>
    bool mWaitLoadPlayerDataPlayerInfo;
    bool mWaitLoadPlayerDataDownloadAssets;
    bool mWaitLoadPlayerDataOnlyTable;
    bool mIsLoadCompleted;
    public bool IsLoadCompleted
    {
        get
        {
            return mIsLoadCompleted;
        }
    }

    bool mStartLoadAssetBundles;
    bool mIsNewPlayer;
    /// <summary>
    /// -1 means the limit has not been read yet. The property below fills it from the resource
    /// table on first access and keeps that value afterwards.
    /// </summary>
    int mFreeNormalGashaponMaxCount = -1;
    int mIsFreeAdvanceGashaponMaxCount = -1;
    public OnLoadDataCompleteFunPtr OnLoadDataComplete;
    public OnCreasePlayerFunPrt OnCreatePlayer;

    public OnDailyUpdateCountDownEndFunPtr OnDailyUpdateCountDownEnd;
    public PlayerData SelfPlayerData
    {
        set { mSelfPlayerData = value; }
        get
        {
            return mSelfPlayerData;
        }
    }

    public PlayerData EnemyPlayerData
    {
        set { mEnemyPlayerData = value; }
        get
        {
            return mEnemyPlayerData;
        }
    }

    public string SelfName
    {
        get { return mSelfPlayerData.CurrentPlayerData.nickname; }
    }

    public string SelfGameID
    {
        get { return mSelfPlayerData.CurrentPlayerData.game_id; }
    }

    public int AccountId
    {
        get
        {
            // In viewer mode every lookup keyed by AccountId uses account 1 instead of the
            // SmartFox account.
            if (!InstanceService<GameSettingComp>.IsNull() && InstanceService<GameSettingComp>.Instance._IsViewerMode)
            {
                return 1;
            }
            return InstanceService<SmartFoxService>.Instance.AccountId;
        }
    }

    public bool StartLoadAssetBundles
    {
        get { return mStartLoadAssetBundles; }
    }

    public bool IsNewPlayer
    {
        get
        {
            return mIsNewPlayer;
        }
    }

    public bool IsFreeNormalGashaponEnable
    {
        get
        {
            // Read only on first access. A missing resource row caches 0, which keeps the free
            // draw disabled until this service is rebuilt.
            if (mFreeNormalGashaponMaxCount == -1)
            {
                var row = InstanceService<ResourceService>.Instance.GetResource((int)ResourceType.normal_free_gashapon);
                mFreeNormalGashaponMaxCount = row != null ? row.max_count : 0;
            }

            return mFreeNormalGashaponMaxCount > 0;
        }
    }

    public bool IsFreeAdvanceGashaponEnable
    {
        get
        {
            // Same lazy read as the normal gashapon limit, using the advance_free_gashapon
            // resource row.
            if (mIsFreeAdvanceGashaponMaxCount == -1)
            {
                var row = InstanceService<ResourceService>.Instance.GetResource((int)ResourceType.advance_free_gashapon);
                mIsFreeAdvanceGashaponMaxCount = row != null ? row.max_count : 0;
            }
            return mIsFreeAdvanceGashaponMaxCount > 0;
        }
    }

    public int ArenaTicketRecoverByTimeMaxValue
    {
        get { return Singleton<MiscellaneousService>.Instance.GetValue<int>( MiscellaneousConfig.Max_Arena_Ticket_Restore_Value_By_Time ); }
    }

    /// <summary>
    /// Static, so the teach-mission pass in OnUpdate runs once per process even if the service is
    /// created again.
    /// </summary>
    static bool mIsAddTeachMission = true;

    protected override void OnConstructor()
    {
        // Table handles are fetched once here and reused by every lookup in this class.
        this.mResourceTable = InstanceService<TableService>.Instance.GetTable(typeof(resource));
        this.mPlayerDataTable = InstanceService<TableService>.Instance.GetTable(typeof(player_data));
        this.mPlayerContentTable = InstanceService<TableService>.Instance.GetTable(typeof(player_content));
        this.mPlayerMiscTable = InstanceService<TableService>.Instance.GetTable(typeof(player_misc));
        this.mLevelTable = InstanceService<TableService>.Instance.GetTable(typeof(level));
    }

    protected override void OnInit()
    {
        // Handlers are registered only when a SmartFox service exists. OnCompDestroy removes the
        // same six under the same check.
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.LoadPlayerData), OnLoadPlayerData);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.CreatePlayerData), OnCreatePlayerResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_UPDATE_RESOURCE), OnUpdateResource);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_SYNC_PLAYER_RESOURCE), OnSyncPlayerTable);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_ADD_EXP), OnAddExpResponse);
            InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_CHANGE_PLAYER_INFO), OnChangePlayerInfoResponse);
        }
        // Created here, before any load, so OnUpdate can query it every frame. Its time is first
        // set when the player-info response arrives.
        this.mDailyUpdateTimer = new CountDownTimer();
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<SmartFoxService>.IsNull())
        {
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.LoadPlayerData), OnLoadPlayerData);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.CreatePlayerData), OnCreatePlayerResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_UPDATE_RESOURCE), OnUpdateResource);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_SYNC_PLAYER_RESOURCE), OnSyncPlayerTable);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_ADD_EXP), OnAddExpResponse);
            InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_CHANGE_PLAYER_INFO), OnChangePlayerInfoResponse);
        }
    }

    public IEnumerator StartLoadData()
    {
        // In viewer mode nothing is requested, and mIsLoadCompleted and OnLoadDataComplete are
        // left untouched.
        if (InstanceService<GameSettingComp>.IsNull() || !InstanceService<GameSettingComp>.Instance._IsViewerMode)
        {
            this.mIsLoadCompleted = false;
            this.mLoadCount = 0;
            this.mWaitLoadPlayerDataPlayerInfo = true;
            // Both flags are armed before the request goes out, so LoadPlayerData accepts one
            // table-only response and one player-info response.
            this.mWaitLoadPlayerDataOnlyTable = true;
            LoadPlayerDataRequest request = new LoadPlayerDataRequest();
            request.IsWaitForResponse = true;
            NetworkService.Instance.SendServerLoadPlayerDataMessage(request, false);

            // Yields once per frame until two load responses and the bundle download callback have
            // all counted.
            while (this.mLoadCount < 3)
            {
                yield return false;
            }
            mIsLoadCompleted = true;
            this.mLoadCount = 0;
            this.LoadDataComplete();
        }
        yield break;
    }

    void OnLoadPlayerData(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        LoadPlayerDataResponse response = (LoadPlayerDataResponse)mo;
        LoadPlayerData(response);
    }

    void LoadPlayerData(LoadPlayerDataResponse resp)
    {
        // Only this one error code takes the early path. Any other error value falls through to
        // the normal handling below.
        if (resp.error > 0 && resp.error == 60005)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(resp.error),
                GameMessageBox.Type.none, GameMessageBox.SkinType.warning);

            mLoadCount++;  //加上1次才会离开while回圈，否则会卡死
        }
        else
        {
            // A response is processed only if its kind is still awaited. Duplicates return here,
            // before the tables are touched and before mLoadCount changes.
            if (resp.is_only_table && this.mWaitLoadPlayerDataOnlyTable)
            {
                this.mWaitLoadPlayerDataOnlyTable = false;
            }
            else if (!resp.is_only_table && this.mWaitLoadPlayerDataPlayerInfo)
            {
                this.mWaitLoadPlayerDataPlayerInfo = false;
            }
            else
            {//若不是在等待这次讯息就会离开
                return;
            }

            // Server rows overwrite the matching rows in each named client table. LoadDataComplete
            // later reads the player's rows from these tables.
            if (resp.table_info != null)
            {
                foreach (var tableInfo in resp.table_info)
                {
                    var table = tableInfo.GetTable();
                    foreach (var row in tableInfo.GetTableRows())
                    {
                        table.RefreshRow(row);
                    }
                }
            }

            if (!resp.is_only_table)
            {
                // An empty nickname on the account's player_data row marks an account that has not
                // yet been through CreatePlayer, and IsNewPlayer reports it.
                var data = this.mPlayerDataTable.Find(AccountId) as player_data.row;
                if (String.IsNullOrEmpty(data.nickname))
                {
                    mIsNewPlayer = true;
                    Singleton<DebugService>.Instance.LogToServer(string.Format("CreatePlayerSteps:{0}", CreatePlayerSteps.load_player_data_complete));
                }


                mSelfPlayerData.CanGetDailyReward = resp.can_get_daily_reward;
                InstanceService<ActiveAdService>.Instance.SetUpdateTimer(resp.update_active_ads_countdown);
                InstanceService<ActiveAdService>.Instance.TodayUpdateTime = resp.today_active_ads_update_time;
                InstanceService<ActiveAdService>.Instance.SetupNewestAdsActiveCountDown(0);
                // For example, a countdown of 3600 sets the timer to 3630 seconds, and OnUpdate
                // fires the daily event when it runs out.
                mDailyUpdateTimer.SetTime(resp.update_active_ads_countdown + mUpdateDelayTime);
                mDailyUpdateTimer.Restart();
                InstanceService<StageService>.Instance.SetMissionComplete(resp.mission_id);
                // Starts the stage bundle downloads, whose callback provides the third count
                // StartLoadData is waiting for.
                DownLoadAssetBundles(resp.main_mission_id);
                InstanceService<PlayerLetterService>.Instance.TotalLetterCount = resp.total_letter_count;
                InstanceService<PlayerGashaponService>.Instance.NextResetNormalFreeCountdown = resp.next_normal_free_reset_time;
                InstanceService<PlayerGashaponService>.Instance.NormalFreeRestoreTimeCountdown = resp.next_normal_free_restore_time;
                InstanceService<PlayerGashaponService>.Instance.AdvanceFreeRestoreTimeCountdown = resp.next_advance_free_restore_time;
            }
            mLoadCount++;
        }
    }
    
    //玩家资料载入完成
    void LoadDataComplete()
    {
       
        // Rows are looked up by AccountId in tables that LoadPlayerData has just refreshed.
        // PlayerMisc is dereferenced on the next lines without a null check.
        mSelfPlayerData.CurrentPlayerData = this.mPlayerDataTable.Find(AccountId) as player_data.row;
        mSelfPlayerData.PlayerContent = this.mPlayerContentTable.Find(AccountId) as player_content.row;
        mSelfPlayerData.PlayerMisc = this.mPlayerMiscTable.Find(AccountId) as player_misc.row;

        SetSelfResource(ResourceType.normal_free_gashapon, mSelfPlayerData.PlayerMisc.normal_free_gashapon);
        SetSelfResource(ResourceType.advance_free_gashapon, mSelfPlayerData.PlayerMisc._advanced_free_gashapon);


        // Entries are appended to the existing list rather than replacing it. GetPlayerResource
        // returns the first entry of each type.
        if (mPlayerResources == null)
        {
            mPlayerResources = new List<PlayerResource>();
        }
        if (mSelfPlayerData != null && mSelfPlayerData.PlayerMisc != null)
        {
            mPlayerResources.Add(new PlayerResource(ResourceType.skill_point, mSelfPlayerData.PlayerMisc));
            mPlayerResources.Add(new PlayerResource(ResourceType.action_point, mSelfPlayerData.PlayerMisc));
            mPlayerResources.Add(new PlayerResource(ResourceType.arena_ticket, mSelfPlayerData.PlayerMisc));
        }
        mSelfPlayerData.SetIapIds();

        // Listeners run only after the rows and timed resources are in place, so they can read
        // SelfPlayerData and call SetAP.
        if (OnLoadDataComplete != null)
        {
            OnLoadDataComplete();
        }
    }

    void DownLoadAssetBundles(int mainMissionId)
    {
        // The stage count decides how many Stage_N bundles are requested, from Stage_0 through
        // Stage_curStage.
        int curStage = GetStage(mainMissionId);
        int index = 0;
        InstanceService<ResourceGroupService>.Instance.ClearLoadedAssetBundleCount();



        // The base bundle is requested before the stage loop and does not take part in the
        // completion count.
        Singleton<GameResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.base_asset_bundle);

        // The bound is inclusive. With curStage 2, the bundles Stage_0, Stage_1 and Stage_2 are
        // requested, which makes three callbacks.
        for (int i = 0; i <= curStage; i++)
        {
            var tempType = (CustomAssetBundleType)(int)CyterixConvert.ToEnum(typeof(CustomAssetBundleType), string.Format("Stage_{0}", i));
            Singleton<GameResourceGroupService>.Instance.DownLoadAssetBundles(CyterixConvert.ConvertCustomEnum<AssetBundleType>(tempType), () =>
            {
                index++;
                // The callbacks share one captured index. With curStage 2, the third callback
                // raises index to 3, and since 2 < 3 mLoadCount is incremented.
                if (curStage < index)
                    this.mLoadCount++;
            });
        }
        mStartLoadAssetBundles = true;
    }

    int GetStage(int mission_id)
    {
        // When the download-all option is on, the mission id is ignored and stage 6 is used.
        bool isForceDownload = Singleton<OptionService>.Instance.GetOption(OptionService.Option.download_all_asset_bundle_stage, false);
        int curStage = 6;
        if (!isForceDownload)
        {
            // The thresholds are checked in ascending order. For example, mission 10500 is not
            // below 10251 but is below 10711, so it gives stage 1; any id at or above 11711 gives
            // stage 5.
            if (mission_id < 10251)
            {
                curStage = 0;
            }
            else if (mission_id < 10711)
            {
                curStage = 1;
            }
            else if (mission_id < 10911)
            {
                curStage = 2;
            }
            else if (mission_id < 11411)
            {
                curStage = 3;
            }
            else if (mission_id < 11711)
            {
                curStage = 4;
            }
            else
            {
                curStage = 5;
            }
        }
        return curStage;
    }

    public player_data.row GetPlayerData(int account_id)
    {
        // Returns null when the table has no row for that account.
        return mPlayerDataTable.Find(account_id) as player_data.row;
    }

    public bool AddSelfExp(int exp)
    {
        // Changes only the local experience value. There is no level-up check, no event and no
        // server message here.
        SelfPlayerData.PlayerExp += exp;
        return false;
    }

    public bool IsHaveEnoughResource(ResourceType type, int price)
    {
        // Unboxes the counter from GetSelfResource. With 50 gems and a price of 50, the check
        // returns true.
        int count = (int)GetSelfResource(type);
        return count >= price;
    }

    public bool ConsumeSelfResource(ResourceType type, int count)
    {
        // Spending goes through the same path as gaining, so the upper-limit handling in
        // AddSelfResource applies here as well.
        return AddSelfResource(type, -count);
    }

    public bool AddSelfResource(ResourceType type, int count, bool update = false)
    {
        try
        {
            var row = SelfPlayerData.PlayerMisc;

            // Example: 90 coins with a maximum of 100, plus 20, gives 110, which is over the
            // limit. Only the upper limit is checked in this method.
            int value = (int)GetSelfResource(type);
            value += count;

            int max = InstanceService<ResourceService>.Instance.GetResourceMaxCount(type);
            if (value > max)
            {
                var res = InstanceService<ResourceService>.Instance.GetResource((int)type);
                // For gem and gashapon ticket, the whole addition is dropped instead of clamped.
                // The resource's text is appended, comma separated, to the send-letter string.
                if (type == ResourceType.gem ||
                     type == ResourceType.gashapon_ticket)
                {
                    // 寶石，扭蛋券
                    value -= count;

                    if (InstanceService<RewardService>.Instance.ResourceReachMaxAndSendLetterString.Length > 0)
                    {
                        InstanceService<RewardService>.Instance.ResourceReachMaxAndSendLetterString += ",";
                    }
                    InstanceService<RewardService>.Instance.ResourceReachMaxAndSendLetterString += res.Text;
                }
                else
                {
                    // Every other type is clamped to the maximum, so the coin example ends at 100.
                    // Its text is appended to the reach-max string.
                    value = max;

                    if (InstanceService<RewardService>.Instance.ResourceReachMaxString.Length > 0)
                    {
                        InstanceService<RewardService>.Instance.ResourceReachMaxString += ",";
                    }
                    InstanceService<RewardService>.Instance.ResourceReachMaxString += res.Text;

                }
            }

            SetSelfResource(type, value);
            // When update is set, the PlayerMisc row is passed to UpdateTableRow on the content
            // table.
            if (update) mPlayerContentTable.UpdateTableRow(row);
            if (OnPlayerResourceUpdate != null)
            {
                OnPlayerResourceUpdate();
            }

            return true;
        }
        catch (Exception e)
        {
            CyterixDebug.Log(CyterixDebug.Type.LogicSystem, CyterixDebug.Level.ERROR, "PlayerDataService : AddSelfResource => Exception Error = " + e, null, true, false);
            return false;
        }
    }

    public object GetSelfResource(ResourceType type)
    {
        // Returns a boxed value, so callers cast it with (int). A type not listed here yields a
        // boxed 0.
        object result = null;
        switch (type)
        {
            case ResourceType.gem:
                result = SelfPlayerData.PlayerMisc.gem;
                break;
            case ResourceType.action_point:
                result = SelfPlayerData.PlayerMisc.action_point;
                break;
            case ResourceType.coin:
                result = SelfPlayerData.PlayerMisc.coin;
                break;
            case ResourceType.arena_coin:
                result = SelfPlayerData.PlayerMisc.arena_coin;
                break;
            case ResourceType.trial_coin:
                result = SelfPlayerData.PlayerMisc.trial_coin;
                break;
            case ResourceType.friend_point:
                result = SelfPlayerData.PlayerMisc.friend_point;
                break;
            case ResourceType.arena_ticket:
                result = SelfPlayerData.PlayerMisc.arena_ticket;
                break;
            case ResourceType.trial_key:
                result = SelfPlayerData.PlayerMisc.trial_key;
                break;
            case ResourceType.challenging_Boss_ticket:
                result = SelfPlayerData.PlayerMisc.challenging_Boss_tricket;
                break;
            case ResourceType.raids_ticket:
                result = SelfPlayerData.PlayerMisc.raids_ticket;
                break;
            case ResourceType.gashapon_ticket:
                result = SelfPlayerData.PlayerMisc.gashapon_ticket;
                break;
            case ResourceType.normal_free_gashapon:
                result = SelfPlayerData.PlayerMisc.normal_free_gashapon;
                break;
            case ResourceType.advance_free_gashapon:
                result = SelfPlayerData.PlayerMisc._advanced_free_gashapon;
                break;
            case ResourceType.skill_point:
                result = SelfPlayerData.PlayerMisc.skill_point;
                break;
            default:
                result = 0;
                break;
        }
        return result;
    }

    public void SetSelfResource(ResourceType type, int count)
    {
        // Only action point, gem, coin and arena ticket raise a change delegate. The other types
        // are stored silently, and unknown types are ignored.
        switch (type)
        {
            case ResourceType.action_point:
                SelfPlayerData.PlayerMisc.action_point = count;
                if (OnRefreshNormalityInfoAP != null)
                {
                    OnRefreshNormalityInfoAP();
                }
                break;
            case ResourceType.gem:
                SelfPlayerData.PlayerMisc.gem = count;
                if (OnUpdateNormalityGem != null)
                {
                    OnUpdateNormalityGem();
                }
                break;
            case ResourceType.coin:
                SelfPlayerData.PlayerMisc.coin = count;
                if (OnUpdateNormalityCoin != null)
                {
                    OnUpdateNormalityCoin();
                }
                break;
            case ResourceType.arena_coin:
                SelfPlayerData.PlayerMisc.arena_coin = count;
                break;
            case ResourceType.trial_coin:
                SelfPlayerData.PlayerMisc.trial_coin = count;
                break;
            case ResourceType.friend_point:
                SelfPlayerData.PlayerMisc.friend_point = count;
                break;
            case ResourceType.arena_ticket:
                SelfPlayerData.PlayerMisc.arena_ticket = count;
                if (OnUpdateArenaTicket != null)
                {
                    OnUpdateArenaTicket();
                }
                break;
            case ResourceType.trial_key:
                SelfPlayerData.PlayerMisc.trial_key = count;
                break;
            case ResourceType.challenging_Boss_ticket:
                SelfPlayerData.PlayerMisc.challenging_Boss_tricket = count;
                break;
            case ResourceType.raids_ticket:
                SelfPlayerData.PlayerMisc.raids_ticket = count;
                break;
            case ResourceType.gashapon_ticket:
                SelfPlayerData.PlayerMisc.gashapon_ticket = count;
                break;
            case ResourceType.normal_free_gashapon:
                SelfPlayerData.PlayerMisc.normal_free_gashapon = count;
                break;
            case ResourceType.advance_free_gashapon:
                SelfPlayerData.PlayerMisc._advanced_free_gashapon = count;
                break;
            case ResourceType.skill_point:
                SelfPlayerData.PlayerMisc.skill_point = count;
                break;
            default:
                break;
        }
    }

    public ResourceType GetResourceType(int id)
    {
        // The id must exist in the resource table, because the found row is used without a null
        // check.
        var row = mResourceTable.Find(id) as resource.row;
        return row.my_type;
    }

    void OnUpdateResource(CyterixMessageObject mo)
    {
        // Only hides the waiting box; no resource values are read from this message.
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
    }

    public level.row GetLevelData(int playerDataLevel)
    {
        return this.mLevelTable.Find(playerDataLevel) as level.row;
    }

    public bool IsCheat()
    {
        return true;
    }

    public void SaveCurrentData()
    {

        // Marks the current player_data row, by account id, for update and then saves the table.
        mPlayerDataTable.UpdateTableRow(mSelfPlayerData.CurrentPlayerData.account_id);
        mPlayerDataTable.Save();
    }

    public void CreatePlayer(string nickname, int gender)
    {
        //本机创角色	
        mSelfPlayerData.CurrentPlayerData.nickname = nickname;	
        mSelfPlayerData.CurrentPlayerData.player_level = 1;	
        mSelfPlayerData.Gender = gender;
		// Sets AP to the level-1 max AP through SetResource. That path needs the action_point
		// PlayerResource that LoadDataComplete creates.
		SetAP (GetLevelData (mSelfPlayerData.CurrentPlayerData.player_level).max_ap, 0);

        if (!InstanceService<SmartFoxService>.IsNull())
        {
            CreatePlayerDataRequest request = new CreatePlayerDataRequest();
            request.nickname = mSelfPlayerData.CurrentPlayerData.nickname;
            request.gender = gender;
            request.IsWaitForResponse = true;
            // Armed just before sending, so only a create response that follows this request is
            // handled.
            mWaitCreatePlayerData = true;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    void OnCreatePlayerResponse(CyterixMessageObject mo)
    {
        if (!mWaitCreatePlayerData)
            return;
        // Starting by name means only one CreatePlayerResponse coroutine runs; a second response
        // cancels the one still waiting.
        StopCoroutine("CreatePlayerResponse");
        StartCoroutine("CreatePlayerResponse", mo);
    }

    IEnumerator CreatePlayerResponse(CyterixMessageObject mo)
    {
        // Waits each frame until the network layer reports that all messages have arrived, and
        // only then applies the create result.
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mWaitCreatePlayerData = false;
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        CreatePlayerDataResponse response = (CreatePlayerDataResponse)mo;
        // On success the main pet is afterwards set to the first pet in the pet list's sorted
        // keys, so the list must hold at least one pet.
        if (response != null && response.error_message == 0)
        {
            // Re-arms the player-info flag so LoadPlayerData accepts the embedded response. That
            // refreshes the tables and timers, starts the bundle downloads and raises mLoadCount
            // again.
            this.mWaitLoadPlayerDataPlayerInfo = true;
            LoadPlayerData(response.player_data);
            if (OnLoadDataComplete != null)
            {
                OnLoadDataComplete();
            }
            //原先是由服务器根据player_pet table的第一笔发出request。
            //步骤改成由客端的loadcomplete后发出，故取消服务器的设定。
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.MainPetId
                = InstanceService<PlayerPetService>.Instance.PetDataList[
                    InstanceService<PlayerPetService>.Instance.PetDataList.SortedKey[0]].PlayerPetID;

            var loginService = InstanceService<LoginService>.Instance;
            // The create_player option key is the selected server's option id followed by the
            // device identifier, so the flag is kept per server and device.
            Singleton<OptionService>.Instance.SetOption(loginService.SelectedGameSV.GetSVIdForOption() + MobileSdkPlugin.GetDeviceIdentifier(), OptionService.Option.create_player, true);

            if (OnCreatePlayer != null)
            {
                OnCreatePlayer();
            }
        }
    }

    void OnSyncPlayerTable(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        // The sync message arrives as a request object. Its player_data_info is read directly
        // after the cast.
        var request = mo as SyncPlayerTableRequest;

        var PlayerDataInfos = request.player_data_info;

        // When the message carries no table list, nothing is refreshed and no update delegate
        // fires.
        if (PlayerDataInfos != null)
        {
            foreach (var tableInfo in PlayerDataInfos)
            {
                var table = tableInfo.GetTable();
                foreach (var row in tableInfo.GetTableRows())
                {
                    table.RefreshRow(row);
                }
            }

            if (OnPlayerResourceUpdate != null)
                OnPlayerResourceUpdate();
        }
    }

    /// <summary>
    /// Sends the request only. Local counters stay as they are until the server pushes new values.
    /// </summary>
    public void UseResource(ResourceType type, int count)
    {
        //送出更新请求
        UpdateResourceRequest request = new UpdateResourceRequest();
        request.resource_type = type;
        request.count = count;
        NetworkService.Instance.SendServerMessage(request);
        
    }

    /// <summary>
    /// The server's answer arrives in OnAddExpResponse, which applies AP, level and experience.
    /// </summary>
    public void SendAddExpRequest(int exp_add)
    {
        var request = new AddExpRequest();
        request.exp_add = exp_add;
        NetworkService.Instance.SendServerMessage(request);
    }

    /// <summary>
    /// Works out locally the response the server would send and feeds it to OnAddExpResponse. For
    /// example, exp 80 plus 50 with a max of 100 loops once, giving exp 30, level+1 and AP+30.
    /// </summary>
    void OnUpdateExpAndLevel(int exp_add)
    {
        AddExpResponse response = new AddExpResponse();
        int player_exp = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerExp + exp_add;
        int player_level = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel;
        int player_ap = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerAp;

        // PlayerMaxExp is read from the current data on each pass and does not change inside the
        // loop, so every level-up in one call costs the same amount.
        while (player_exp >= InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxExp)
        {
            player_exp -= InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxExp;
            player_ap += 30;
            player_level++;
        }

        // An AP of -1 tells OnAddExpResponse that AP did not change and SetAP should be skipped.
        if (player_ap == InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerAp)
        {
            response.player_ap = -1;
        }
        else
        {
            response.player_ap = player_ap;
        }
        response.left_time = 0;
        response.error_message = -1;
        response.player_exp = player_exp;
        response.player_level = player_level;
        OnAddExpResponse(response);
    }

    void OnAddExpResponse(CyterixMessageObject mo)
    {
        AddExpResponse response = (AddExpResponse)mo;

        if (response != null)
        {
            // Here -1 means success. Any other value is a text id shown in a warning box, and
            // nothing else is applied.
            if (response.error_message != -1)
            {
                InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(response.error_message),
                   GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, (object obj) => { });
            }
            else
            {
                if (response.player_ap != -1)
                {
                    SetAP(response.player_ap, response.left_time);
                }
                UpdatePlayerLevel(response.player_level, response.player_exp);
            }
        }
    }

    public void UpdatePlayerLevel(int level, int exp)
    {
        // The previous level is saved before it is overwritten, so listeners receive it and can
        // compare it with the new level.
        mSelfPlayerData.LastLevel = mSelfPlayerData.PlayerLevel;
        SelfPlayerData.PlayerExp = exp;
        SelfPlayerData.PlayerLevel = level;
        if (OnChangeExpLevel != null)
        {
            OnChangeExpLevel(mSelfPlayerData.LastLevel);
        }
    }

    public bool ChangePlayerInfoRequest(string changeNickName, int petId)
    {
        // A value equal to the current one is turned into "no change": null for the nickname and 0
        // for the pet. changeNickName must not be null, because Equals is called on it.
        if (changeNickName.Equals(SelfName))
        {
            changeNickName = null;
        }

        if (petId == SelfPlayerData.MainPetId)
        {
            petId = 0;
        }

        // Returns true only when a request was actually sent, that is, when at least one field
        // differs from the current data.
        if (!string.IsNullOrEmpty(changeNickName) || petId != 0)
        {
            var request = new ChangePlayerInfoRequest();
            request.change_nickname = changeNickName;
            request.main_pet_id = petId;
            NetworkService.Instance.SendServerMessage(request);
            return true;
        }
        return false;
    }

    public void OnChangePlayerInfoResponse(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        var response = (ChangePlayerInfoResponse)mo;

        if (response != null)
        {
            // The string "0" means success. Only the non-empty nickname and the non-zero pet id in
            // the response are applied.
            if (response.error_message.Equals("0"))
            {
                if (!string.IsNullOrEmpty(response.new_nickname))
                {
                    SelfPlayerData.CurrentPlayerData.nickname = response.new_nickname;
                }

                if (response.player_pet_id != 0)
                {
                    SelfPlayerData.MainPetId = response.player_pet_id;
                }
            }
            else
            {
                // An error is a comma-separated list of ints. The first is a message code, and a
                // second value, when present, is a pet id that is removed from PlayerPetService.
                var errorData = CyterixConvert.ToIntArray(response.error_message, ',');

                if(errorData.Length > 1)
                {
                    InstanceService<PlayerPetService>.Instance.RemovePet(errorData[1]);
                }

                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(errorData[0]),
               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, (object obj) => { });
            }

            // Raised on both success and error, so listeners can refresh their display either way.
            if (OnChangeMainPetNickName != null)
            {
                OnChangeMainPetNickName();
            }
        }
    }

    /// <summary>
    /// Reading this property creates the NPC's player_data and player_pet rows if they are missing,
    /// so callers can look them up afterwards.
    /// </summary>
    public int NpcAccountId
    {
        get 
        { 
            SetNpcPlayerData();
            SetNpcPlayerPet();
            return mNpcAccountId; 
        }
    }

    void SetNpcPlayerData()
    {
        if (this.mPlayerDataTable != null)
        {
            var row = this.mPlayerDataTable.Find(mNpcAccountId) as player_data.row;
            if (row == null)
            {
                row = new player_data.row();
                row.account_id = mNpcAccountId;
                row.nickname = "NPC";
                // The NPC takes the player's level at the moment its row is first created. Later
                // reads do not update it.
                row.player_level = SelfPlayerData.PlayerLevel;
                mPlayerDataTable.Add(row);
            }
        }
    }

    public void SetNpcPlayerPet()
    {
        var table = InstanceService<TableService>.Instance.GetTable(typeof(player_pet));
        if (table != null)
        {
            var row = table.Find(mNpcAccountId) as player_pet.row;
            if (row == null)
            {
                // Copies the stats of a random pet from the player's pet list, so that list must
                // not be empty the first time the NPC pet is created.
                var r = ((PetData)CyterixUtils.Random(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PetList)).PlayerPetRow;
                row = new player_pet.row();
                row.account_id = mNpcAccountId;
                row.atk_bonus = r.atk_bonus;
                row.def_bonus = r.def_bonus;
                row.exp = r.exp;
                row.hp_bonus = r.hp_bonus;
                row.is_view = r.is_view;
                row.level = r.level;
                row.matk_bonus = r.matk_bonus;
                row.pet_id = r.pet_id;
                row.pet_name = r.pet_name;
                row.skill_group_id = r.skill_group_id;
                row.spd_bonus = r.spd_bonus;
                table.Add(row);
            }
        }
    }

    public int GetOpenFunctionLevel(ActiveFuctionType activeFunctionType)
    {
        Cyterix.TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(active_function));
        // The function type must have a row in active_function, because player_level is read
        // without a null check.
        active_function.row row = table.Find((int)activeFunctionType) as active_function.row;

        return row.player_level;
    }

    public bool CanOpenFunction(ActiveFuctionType activeFunctionType)
    {
        Cyterix.TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(active_function));
        active_function.row row = table.Find((int)activeFunctionType) as active_function.row;

        return CanOpenFunction(row);
    }

    public bool CanOpenFunction(active_function.row activeRow)
    {
        if (activeRow == null)
        {
            return false;
        }

        // The level gate is checked first. A player below the row's level is refused no matter
        // what missions are done.
        if (mSelfPlayerData.PlayerLevel < activeRow.player_level)
        {
            return false;
        }

        // An empty, null or whitespace-only mission list means the level requirement alone opens
        // the function.
        if (string.IsNullOrEmpty(activeRow.mission_id))
        {
            return true;
        }

        if(activeRow.mission_id.Trim().Length == 0)
        {
            return true;
        }

        // Every listed mission must be complete; the first incomplete one returns false.
        int[] missions = activeRow.getMissionIds();
        for (int i = 0; i < missions.Length; i++)
        {
            if (!InstanceService<StageService>.Instance.IsMissionComplete(missions[i]))
            {
                return false;
            }
        }

        return true;
    }

    public int GetMonthlyCardLastDays()
    {
        // A monthly_end_time of zero or less is reported as -1.
        if (mSelfPlayerData.PlayerMisc.monthly_end_time <= 0)
        {
            return -1;
        }

        var todayDate = CyterixUtils.GetUtcNow();

        // Seconds elapsed since UTC midnight, for example 01:00:05 gives 3605.
        int times = todayDate.Hour * 3600 + todayDate.Minute * 60 + todayDate.Second;
        // The current UTC clock value divided by 1000, minus the time of day, gives the start of
        // today in the same seconds scale as monthly_end_time.
        times = (int)(CyterixUtils.GetUtcNowTime() / 1000) - times;

        // Seconds from the start of today to the card's end time.
        int day = mSelfPlayerData.PlayerMisc.monthly_end_time - times;
        float remainDay = day / (60f * 60f * 24f);
        // Rounds a positive partial day up. For example, 129600 seconds is 1.5 days, which becomes
        // 2.5 and is truncated to 2.
        if (day > 0 && remainDay % 1 != 0)
        {
            remainDay++;
        }

        return (int)remainDay;
    }

    protected override void OnUpdate(float dt)
    {
        if (mPlayerResources != null)
        {
        for (int i = 0; i < mPlayerResources.Count; i++)
            {
                // Timed resources advance by SingletonService's real delta time rather than the dt
                // passed in.
                mPlayerResources[i].Update(InstanceService<SingletonService>.Instance.RealDeltaTime);
            }
        }

        // The pass waits until table loading reports complete. It then adds every player mission
        // whose place is the teach mission place to StageService, once per process.
        if (mIsAddTeachMission && InstanceService<TableService>.Instance.GetLoadProgressForTables() >= 1f)
        {
            mIsAddTeachMission = false;
            var table = InstanceService<TableService>.Instance.GetTable(typeof(player_mission));
            foreach (var row in table.GetAllTableRow())
            {
                var missionRow = row as player_mission.row;
                if (missionRow != null && missionRow.MissionRow != null
                    && missionRow.MissionRow.place_id == TeachService.TeachMissionPlace)
                {
                    InstanceService<StageService>.Instance.AddMission(missionRow);
                }
            }
        }

        // The timer updates only while it is running. On the frame it runs out, the daily delegate
        // fires once and the timer is set to one day.
        if (!mDailyUpdateTimer.IsTimeUp())
        {
            mDailyUpdateTimer.Update(InstanceService<SingletonService>.Instance.RealDeltaTime);
            if (mDailyUpdateTimer.IsTimeUp())
            {
                if (OnDailyUpdateCountDownEnd != null)
                {
                    OnDailyUpdateCountDownEnd();
                }
                // 86400 seconds is one day, so later daily events fire every 24 hours of real
                // time.
                mDailyUpdateTimer.SetTime(86400f);
            }
        }
    }

    public PlayerResource GetPlayerResource(ResourceType resourceType)
    {
        // Linear search. It returns null for types without a timed resource, and throws if called
        // before LoadDataComplete has created the list.
        for (int i = 0; i < mPlayerResources.Count; i++)
        {
            if (mPlayerResources[i].Type == resourceType)
            {
                return mPlayerResources[i];
            }
        }
        return null;
    }

    void SetResource(ResourceType resourceType, int point, int leftTime)
    {
        int resourceMax = InstanceService<ResourceService>.Instance.GetResourceMaxCount(resourceType);
        // Clamps to the range from 0 to the resource maximum. With a max of 120, -5 becomes 0 and
        // 150 becomes 120.
        point = Mathf.Min(Mathf.Max(0, point), resourceMax);

        SetSelfResource(resourceType, point);
            
        PlayerResource resource = GetPlayerResource(resourceType);
        // The type must have a PlayerResource. Only skill point, action point and arena ticket are
        // given one in LoadDataComplete.
        resource.SetRemainTime(leftTime);
    }

    public void SetAP(int ap, int apLeftTime)
    {
        SetResource(ResourceType.action_point, ap, apLeftTime);
    }

    public void SetAT(int at, int atLeftTime)
    {
        // Same clamp and timer path as SetAP, applied to arena tickets. The change raises
        // OnUpdateArenaTicket through SetSelfResource.
        SetResource(ResourceType.arena_ticket, at, atLeftTime);
    }

    public void SetInviteBattleUpdate(int time)
    {
        // Only stores the value on the PlayerMisc row. No delegate or server message follows.
        mSelfPlayerData.PlayerMisc.invite_battle_update = time;
    }
}
