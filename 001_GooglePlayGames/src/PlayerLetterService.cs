/*
 * Keeps the client's cached list of player letters in step with the server. Requests go out
 * through NetworkService, and the replies come back through handlers that OnInit registers on
 * SmartFoxService. Loaded pages are merged into mPlayerLetterRows, kept sorted newest-first by id,
 * and tagged with FirstLetter/LastLetter markers so later requests know where to continue and
 * where a gap lies in the middle. Claiming one or all rewards removes the claimed rows, grants the
 * items, and queues the rewards for ShowRewardWindowUI, which shows them one window at a time. UI
 * code listens through the public delegate fields, and a countdown ticked in OnUpdate limits how
 * often reopening the letter UI forces a reload.
 */
using UnityEngine;
using System;
using System.Linq;
using Cyterix;
using CyterixSTL;

/// <summary>
/// Results reach the UI only through the public delegate fields below, and each one is checked for
/// null before it is invoked, so a missing subscriber just skips that notification.
/// </summary>
public class PlayerLetterService : InstanceService<PlayerLetterService>
{
    public delegate void OnLoadPlayerLetterFunPtr(player_letter.row[] player_letter_rows);
    public delegate void OnDeletePlayerLetterFunPtr();
    public delegate void OnGetPlayerLetterRewardFunPtr(player_letter.row player_letter_row);
    public delegate void OnGetAllPlayerLetterRewardFunPtr();
    public delegate void OnSetAnnounceLetterUIFunptr(int letter_id);
    public delegate void OnRefreshNewLetterCountFunPtr(int count);

    //一次讀取信件數量
    public const int LoadLetterCountOnce = 20;
    /// <summary>
    /// Starting value of the reopen countdown. OnUpdate subtracts RealDeltaTime from it, so a
    /// reopen forces a reload only after this much real time has passed while the UI was closed.
    /// </summary>
    private const int mCanGetNewestLetterCountDownTime = 300;

    public OnLoadPlayerLetterFunPtr OnLoadPlayerLetterEnd;
    public OnDeletePlayerLetterFunPtr OnDeletePlayerLetterEnd;
    public OnGetPlayerLetterRewardFunPtr OnGetPlayerLetterRewardEnd;
    /// <summary>
    /// Invoked only for the two expiry error codes in OnGetPlayerLetterReward, before the row is
    /// taken out of the cache.
    /// </summary>
    public OnGetPlayerLetterRewardFunPtr OnRemovePlayerLetter;          //移除已經過期或領取過的信件
    public OnGetAllPlayerLetterRewardFunPtr OnGetAllPlayerReward;
    public OnSetAnnounceLetterUIFunptr OnSetAnnounce;
    /// <summary>
    /// Fired by the TotalLetterCount setter for every value it accepts.
    /// </summary>
    public OnRefreshNewLetterCountFunPtr OnRefreshNewLetterCount;

    /// <summary>
    /// OnLoadPlayerLetter re-sorts this by descending id, so index 0 is the newest cached letter
    /// and the last index is the oldest one loaded so far.
    /// </summary>
    private List<player_letter.row> mPlayerLetterRows = new List<player_letter.row>();
    
    //玩家信件數量
    private int mTotalLetterCount = 0;
    /// <summary>
    /// Comma-separated ids collected by ReadPlayerAnnounceLetter until SendIsReadAnnounceLetter
    /// sends them and empties the string.
    /// </summary>
    private string mReadAnnounceLetterIds = string.Empty;
    private bool mIsLetterUIVisible = false;
    /// <summary>
    /// Chooses the message template in ShowRewardWindowUI: true after a claim-all reply, false
    /// after a single claim.
    /// </summary>
    private bool mIsGetAllReward = false;
    /// <summary>
    /// The letter whose single reward is being shown; its type picks the message text.
    /// </summary>
    private player_letter.row mPlayerLetterRow = null;
    /// <summary>
    /// Queue of rewards waiting to be shown. ShowRewardWindowUI always takes index 0.
    /// </summary>
    private List<RewardInfo> mLetterRewardBasicInfos = new List<RewardInfo>();
    /// <summary>
    /// Cleared by the first load reply. While it is true, OnUpdate does not run the countdown.
    /// </summary>
    private bool mIsFirstTimeLoadLetter = true;
    private float mCanGetNewestLetterCountdown = mCanGetNewestLetterCountDownTime;
    /// <summary>
    /// Blocks overlapping LoadPlayerLetter requests. OnLoadPlayerLetter clears it on every call,
    /// whatever the reply type or error.
    /// </summary>
    private bool mIsRequestLetter = false;

