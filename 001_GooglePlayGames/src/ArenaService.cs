/*
 * Handles the client side of the arena. It sends arena requests through NetworkService and
 * processes the five arena reply types registered with SmartFoxService. It keeps the three
 * challenge opponents, a paged rank list, the current battle's opponent and team, and the last
 * battle's rewards. Each send method sets mIsWaitResponse before sending, and the matching handler
 * ignores any reply while that flag is false. Otherwise the handler restarts a named coroutine
 * that waits until NetworkService reports all messages received, clears the flag, hides the
 * waiting box and applies the reply. A battle runs SendBattleRequest and then
 * SendArenaBattleFinish, and rank pages are discarded whenever the server's update_time changes.
 */
using System;
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class ArenaService : InstanceService<ArenaService>
{
    /// <summary>
    /// Receives a collection of results: OnGetRankData gets the OpponentData batch just loaded or
    /// the whole cached list, and OnGetBattleMsg gets the history rows of a battle message reply.
    /// </summary>
    public delegate void GetDataFunPtr(System.Collections.ICollection userDataList);
    public delegate void DataChangeFunPtr();
    public delegate void OnLevelChangeFunPtr(OpponentData player);

    public GetDataFunPtr OnGetRankData;
    public GetDataFunPtr OnGetBattleMsg;
    /// <summary>
    /// Raised when a rank reply carries a new update_time and the cached rank list has just been
    /// emptied.
    /// </summary>
    public DataChangeFunPtr OnRankDataClear;
    /// <summary>
    /// Raised by SetRank after every arena data or rank reply, even when rank and total are
    /// unchanged.
    /// </summary>
    public DataChangeFunPtr OnSelfRankChange;
    /// <summary>
    /// Raised from UpdatePlayerLevel only when a stored level really changes; the first is for a
    /// challenge opponent slot, the second for a rank list entry.
    /// </summary>
    public OnLevelChangeFunPtr OnOpponentLevelChange;
    public OnLevelChangeFunPtr OnRankDataLevelChange;

    /// <summary>
    /// Number of challenge opponent slots; UpdateOpponent allocates mOpponentPlayers with this
    /// length and never writes past it.
    /// </summary>
    private const int mOpponentPlayerCount = 3;
    /// <summary>
    /// Lower and upper bound for GetRandomEnergy, read once from config and then reused.
    /// </summary>
    private int[] mArenaOpponentEnergy;
    private OpponentData[] mOpponentPlayers;
    private OpponentData mBattleOpponent;
    private bool mIsStranger;
    /// <summary>
    /// Starts true so the first GetAllRankData fetches; it is set again by SendGetArenaData when
    /// data has expired and cleared by SendGetRank.
    /// </summary>
    private bool mNeedUpdateRank = true;
    /// <summary>
    /// Blocks a second battle request between SendBattleRequest and its reply.
    /// </summary>
    private bool mSendServerMsg;
    private List<OpponentData> mArenaRankDatas;
    private int mTotalRankDataCount;
    /// <summary>
    /// Server update_time in seconds. CheckUpdate treats it as the moment cached data expires, and
    /// a change in it discards the rank list. It is zero at start, so the first check always
    /// reports expiry.
    /// </summary>
    private int mUpdateTime;
    private int mArenaStartTime;
    private int mArenaEndTime;
    private int mBattleTeamId;
    private buff.row[] mArenaOpponentBuffs;
    /// <summary>
    /// Maps a consecutive-win threshold to the buff rows granted once that many wins are reached;
    /// built lazily by GetArenaWinBuffs.
    /// </summary>
    private Dictionary<int, buff.row[]> mArenaWinBuffMap;
    private bool mIsWin;
    /// <summary>
    /// Point total taken just before the last battle's reward was added, exposed as OldPoint.
    /// </summary>
    private int mArenaPoint;
    private int mArenaCoin;
    private int mTotalRank;
    private int mSelfRank;

    private bool mIsWaitResponse; // 通信中, 避免前後被複寫
    /// <summary>
    /// Callback for the pending arena data request, called once and then cleared; the battle
    /// message callback below stays assigned until the next GetOtherBattleMsg.
    /// </summary>
    private SmartFoxService.OnReceiveFunPtr OnGetArenaData;
    private SmartFoxService.OnReceiveFunPtr OnGetBattleMessage;

    public OpponentData[] OpponentPlayers
    {
        get
        {
            return mOpponentPlayers;
        }
    }
    public OpponentData BattleOpponent
    {
        get
        {
            return mBattleOpponent;
        }
    }
    public bool BattleOpponentIsStranger
    {
        get
        {
            return mIsStranger;
        }
    }
    public int TotalRankDataCount
    {
        get
        {
            return mTotalRankDataCount;
        }
    }
    public int ArenaStartTime
    {
        get
        {
            return mArenaStartTime;
        }
    }
    public int ArenaEndTime
    {
        get
        {
            return mArenaEndTime;
        }
    }
    public int BattleTeamId
    {
        get
        {
            return mBattleTeamId;
        }
    }
    public bool IsWin
    {
        get
        {
            return mIsWin;
        }
    }
    /// <summary>
    /// Only meaningful after a successful battle finish reply. NewPoint reads the live total, so
    /// NewPoint minus OldPoint is the awarded change; for example, 1200 before and 35 awarded gives
    /// OldPoint 1200 and NewPoint 1235.
    /// </summary>
    public int OldPoint
    {
        get
        {
            return mArenaPoint;
        }
    }
    public int NewPoint
    {
        get
        {
            return PlayerDataService.Instance.SelfPlayerData.ArenaPoint;
        }
    }
    /// <summary>
    /// Arena coins awarded by the last successful battle finish reply.
    /// </summary>
    public int ArenaCoin
    {
        get
        {
            return mArenaCoin;
        }
    }
    public int TotalRank
    {
        get
        {
            return mTotalRank;
        }
    }
    public int SelfRank
    {
        get
        {
            return mSelfRank;
        }
    }

    /// <summary>
    /// Binds the five arena reply types; each handler acts only if the matching send call has set
    /// mIsWaitResponse first.
    /// </summary>
    protected override void OnInit()
    {
        SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_ARENA.ConvertCustomEnum<MessageType>(), OnArenaDataResponse);
        SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_ARENA_RANK.ConvertCustomEnum<MessageType>(), OnRankDataResponse);
        SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE.ConvertCustomEnum<MessageType>(), OnArenaBattleResponse);
        SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE_MSG.ConvertCustomEnum<MessageType>(), OnBattleMsgResponse);
        SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE_FINISH.ConvertCustomEnum<MessageType>(), OnArenaBattleFinishResponse);
    }

    protected override void OnCompDestroy()
    {
        // SmartFoxService may already be gone at teardown, and then there is nothing to unregister
        // from.
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_ARENA.ConvertCustomEnum<MessageType>(), OnArenaDataResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_ARENA_RANK.ConvertCustomEnum<MessageType>(), OnRankDataResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE.ConvertCustomEnum<MessageType>(), OnArenaBattleResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE_MSG.ConvertCustomEnum<MessageType>(), OnBattleMsgResponse);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_ARENA_BATTLE_FINISH.ConvertCustomEnum<MessageType>(), OnArenaBattleFinishResponse);
        }
    }

    //-------------------------- Arena 資料 與 對手 --------
    public bool SendGetArenaData(SmartFoxService.OnReceiveFunPtr callback)
    {
        // Requests arena data only when something is stale: battle messages past their interval,
        // data past mUpdateTime, no opponents loaded yet, or no arena team. When nothing is needed
        // it returns false without storing or calling callback, so the caller must use cached
        // state.
        bool isArenaBattleMsg = CheckBattleMsgTime();
        bool isArenaDataUpdated = CheckUpdate();
        bool isNeedGetArenaOpponent = mOpponentPlayers == null;
        bool isNeedGetArenaTeam = !PlayerPetService.Instance.HasArenaTeam();
        // Kept separately because the arena reply moves mUpdateTime forward, after which
        // CheckUpdate alone would no longer flag the rank list for refetch.
        mNeedUpdateRank = mNeedUpdateRank || isArenaDataUpdated;
        if (isArenaBattleMsg || isArenaDataUpdated ||isNeedGetArenaOpponent || isNeedGetArenaTeam)
        {
            OnGetArenaData = callback;
            if (isArenaBattleMsg)
            {
                // The battle message time is stamped when the request is sent, not on reply, in
                // whole seconds taken from the UTC clock divided by 1000.
                PlayerDataService.Instance.SelfPlayerData.PlayerMisc.arena_battle_msg = (int)(CyterixUtils.GetUtcNowTime() / 1000);
            }
            mIsWaitResponse = true;
            var arenaDataRequest = new ArenaDataRequest();
            arenaDataRequest.get_arena_team = isNeedGetArenaTeam;
            arenaDataRequest.get_opponent = isNeedGetArenaOpponent;
            arenaDataRequest.get_battle_msg = isArenaBattleMsg;
            arenaDataRequest.IsWaitForResponse = true;
            NetworkService.Instance.SendServerMessage(arenaDataRequest);
            return true;
        }
        return false;
    }
    private bool CheckBattleMsgTime()
    {
        // Example: last stamp 1000, now 1300 and interval 300 give 300 >= 300, so messages are
        // due; a stamp of 0 makes them due at once.
        int nowTime = (int)(CyterixUtils.GetUtcNowTime() / 1000);
        int intervalTime = nowTime - PlayerDataService.Instance.SelfPlayerData.PlayerMisc.arena_battle_msg;
        int battleMsg = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Battle_Message_Interval_Time);
        if (intervalTime >= battleMsg)
        {
            return true;
        }
        return false;
    }
    private void OnArenaDataResponse(CyterixMessageObject mo)
    {
        // Replies with no pending request are ignored; restarting the coroutine by name means only
        // the latest reply is processed.
        if (!mIsWaitResponse) return;
        StopCoroutine("ArenaDataResponse");
        StartCoroutine("ArenaDataResponse", mo);
    }
    private System.Collections.IEnumerator ArenaDataResponse(CyterixMessageObject mo)
    {
        // Waits frame by frame until the network layer has every outstanding message, so this
        // reply is applied after the rest of its batch.
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mIsWaitResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        //------------------------------------------------------------
        //            Process Response Message
        //------------------------------------------------------------
        ArenaDataResponse response = (ArenaDataResponse)mo;
        // rank data updatet, clear rank datas
        if (mUpdateTime != response.update_time && mArenaRankDatas != null)
        {
            // A new update_time means the stored ranking is out of date, so the list is emptied
            // here. Because mUpdateTime is overwritten just below, a following rank reply with the
            // same update_time will not clear it again, and OnRankDataClear is not raised for this
            // clear.
            mArenaRankDatas.Clear();
        }
        // The reply's arena point overwrites the player's stored total.
        PlayerDataService.Instance.SelfPlayerData.ArenaPoint = response.arena_point;
        mArenaStartTime = response.arena_start_time;
        mArenaEndTime = response.arena_end_time;
        mUpdateTime = response.update_time;
        SetRank(response.rank, response.total_rank);
        if (response.opponents != null)
        {
            // Called without an account id: a list of several entries fills the slots in order,
            // while a single entry replaces only a slot whose account id is 0.
            UpdateOpponent(response.opponents); 
        }
        if (response.arena_team != null)
        {
            PlayerPetService.Instance.AddArenaTeam(response.arena_team);
        }
        // The callback runs only after all state above is applied, and it is cleared so that a
        // later reply cannot reach it.
        if (OnGetArenaData != null)
        {
            OnGetArenaData(mo);
            OnGetArenaData = null;
        }
    }
    private void SetRank(int rank, int total_rank)
    {
        mSelfRank = rank;
        mTotalRank = total_rank;
        if (OnSelfRankChange != null)
        {
            OnSelfRankChange();
        }
    }

    //-------------------------- Rank 資料 --------
    private int RankDataCount
    {
        get
        {
            return mArenaRankDatas == null ? 0 : mArenaRankDatas.Count;
        }
    }
    /// <summary>
    /// Requests the next page of the rank list, starting at the number of rows already held and
    /// capped so the list never grows past the configured maximum. Example: page size 50, maximum
    /// 120 and 100 rows held give min(50, max(0, 20)) = 20 rows from index 100; with 120 rows held
    /// the count becomes 0.
    /// </summary>
    private void SendGetRank()
    {
        // Cleared on send, not on reply, so GetAllRankData called right after this sees no pending
        // need.
        mNeedUpdateRank = false;
        int request_count = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Rank_Data_Download_Count);
        int max_count = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Rank_Data_Max_Download_Count);
        request_count = System.Math.Min(request_count, System.Math.Max(0, max_count - RankDataCount)); //最後一批的資料數量
        // request
        mIsWaitResponse = true;
        ArenaRankDataRequest request = new ArenaRankDataRequest();
        request.count = request_count;
        request.index = RankDataCount;
        // RankDataResponse later compares the reply's update_time against this same stored value.
        request.update_time = mUpdateTime;
        request.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(request);
    }
    private void OnRankDataResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitResponse) return;
        StopCoroutine("RankDataResponse");
        StartCoroutine("RankDataResponse", mo);
    }
    private System.Collections.IEnumerator RankDataResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mIsWaitResponse = false;
        // Created on the first reply, so a null list means no rank reply has arrived yet;
        // GetAllRankData relies on this to trigger the first fetch.
        if (mArenaRankDatas == null)
        {
            mArenaRankDatas = new List<OpponentData>();
        }
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        ArenaRankDataResponse response = (ArenaRankDataResponse)mo;
        // TotalRankDataCount exposes this reply value, while RankDataCount counts the rows
        // actually held.
        mTotalRankDataCount = response.total_count;
        SetRank(response.rank, response.total_rank);
        // temp stays null when the reply has no players, and OnGetRankData then receives that
        // null.
        List<OpponentData> temp = null;
        ArenaRankPlayer[] arenaRankPlayers = response.arena_players;
        if (arenaRankPlayers != null && arenaRankPlayers.Length > 0)
        {
            temp = new List<OpponentData>();
            foreach(ArenaRankPlayer arenaPlayer in arenaRankPlayers)
            {
                temp.Add(new OpponentData(arenaPlayer));
            }
        }
        // A different update_time means the held pages belong to an older ranking, so friend data
        // and the list are dropped before this batch is appended.
        if (mUpdateTime != response.update_time)
        {
            if(!PlayerFriendService.IsNull())
            {
                PlayerFriendService.Instance.ClearData();
            }
            mArenaRankDatas.Clear();
            mUpdateTime = response.update_time;
            if (OnRankDataClear != null)
            {
                OnRankDataClear();
            }
        }
        if (temp != null)
        {
            mArenaRankDatas.AddRange(temp);
        }
        // Listeners get only the new batch here, while the cached branch of GetAllRankData passes
        // the whole list.
        if (OnGetRankData != null)
        {
            OnGetRankData(temp);
        }
    }

    //-------------------------- Battle Msg 資料 --------
    public struct ArenaRankPlayer
    {
        /// <summary>
        /// Player record used by rank replies and opponent lists; members holds player_pet ids by
        /// team slot, which OpponentData resolves against player_pet_rows.
        /// </summary>
        public int account_id;
        public int leader_id;
        public int rank;
        public int arena_point;
        public int level;
        public string nickname;
        public player_pet.row[] player_pet_rows;
        public int total_force;
        public int level_average;
        public player_item.row[] player_items;
        public int[] members;
    }
    public struct BattleMsgPlayer
    {
        /// <summary>
        /// Player entry referenced by battle history; GetBattleMsgPlayer returns a default one,
        /// with account_id 0 and a null nickname, when there is no match.
        /// </summary>
        public int account_id;
        public string nickname;
        public int level;
        public int leader_id;
    }
    /// <summary>
    /// Snapshot of the battle message part of an arena data reply. History rows and players are
    /// copied into its own lists, while the id array is kept as the same reference and can be
    /// replaced through BattleHistoryIds.
    /// </summary>
    public class BattleMsgData
    {
        private int mBattleMsgWin;
        private int mBattleMsgLose;
        private int mBattleMsgPoint;
        private int[] mBattleHistoryIds;
        private List<player_battle_history.row> mHistorys = new List<player_battle_history.row>();
        private List<BattleMsgPlayer> mPlayers = new List<BattleMsgPlayer>();

        public BattleMsgData(ArenaDataResponse response)
        {
            if (response.historys != null)
            {
                mHistorys.AddRange(response.historys);
            }
            if (response.history_players != null)
            {
                mPlayers.AddRange(response.history_players);
            }
            mBattleMsgWin = response.battle_msg_win;
            mBattleMsgLose = response.battle_msg_lose;
            mBattleMsgPoint = response.battle_msg_point;
            mBattleHistoryIds = response.player_battle_history_ids;
        }

        public List<player_battle_history.row> Historys
        {
            get
            {
                return mHistorys;
            }
        }
        public List<BattleMsgPlayer> Players
        {
            get
            {
                return mPlayers;
            }
        }
        public int Win
        {
            get
            {
                return mBattleMsgWin;
            }
        }
        public int Lose
        {
            get
            {
                return mBattleMsgLose;
            }
        }
        public int Point
        {
            get
            {
                return mBattleMsgPoint;
            }
        }
        public int[] BattleHistoryIds
        {
            get
            {
                return mBattleHistoryIds;
            }
            set
            {
                mBattleHistoryIds = value;
            }
        }
        /// <summary>
        /// A null array and an empty array both count as having no other messages.
        /// </summary>
        public bool HasOtherMsg
        {
            get
            {
                return mBattleHistoryIds != null && mBattleHistoryIds.Length > 0;
            }
        }
        /// <summary>
        /// Linear search over the copied players; a miss yields a default struct rather than null.
        /// </summary>
        public BattleMsgPlayer GetBattleMsgPlayer(int account_id)
        {
            for (int i = 0, len = mPlayers.Count; i < len; i++ )
            {
                BattleMsgPlayer player = mPlayers[i];
                if (player.account_id == account_id)
                {
                    return player;
                }
            }
            return new BattleMsgPlayer();
        }
        /// <summary>
        /// Returns null, not an empty array, when there are no players.
        /// </summary>
        public int[] GetPlayerIds()
        {
            int len = mPlayers.Count;
            if(len > 0)
            {
                int[] ids = new int[len];
                for (int i = 0; i < len; i++)
                {
                    ids[i] = mPlayers[i].account_id;
                }
                return ids;
            }
            return null;
        }
    }
    /// <summary>
    /// Stores callback and sends the given history ids and skip ids; BattleMsgResponse later passes
    /// the raw reply to callback.
    /// </summary>
    public void GetOtherBattleMsg(int[] player_battle_history_ids, int[] skip_ids, SmartFoxService.OnReceiveFunPtr callback)
    {
        OnGetBattleMessage = callback;
        mIsWaitResponse = true;
        var request = new ArenaBattleMsgRequest();
        request.player_battle_history_ids = player_battle_history_ids;
        request.skip_ids = skip_ids;
        request.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(request);
    }
    private void OnBattleMsgResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitResponse) return;
        StopCoroutine("BattleMsgResponse");
        StartCoroutine("BattleMsgResponse", mo);
    }
    private System.Collections.IEnumerator BattleMsgResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mIsWaitResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        ArenaBattleMsgResponse response = (ArenaBattleMsgResponse)mo;
        // The raw reply goes to the per-request callback first, then the history rows go to the
        // OnGetBattleMsg listener.
        if (OnGetBattleMessage != null)
        {
            OnGetBattleMessage(mo);
        }
        if (OnGetBattleMsg != null)
        {
            OnGetBattleMsg(response.historys);
        }
    }

    /// <summary>
    /// Wraps one ArenaRankPlayer. Because the record is a struct, mPlayer is this object's own
    /// copy, so UpdatePlayerLevel changes only this wrapper. The leader row is looked up once at
    /// construction, and the team is built lazily on first access to Pets.
    /// </summary>
    public class OpponentData
    {
        private ArenaRankPlayer mPlayer;
        private PetData[] mPets;
        private readonly pet.row mLeader;

        public OpponentData(ArenaRankPlayer player)
        {
            this.mPlayer = player;
            mLeader = PetService.Instance.GetPetTableRow(player.leader_id);
        }

        public int AccountId
        {
            get
            {
                return mPlayer.account_id;
            }
        }

        public int Rank
        {
            get
            {
                return mPlayer.rank;
            }
        }

        public int ArenaPoint
        {
            get
            {
                // Players that PlayerFriendService flags as fake report the configured base point
                // instead of their stored value; the check runs on every access.
                return PlayerFriendService.Instance.CheckIsFakePlayer(AccountId) ? MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Basic_Arena_Point) : mPlayer.arena_point; 
            }
        }

        public int Level
        {
            get
            {
                return mPlayer.level;
            }
        }

        public string Nickname
        {
            get
            {
                return mPlayer.nickname;
            }
        }

        public PetData[] Pets
        {
            get
            {
                // Built once and cached; if GetTeamData returns null because there are no pet
                // rows, the build is attempted again on every access.
                if (mPets == null)
                {
                    mPets = GetTeamData(mPlayer.player_pet_rows, mPlayer.members);
                }
                return mPets;
            }
        }

        public int Force
        {
            get
            {
                return mPlayer.total_force;
            }
        }

        public pet.row Leader
        {
            get
            {
                return mLeader;
            }
        }

        /// <summary>
        /// Lays pets out by team slot: slot i gets the pet row whose id equals members[i], or stays
        /// null when that member id is 0 or negative or matches no row. Example: members {12, 0, 7}
        /// with pet rows of id 7 and 12 gives {pet 12, null, pet 7}.
        /// </summary>
        private PetData[] GetTeamData(player_pet.row[] pets, int[] members)
        {
            // No pet rows means no team at all, returned as null rather than as an array of empty
            // slots.
            if (pets == null || pets.Length == 0)
            {
                return null;
            }
            int petLen = pets.Length;
            int memLen = members.Length;
            PetData[] teams = new PetData[memLen];
            for (int i = 0; i < memLen; i++)
            {
                int member_player_pet_id = members[i];
                if (member_player_pet_id > 0)
                {
                    for (int j = 0; j < petLen; j++)
                    {
                        if (pets[j] != null && pets[j].id == member_player_pet_id)
                        {
                            teams[i] = new PetData(pets[j], PetAscription.arena);
                            // If ids repeat, the first matching row wins.
                            break;
                        }
                    }
                }
            }
            return teams;
        }

        public player_item.row GetPlayerItem(int player_item_id)
        {
            player_item.row[] items = mPlayer.player_items;
            if (items != null)
            {
                for (int i = 0, len = items.Length; i < len; i++)
                {
                    player_item.row playerItem = items[i];
                    if (playerItem.id == player_item_id)
                    {
                        return playerItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Changes only this wrapper's copy of the record; ArenaService.UpdatePlayerLevel applies
        /// the change to the copies it holds.
        /// </summary>
        public void UpdatePlayerLevel(int level)
        {
            mPlayer.level = level;
        }
    }
    //-------------------------- Battle 資料 --------
    /// <summary>
    /// Send Arena Battle Request
    /// </summary>
    public void SendBattleRequest(OpponentData opponent, int team_id)
    {
        // While an earlier battle request is still unanswered, further calls do nothing. Checks
        // run before any dialog, in order: arena time, ticket, and then team slots 1 to 3.
        if (mSendServerMsg)
        {
            return;
        }
        int error_code;
        if (CanStartBattle(team_id, out error_code))
        {
            var dic = PlayerPetService.Instance.GetPlayerTeam(team_id);
            // Counts the filled team slots. With fewer than 6, a confirm dialog appears and only
            // its OK handler sends, so cancel changes no state; for example, 4 pets give cnt 4 and
            // the dialog.
            int cnt = System.Linq.Enumerable.Count(dic.Values, petData => petData != null);
            if (cnt < 6)
            {
                GameMessageBox.Instance.Show(TextService.Instance.GetText(TextConfig.TeamMemberAreLess), GameMessageBox.Type.ok_cancel,
                 delegate(object a)
                 {
                     SendBattleRequest(team_id, opponent);
                 }
                 , null, GameMessageBox.SkinType.warning);
                return;
            }
            SendBattleRequest(team_id, opponent);
        }
        else
        {
            ShowBattleError(error_code);
        }
    }
    /// <summary>
    /// Records the team and the opponent before sending, because the battle reply and later
    /// GetOpponentPets, GetOpponentId, GetBattleWaveCount and the finish handler read them. The
    /// swapped parameter order is what separates this overload from the public one.
    /// </summary>
    private void SendBattleRequest(int team_id, OpponentData opponent)
    {
        mSendServerMsg = true;
        mBattleTeamId = team_id;
        mBattleOpponent = opponent;
        mIsWaitResponse = true;
        var request = new ArenaBattleRequest();
        request.opponent_id = opponent.AccountId;
        request.team_id = team_id;
        request.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(request);
    }
    private void OnArenaBattleResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitResponse) return;
        StopCoroutine("ArenaBattleResponse");
        StartCoroutine("ArenaBattleResponse", mo);
    }

    private System.Collections.IEnumerator ArenaBattleResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mIsWaitResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        // Cleared on any reply, success or error, so a new battle request can be made.
        mSendServerMsg = false;
        var response = (ArenaBattleResponse)mo;
        if (response.error_code == 0)
        {
            // On success, the previous battle content is reset, the ticket count and timer are
            // taken from the reply, and the team is handed over before the arena level starts.
            BattleContentService.Instance.Clear();
            PlayerDataService.Instance.SetAT(response.arena_ticket, response.remain_time);
            mIsStranger = response.is_stranger;
            BattleContentService.Instance.BattlePlayerTeamID = mBattleTeamId;
            BattleContentService.Instance.StartBattle(RegionalLevel.Arena);
        }
        else
        {
            ShowBattleError(response.error_code);
            // For this one error code, the reply's ticket values are applied as well as showing
            // the error text.
            if(response.error_code == 60120)
            {
                PlayerDataService.Instance.SetAT(response.arena_ticket, response.remain_time);
            }
        }
    }

    private void ShowBattleError(int error_code)
    {
        // This code is also the one CanStartBattle returns when no ticket is left. It gets an
        // OK/cancel box whose OK opens the ticket purchase confirmation, while every other code
        // only shows its text.
        if (error_code == 50651)
        {
            GameMessageBox.Instance.Show(TextService.Instance.GetText(error_code), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, 
               delegate(object a) { VipService.Instance.BuyArenaTicketConfirm(); }, null);
        }
        else
        {
            GameMessageBox.Instance.Show(TextService.Instance.GetText(error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
    }
    /// <summary>
    /// Checks in a fixed order and reports the first failure: outside arena time gives 50652, no
    /// ticket or no ArenaDataService gives 50651, and team slots 1, 2 and 3 all empty gives 50457.
    /// Passing needs all three checks.
    /// </summary>
    private bool CanStartBattle(int team_id, out int error_code)
    {
        error_code = 0;
        bool pass = IsInArenaTime();
        if (!pass)
        {
            error_code = 50652;
            return false;
        }
        pass = (!ArenaDataService.IsNull() && ArenaDataService.Instance.ArenaTicket > 0);
        if (!pass)
        {
            error_code = 50651;
            return false;
        }
        var dic = PlayerPetService.Instance.GetPlayerTeam(team_id);
        if (dic[1] == null && dic[2] == null && dic[3] == null)
        {
            error_code = 50457;
            return false;
        }
        return true;
    }

    //-------------------------- Battle Result 資料 --------
    public void SendArenaBattleFinish(bool is_win)
    {
        // The outcome is stored before sending because the reply handler passes mIsWin to
        // UpdateArenaBattleResult; the request also carries the battle log comment and the give-up
        // flag.
        mIsWin = is_win;
        mIsWaitResponse = true;
        var request = new ArenaBattleFinishRequest();
        request.is_win = is_win;
        request.log_comment = BattleContentService.Instance.LogComment;
        request.is_giveup = BattleService.Instance.IsGiveUp;
        request.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(request);
    }
    private void OnArenaBattleFinishResponse(CyterixMessageObject mo)
    {
        if (!mIsWaitResponse) return;
        StopCoroutine("ArenaBattleFinishResponse");
        StartCoroutine("ArenaBattleFinishResponse", mo);
    }
    private System.Collections.IEnumerator ArenaBattleFinishResponse(CyterixMessageObject mo)
    {
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        mIsWaitResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        //------------------------------------------------------------
        //            Process Response Message
        //------------------------------------------------------------
        ArenaBattleFinishResponse response = (ArenaBattleFinishResponse)mo;
        if (response.error_code == 0)
        {
            // The total is read before the reward is added, so OldPoint keeps the pre-battle value
            // while NewPoint reads the updated one.
            mArenaPoint = PlayerDataService.Instance.SelfPlayerData.ArenaPoint;
            mArenaCoin = response.arena_coin;
            PlayerDataService.Instance.AddSelfResource(ResourceType.arena_coin, response.arena_coin);
            PlayerDataService.Instance.SelfPlayerData.AddArenaPoint(response.arena_point);
            PlayerDataService.Instance.SelfPlayerData.UpdateArenaBattleResult(mIsWin);
            if (response.opponents != null)
            {
                // With one returned entry, only the slot of the opponent just fought is replaced;
                // with several entries, the first slots are overwritten in order.
                UpdateOpponent(response.opponents, GetOpponentId());
            }
            // The result UI is opened only after rewards, points and opponent updates have all
            // been applied.
            GuiService.Instance.TriggerGuiEvent("ArenaBattleFinishUIVisible_Event", 1, true);
        }
        else
        {
            // On error, the message box's OK reloads the arena scene through ChangeScene.
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, ChangeScene, null);
        }
    }
    private void ChangeScene(object userdata)
    {
        // Switches the message box layout to the arena one, shows the loading screen, and then
        // requests the arena scene.
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Arena);
        LoadingService.Instance.Show(LoadingType.level_scene);
        SceneService.Instance.ChangeScene(CustomSceneConfig.Arena.ConvertCustomEnum<SceneConfig>());
    }

    //------------------------- 挑戰的三個競技場對手 -----------

    /// <summary>
    /// Update ArenaOppoent
    /// </summary>
    /// <param name="opponents"></param>
    /// <param name="account_id"> 自己打過的ID, 更新他的名次 </param>
    private void UpdateOpponent(ArenaRankPlayer[] opponents, int account_id = 0)
    {
        // An empty list changes nothing, and the slot array is created on first use.
        int len = opponents.Length;
        if (len == 0)
        {
            return;
        }
        if (mOpponentPlayers == null)
        {
            mOpponentPlayers = new OpponentData[mOpponentPlayerCount];
        }
        // Single entry: it replaces the slot holding account_id, and nothing changes if no slot
        // matches. For example, slots with ids 5, 8 and 9 and account_id 8 replace the middle
        // slot.
        if (len == 1)
        {
            for (int i = 0; i < mOpponentPlayerCount; i++)
            {
                OpponentData oppo = mOpponentPlayers[i];
                if (oppo != null && oppo.AccountId == account_id)
                {
                    mOpponentPlayers[i] = new OpponentData(opponents[0]);
                    break;
                }
            }
        }
        else
        {
            // Several entries: slots from 0 up to the list length are replaced in order, and
            // entries past the third are ignored. With only two entries, slot 2 keeps its old
            // opponent.
            for (int i = 0; i < mOpponentPlayerCount; i++)
            {
                if (i < len)
                {
                    mOpponentPlayers[i] = new OpponentData(opponents[i]);
                }
            }
        }
    }
    //-------------------------- Check Update --------
    private bool CheckUpdate()
    {
        // The clock is scaled to seconds here, so expiry happens once it reaches mUpdateTime; with
        // mUpdateTime at 0 this is always true.
        if (CyterixUtils.GetUtcNowTime() * 0.001 >= mUpdateTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get Rank Data
    /// </summary>
    public void GetAllRankData()
    {
        // Fetches when no rank reply has arrived yet, a refetch is marked, or the data has
        // expired; otherwise the cached list is handed to the listener right away.
        if (mArenaRankDatas == null || mNeedUpdateRank || CheckUpdate())
        {
            SendGetRank();
            // SendGetRank has just cleared mNeedUpdateRank, so only expiry decides whether friend
            // data is cleared here.
            if (mNeedUpdateRank || CheckUpdate())
            {
                if(!PlayerFriendService.IsNull())
                {
                    PlayerFriendService.Instance.ClearData();
                }
            }
        }
        else
        {
            if (OnGetRankData != null)
            {
                OnGetRankData(mArenaRankDatas);
            }
        }
    }
    /// <summary>
    /// 玩家到底部時更新資料
    /// </summary>
    public void GetOtherRankData()
    {
        // Loads one more page while under the configured maximum; at or above it, the call does
        // nothing and no reply follows.
        int max_count = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Rank_Data_Max_Download_Count);
        if (RankDataCount < max_count)
        {
            SendGetRank();
        }
    }

    public PetData[] GetOpponentPets()
    {
        // Reads the opponent recorded by the last SendBattleRequest; null before any battle
        // request.
        if (mBattleOpponent == null)
        {
            return null;
        }
        return mBattleOpponent.Pets;
    }

    public int GetOpponentId()
    {
        // Returns 0 when no battle opponent has been recorded yet.
        if (mBattleOpponent == null)
        {
            return 0;
        }
        return mBattleOpponent.AccountId;
    }
    //-------------------------- Time Check --------
    public bool IsInArenaTime()
    {
        // Strict bounds, so the arena counts as closed exactly at its start or end time. Before
        // any arena data reply both times are 0, so it is closed.
        int now = (int)(CyterixUtils.GetUtcNowTime() * 0.001);
        return now > mArenaStartTime && now < mArenaEndTime;
    }
    //-------------------------- Energy (敵人行動條回血量) --------
    public float GetRandomEnergy()
    {
        // Bounds are parsed once from config. A missing value or fewer than two numbers falls back
        // to the built-in pair and logs an error, and only the first two numbers are used.
        if (mArenaOpponentEnergy == null)
        {
            string value = MiscellaneousService.Instance.GetValue<string>(MiscellaneousConfig.ArenaBackPlayEnergy);
            if (!string.IsNullOrEmpty(value))
            {
                int[] temp = CyterixConvert.ToIntArray(value);
                if (temp.Length >= 2)
                {
                    mArenaOpponentEnergy = temp;
                }
            }
            if (mArenaOpponentEnergy == null)
            {
                mArenaOpponentEnergy = new int[] { 40, 60 };
                CyterixDebug.Log(CyterixDebug.Type.error, CyterixDebug.Level.Highest, "Get ArenaBackPlayEnergy fail !!   value = " + value);
            }
        }
        return CyterixUtils.Random(mArenaOpponentEnergy[0], mArenaOpponentEnergy[1]);
    }

    public int GetBattleWaveCount()
    {
        // Opponent team slots 0 to 2 form the first wave and slots 3 to 5 the second, and a wave
        // counts if any of its slots holds a pet. Example: pets only in slots 1 and 4 give 2, and
        // a pet only in slot 0 gives 1.
        if (mBattleOpponent == null || mBattleOpponent.Pets == null)
        {
            return 0;
        }
        int waveCnt = 0;
        if (mBattleOpponent.Pets[0] != null ||  mBattleOpponent.Pets[1] != null ||  mBattleOpponent.Pets[2] != null)
        {
            
            ++waveCnt;
        }
        if ( mBattleOpponent.Pets[3] != null ||  mBattleOpponent.Pets[4] != null ||  mBattleOpponent.Pets[5] != null)
        {
            ++waveCnt;
        }
        return waveCnt;
    }

    //-------------------------- Get Buffs --------
    /// <summary>
    /// 敵方BUFF
    /// </summary>
    public buff.row[] GetArenaOpponentBuff()
    {
        // Fetched from the configured buff group and cached; a null result is fetched again on the
        // next call.
        if (mArenaOpponentBuffs == null)
        {
            int buff_group_id = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Arena_Opponent_Buff_Group_Id);
            mArenaOpponentBuffs = SkillService.Instance.GetBuffs(buff_group_id);
        }
        return mArenaOpponentBuffs;
    }
    /// <summary>
    /// 我方BUFF
    /// </summary>
    public buff.row[] GetArenaWinBuffs()
    {
        // Config lists entries of a win-streak threshold and a buff group id, parsed once into the
        // map. Malformed entries are logged and skipped, and a repeated threshold makes
        // Dictionary.Add throw.
        if(mArenaWinBuffMap == null)
        {
            mArenaWinBuffMap = new Dictionary<int, buff.row[]>();
            string value = MiscellaneousService.Instance.GetValue<string>(MiscellaneousConfig.Arena_Win_Buff_Group_Map);
            string[] buffGroups = CyterixConvert.ToStringArray(value);
            if (buffGroups == null)
            {
                // Unparsable config returns null here. The map already exists but is empty, so
                // later calls skip parsing and also return null.
                return null;
            }
            foreach (string buffGroup in buffGroups)
            {
                int[] guardContinueIdGroup = CyterixConvert.ToIntArray(buffGroup);
                if (guardContinueIdGroup == null || guardContinueIdGroup.Length < 2)
                {
                    CyterixDebug.Log(CyterixDebug.Type.error, CyterixDebug.Level.High, "Arena Win Buff Parse Error!");
                    continue;
                }
                int guardContinueId = guardContinueIdGroup[0];
                buff.row[] rows = SkillService.Instance.GetBuffs(guardContinueIdGroup[1]);
                mArenaWinBuffMap.Add(guardContinueId, rows);
            }
        }
        buff.row[] skillRows = null;
        int highestGuardContinue = -1;
        int guardContinueCount = PlayerDataService.Instance.SelfPlayerData.ArenaCWinCount;
        // Picks the largest threshold not above the current consecutive win count. Example: with
        // thresholds 3 and 5, 4 wins give the rows for 3, while 2 wins match nothing and return
        // null.
        foreach (int guardContinue in mArenaWinBuffMap.Keys)
        {
            if (guardContinue <= guardContinueCount && highestGuardContinue < guardContinue)
            {
                highestGuardContinue = guardContinue;
                skillRows = mArenaWinBuffMap[guardContinue];
            }
        }
        return skillRows;
    }

    /// <summary>
    /// Searches only the three challenge opponents, not the rank list, for the item carried by the
    /// given account.
    /// </summary>
    public player_item.row GetPlayerItem(int account_id, int player_item_id)
    {
        for (int i = 0, len = mOpponentPlayers.Length; i < len; i++)
        {
            OpponentData oppo = mOpponentPlayers[i];
            if (oppo != null && oppo.AccountId == account_id)
            {
                return oppo.GetPlayerItem(player_item_id);
            }
        }
        return null;
    }

    /// <summary>
    /// Applies a level change to the matching challenge opponent and to the matching rank entry,
    /// raising each one's event only when the level really differs; the first match in each
    /// collection ends that search.
    /// </summary>
    public void UpdatePlayerLevel(int account_id, int player_level)
    {
        if (mOpponentPlayers != null)
        {
            for (int i = 0; i < mOpponentPlayers.Length; i++)
            {
                OpponentData oppo = mOpponentPlayers[i];
                if (oppo != null && oppo.AccountId == account_id)
                {
                    if (oppo.Level != player_level)
                    {
                        oppo.UpdatePlayerLevel(player_level);
                        if (OnOpponentLevelChange != null)
                        {
                            OnOpponentLevelChange(oppo);
                        }
                    }
                    break;
                }
            }
        }
        if (mArenaRankDatas != null)
        {
            for (int i = 0; i < mArenaRankDatas.Count; i++)
            {
                OpponentData oppo = mArenaRankDatas[i];
                if (oppo != null && oppo.AccountId == account_id)
                {
                    if (oppo.Level != player_level)
                    {
                        oppo.UpdatePlayerLevel(player_level);
                        if (OnRankDataLevelChange != null)
                        {
                            OnRankDataLevelChange(oppo);
                        }
                    }
                    break;
                }
            }
        }
    }
}
