/*
 * Keeps the client's copy of the player's friend, inviter, stranger and searched-player lists, and
 * keeps them in step with server replies. Public methods such as LoadSocialData, SendGiftToFriend,
 * DeleteFriend, AcceptInvite, RejectInvite, InviteToBecomeFriend and GetPlayerDetailInfo send
 * requests through NetworkService. OnInit registers one handler per reply type with
 * SmartFoxService; the handlers update the lists and totals and raise the public delegates. Two
 * CountDownTimers advanced in OnUpdate gate the work: one throttles friend-list reloads, and the
 * other tracks the battle-invite cooldown that decides canBeBattleFriend. Detail lookups depend on
 * mFriendDetailType, which GetPlayerDetailInfo sets and the reply handler later reads, so each
 * reply is matched against the list the latest request named.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;
using System.Linq;

/// <summary>
/// 玩家好友管理服务
/// 負責整合玩家的好友,邀請人,陌生人資料。
/// 任何自成一派的Service類型都可以考慮實做此類別
/// 此類別是一個AutoInstance類型的寫法
/// 它並不是靜態的所以你可以把它放在任何你覺得適合的地方(Scene, GameObject, or Component)。
/// 這是一個會與Yeck Gui Lab 互動的類別
/// </summary>
public class PlayerFriendService : InstanceService<PlayerFriendService>
{
    /// <summary>
    /// 好友列表更新冷卻時間
    /// </summary>
    private const float REFREASH_COOLDOWN_TIME = 3600f;

    /// <summary>
    /// The mtotal friend count.
    /// </summary>
    private int mTotalFriendCount;
    /// <summary>
    /// 玩家自己的好友列表資料
    /// </summary>
    private CyterixSTL.List<playerFriendBasicInfo> mFriendBasicInfos = new CyterixSTL.List<playerFriendBasicInfo>();

    #region 手機界面
    /// <summary>
    /// 設置從Server回來的玩家詳細資料
    /// </summary>
    public OnFriendInfoFunptr OnSetPlayerDetailInfo;
    /// <summary>
    /// 設置玩家詳細資料結束
    /// </summary>
    public OnFriendInfoFunptr OnReceiveFriendDetailInfoEnd;
    #endregion

    #region 邀請人
    /// <summary>
    /// The mtotal inviter count.
    /// </summary>
    private int mTotalInviterCount;
    /// <summary>
    /// 邀請人的資料
    /// </summary>
    private CyterixSTL.List<playerFriendBasicInfo> mInviterBasicInfos = new CyterixSTL.List<playerFriendBasicInfo>();
    /// <summary>
    /// 玩家輸入邀請碼查找到玩家的資料(陌生人)
    /// </summary>
    private playerFriendBasicInfo mSearchedPlayerBasicInfo = null;
    /// <summary>
    /// 好友列表的冷卻計時器
    /// </summary>
    private CountDownTimer mRefreashFriendDataTimer = null;
    /// <summary>
    /// 玩家被送副本的冷卻時間
    /// </summary>
    private CountDownTimer mBattleFriendTimer = null;
    /// <summary>
    /// 本地端的好友資料是否以及存在了,所謂已存在是指已取得了use_cache為true的好友列表資料與被送副本冷卻時間的最新資料
    /// </summary>
    private bool mIsLoadedFriendData = false;
    #endregion

    #region 是否需要讀取Server端的陌生人資料
    /// <summary>
    /// 送禮物之後刷新玩家好友資訊
    /// </summary>
    public OnSendGiftToFriendFunPtr OnRefreshPlayerFriendGift;
    /// <summary>
    /// Ons the success delete friend.
    /// </summary>
    public OnDeleteFriendFunPtr OnSuccessDeleteFriend;
    /// <summary>
    /// Raised by OnLoadInviterData after a successful reply has rebuilt mInviterBasicInfos and
    /// stored the inviter totals.
    /// </summary>
    public OnRefreshInvitrFunPtr OnRefreshInviter;
    /// <summary>
    /// Ons the accept invite as friend.
    /// </summary>
    public OnAcceptRejectInviteFunPtr OnAcceptInviteAsFriend;
    /// <summary>
    /// Ons the reject invite as friend.
    /// </summary>
    public OnAcceptRejectInviteFunPtr OnRejectInviteAsFriend;
    /// <summary>
    /// Ons the invite as friend result.
    /// </summary>
    OnInviteAsFriendResultFunPtr OnInviteAsFriendResult;

    public OnRefreshInviterCountFunPtr OnRefreshInviterCount;
    /// <summary>
    /// Raised after every successful friend-data reply, even one with no rows. It is also raised
    /// each time AcceptInviteFromClient moves an inviter into the friend list.
    /// </summary>
    public event OnRefreshPlayerFriendFunPtr OnRefreshPlayerFriend;

    /// <summary>
    /// 玩家總好友數
    /// </summary>
    public int TotalFriendCount
    {
        // Taken from the server's total on load, delete and accept replies. It is lowered by one
        // locally when a gift or delete reply returns code 60012.
        get { return mTotalFriendCount; }
    }
    /// <summary>
    /// Gets the friend basic infos.
    /// </summary>
    public CyterixSTL.List<playerFriendBasicInfo> FriendBasicInfos
    {
        // Returns the live list rather than a copy, so callers see later Clear, Add, Remove and
        // Sort calls, and any change they make alters this service's state.
        get { return mFriendBasicInfos; }
    }
    /// <summary>
    /// 邀請好友數
    /// </summary>
    public int TotalInviterCount
    {
        // Taken from inviter, accept and reject replies. On an accept reply with
        // ErrorType.IsAlreadyFriend it is lowered by one for each matching inviter entry removed.
        get { return mTotalInviterCount; }
    }
    /// <summary>
    /// Gets the inviter basic infos.
    /// </summary>
    public CyterixSTL.List<playerFriendBasicInfo> InviterBasicInfos
    {
        // The live inviter list, rebuilt wholesale by OnLoadInviterData and shrunk entry by entry
        // when invites are accepted or rejected.
        get { return mInviterBasicInfos; }
    }
    /// <summary>
    /// Gets or sets the searched player basic info.
    /// </summary>
    public playerFriendBasicInfo SearchedPlayerBasicInfo
    {
        // Set by GetPlayerDetailInfo to the placeholder it builds for a search page.
        // LoadSocialData sets it back to null whenever it starts a reload.
        get { return mSearchedPlayerBasicInfo; }
        // Lets callers replace the entry directly, without adding it to
        // mSearchedPlayerBasicInfoList.
        set { mSearchedPlayerBasicInfo = value; }
    }
    /// <summary>
    /// The mstranger basic infos.
    /// </summary>
    CyterixSTL.List<playerFriendBasicInfo> mStrangerBasicInfos = new CyterixSTL.List<playerFriendBasicInfo>();
    /// <summary>
    /// Gets the stranger basic infos.
    /// </summary>
    public CyterixSTL.List<playerFriendBasicInfo> StrangerBasicInfos
    {
        // Filled only from friend-data replies that asked for stranger data. An entry leaves it
        // when an accepted invite carries the same account id.
        get { return mStrangerBasicInfos; }
    }
    /// <summary>
    /// 本地端的好友資料是否以及存在了
    /// </summary>
    /// <value><c>true</c> if this instance is loaded friend data; otherwise, <c>false</c>.</value>
    public bool IsLoadedFriendData
    {
        // Becomes true once a friend-data reply has been handled, whatever its error code, and
        // false again when LoadSocialData starts a new reload. LoadPlayerFriendData skips sending
        // only while this is true and no stranger data is asked for.
        get { return mIsLoadedFriendData; }
    }
    /// <summary>
    /// The type of the mfriend detail.
    /// </summary>
    private CommunityUIComp.CommunityPageType mFriendDetailType = CommunityUIComp.CommunityPageType.none;
    /// <summary>
    /// 當玩家隨機找好友時是否要呼叫Server來取得陌生人資料
    /// </summary>
    /// <value><c>true</c> if this instance is need load friend data; otherwise, <c>false</c>.</value>
    public bool NeedRefreshStrangerData
    {
        // Starts true. It is cleared when a reply with stranger data is applied and set again by
        // OnDailyUpdateCountDownEnd. Inside this class the value is only written, never read.
        get
        {
            return mNeedRefreshStrangerData;
        }
        set
        {
            mNeedRefreshStrangerData = value;
        }
    }

    #endregion

    /// <summary>
    /// 好友禮物增加的體力值
    /// </summary>
    private int mAddPoint = -1;

    /// <summary>
    /// 已Awake()方式進行初始化
    /// 注意: 此方法不可與既有子類別之宣告週期產生衝突,所以覆寫前請查表
    /// 覆寫此方法必要情況有:
    /// 1.你的Service類別不屬於AutoInstance類型
    /// 2.宣告週期不能使用Awake
    /// </summary>
    protected override void OnInit()
    {
        // Each reply message type gets exactly one handler. The same eight pairs are removed in
        // OnCompDestroy, so any message added here needs a matching UnRegister call there.
        if (!SmartFoxService.IsNull())
        {
            //接listener
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_FRIEND_DATA), this.OnLoadPlayerFriendData);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_GIFT_TO_FRIEND), this.OnSendGiftToFriend);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_FRIEND), this.OnDeleteFriend);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_INVITER_DATA), this.OnLoadInviterData);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACCEPT_INVITE), this.OnAcceptInvite);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REJECT_INVITE), this.OnRejectInvite);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_INVITE_TO_BECOME_FRIEND), this.OnInviteToBecomeFriend);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_INFO), this.OnGetPlayerDetailInfo);
        }
        else
        {
            // Without SmartFoxService none of the reply handlers in this class are hooked up. The
            // timers below are still created, so OnUpdate can still run.
            CyterixDebug.Log(
                CyterixDebug.Type.Game,
                CyterixDebug.Level.Error,
                this + " SmartFoxService is null!!!"
            );
        }
        // Created here rather than at the field, so OnUpdate and LoadSocialData, which use it
        // without a null check, depend on OnInit having run first.
        mRefreashFriendDataTimer = new CountDownTimer();
        // Gives the refresh timer its one-hour length. LoadSocialData restarts it after a
        // friend-list request has been sent.
        mRefreashFriendDataTimer.mTime = REFREASH_COOLDOWN_TIME;

        // Left without a length here. SetInviteBattleCooldown later gives it one, together with
        // the ResetInviteBattle callback.
        mBattleFriendTimer = new CountDownTimer();

        if (!PlayerDataService.IsNull())
        {
            // The daily reset marks stranger data as stale and pushes the refresh timer on. The
            // load-complete hook starts the battle-invite cooldown from the saved value.
            PlayerDataService.Instance.OnDailyUpdateCountDownEnd += OnDailyUpdateCountDownEnd;
            // OnLoadPlayerDataComplete reads the stored cooldown once player data is in and passes
            // it to SetInviteBattleCooldown.
            PlayerDataService.Instance.OnLoadDataComplete += OnLoadPlayerDataComplete;
        }

    }
    /// <summary>
    /// Raises the comp destroy event.
    /// </summary>
    protected override void OnCompDestroy()
    {
        // Mirrors OnInit message by message, so the server hooks stop pointing at this component
        // once it is destroyed.
        if (!SmartFoxService.IsNull())
        {
            //拿掉listener
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_FRIEND_DATA), this.OnLoadPlayerFriendData);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_GIFT_TO_FRIEND), this.OnSendGiftToFriend);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_FRIEND), this.OnDeleteFriend);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_INVITER_DATA), this.OnLoadInviterData);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACCEPT_INVITE), this.OnAcceptInvite);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REJECT_INVITE), this.OnRejectInvite);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_INVITE_TO_BECOME_FRIEND), this.OnInviteToBecomeFriend);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_INFO), this.OnGetPlayerDetailInfo);
        }

        if (!PlayerDataService.IsNull())
        {
            // Removes the two PlayerDataService subscriptions that OnInit added.
            PlayerDataService.Instance.OnDailyUpdateCountDownEnd -= OnDailyUpdateCountDownEnd;
            PlayerDataService.Instance.OnLoadDataComplete -= OnLoadPlayerDataComplete;
        }
    }

    /// <summary>
    /// Raises the update event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    protected override void OnUpdate(float dt)
    {
        // Each timer is advanced only while it is still running. SingletonService's RealDeltaTime
        // is used instead of dt, so the countdowns follow the value that service reports rather
        // than the one passed in.
        if (!mRefreashFriendDataTimer.IsTimeUp())
        {
            mRefreashFriendDataTimer.Update(SingletonService.Instance.RealDeltaTime);
        }

        // This timer carries the ResetInviteBattle callback given in SetInviteBattleCooldown.
        if (!mBattleFriendTimer.IsTimeUp())
        {
            mBattleFriendTimer.Update(SingletonService.Instance.RealDeltaTime);
        }
    }

    /// <summary>
    /// Decides the and process string by number.(int parse)
    /// </summary>
    /// <returns>The and process string by number.</returns>
    /// <param name="str">String.</param>
    public string DecideAndProcessStringByNumber(string str)
    {
        // Null or empty input, and strings that already parse as an int, come back unchanged.
        // Anything else is reduced to its digit characters in order. For example, "12a3" fails
        // TryParse, so the loop keeps '1', '2' and '3' and returns "123", while "abc" returns an
        // empty string.
        int num = 0;

        // TryParse accepts a leading sign and surrounding spaces, so "-12" and " 12 " also come
        // back as given, while "1-2" becomes "12".
        if (string.IsNullOrEmpty(str) || int.TryParse(str, out num))
        {
            return str;
        }
        else
        {
            // Char.IsNumber accepts any Unicode numeric character, not only 0 to 9, so those
            // characters are kept as well.
            char[] ch_arr = str.ToCharArray();
            string res = string.Empty;
            for (int i = 0; i < ch_arr.Length; i++)
            {
                if (Char.IsNumber(ch_arr[i]))
                {
                    // Concatenation builds a new string for each kept character.
                    res += ch_arr[i];
                }
            }
            return res;
        }
    }
    /// <summary>
    /// Loads the user friend data and the stranger data.
    /// </summary>
    /// <returns><c>true</c>,If success request filter data or stranger data <c>false</c> other.</returns>
    /// <param name="need_load_friend">If set to <c>true</c> need load friend data.</param>
    /// <param name="need_load_stranger">If set to <c>true</c> need load stranger data.</param>
    public bool LoadPlayerFriendData(bool need_load_friend, bool need_load_stranger)
    {
        // Returns false when no network service is registered, or when friend data is already
        // loaded and no stranger data is wanted. It returns true only after a request has been
        // sent.
        if (!InstanceService<INetworkService>.IsNull())
        {
            // need_load_friend does not gate the send: with data loaded and need_load_stranger
            // false, nothing is sent even if need_load_friend is true. LoadSocialData clears
            // mIsLoadedFriendData first for this reason.
            if (!mIsLoadedFriendData || need_load_stranger)
            {
                //發訊號給Server

                LoadPlayerFriendDataRequest request = new LoadPlayerFriendDataRequest();
                request.IsWaitForResponse = true;
                request.load_friend_data = need_load_friend;
                request.load_stranger_data = need_load_stranger;

                // Arms the reply handler. OnLoadPlayerFriendData drops friend-data replies that
                // arrive while this flag is false.
                mIsWaitLoadPlayerFriendDataResponse = true;

                NetworkService.Instance.SendServerMessage(request);

                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 收到ServerScript傳來的GetPlayerFriendData相關訊息並且用來自創或補充好友資料
    /// </summary>
    /// <param name="mo">Mo.</param>
    bool mIsWaitLoadPlayerFriendDataResponse = false;
    void OnLoadPlayerFriendData(CyterixMessageObject mo)
    {
        // A reply that does not follow a request from LoadPlayerFriendData is ignored.
        if (!mIsWaitLoadPlayerFriendDataResponse)
            return;
        // Stopping before starting means only the newest reply is processed if another one arrives
        // while the previous coroutine is still waiting. Unity only stops by name routines that
        // were started by name, so the two calls must stay string-based together.
        StopCoroutine("LoadPlayerFriendDataResponse");
        StartCoroutine("LoadPlayerFriendDataResponse", mo);
    }
    IEnumerator LoadPlayerFriendDataResponse(CyterixMessageObject mo)
    {
        // Yields once per frame until NetworkService reports all messages received. The reply is
        // applied only after that.
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }
        // The flag is cleared before the reply is examined. Any later friend-data reply is
        // therefore ignored until the next LoadPlayerFriendData call, even if this one carries an
        // error.
        mIsWaitLoadPlayerFriendDataResponse = false;

        // The direct cast throws on a message of another type. The null check below handles a null
        // message.
        LoadPlayerFriendDataResponse response = (LoadPlayerFriendDataResponse)mo;

        if (response != null)
        {
            // This reply's error_code is an int, whereas the gift, delete and accept replies
            // compare a string code with "0".
            if (response.error_code == 0)
            {
                if (response.load_friend_data)
                {
                    // Each list is cleared only when the reply says it carries that kind of data.
                    // A stranger-only reply leaves the friend list in place, and its rows not
                    // marked as strangers are still appended to that list below.
                    mFriendBasicInfos.Clear();
                }

                if (response.load_stranger_data)
                {
                    mNeedRefreshStrangerData = false;
                    if (!string.IsNullOrEmpty(response.stranger_ids))
                    {
                        // A non-empty stranger_ids string from the server replaces the one stored
                        // in PlayerMisc. An empty one keeps the previous ids, and those are the
                        // ids used below to mark strangers.
                        PlayerDataService.Instance.SelfPlayerData.PlayerMisc.stranger_ids = response.stranger_ids;
                    }
                    mStrangerBasicInfos.Clear();
                }

                // The total is taken from every successful reply, even one that asked for no
                // friend data.
                mTotalFriendCount = response.total_friend_count;

                // Rows are processed only when one of the two load flags is set and the array is
                // non-empty. Otherwise the lists stay as cleared above and are not re-sorted.
                if ((response.load_friend_data || response.load_stranger_data)
                    && response.player_friend_basic_Infos != null
                    && response.player_friend_basic_Infos.Length > 0)
                {
                    // Parsed once, outside the loop. Each row is then compared with every id, so n
                    // rows and m ids cost up to n times m comparisons.
                    int[] strangerIds = CyterixConvert.ToIntArray(PlayerDataService.Instance.SelfPlayerData.PlayerMisc.stranger_ids);

                    for (int i = 0; i < response.player_friend_basic_Infos.Length; i++)
                    {
                        // Rows are marked from the id list only when strangers were requested.
                        // Otherwise is_stranger keeps whatever value the reply carried.
                        if (response.load_stranger_data)
                        {
                            //標示使否是陌生人,用於UI上標示
                            for (int idx = 0; idx < strangerIds.Length; idx++)
                            {

                                if (response.player_friend_basic_Infos[i].account_id == strangerIds[idx])
                                {
                                    // The first matching id is enough, so break skips the rest.
                                    response.player_friend_basic_Infos[i].is_stranger = true;
                                    break;
                                }
                            }
                        }

                        if (response.player_friend_basic_Infos[i].is_stranger)
                        {
                            // Strangers can always be picked for battle but never receive gifts.
                            response.player_friend_basic_Infos[i].canBeBattleFriend = true;
                            response.player_friend_basic_Infos[i].can_send_gift = false;
                        }
                        else
                        {
                            // Outside the cooldown every friend can be picked. During it, a friend
                            // qualifies only if invite_battle_time is below
                            // PlayerMisc.invite_battle_update. With invite_battle_update at 500, a
                            // friend at 480 qualifies, while friends at 500 or 520 do not.
                            response.player_friend_basic_Infos[i].canBeBattleFriend = mIsInviteBattleCooldown ? (response.player_friend_basic_Infos[i].invite_battle_time < PlayerDataService.Instance.SelfPlayerData.PlayerMisc.invite_battle_update) : true;
                            // Friends get the linked flag that inviters receive in
                            // OnLoadInviterData and that searched players receive after a
                            // successful invite.
                            response.player_friend_basic_Infos[i].is_invited_or_be_invited_or_friend = true;
                        }

                        // Uses the same is_stranger flag, so marked rows go to mStrangerBasicInfos
                        // and every other row goes to mFriendBasicInfos.
                        if (response.player_friend_basic_Infos[i].is_stranger)
                        {
                            mStrangerBasicInfos.Add(response.player_friend_basic_Infos[i]);
                        }
                        else
                        {
                            mFriendBasicInfos.Add(response.player_friend_basic_Infos[i]);
                        }
                    }

                    // Sorts the friend list once, after all rows have been added.
                    OnChangePlayerFriendInfo();
                }

                if (OnRefreshPlayerFriend != null)
                    OnRefreshPlayerFriend();
            }
        }

        // Set for every reply that reaches this point, including error replies and a null message.
        // A failed load therefore counts as loaded until LoadSocialData clears the flag.
        mIsLoadedFriendData = true;
    }
    #region 發禮物給好友
    /// <summary>
    /// 發送好友禮物
    /// </summary>
    /// <param name="friend_account_id">Friend account identifier.</param>
    public void SendGiftToFriend(int friend_account_id)
    {
        // Nothing is sent, and no message is shown, when no network service is registered. The
        // result arrives later through OnSendGiftToFriend.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            SendGiftToFriendRequest request = new SendGiftToFriendRequest();
            request.friend_account_id = friend_account_id;
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 接受了Server回送好友禮物後結果的回應
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnSendGiftToFriend(CyterixMessageObject mo)
    {
        // The waiting box is hidden first, so it closes for success, failure and a null message
        // alike.
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        SendGiftToFriendResponse response = (SendGiftToFriendResponse)mo;
        if (response != null)
        {
            // Success is the string "0". Any other code is parsed as comma-separated ints, with
            // the code first and an account id second.
            if (response.error_code.Equals("0"))
            {
                //伺服器收完禮物,客戶端端給予體力
                IItem reward = RewardService.Instance.GetRewardInfo(ItemType.resource, 3);
                // mAddPoint starts at -1 and is read from MiscellaneousService on the first
                // successful gift, then reused. The same value feeds both the message and
                // AddSelfResource, so the two always agree.
                if (mAddPoint == -1)
                {
                    mAddPoint = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Friend_Gift_Action_Point_Count);
                }
                string message = NameConvention.GetMessageStr(TextConfig.SuccessSendGiftToFriend, false, mAddPoint, reward.Text);
                ReceiveRewardWindowComp.Instance().ShowRewardData(reward, message, Cyterix.GuiState.back);
                // Clears can_send_gift on each friend with the returned account id and raises
                // OnRefreshPlayerFriendGift for each of them.
                SendGiftFromClient(response.friend_account_id);

                // Adds mAddPoint action points to the player's own resources after the server has
                // confirmed the gift.
                PlayerDataService.Instance.AddSelfResource(ResourceType.action_point, mAddPoint, false);
            }
            else
            {
                // For example, "60012,123" gives {60012, 123}. A lone code yields a single
                // element, so neither branch below runs and no list changes.
                int[] recData = CyterixConvert.ToIntArray(response.error_code, ',');
                if (recData.Length > 1)
                {
                    if (recData[0] == 60012)
                    {
                        // For 60012 the total drops by one and the account in the second field is
                        // removed from the friend list before the warning is shown.
                        mTotalFriendCount--;
                        DeleteFriendFromClient(recData[1]);
                    }
                    else if (recData[0] == 60016)
                    {
                        // For 60016 the friend in the second field is marked as already gifted,
                        // just as on success.
                        SendGiftFromClient(recData[1]);
                    }
                }
                // Every non-zero code ends with a warning box built from recData[0], including the
                // two codes handled above.
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(recData[0], true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }
    /// <summary>
    /// 更新客戶端好友狀態
    /// </summary>
    /// <param name="friendAccountId">Friend account identifier.</param>
    void SendGiftFromClient(int friendAccountId)
    {
        // Scans the whole list without stopping, so every entry with that account id is updated
        // and reported. An unknown id changes nothing.
        for (int idx = 0; idx < mFriendBasicInfos.Count; idx++)
        {
            if (mFriendBasicInfos[idx].account_id == friendAccountId)
            {
                mFriendBasicInfos[idx].can_send_gift = false;
                playerFriendBasicInfo info = mFriendBasicInfos[idx];
                if (OnRefreshPlayerFriendGift != null)
                    OnRefreshPlayerFriendGift(info);
            }
        }
    }
    #endregion
    #region 刪除好友
    /// <summary>
    /// 刪除好友
    /// </summary>
    /// <param name="friend_account_id">Friend account identifier.</param>
    public void DeleteFriend(int friend_account_id)
    {
        // Nothing is sent when no network service is registered. The result arrives later through
        // OnDeleteFriend.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            DeleteFriendRequest request = new DeleteFriendRequest();
            request.friend_account_id = friend_account_id;
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 接受了Server回送刪除好友後結果的回應
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnDeleteFriend(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        DeleteFriendResponse response = (DeleteFriendResponse)mo;
        if (response != null)
        {
            if (response.error_code.Equals("0"))
            {
                // On success the server's total_friend_count is taken as given rather than
                // decrementing, and the friend is then removed locally.
                mTotalFriendCount = response.total_friend_count;
                //在好友列表中找朋友
                DeleteFriendFromClient(response.friend_account_id);
            }
            else
            {
                int[] recData = CyterixConvert.ToIntArray(response.error_code, ',');
                if (recData.Length > 1)
                {
                    if (recData[0] == 60012)
                    {
                        // 60012 is handled as in OnSendGiftToFriend: the count drops by one, the
                        // named friend is removed, and the generic warning follows.
                        mTotalFriendCount--;
                        DeleteFriendFromClient(recData[1]);
                    }
                    else if (recData[0] == 60013)
                    {
                        // 60013 with a second field shows the ReachDeleteFriendCountToday text and
                        // returns before the generic warning. A lone 60013 falls through to the
                        // generic warning instead.
                        GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ReachDeleteFriendCountToday), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        return;
                    }
                }
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(recData[0], true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }
    /// <summary>
    /// 於本地端刪除好友
    /// </summary>
    /// <param name="friendAccountId">Friend account identifier.</param>
    void DeleteFriendFromClient(int friendAccountId)
    {
        for (int idx = 0; idx < mFriendBasicInfos.Count; idx++)
        {
            if (mFriendBasicInfos[idx].account_id == friendAccountId)
            {
                // OnSuccessDeleteFriend receives the entry while it is still in mFriendBasicInfos;
                // Remove runs after the callback.
                playerFriendBasicInfo info = mFriendBasicInfos[idx];
                if (OnSuccessDeleteFriend != null)
                {
                    OnSuccessDeleteFriend(info);
                }
                mFriendBasicInfos.Remove(info);
            }
        }
        // Re-sorts even when no entry matched.
        OnChangePlayerFriendInfo();
    }
    #endregion
    #region 讀取邀請人資料
    /// <summary>
    /// 取得邀請人資料
    /// </summary>
    public void LoadInviterData()
    {
        // Sends a request with no parameters. OnLoadInviterData replaces the whole inviter list
        // with the reply.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            LoadInviterDataRequest request = new LoadInviterDataRequest();
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 回傳邀請人資料
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnLoadInviterData(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        LoadInviterDataResponse response = (LoadInviterDataResponse)mo;

        if (response != null)
        {
            // Non-zero codes and a null message leave the inviter list and counts untouched and
            // show nothing.
            if (response.error_code == 0)
            {
                mInviterBasicInfos.Clear();
                // The list is rebuilt from scratch. total_inviter_count comes from its own field
                // in the reply rather than from the number of rows.
                mTotalInviterCount = response.total_inviter_count;
                if (response.inviter_basic_info != null && response.inviter_basic_info.Length > 0)
                {
                    for (int i = 0; i < response.inviter_basic_info.Length; i++)
                    {
                        // Each inviter gets the linked flag, the same one friends get in the
                        // friend-data reply.
                        response.inviter_basic_info[i].is_invited_or_be_invited_or_friend = true;
                        mInviterBasicInfos.Add(response.inviter_basic_info[i]);
                    }
                }
                // Stores invite_success_count on PlayerMisc; this class does not read it again.
                PlayerDataService.Instance.SelfPlayerData.PlayerMisc.invite_success_count = response.invite_success_count;
                if (OnRefreshInviter != null)
                {
                    OnRefreshInviter();
                }
            }
        }
    }
    #endregion
    #region 接受好友邀請
    /// <summary>
    /// 接受Server邀請成為好友
    /// </summary>
    /// <param name="inviter_account_id">Inviter account identifier.</param>
    public void AcceptInvite(int inviter_account_id)
    {
        // Nothing is sent when no network service is registered. The result arrives later through
        // OnAcceptInvite.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            AcceptInviteRequest request = new AcceptInviteRequest();
            request.inviter_account_id = inviter_account_id;
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 接受邀請成為好友回應
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnAcceptInvite(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        AcceptInviteResponse response = (AcceptInviteResponse)mo;
        if (response != null)
        {
            if (response.error_code.Equals("0"))
            {
                // The success box is shown before the lists change.
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.SuccessAcceptToFriend, false), GameMessageBox.Type.ok);

                mTotalInviterCount = response.total_inviter_count;
                // Both totals come from the server. AcceptInviteFromClient then moves the
                // inviter's entry into the friend list.
                mTotalFriendCount = response.total_friend_count;

                // The reply's can_bring_to_battle and can_send_gift become the new friend's
                // canBeBattleFriend and can_send_gift.
                AcceptInviteFromClient(response.inviter_account_id, response.can_bring_to_battle, response.can_send_gift);
            }
            else
            {
                int[] recData = CyterixConvert.ToIntArray(response.error_code, ',');
                // Only the first number is used, cast to ErrorType. Unlike the gift and delete
                // handlers, no second field is read, and the inviter is taken from
                // response.inviter_account_id.
                ErrorType e = (ErrorType)recData[0];

                switch (e)
                {
                    case ErrorType.IsAlreadyFriend:
                        // IsAlreadyFriend removes the inviter entries with that id, lowers
                        // mTotalInviterCount once per removed entry and reports each through
                        // OnRejectInviteAsFriend. It then shows the warning and returns.
                        for (int idx = 0; idx < mInviterBasicInfos.Count; idx++)
                        {
                            if (mInviterBasicInfos[idx].account_id == response.inviter_account_id)
                            {
                                playerFriendBasicInfo info = mInviterBasicInfos[idx];
                                mInviterBasicInfos.Remove(info);
                                mTotalInviterCount--;
                                if (OnRejectInviteAsFriend != null)
                                {
                                    OnRejectInviteAsFriend(info);
                                }
                            }
                        }
                        GameMessageBox.Instance.Show(NameConvention.GetMessageStr(recData[0], true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        return;
                    case ErrorType.selfFriendCountReachMax:
                        // These two codes show a TextConfig message in an ok box without the
                        // warning skin, and return before the generic warning.
                        GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.SelfFriendCountReachMax, false), GameMessageBox.Type.ok);
                        return;
                    case ErrorType.inviterFriendCountReachMax:
                        GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.InviterFriendCountReachMax, false), GameMessageBox.Type.ok);
                        return;
                    case ErrorType.CannotFindInviteRow:
                    case ErrorType.CannotFindInviterData:
                        // For the two not-found cases the inviter is still moved into the friend
                        // list locally, with both flags false, and the generic warning follows.
                        AcceptInviteFromClient(response.inviter_account_id, false, false);
                        break;
                    // Any other code only shows the generic warning.
                    default:
                        break;
                }
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(recData[0], true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }
    /// <summary>
    /// 於Client端接受邀請並新增好友
    /// </summary>
    /// <param name="inviterAccountId">Inviter account identifier.</param>
    void AcceptInviteFromClient(int inviterAccountId, bool canBringToBattle = false, bool canSendGift = false)
    {
        // The loop bound reads the InviterBasicInfos property, which returns the same list as
        // mInviterBasicInfos.
        for (int idx = 0; idx < InviterBasicInfos.Count; idx++)
        {
            if (mInviterBasicInfos[idx].account_id == inviterAccountId)
            {
                playerFriendBasicInfo info = mInviterBasicInfos[idx];

                // The entry object itself moves between lists. Its flags are reset to those of a
                // normal friend before it is added.
                info.can_send_gift = canSendGift;
                info.is_stranger = false;
                info.is_inviter = false;
                info.canBeBattleFriend = canBringToBattle;

                // Appended at the end of the list. The sort at the end of this method puts it in
                // place.
                mFriendBasicInfos.Add(info);
                // Listeners run while the entry is in both lists: OnRefreshPlayerFriend first,
                // then OnAcceptInviteAsFriend with the same object.
                if (OnRefreshPlayerFriend != null)
                    OnRefreshPlayerFriend();
                if (OnAcceptInviteAsFriend != null)
                {
                    OnAcceptInviteAsFriend(mInviterBasicInfos[idx]);
                }
                mInviterBasicInfos.Remove(info);
                // Stops at the first match, so the list is not indexed again after Remove.
                break;
            }
        }

        // A stranger with the same account id is dropped as well, so the player does not appear
        // both as a friend and as a stranger.
        for (int idx = 0; idx < mStrangerBasicInfos.Count; idx++)
        {
            if (mStrangerBasicInfos[idx].account_id == inviterAccountId)
            {
                playerFriendBasicInfo info = mStrangerBasicInfos[idx];
                mStrangerBasicInfos.Remove(info);
                break;
            }
        }

        // Sorts the friend list even when no inviter matched.
        OnChangePlayerFriendInfo();
    }
    #endregion
    #region 拒絕好友邀請
    /// <summary>
    /// 拒絕好友新增請求
    /// </summary>
    /// <param name="inviter_account_id">Inviter account identifier.</param>
    public void RejectInvite(int inviter_account_id)
    {
        // Nothing is sent when no network service is registered. The result arrives later through
        // OnRejectInvite.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            RejectInviteRequest request = new RejectInviteRequest();
            request.inviter_account_id = inviter_account_id;
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 拒絕好友請求回應
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnRejectInvite(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        RejectInviteResponse response = (RejectInviteResponse)mo;
        if (response != null)
        {
            if (response.error_code == 0)
            {
                // The total comes from the server. The first matching entry is reported through
                // OnRejectInviteAsFriend and then removed.
                mTotalInviterCount = response.total_inviter_count;
                for (int idx = 0; idx < InviterBasicInfos.Count; idx++)
                {
                    if (mInviterBasicInfos[idx].account_id == response.inviter_account_id)
                    {
                        playerFriendBasicInfo info = mInviterBasicInfos[idx];
                        if (OnRejectInviteAsFriend != null)
                        {
                            OnRejectInviteAsFriend(info);
                        }
                        mInviterBasicInfos.Remove(info);
                        break;
                    }
                }
            }
            else
            {
                // Any non-zero code is shown through NameConvention's message for that number.
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }
    #endregion
    #region 送出好友邀請
    /// <summary>
    /// 送出好友邀請
    /// </summary>
    /// <param name="invitePlayerId">Invite player identifier.</param>
    /// <param name="callback">Callback.</param>
    public void InviteToBecomeFriend(int invitePlayerId, OnInviteAsFriendResultFunPtr callback = null)
    {
        // Inviting oneself returns at once, before the callback is stored, so that callback is
        // never invoked.
        if (invitePlayerId == PlayerDataService.Instance.AccountId)
        {
            return;
        }
        // Held in a single field, so a second invite before the first answer replaces the earlier
        // callback. OnInviteAsFriendOKButtonClicked invokes whichever callback is stored.
        OnInviteAsFriendResult = callback;
        // 將假使用者切除以免玩家誤加
        if (CheckIsFakePlayer(invitePlayerId))
        {
            // Account ids up to the configured fake-player limit get the same text as server code
            // 50406, and no request is sent. The stored callback is still handed to the box.
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.OtherPlayerInvitersCountReachMax, false), GameMessageBox.Type.ok, OnInviteAsFriendOKButtonClicked);
            return;
        }
        // When no network service is registered, nothing is sent and the stored callback is never
        // handed to a box.
        if (!InstanceService<INetworkService>.IsNull())
        {
            //發訊號給Server
            InviteToBecomeFriendRequest request = new InviteToBecomeFriendRequest();
            request.invite_player_id = invitePlayerId;
            NetworkService.Instance.SendServerMessage(request);
        }
    }
    /// <summary>
    /// 送出好友邀請回應
    /// </summary>
    /// <param name="mo">Mo.</param>
    void OnInviteToBecomeFriend(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        InviteToBecomeFriendResponse response = (InviteToBecomeFriendResponse)mo;
        if (response != null)
        {
            if (response.error_code == 0)
            {
                // On success only the searched-player list changes: the first entry with the
                // invited id gets is_invited_or_be_invited_or_friend. The friend, inviter and
                // stranger lists are not touched.
                int size = mSearchedPlayerBasicInfoList.Count;
                for (int i = 0; i < size; i++)
                {
                    playerFriendBasicInfo info = mSearchedPlayerBasicInfoList[i];
                    if (info.account_id == response.invite_player_id)
                    {
                        info.is_invited_or_be_invited_or_friend = true;
                        break;
                    }
                }
                // Every branch passes OnInviteAsFriendOKButtonClicked to the box, so the caller's
                // callback is attached whatever the result.
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.SuccessSendFriendInvite, false), GameMessageBox.Type.ok, OnInviteAsFriendOKButtonClicked);
            }
            else if (response.error_code == 50404)
            {
                // The three numbered codes map to fixed TextConfig texts. Every other code gets
                // the generic warning built from the code itself.
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.SelfFriendCountReachMax, false), GameMessageBox.Type.ok, OnInviteAsFriendOKButtonClicked);
            }
            else if (response.error_code == 50405)
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.InviterFriendCountReachMax, false), GameMessageBox.Type.ok, OnInviteAsFriendOKButtonClicked);
            }
            else if (response.error_code == 50406)
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.OtherPlayerInvitersCountReachMax, false), GameMessageBox.Type.ok, OnInviteAsFriendOKButtonClicked);
            }
            else
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnInviteAsFriendOKButtonClicked);
            }
        }
    }
    /// <summary>
    /// Ons the invite as friend ok button clicked.
    /// </summary>
    /// <param name="userData">User data.</param>
    void OnInviteAsFriendOKButtonClicked(System.Object userData)
    {
        // Runs whatever callback the latest InviteToBecomeFriend stored, if any. userData is
        // ignored.
        if (OnInviteAsFriendResult != null)
        {
            OnInviteAsFriendResult();
        }
    }
    #endregion

    /// <summary>
    /// 排序好友列表
    /// </summary>
    void OnChangePlayerFriendInfo()
    {
        // Sorts mFriendBasicInfos in place with FriendComparer. The inviter and stranger lists are
        // never sorted.
        FriendComparer comparer = new FriendComparer();
        mFriendBasicInfos.Sort(comparer);
    }

    /// <summary>
    /// 派對活動-是否被徵召副本
    /// </summary>
    public void SetFriendIsUsed()
    {
        // Takes the friend chosen for the current battle from BattleContentService. Nothing
        // happens when none is set.
        playerFriendBasicInfo info = BattleContentService.Instance.FriendInfo;
        if (info != null)
        {
            for (int idx = 0; idx < mFriendBasicInfos.Count; idx++)
            {
                if (mFriendBasicInfos[idx].account_id == info.account_id)
                {
                    // A match in the friend list clears canBeBattleFriend and returns, so the
                    // stranger list is only checked for players who are not friends.
                    mFriendBasicInfos[idx].canBeBattleFriend = false;
                    return;
                }
            }

            // Counts the strangers still eligible after the update. Example: with three strangers,
            // two already used, and the battle friend being the third, the count ends at 0. An
            // empty stranger list also gives 0.
            int cooldownCount = 0;
            for (int idx = 0; idx < mStrangerBasicInfos.Count; idx++)
            {
                if (mStrangerBasicInfos[idx].account_id == info.account_id)
                {
                    mStrangerBasicInfos[idx].canBeBattleFriend = false;
                }

                // Checked after the clear above, so the stranger just used is not counted.
                if (mStrangerBasicInfos[idx].canBeBattleFriend)
                    cooldownCount++;
            }

            //如果大家都不能被邀請就Ｒｅｓｅｔ
            if (cooldownCount == 0)
            {
                // When no stranger is left eligible, the daily-reset handler runs. It marks
                // stranger data as stale and feeds the refresh timer, but does not itself change
                // any canBeBattleFriend flag.
                OnDailyUpdateCountDownEnd();
            }
        }
    }

    /// <summary>
    /// 玩家的好友比較器
    /// </summary>
    class FriendComparer : IComparer<playerFriendBasicInfo>
    {
        #region Constructors

        /// <summary>
        /// 初始化 <see cref="FriendComparer"/> class.
        /// </summary>
        public FriendComparer()
        {
        }
        #endregion

        #region Implemented Members

        /// <summary>
        /// IComparer interface Compare
        /// </summary>
        public int Compare(playerFriendBasicInfo x, playerFriendBasicInfo y)
        {
            // Non-strangers come first, because false.CompareTo(true) is negative; within each
            // group entries are ordered by ascending account_id. Example: friend 50, stranger 10
            // and friend 20 sort to 20, 50, 10.
            if (x.is_stranger == y.is_stranger)
                return x.account_id.CompareTo(y.account_id);
            else
                return x.is_stranger.CompareTo(y.is_stranger);
        }

        #endregion
    }

    /// <summary>
    /// -1 means the limit has not been read yet. The configured value is loaded on first use.
    /// </summary>
    private int mFakePlayerMaxID = -1;
    /// <summary>
    /// Checks the is fake player.
    /// </summary>
    /// <returns><c>true</c>, if is fake player was checked, <c>false</c> otherwise.</returns>
    /// <param name="account_id">Account identifier.</param>
    public bool CheckIsFakePlayer(int account_id)
    {
        if (mFakePlayerMaxID < 0)
        {
            // Read from MiscellaneousService. If the configured value is itself negative, it is
            // read again on every call.
            mFakePlayerMaxID = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.FakePlayerCount);
        }
        // Every id up to and including the limit counts as fake, including 0 and negative ids.
        // With a limit of 1000, id 1000 is fake and 1001 is not.
        if (account_id <= mFakePlayerMaxID)
        {
            return true;
        }
        return false;
    }

    #region 被Host呼叫的部份
    /// <summary>
    /// Gets the player detail info.
    /// </summary>
    /// <param name="player_account_id">Player account identifier.</param>
    /// <param name="type">Type.</param>
    public void GetPlayerDetailInfo(int player_account_id, CommunityUIComp.CommunityPageType type, string nickname = "", int player_level = 0)
    {
        // Stored first, because GetOtherPlayerBasicInfo below and the later OnGetPlayerDetailInfo
        // reply both pick their list from it. A second call before the reply arrives changes which
        // list that reply is matched against.
        mFriendDetailType = type;
        playerFriendBasicInfo nPlayerFrinedBasicInfo = GetOtherPlayerBasicInfo(player_account_id);
        // A cached entry that already has detail data answers at once through
        // OnReceiveFriendDetailInfoEnd, and no request is sent.
        if (nPlayerFrinedBasicInfo != null && nPlayerFrinedBasicInfo.isGetDetailInfo)
        {
            if (OnReceiveFriendDetailInfoEnd != null)
            {
                OnReceiveFriendDetailInfoEnd(nPlayerFrinedBasicInfo);
            }
        }
        else
        {
            // Without a network service there is neither a request nor a callback.
            if (!InstanceService<INetworkService>.IsNull())
            {
                GetPlayerDetailInfoRequest request = new GetPlayerDetailInfoRequest();
                request.player_account_id = player_account_id;
                // For search pages need_more is set, and a placeholder built from the given
                // nickname and level is appended to the searched list before sending, so the reply
                // has an entry to fill.
                if (type == CommunityUIComp.CommunityPageType.search)
                {
                    //客戶端主動取得一筆陌生人（玩家搜尋的好友）資料
                    request.need_more = true;
                    nPlayerFrinedBasicInfo = new playerFriendBasicInfo();
                    nPlayerFrinedBasicInfo.account_id = player_account_id;
                    nPlayerFrinedBasicInfo.nickname = nickname;
                    nPlayerFrinedBasicInfo.player_level = player_level;
                    mSearchedPlayerBasicInfo = nPlayerFrinedBasicInfo;
                    // Appended each time a search misses the cache, so one account can gain
                    // several entries. Both lookups and the reply use the first matching one.
                    AddSearchedPlayerBasicInfo(nPlayerFrinedBasicInfo);
                }
                //更新資料
                NetworkService.Instance.SendServerMessage(request);
            }
        }
    }

    /// <summary>
    /// Ons the get player detail info.
    /// </summary>
    /// <returns>The get player detail info.</returns>
    /// <param name="mo">Mo.</param>
    public void OnGetPlayerDetailInfo(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        GetPlayerDetailInfoResponse response = (GetPlayerDetailInfoResponse)mo;
        // Error replies and null messages raise no callback at all.
        if (response != null && response.error_code == 0)
        {
            playerFriendBasicInfo info = null;

            // The list searched follows mFriendDetailType as set by the latest GetPlayerDetailInfo
            // call.
            switch (mFriendDetailType)
            {
                case CommunityUIComp.CommunityPageType.friend:
                    for (int idx = 0; idx < mFriendBasicInfos.Count; idx++)
                    {
                        // Entries flagged as strangers are skipped, even though they sit in the
                        // friend list.
                        if (mFriendBasicInfos[idx].account_id == response.player_account_id
                            && !mFriendBasicInfos[idx].is_stranger)
                        {
                            // SetFriendDetailInfo changes the entry in place and returns it, so
                            // this assignment stores the same object back.
                            mFriendBasicInfos[idx] = SetFriendDetailInfo(mFriendBasicInfos[idx], mFriendDetailType, response);
                            info = mFriendBasicInfos[idx];
                            break;
                        }
                    }
                    break;
                case CommunityUIComp.CommunityPageType.inviter:
                    for (int idx = 0; idx < mInviterBasicInfos.Count; idx++)
                    {
                        if (mInviterBasicInfos[idx].account_id == response.player_account_id)
                        {
                            mInviterBasicInfos[idx] = SetFriendDetailInfo(mInviterBasicInfos[idx], mFriendDetailType, response);
                            info = mInviterBasicInfos[idx];
                            break;
                        }
                    }
                    break;
                case CommunityUIComp.CommunityPageType.search:
                    int searchedListCount = mSearchedPlayerBasicInfoList.Count;
                    for (int idx = 0; idx < searchedListCount; idx++)
                    {
                        if (mSearchedPlayerBasicInfoList[idx].account_id == response.player_account_id)
                        {
                            // Search entries are updated in place; info is the first match.
                            info = SetFriendDetailInfo(mSearchedPlayerBasicInfoList[idx], mFriendDetailType, response);
                            break;
                        }
                    }
                    break;
                // For none or any other page type, info stays null and the callback receives null.
                default:
                    break;
            }

            if (OnReceiveFriendDetailInfoEnd != null)
            {
                OnReceiveFriendDetailInfoEnd(info);
            }
        }
    }

    /// <summary>
    /// Sets the friend detail info.
    /// </summary>
    /// <returns>The friend detail info.</returns>
    /// <param name="info">Info.</param>
    /// <param name="type">Type.</param>
    /// <param name="response">Response.</param>
    playerFriendBasicInfo SetFriendDetailInfo(playerFriendBasicInfo info, CommunityUIComp.CommunityPageType type, GetPlayerDetailInfoResponse response)
    {
        // is_stranger is true for inviter and search pages and false for friend pages. is_inviter
        // is true only for inviter pages.
        info.is_stranger = type == CommunityUIComp.CommunityPageType.inviter || type == CommunityUIComp.CommunityPageType.search ? true : false;
        info.is_inviter = type == CommunityUIComp.CommunityPageType.inviter ? true : false;
        // Marks the entry so that the next GetPlayerDetailInfo for it answers from the cache.
        info.isGetDetailInfo = true;

        info.invite_code = response.invite_code;
        info.vip_level = response.vip_level;
        info.ultra_skill_level = response.ultra_skill_level;
        info.player_items = response.player_items;

        player_pet_team.row[] teamRows = response.playerPetTeamRows;
        player_pet.row[] petRows = response.playerPetRows;

        // Login time, battle time, gift and link flags, level and leader pet are copied only when
        // the reply has is_more. Otherwise the entry keeps its own values, such as the nickname
        // and level given for a search.
        if (response.is_more)
        {
            info.latest_login = response.latest_login;
            info.invite_battle_time = response.invite_battle_time;
            info.can_send_gift = response.can_send_gift;
            info.is_invited_or_be_invited_or_friend = response.is_invited_or_be_invited_or_friend;
            info.player_level = response.player_level;
            // Also passes the new level for that account to ArenaService.
            ArenaService.Instance.UpdatePlayerLevel(response.player_account_id, response.player_level);
            if (petRows != null)
            {
                foreach (player_pet.row row in petRows)
                {
                    # region 主角寵物
                    // leader_pet becomes the pet row whose id equals main_pet_id. If none matches,
                    // it keeps its previous value.
                    if (row.id == response.main_pet_id)
                    {
                        info.leader_pet = row;
                        break;
                    }
                    # endregion
                }
            }
        }

        // Indexes the reply's pets by row id, so team slots can be filled by looking up pet ids.
        CyterixSTL.Dictionary<int, PetData> petDatas = new CyterixSTL.Dictionary<int, PetData>();
        if (petRows != null)
        {
            for (int i = 0; i < petRows.Length; i++)
            {
                PetData data = new PetData(petRows[i], PetAscription.other);
                petDatas.Add(data.PlayerPetRow.id, data);
            }
        }

        // Always a fresh grid of TotalTeamCount by 6, so earlier team data is discarded even when
        // the reply has no team rows.
        info.playerPetTeams = new PetData[PlayerPetService.Instance.TotalTeamCount, 6];

        if (teamRows != null)
        {
            for (int petTeamIndex = 0; petTeamIndex < PlayerPetService.Instance.TotalTeamCount; petTeamIndex++)
            {
                //隊伍規格表。id為1~3
                for (int idx = 0; idx < teamRows.Length; idx++)
                {
                    // Grid row petTeamIndex holds the team whose team_id is petTeamIndex + 1:
                    // team_id 1 fills row 0 and team_id 3 fills row 2. Team ids outside 1 to
                    // TotalTeamCount are not placed.
                    if (petTeamIndex + 1 == teamRows[idx].team_id)
                    {
                        for (int petIndex = 0; petIndex < 6; petIndex++)
                        {
                            PetData petData = null;
                            // GetPetIDList must return at least six ids. Each slot receives
                            // petData as TryGetValue leaves it, starting from null.
                            petDatas.TryGetValue(teamRows[idx].GetPetIDList()[petIndex], out petData);

                            info.playerPetTeams[petTeamIndex, petIndex] = petData;
                        }
                    }
                }
            }
        }
        // Returns the same object it was given.
        return info;
    }

    /// <summary>
    /// Sets the player detail info.
    /// </summary>
    /// <param name="basicInfo">Basic info.</param>
    public void SetPlayerDetailInfo(playerFriendBasicInfo basicInfo)
    {
        // Passes the entry straight to OnSetPlayerDetailInfo; this class stores nothing.
        if (OnSetPlayerDetailInfo != null)
        {
            OnSetPlayerDetailInfo(basicInfo);
        }
    }

    /// <summary>
    /// Gets the other player basic info.
    /// </summary>
    /// <returns>The other player basic info.</returns>
    /// <param name="player_account_id">Player account identifier.</param>
    playerFriendBasicInfo GetOtherPlayerBasicInfo(int player_account_id)
    {
        // The list searched depends on mFriendDetailType. For none or any other value, null is
        // returned.
        switch (mFriendDetailType)
        {
            case CommunityUIComp.CommunityPageType.friend:
                if (mFriendBasicInfos != null)
                {
                    for (int size = mFriendBasicInfos.Count, idx = 0; idx < size; idx++)
                    {
                        // Matches the same way OnGetPlayerDetailInfo does, skipping entries
                        // flagged as strangers.
                        if (mFriendBasicInfos[idx].account_id == player_account_id
                            && !mFriendBasicInfos[idx].is_stranger)
                        {
                            return mFriendBasicInfos[idx];
                        }
                    }
                }
                break;
            case CommunityUIComp.CommunityPageType.inviter:
                if (mInviterBasicInfos != null)
                {
                    for (int size = mInviterBasicInfos.Count, idx = 0; idx < size; idx++)
                    {
                        if (mInviterBasicInfos[idx].account_id == player_account_id)
                        {
                            return mInviterBasicInfos[idx];
                        }
                    }
                }
                break;
            case CommunityUIComp.CommunityPageType.search:
                int searchedListCount = mSearchedPlayerBasicInfoList.Count;
                for (int idx = 0; idx < searchedListCount; idx++)
                {
                    if (mSearchedPlayerBasicInfoList[idx].account_id == player_account_id)
                    {
                        // Search lookups return the first entry with that id, even if later
                        // duplicates exist.
                        return mSearchedPlayerBasicInfoList[idx];
                    }
                }
                break;
            default:
                break;
        }
        return null;
    }
    /// <summary>
    /// 取得玩家的物品資料
    /// </summary>
    /// <returns>The player item.</returns>
    /// <param name="account_id">Account identifier.</param>
    /// <param name="player_item_id">Player item identifier.</param>
    public player_item.row GetPlayerItem(int account_id, int player_item_id)
    {
        // Uses the list chosen by the current mFriendDetailType, so the latest GetPlayerDetailInfo
        // page type decides where the account is looked for.
        playerFriendBasicInfo nFriendBasicInfo = GetOtherPlayerBasicInfo(account_id);
        if (nFriendBasicInfo != null)
        {
            if (nFriendBasicInfo.player_items != null)
            {
                player_item.row[] items_row = nFriendBasicInfo.player_items;
                int item_count = items_row.Length;
                // Linear search by item row id. The result is null when the player, the items
                // array or the id is absent.
                for (int i = 0; i < item_count; i++)
                {
                    player_item.row nPlayerItemRow = items_row[i];
                    if (nPlayerItemRow.id == player_item_id)
                    {
                        return nPlayerItemRow;
                    }
                }
            }
        }
        return null;
    }
    #endregion
    /// <summary>
    /// 好友SocialPanel相關的資料讀取
    /// </summary>
    /// <param name="need_load_fiend">If set to <c>true</c> need load fiend.</param>
    /// <param name="need_load_inviter">If set to <c>true</c> need load inviter.</param>
    /// <param name="need_load_stranger">If set to <c>true</c> need load stranger.</param>
    public bool LoadSocialData(bool need_load_fiend = true, bool need_load_inviter = true, bool need_load_stranger = false)
    {
        bool is_send = false;
        // Runs only when the refresh timer is up or strangers are requested. Otherwise it returns
        // false and sends nothing, not even the inviter request.
        if (mRefreashFriendDataTimer.IsTimeUp() || need_load_stranger)
        {
            mSearchedPlayerBasicInfo = null;
            // Clearing this flag lets LoadPlayerFriendData send even if data was loaded before.
            mIsLoadedFriendData = false;
            is_send = LoadPlayerFriendData(need_load_fiend, need_load_stranger);
            // The inviter request is sent whether or not the friend request went out.
            if (need_load_inviter) LoadInviterData();
            // The cooldown restarts only if friend data was asked for and sent. Example: a default
            // call with the timer up sends both requests and restarts the timer, and a repeat call
            // ten minutes later returns false. A stranger-only load leaves the timer as it was.
            if (need_load_fiend && is_send) mRefreashFriendDataTimer.Restart();
        }
        return is_send;
    }

    /// <summary>
    /// 開啓其他玩家寵物的詳細資料
    /// </summary>
    /// <param name="playerPetRow">Player pet row.</param>
    /// <param name="playerLevel">玩家等級</param>
    MonsterData mMonsterData = null;
    /// <summary>
    /// Holds the panel found on an earlier call. OnReturn is attached only when the panel is looked
    /// up.
    /// </summary>
    DetailInfoComp mDetailInfoComp;
    /// <summary>
    /// Shows a pet's detail panel. The pet is wrapped in a MonsterData kept between calls, the
    /// panel is found or reused, and Event_FriendInfoUI is then triggered with 2.
    /// </summary>
    public void OpenDetailInformationUI(player_pet.row playerPetRow, int player_level)
    {
        // One's own pet shows the account's own PetData, whose row then stands for the page's in
        // the check below, so a lock set here or on the team page is the same one.
        PetData ownPetData = playerPetRow.account_id == InstanceService<SmartFoxService>.Instance.AccountId ? InstanceService<PlayerPetService>.Instance.GetPetData(playerPetRow.id) : null;
        if (ownPetData != null) playerPetRow = ownPetData.PlayerPetRow;
        // mMonsterData is reused across calls. Its PetData is replaced only when the row differs
        // by reference, so opening the same row object twice keeps the earlier PetData.
        if (mMonsterData == null)
        {
            mMonsterData = new MonsterData();
            // Rows that are not the player's own are still wrapped with PetAscription.self.
            mMonsterData.petData = ownPetData ?? new PetData(playerPetRow, PetAscription.self);

        }
        else if (mMonsterData.petData.PlayerPetRow != playerPetRow)
        {
            mMonsterData.petData = ownPetData ?? new PetData(playerPetRow, PetAscription.self);
        }
        // The panel is looked up again once the cached one has gone with its scene (a destroyed
        // component compares equal to null); each scene that opens a player's page holds one.
        if (mDetailInfoComp == null)
        {
            // The open event is triggered only when the panel has to be looked up; with a cached
            // panel it is skipped.
            GuiService.Instance.TriggerGuiEvent("Event_DetailInformationUI", 1, true);
            BaseUI nDetailUI = GuiService.Instance.GetWidget("CommunityDetailInformation3_Panel");
            if (nDetailUI != null)
            {
                mDetailInfoComp = nDetailUI.GetComponent<DetailInfoComp>();
                if (mDetailInfoComp != null)
                {
                    // Returning from the panel triggers Event_FriendInfoUI with 1.
                    mDetailInfoComp.OnReturn = delegate
                    {
                        GuiService.Instance.TriggerGuiEvent("Event_FriendInfoUI", 1, true);
                    };
                }
            }
        }
        // Receives the shared MonsterData and the level supplied by the caller.
        mDetailInfoComp.ShowDetailInformationPanel(mMonsterData, player_level);

        GuiService.Instance.TriggerGuiEvent("Event_FriendInfoUI", 2, true);
    }
    /// <summary>
    /// Gets the searched player basic info.
    /// </summary>
    /// <returns>The searched player basic info.</returns>
    /// <param name="playerInviteCode">Player invite code.</param>
    public playerFriendBasicInfo GetSearchedPlayerBasicInfo(string playerInviteCode)
    {
        // A null or empty code returns null without searching.
        if (string.IsNullOrEmpty(playerInviteCode))
        {
            return null;
        }
        int size = mSearchedPlayerBasicInfoList.Count;
        for (int i = 0; i < size; i++)
        {
            playerFriendBasicInfo info = mSearchedPlayerBasicInfoList[i];
            // Exact, case-sensitive match against invite_code, which starts as string.Empty and is
            // filled by SetFriendDetailInfo. A placeholder that was never filled cannot match,
            // because empty codes return early.
            if (playerInviteCode.Equals(info.invite_code))
            {
                return info;
            }
        }
        return null;
    }
    /// <summary>
    /// Adds the searched player basic info.
    /// </summary>
    /// <param name="info">Info.</param>
    public void AddSearchedPlayerBasicInfo(playerFriendBasicInfo info)
    {
        // Null is ignored. Duplicates are not checked, so the same account can be added more than
        // once.
        if (info == null)
        {
            return;
        }
        mSearchedPlayerBasicInfoList.Add(info);
    }
    /// <summary>
    /// The player friend basic info.
    /// </summary>
    public class playerFriendBasicInfo
    {
        /// <summary>
        /// The account identifier.
        /// </summary>
        public int account_id;
        /// <summary>
        /// The invite code.
        /// </summary>
        public string invite_code = string.Empty;
        /// <summary>
        /// The can send gift.
        /// </summary>
        public bool can_send_gift;
        /// <summary>
        /// The player level.
        /// </summary>
        public int player_level;
        /// <summary>
        /// The nickname.
        /// </summary>
        public string nickname;
        /// <summary>
        /// The latest login.
        /// </summary>
        public DateTime latest_login;
        /// <summary>
        /// The is stranger.
        /// </summary>
        public bool is_stranger;
        /// <summary>
        /// The is inviter.
        /// </summary>
        public bool is_inviter;
        /// <summary>
        /// The leader pet.
        /// </summary>
        public player_pet.row leader_pet;
        /// <summary>
        /// The invite battle time.
        /// </summary>
        public int invite_battle_time;
        /// <summary>
        /// The can be battle friend.
        /// </summary>
        public bool canBeBattleFriend;
        /// <summary>
        /// The vip leve.
        /// </summary>
        public int vip_level;
        /// <summary>
        /// The ultra skill level.
        /// </summary>
        public int ultra_skill_level;
        /// <summary>
        /// The is get detail info.
        /// </summary>
        public bool isGetDetailInfo;
        /// <summary>
        /// The player pet teams.
        /// </summary>
        public PetData[,] playerPetTeams;
        /// <summary>
        /// The is invited or be invited or friend.
        /// </summary>
        public bool is_invited_or_be_invited_or_friend = false;
        /// <summary>
        /// The player items.
        /// </summary>
        public player_item.row[] player_items;
    }

    /// <summary>
    /// 最後搜尋到的陌生人資料
    /// </summary>
    CyterixSTL.List<playerFriendBasicInfo> mSearchedPlayerBasicInfoList = new CyterixSTL.List<playerFriendBasicInfo>();

    /// <summary>
    /// 當玩家隨機找好友時是否要呼叫Server來取得陌生人資料
    /// </summary>
    bool mNeedRefreshStrangerData = true;

    /// <summary>
    /// 每日系統時間08:00會呼叫此method
    /// </summary>
    public void OnDailyUpdateCountDownEnd()
    {
        // Marks stranger data as stale and passes a full REFREASH_COOLDOWN_TIME to the refresh
        // timer's Update. SetFriendIsUsed also calls this when no stranger is left eligible.
        mNeedRefreshStrangerData = true;
        mRefreashFriendDataTimer.Update(REFREASH_COOLDOWN_TIME);
    }

    /// <summary>
    /// 載入玩家資訊聽過才來處理邪徵人資料
    /// </summary>
    void OnLoadPlayerDataComplete()
    {
        // Reads the saved cooldown once player data has arrived. A value of 0 or less leaves the
        // cooldown off.
        SetInviteBattleCooldown(PlayerDataService.Instance.SelfPlayerData.PlayerMisc._invite_battle_update);
    }
    /// <summary>
    /// 玩家被副本的冷卻時間
    /// </summary>
    bool mIsInviteBattleCooldown = false;
    /// <summary>
    /// Starts the battle-invite cooldown for the given time when it is positive. Other values
    /// change nothing, so a running cooldown stays in place.
    /// </summary>
    public void SetInviteBattleCooldown(int time)
    {
        if (time > 0)
        {
            mIsInviteBattleCooldown = true;
            // Hands ResetInviteBattle to the timer as its callback, then restarts the timer.
            mBattleFriendTimer.SetTime(time, false, ResetInviteBattle);
            mBattleFriendTimer.Restart();
        }
    }
    /// <summary>
    /// Ends the cooldown and makes every friend battle-eligible again. Strangers keep their flags.
    /// </summary>
    void ResetInviteBattle()
    {
        mIsInviteBattleCooldown = false;

        for (int idx = 0; idx < mFriendBasicInfos.Count; idx++)
        {
            mFriendBasicInfos[idx].canBeBattleFriend = true;
        }
    }

    /// <summary>
    /// Empties only the searched-player list. The friend, inviter and stranger lists and
    /// mSearchedPlayerBasicInfo are kept.
    /// </summary>
    public void ClearData()
    {
        if (mSearchedPlayerBasicInfoList != null)
            mSearchedPlayerBasicInfoList.Clear();
    }

    #region Delegate
    /// <summary>
    /// On  delete friend func ptr.
    /// </summary>
    public delegate void OnDeleteFriendFunPtr(playerFriendBasicInfo friendBasicInfo);
    /// <summary>
    /// On invite as friend result func ptr.
    /// </summary>
    public delegate void OnInviteAsFriendResultFunPtr();

    /// <summary>
    /// Used by OnRefreshPlayerFriendGift with the entry whose can_send_gift was just cleared.
    /// </summary>
    public delegate void OnSendGiftToFriendFunPtr(playerFriendBasicInfo friendBasicInfo);

    /// <summary>
    /// Signature of the OnRefreshPlayerFriend event, raised after friend-list changes.
    /// </summary>
    public delegate void OnRefreshPlayerFriendFunPtr();

    /// <summary>
    /// Signature of OnRefreshInviter, raised after the inviter list is rebuilt.
    /// </summary>
    public delegate void OnRefreshInvitrFunPtr();

    /// <summary>
    /// Used for both accept and reject notifications. The entry passed is the one leaving the
    /// inviter list.
    /// </summary>
    public delegate void OnAcceptRejectInviteFunPtr(playerFriendBasicInfo InviterBasicInfo);

    public delegate void OnRefreshInviterCountFunPtr(int count);

    /// <summary>
    /// Used by OnSetPlayerDetailInfo and OnReceiveFriendDetailInfoEnd. The latter receives null
    /// when a detail reply matches no entry.
    /// </summary>
    public delegate void OnFriendInfoFunptr(playerFriendBasicInfo basicinfo);


    #endregion
}