    public int TotalLetterCount
    {
        get { return mTotalLetterCount; }
        set
        {
            // A negative value is logged and dropped, with no change and no event. For example,
            // TotalLetterCount-- at 0 tries -1 and the count stays 0.
            if (value < 0)
            {
                CyterixDebug.Log(CyterixDebug.Type.error, CyterixDebug.Level.Important, "On PlayerLetterService.TotalLetterCount, LetterCount is smaller than zero");
                return;
            }
            mTotalLetterCount = value;
            if (OnRefreshNewLetterCount != null)
                OnRefreshNewLetterCount(value);
        }
    }

    public List<player_letter.row> PlayerLetterRows
    {
        get { return mPlayerLetterRows; }
    }

    public bool IsFirstTimeLoadLatter
    {
        get { return mIsFirstTimeLoadLetter; }
    }

    public bool IsLetterUIVisible
    {
        set 
        { 
            mIsLetterUIVisible = value;
            // Closing the UI restarts the full countdown, which only ticks while the UI stays
            // closed. Reopening 100 units later leaves 200, so LoadPlayerLetter(true) sends no
            // request.
            if (!mIsLetterUIVisible)
                mCanGetNewestLetterCountdown = mCanGetNewestLetterCountDownTime;
        }
    }

    protected override void OnInit()
    {
        if (!SmartFoxService.IsNull())
        {
            // Routes the three reply types to their handlers. OnCompDestroy must unregister
            // exactly the same pairs.
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER), this.OnLoadPlayerLetter);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_LETTER_REWARD), this.OnGetPlayerLetterReward);
            SmartFoxService.Instance.RegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ALL_PLAYER_LETTER_REWARD), this.OnGetAllPlayerLetterReward);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.error, CyterixDebug.Level.Important, this + " SmartFoxService is null!!!");
        }
    }

    protected override void OnCompDestroy()
    {
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER), this.OnLoadPlayerLetter);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_LETTER_REWARD), this.OnGetPlayerLetterReward);
            SmartFoxService.Instance.UnRegisterMessageHandler(
                CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ALL_PLAYER_LETTER_REWARD), this.OnGetAllPlayerLetterReward);
        }
    }

    protected override void OnUpdate(float dt)
    {
        // Ticks only after the first load has arrived and while the UI is hidden, and stops once
        // the value reaches zero or below.
        if (mCanGetNewestLetterCountdown > 0 && !mIsFirstTimeLoadLetter && !mIsLetterUIVisible)
        {
            mCanGetNewestLetterCountdown -= InstanceService<SingletonService>.Instance.RealDeltaTime;
        }
    }

    //讀取信件第一次進遊戲時讀取信件
    public void LoadPlayerLetterFirstTime()
    {
        // Anything already cached makes this a no-op, so it only matters before the first page
        // arrives.
        if (PlayerLetterRows.Count > 0)
            return;

        if (!NetworkService.IsNull())
        {
            // Registers the first-time message type together with the regular load type before
            // sending. OnLoadPlayerLetter is the only load handler this class registers.
            NetworkService.Instance.AddExtraMessageType(
            CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER_FIRST_TIME),
            CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER));

            LoadPlayerLetterFirstTimeRequest request = new LoadPlayerLetterFirstTimeRequest();
            request.count = LoadLetterCountOnce;

            NetworkService.Instance.SendServerMessage(request);
        }
    }

    //首先需要判斷是否是打開信件UI或是遊戲更新畫面時讀取信件, 重新打開信件UI時超過設定的冷卻時間才會強制更新信件列表
    public void LoadPlayerLetter(bool isReOpenLetterUI, int[] firstLastLoadLetterId = null)
    {
        // Reopening inside the cooldown sends nothing and fires OnLoadPlayerLetterEnd(null), so
        // listeners keep using the cached list.
        if (isReOpenLetterUI)
        {
            if (mCanGetNewestLetterCountdown > 0)
            {
                if (OnLoadPlayerLetterEnd != null)
                {
                    OnLoadPlayerLetterEnd(null);
                }
                return;
            }
        }
        else
        {
            // A paging load stops when everything counted is cached. With 20 cached and a total of
            // 20 it returns; with 20 cached and a total of 35 it goes on.
            if (PlayerLetterRows.Count > 0 && PlayerLetterRows.Count == mTotalLetterCount)
                return;
        }
        // mIsRequestLetter lets only one load be in flight until OnLoadPlayerLetter clears it.
        if (!NetworkService.IsNull() && !mIsRequestLetter)
        {
            LoadPlayerLetterRequest request = new LoadPlayerLetterRequest();

            // After the cooldown, a reopen sends the id of row 0, the newest cached letter, or 0
            // when nothing is cached, along with the reopen flag.
            if (isReOpenLetterUI && mCanGetNewestLetterCountdown <= 0)
            {
                var firstRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.FirstLetter, false);
                if (firstRow != null)
                    request.load_first_letter_id = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.FirstLetter, false).id;
                else
                    request.load_first_letter_id = 0;
                request.is_reopen_ui = isReOpenLetterUI;
            }
            else
            {
                // An explicit range reads index 0 as the first id and index 1 as the last id, so
                // the array needs at least two elements.
                if (firstLastLoadLetterId != null)
                {
                    request.load_first_letter_id = firstLastLoadLetterId[0];
                    request.load_last_letter_id = firstLastLoadLetterId[1];
                }
                else
                {
                    // Plain paging continues after the oldest cached id. With an empty cache,
                    // load_last_letter_id keeps its default.
                    if (PlayerLetterRows.Count > 0)
                        request.load_last_letter_id = PlayerLetterRows[PlayerLetterRows.Count - 1].id;
                }
            }

            mIsRequestLetter = true;
            request.count = LoadLetterCountOnce;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    //讀取信件列表
    private void OnLoadPlayerLetter(CyterixMessageObject mo)
    {
        // The waiting box is hidden even when the message is not a LoadPlayerLetterResponse.
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        LoadPlayerLetterResponse response = mo as LoadPlayerLetterResponse;

        if (response != null)
        {
            // Any reply of the right type clears the flag, and that lets OnUpdate start the
            // countdown.
            if (mIsFirstTimeLoadLetter)
                mIsFirstTimeLoadLetter = false;
            
            if (response.error_code == 0)
            {
                if (response.player_letter_rows != null)
                {
                    for (int i = 0; i < response.player_letter_rows.Length; i++)
                    {
                        // The inner loop only logs when another object with the same id is already
                        // cached; the row is still added.
                        if (!mPlayerLetterRows.Contains(response.player_letter_rows[i]))
                        {
                            for (int j = 0; j < mPlayerLetterRows.Count; j++)
                            {
                                if (mPlayerLetterRows[j].id == response.player_letter_rows[i].id)
                                {
                                    CyterixDebug.Log(CyterixDebug.Type.warning, CyterixDebug.Level.Low, "download the same playerLetterRow! id:" + response.player_letter_rows[i].id);
                                }
                            }
                            // The first row of a reply is tagged FirstLetter when the cache is
                            // empty or its id is above the current newest. Newest 50 with a reply
                            // starting at 57 tags it; a reply starting at 42 does not.
                            if (i == 0 && (mPlayerLetterRows.Count == 0 || response.player_letter_rows[i].id > mPlayerLetterRows[0].id))
                                response.player_letter_rows[i]._download_letter_type = player_letter.row.DownloadLetterType.FirstLetter;
                            // Only a full page of LoadLetterCountOnce rows tags its final row
                            // LastLetter; a shorter page leaves it untagged.
                            if (i == response.player_letter_rows.Length - 1 && response.player_letter_rows.Length >= LoadLetterCountOnce)
                                response.player_letter_rows[i]._download_letter_type = player_letter.row.DownloadLetterType.LastLetter;
                            mPlayerLetterRows.Add(response.player_letter_rows[i]);

                        }
                    }

                    // Sorts newest-first by id. GetFirstOrLastLoadLetter relies on this order for
                    // its ends and its middle scans.
                    mPlayerLetterRows.Sort(delegate(player_letter.row xRow, player_letter.row yRow)
                    {
                        return yRow.id.CompareTo(xRow.id);
                    });

                    // For a ranged reply, a page shorter than 20 clears the middle markers, and a
                    // middle LastLetter still newer than this reply's oldest row loses its tag.
                    if (response.load_first_letter_id > 0 && response.load_last_letter_id > 0)
                    {
                        if (response.player_letter_rows.Length < LoadLetterCountOnce)
                        {
                            SetCenterLetterToNone();
                        }
                        player_letter.row lastRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.LastLetter, true);
                        if (lastRow != null && lastRow.id > response.player_letter_rows[(response.player_letter_rows.Length - 1)].id)
                        {
                            lastRow._download_letter_type = player_letter.row.DownloadLetterType.none;
                        }
                    }
                    // When the total grew by exactly the number of rows received, the middle
                    // markers are cleared. Total 30, a reported 33 and 3 rows gives 33 - 30 = 3,
                    // so they are cleared.
                    if (TotalLetterCount > 0 && response.total_letter_count > 0
                        && TotalLetterCount != response.total_letter_count
                        && response.total_letter_count - TotalLetterCount == response.player_letter_rows.Length)
                    {
                        SetCenterLetterToNone();
                    }
                    // A middle LastLetter newer than the oldest cached row is untagged, but only
                    // when no middle FirstLetter remains to pair with it.
                    player_letter.row centerLastRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.LastLetter, true);
                    if (centerLastRow != null && centerLastRow.id > GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.LastLetter, false).id)
                    {
                        player_letter.row centerFirstRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.FirstLetter, true);
                        if (centerFirstRow == null)
                            centerLastRow._download_letter_type = player_letter.row.DownloadLetterType.none;
                    }
                }
                else if (response.player_letter_rows == null && response.load_first_letter_id > 0 && response.load_last_letter_id > 0)
                {
                    SetCenterLetterToNone();
                }

                // Only a positive server total replaces the count; 0 leaves the current value.
                if (response.total_letter_count > 0)
                    TotalLetterCount = response.total_letter_count;

                // Listeners get only this reply's rows, which may be null, not the whole cache.
                if (OnLoadPlayerLetterEnd != null)
                {
                    OnLoadPlayerLetterEnd(response.player_letter_rows);
                }
            }
        }

        mIsRequestLetter = false;
    }

    public void ReadPlayerAnnounceLetter(int letterId)
    {
        if (!string.IsNullOrEmpty(mReadAnnounceLetterIds))
        {
            mReadAnnounceLetterIds += ",";
        }
        // Calls with 5 and then 9 build the string "5,9".
        mReadAnnounceLetterIds += letterId;

    }

    public void SendIsReadAnnounceLetter()
    {
        if (!string.IsNullOrEmpty(mReadAnnounceLetterIds))
        {
            if (!NetworkService.IsNull())
            {
                ReadPlayerLetterRequest request = new ReadPlayerLetterRequest();
                request.letter_ids = mReadAnnounceLetterIds;
                // The count comes from splitting the buffer, so "5,9" gives 2. The buffer is
                // cleared whether or not a request was sent.
                request.count = mReadAnnounceLetterIds.Split(',').Count();
                NetworkService.Instance.SendServerMessage(request, false);
            }
            mReadAnnounceLetterIds = string.Empty;
        }
    }

    //領取信件獎勵
    public void GetPlayerLetterReward(int letter_id)
    {
        // Nothing changes locally until OnGetPlayerLetterReward handles the reply.
        if (!NetworkService.IsNull())
        {
            GetPlayerLetterRewardRequest request = new GetPlayerLetterRewardRequest();
            request.letter_id = letter_id;

            NetworkService.Instance.SendServerMessage(request);
        }
    }

    private void OnGetPlayerLetterReward(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        GetPlayerLetterRewardResponse response = mo as GetPlayerLetterRewardResponse;

        if (response != null)
        {
            if (response.error_code == 0)
            {

                player_letter.row row = GetPlayerLetterRow(response.letter_id);
                if (mPlayerLetterRows != null)
                {
                    // The row leaves the cache before OnGetPlayerLetterRewardEnd fires, so
                    // listeners see the updated list.
                    mPlayerLetterRows.Remove(row);
                    if (OnGetPlayerLetterRewardEnd != null)
                    {
                        OnGetPlayerLetterRewardEnd(row);
                    }
                    RewardInfo rewardInfo = response.reward_info;
                    InstanceService<RewardService>.Instance.GiveItem(response.reward_info);
                    // Queues the reward. Setting mIsGetAllReward to false and storing the row
                    // makes ShowRewardWindowUI use the single-letter texts.
                    mLetterRewardBasicInfos.Add(rewardInfo);
                    mIsGetAllReward = false;
                    mPlayerLetterRow = row;
                    ShowRewardWindowUI();
                    InstanceService<StageService>.Instance.TriggerNewMissions(response.missionsTriggered, null);
                }
                // Decrements through the setter, which refuses to go below zero.
                TotalLetterCount--;

            }
            else
            {
                // 60032 shows the pet-backpack-space text; every other code shows the text looked
                // up by the code itself.
                switch (response.error_code)
                {
                    case 60032:
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.PetBackpackSpaceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        break;
                    default:
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        break;
                }

                //解決信件已經過期導致此信件過期時間超時的問題
                if (response.error_code == 60033 || response.error_code == 60042)
                {
                    // The row is dropped and the count decremented only when OnRemovePlayerLetter
                    // has a subscriber.
                    if (OnRemovePlayerLetter != null)
                    {
                        player_letter.row row = GetPlayerLetterRow(response.letter_id);
                        if (row != null)
                        {
                            OnRemovePlayerLetter(row);
                            mPlayerLetterRows.Remove(row);
                        }
                        TotalLetterCount--;
                    }
                }

            }
        }
    }

    public void GetAllPlayerLetterReward()
    {
        if (!NetworkService.IsNull())
        {
            GetAllPlayerLetterRewardRequest request = new GetAllPlayerLetterRewardRequest();
            // Sends the oldest cached id, or 0 when nothing is cached, plus the page size.
            if (PlayerLetterRows.Count == 0)
                request.load_last_letter_id = 0;
            else
                request.load_last_letter_id = PlayerLetterRows[PlayerLetterRows.Count - 1].id;
            request.count = LoadLetterCountOnce;
            NetworkService.Instance.SendServerMessage(request);
        }
    }

    private void OnGetAllPlayerLetterReward(CyterixMessageObject mo)
    {
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        GetAllPlayerLetterRewardResponse response = mo as GetAllPlayerLetterRewardResponse;
        if (response != null)
        {
            RewardInfo[] infos = response.reward_infos;
            // Success is judged by whether any rewards came back, not by error_code. A reply with
            // rewards and code 60032 still takes this path.
            int count = infos == null ? 0 : infos.Length;
            if (count > 0)
            {
                List<player_letter.row> DetedLetterRows = new List<player_letter.row>();

                if (!string.IsNullOrEmpty(response.letter_ids))
                {
                    // Each returned id string is compared with each cached row's id.ToString().
                    // Matches are collected first and removed afterwards, so the list is not
                    // changed while it is being scanned.
                    string[] letterIds = response.letter_ids.Split(',');
                    for (int j = 0; j < letterIds.Length; j++)
                    {
                        for (int i = 0; i < mPlayerLetterRows.Count; i++)
                        {
                            if (letterIds[j] == mPlayerLetterRows[i].id.ToString())
                            {
                                DetedLetterRows.Add(mPlayerLetterRows[i]);
                            }
                        }
                    }
                    for (int i = 0; i < DetedLetterRows.Count; i++)
                    {
                        mPlayerLetterRows.Remove(DetedLetterRows[i]);
                    }
                }

                InstanceService<RewardService>.Instance.GiveItem(infos);
                mLetterRewardBasicInfos.AddRange(infos);

                if (response.error_code == 60032 || response.error_code == 60103)
                {
                    // Raising this flag makes ShowRewardWindowUI show the over-limit notice once
                    // after the last reward window.
                    InstanceService<RewardService>.Instance.ShowPetReachMax = true;
                }

                // New rows are appended here without a re-sort or any download tags.
                if (response.player_letter_rows != null)
                {
                    for (int i = 0; i < response.player_letter_rows.Length; i++)
                    {
                        if (!mPlayerLetterRows.Contains(response.player_letter_rows[i]))
                        {
                            mPlayerLetterRows.Add(response.player_letter_rows[i]);
                        }
                    }
                }

                // Replaced without a positivity check; the setter still drops negative values.
                TotalLetterCount = response.total_letter_count;
                if (OnGetAllPlayerReward != null)
                {
                    // Listeners are told only when rows were removed or new rows arrived.
                    if (DetedLetterRows.Count > 0 || response.player_letter_rows != null)
                    {
                        OnGetAllPlayerReward();
                    }
                }
                // Set before the window chain starts, so every queued reward uses the claim-all
                // template.
                mIsGetAllReward = true;
                ShowRewardWindowUI();
                InstanceService<StageService>.Instance.TriggerNewMissions(response.missionsTriggered, null);
            }
            else
            {
                // With no rewards, only 60032, 60042 and 60103 show a message; any other code
                // shows nothing.
                switch (response.error_code)
                {
                    case 60032:
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.PetBackpackSpaceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        break;
                    case 60042:
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        break;
                    case 60103:
                        InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GetAllLetterAndResourceIsOverLimit), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        break;
                }

            }
        }
    }

    public void SetAnnounceLetterUI(int letter_id)
    {
        if (OnSetAnnounce != null)
            OnSetAnnounce(letter_id);
    }
    //最主要顯示時機是在取得信件及取得普通領取物都會根據當初獲得的額外資訊顯示不同的顯示文字
    private void ShowRewardWindowUI()
    {
        if (mLetterRewardBasicInfos.Count > 0)
        {
            InstanceService<AudioService>.Instance.StopOneShot("ui_act_018.ogg");
            RewardInfo rewardInfo = mLetterRewardBasicInfos[0];
            IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(rewardInfo.type, rewardInfo.ref_id);
            if (item == null)
            {
                // A reward with no item definition is dropped and the method recurses to the next
                // one, so a run of unknown rewards is skipped in a single call.
                mLetterRewardBasicInfos.Remove(rewardInfo);
                ShowRewardWindowUI();
            }
            else
            {
                string name = item.Text;
                string receiveStr = string.Empty;
                if (mIsGetAllReward)
                {
                    receiveStr = NameConvention.GetMessageStr(TextConfig.GetRewardMessage5, false, name, rewardInfo.count);
                }
                else
                {
                    // Uses the row stored by the single-claim handler; the claim-all path never
                    // reaches this switch.
                    switch (mPlayerLetterRow.letter_type)
                    {
                        case player_letter.row.LetterType.static_system:
                            if (mPlayerLetterRow.reward_type == (int)ItemType.text && mPlayerLetterRow.reward_id == (int)ItemTextType.FP)
                            {
                                int getPointPerBattle = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Friend_Point_Get_After_Battle);
                                // Integer division: 50 points at 10 per battle gives 5 battles,
                                // and 55 points also gives 5.
                                int battleCount = rewardInfo.count / getPointPerBattle;
                                receiveStr = NameConvention.GetMessageStr(TextConfig.GetRewardMessage2, false, battleCount, name, rewardInfo.count);
                            }
                            // Used when the friend-point text did not apply, whether the reward is
                            // of another type or id.
                            if (receiveStr.Length == 0)
                            {
                                string reward_count = NameConvention.GetResourceValue((int)rewardInfo.type, rewardInfo.ref_id, rewardInfo.count);
                                receiveStr = NameConvention.GetMessageStr(TextConfig.GetRewardMessage4, false, name, reward_count);
                            }
                            break;
                        case player_letter.row.LetterType.arena_rank:
                            // The arena text puts the letter's content before the item name and
                            // count.
                            receiveStr = NameConvention.GetMessageStr(TextConfig.GetRewardMessage3, false, mPlayerLetterRow.content, name, rewardInfo.count);
                            break;
                        default:
                            string resource_count = NameConvention.GetResourceValue((int)rewardInfo.type, rewardInfo.ref_id, rewardInfo.count);
                            receiveStr = NameConvention.GetMessageStr(TextConfig.GetRewardMessage4, false, name, resource_count);
                            break;
                    }
                }


                GuiState state = GuiState.ReceiveRewardWindow;
                if (rewardInfo.type == ItemType.pet)
                {
                    // Pet rewards open a different window state.
                    state = GuiState.ReceiveNewPetWindow;
                }
                ReceiveRewardWindowComp.Instance().ShowRewardData(item, receiveStr, state, ShowRewardWindowUI);
                // The head is removed after it has been handed to the window, so the callback's
                // next call sees the following reward.
                mLetterRewardBasicInfos.Remove(rewardInfo);
            }

        }
        else
        {
            if (InstanceService<RewardService>.Instance.ShowPetReachMax)
            {
                InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GetAllLetterAndResourceIsOverLimit), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                InstanceService<RewardService>.Instance.ShowPetReachMax = false;
            }
        }
    }

    public string getSpriteName(ItemType rewardType, int reward_id)
    {
        string spriteName = string.Empty;

        // Resolves the icon through the same reward lookup that ShowRewardWindowUI uses.
        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(rewardType, reward_id);
        spriteName = item.Icon;

        return spriteName;
    }

    public player_letter.row GetPlayerLetterRow(int letter_id)
    {
        // Linear search by id; returns null for a letter that is not cached.
        for (int i = 0; i < mPlayerLetterRows.Count; i++)
        {
            if (mPlayerLetterRows[i].id == letter_id)
            {
                return mPlayerLetterRows[i];
            }
        }
        return null;
    }

    public player_letter.row GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType type, bool isLoadCenterLetter = false)
    {
        switch (type)
        {
            case player_letter.row.DownloadLetterType.FirstLetter:
                // Without the center flag, the ends of the newest-first list are returned: index 0
                // for FirstLetter and the last index for LastLetter.
                if (!isLoadCenterLetter && mPlayerLetterRows != null && mPlayerLetterRows.Count > 0)
                {
                    return mPlayerLetterRows[0];
                }
                // A center search skips both ends, so with 5 rows it checks indexes 1 to 3. It
                // returns the newest tagged row, and null when none is tagged or there are fewer
                // than 3 rows.
                for (int i = 1; i < mPlayerLetterRows.Count - 1; i++)
                {
                    if (mPlayerLetterRows[i]._download_letter_type == player_letter.row.DownloadLetterType.FirstLetter)
                    {
                        return mPlayerLetterRows[i];
                    }
                }
                break;
            case player_letter.row.DownloadLetterType.LastLetter:
                if (!isLoadCenterLetter)
                {
                    return mPlayerLetterRows[mPlayerLetterRows.Count - 1];
                }
                for (int i = 1; i < mPlayerLetterRows.Count - 1; i++)
                {
                    if (mPlayerLetterRows[i]._download_letter_type == player_letter.row.DownloadLetterType.LastLetter)
                    {
                        return mPlayerLetterRows[i];
                    }
                }
                break;
        }
        return null;
    }

    private void SetCenterLetterToNone()
    {
        // Clears at most one middle marker of each kind, the newest, because the center search
        // stops at the first match.
        player_letter.row lastRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.LastLetter, true);
        if (lastRow != null)
            lastRow._download_letter_type = player_letter.row.DownloadLetterType.none;
        player_letter.row firstRow = GetFirstOrLastLoadLetter(player_letter.row.DownloadLetterType.FirstLetter, true);
        if (firstRow != null)
            firstRow._download_letter_type = player_letter.row.DownloadLetterType.none;
    }
}
