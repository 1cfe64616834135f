/*
 * Binds one player letter row to a list entry and handles that entry's action button. The ListItem
 * calls OnRefreshData with the row as user data. That method stores the row in mPlayerLetterRow
 * and fills sender, title and keynote according to the letter type. SetLastDays, SetRewardIcon and
 * the button state then read the stored row, so they must run after it is set.
 * OnFunctionButtonClick uses the same stored row either to open the announce panel and mark the
 * letter read, or to check capacity limits and ask PlayerLetterService for the reward.
 */
using Cyterix;
using System;
using System.Text;

public class PlayerLetterListItemComp : CyterixComponent
{
    /// <summary>
    /// This budget is in bytes, not characters, as counted by GetByteCount for announce keynotes; a
    /// longer keynote is cut and ends in "...".
    /// </summary>
    private const int mShowKeynoteMaxLength = 60;
    /// <summary>
    /// Holds the last row bound by OnRefreshData; it is null until the first refresh, and
    /// OnFunctionButtonClick checks for that before acting.
    /// </summary>
    private player_letter.row mPlayerLetterRow;

    private BaseUI mUI;
    private ListItem mListItem;
    //Mail Items
    private Image mNewImage;
    private EditText mFromNameText;
    private EditText mLatterLastTimeText;
    private EditText mLetterTitleText;
    private EditText mLetterKeynoteText;
    private Button mFunctionButton;

    private BaseUI mLettleRewardItemUI;
    private IconManage mIconManage;

    public PlayerLetterListItemComp()
    { 
    }

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();
        // Without a ListItem this component never receives rows, so the button handler does
        // nothing until mPlayerLetterRow is set.
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }
        mNewImage = mUI.GetChild("IsNewIcon") as Image;
        mFromNameText = mUI.GetChild("FromImage/FromNameText") as EditText;
        mLatterLastTimeText = mUI.GetChild("LetterLastTimeText") as EditText;
        mLetterTitleText = mUI.GetChild("LetterTitleText") as EditText;
        mLetterKeynoteText = mUI.GetChild("LetterKeynoteText") as EditText;
        mLettleRewardItemUI = mUI.GetChild("LettleRewardItem");
        // The IconManage sits on the reward slot, and SetRewardIcon switches it between pet and
        // item icons.
        mIconManage = mLettleRewardItemUI.GetComponent<IconManage>();
        mFunctionButton = mUI.GetChild("FunctionButton") as Button;
        mFunctionButton.OnMouseClick = OnFunctionButtonClick;
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }
        player_letter.row playLetter = (player_letter.row)userData;
        if(playLetter != null)
        {
            mPlayerLetterRow = playLetter;

            // rewardItem stays null for letters without a reward or when the lookup fails. In that
            // case the keynote helpers return empty text and the button is disabled for
            // non-announce letters.
            IItem rewardItem = null;

            string itemName = string.Empty;
            // The reward is looked up only for letters that carry one; itemName stays empty
            // otherwise, which makes GetLetterKeynote return an empty string.
            if (playLetter.reward_type != (int)ItemType.none)
            {
                rewardItem = InstanceService<RewardService>.Instance.GetRewardInfo((ItemType)mPlayerLetterRow.reward_type, mPlayerLetterRow.reward_id);
                if (rewardItem != null)
                {
                    itemName = rewardItem.Text;
                }
                else
                {
                    itemName = string.Empty;
                    CyterixDebug.Log(CyterixDebug.Type.Common, CyterixDebug.Level.Warning, "letterId:" + playLetter.id + ",rewardItem=null!,Itemtype:" + (ItemType)mPlayerLetterRow.reward_type + ",id:" + mPlayerLetterRow.reward_id);
                }
            }

            // Each case fills sender, title and keynote; a letter type with no case leaves the
            // texts from the previous binding in place.
            player_letter.row.LetterType mailType = playLetter.letter_type;
            switch(mailType)
            {
                case (player_letter.row.LetterType.announce) :
                    mFromNameText.Text = playLetter._name;
                    mLetterTitleText.Text = playLetter._title;

                    string letterKeynote = playLetter._keynote;
                    
                    // Worked example: with one byte per character, a 70-character keynote counts
                    // 70, which is more than 60. The loop passes 60 at i = 60, so the first 60
                    // characters are kept and "..." is appended. A character that encodes to two
                    // bytes adds 2 to num, so fewer characters fit.
                    if (GetByteCount(letterKeynote) > mShowKeynoteMaxLength)
                    {
                        int num = 0;
                        char[] chars = letterKeynote.ToCharArray();
                        for (int i = 0; i < chars.Length; i++)
                        {
                            // Bytes are added one character at a time so the cut falls on a
                            // character boundary and never inside a multi-byte sequence.
                            num += GetByteCount(chars[i].ToString());

                            if (num > mShowKeynoteMaxLength)
                            {
                                letterKeynote = letterKeynote.Substring(0, i) + "...";
                                break;
                            }
                        }
                    }

                    // A null keynote passes the length check because GetByteCount returns 0 for
                    // it; it ends here as empty text plus a warning.
                    if (letterKeynote != null)
                    {
                        mLetterKeynoteText.Text = letterKeynote;
                    }
                    else
                    {
                        mLetterKeynoteText.Text = string.Empty;
                        CyterixDebug.Log(CyterixDebug.Type.Common, CyterixDebug.Level.Warning, "PlayerletterId:" + playLetter.id + ",fromId:" + playLetter.from_id + ",type:announce,keynote=null! Check player_annouce and player_letter has the correct data");
                    }
                    break;
                case (player_letter.row.LetterType.system):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = playLetter._title;
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.arena_rank):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.Arena);
                    mLetterTitleText.Text = NameConvention.GetMessageStr(TextConfig.ArenaRankRewardInfo);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.login_reward):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.LoginReward);
                    mLetterTitleText.Text = NameConvention.GetMessageStr(50201);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.friend_gift):
                    mFromNameText.Text = playLetter._nickname;
                    mLetterTitleText.Text = NameConvention.GetMessageStr(TextConfig.GiftFromFriendInfo, false, playLetter._nickname);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.resource_full):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = NameConvention.GetMessageStr(TextConfig.BackPackIsFull, false, playLetter._nickname);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.invite_gift):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = NameConvention.GetMessageStr(TextConfig.InviteGife, false, playLetter._nickname);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.star_reward):
                    // For this type, content holds the mission row id as text; Convert.ToInt32
                    // turns null into 0. A missing row leaves mission_text empty, so the formatted
                    // title and info still show.
                    TableService.Table t_mission = InstanceService<TableService>.Instance.GetTable(typeof(mission));
                    mission.row missionInfo = (mission.row)t_mission.GetRow(Convert.ToInt32(playLetter.content));
                    string mission_text = string.Empty;
                    if(missionInfo != null)
                    {
                        mission_text = Singleton<TextService>.Instance.GetText(missionInfo.text_id);
                    }
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = string.Format( Singleton<TextService>.Instance.GetText(TextConfig.GetStarRewardLetterTitle),mission_text);
                    // The keynote nests the reward line from GetLetterKeynote as the second
                    // argument of the star reward info text.
                    mLetterKeynoteText.Text = string.Format( Singleton<TextService>.Instance.GetText(TextConfig.GetStarRewardLetterInfo),mission_text, GetLetterKeynote(itemName, playLetter.reward_count, rewardItem));
                    break;
                case (player_letter.row.LetterType.serial_code_reward):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = playLetter.content;
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.static_system):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    // Here content is read as a message id through CyterixConvert.ToInt, unlike
                    // serial_code_reward, which shows content directly as the title.
                    mLetterTitleText.Text = NameConvention.GetMessageStr(CyterixConvert.ToInt(playLetter.content));
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
                case (player_letter.row.LetterType.invited_battle_reward):
                    mFromNameText.Text = NameConvention.GetMessageStr(TextConfig.System);
                    mLetterTitleText.Text = NameConvention.GetMessageStr(TextConfig.AdventureAssistanceRewardInfo);
                    mLetterKeynoteText.Text = GetLetterKeynote(itemName, playLetter.reward_count, rewardItem);
                    break;
            }

            // The new marker reflects is_read at bind time, and only 0 counts as unread.
            mNewImage.IsVisible = playLetter.is_read == 0;
            SetLastDays();
            SetRewardIcon();

            // Announce letters are always clickable and use the Up effect. Other letters use the
            // Down effect and are enabled only when rewardItem was found, so a failed reward
            // lookup blocks claiming.
            if (playLetter.letter_type != player_letter.row.LetterType.announce)
            {
                mFunctionButton.PlayEffectAnimation(GuiState.Down);
                mFunctionButton.IsEnable = (rewardItem != null);
            }
            else
            {
                mFunctionButton.PlayEffectAnimation(GuiState.Up);
                mFunctionButton.IsEnable = true;
            }
        }
    }

    /// <summary>
    /// Counts bytes with the platform default encoding, so the result depends on that encoding;
    /// null and empty text both give 0.
    /// </summary>
    private int GetByteCount(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            return System.Text.Encoding.Default.GetByteCount(text);
        }
        else
        {
            return 0;
        }
    }

    private void SetRewardIcon()
    {
        // Runs its own lookup on the stored row; with reward_type none the result goes unused and
        // the slot is closed.
        IItem rewardInfo = InstanceService<RewardService>.Instance.GetRewardInfo((ItemType)mPlayerLetterRow.reward_type, mPlayerLetterRow.reward_id);
        if (mPlayerLetterRow.reward_type == (int)ItemType.none)
        {
            // The integer passed with this GUI event selects the slot's look: 1 here with the icon
            // closed, and 2 in both reward branches below.
            mLettleRewardItemUI.TriggerGuiEvent("LettleReward_GM_Icon_Event", 1, true);
            mIconManage.CloseIcon();
        }
        else if (mPlayerLetterRow.reward_type == (int)ItemType.pet)
        {
            // Any exception while setting up the pet icon, such as a failed cast of rewardInfo to
            // pet.row, is logged and not rethrown, so OnRefreshData goes on to set the button
            // state.
            try
            {
                mIconManage.SetIconComp(IconType.PetIcon, "LettleReward_Pet_Icon_Event");
                mLettleRewardItemUI.TriggerGuiEvent("LettleReward_GM_Icon_Event", 2, true);
                pet.row petInfo = (pet.row)rewardInfo;
                CyterixDebug.Log(CyterixDebug.Type.Common, CyterixDebug.Level.Debug, "PlayerLetterListItemComp => SetRewardIcon : reward_type is " + mPlayerLetterRow.reward_type + " reward_id " + mPlayerLetterRow.reward_id);
                mIconManage.PetIcon.SetPetInfo(petInfo, false);
            }
            catch (Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.Common, CyterixDebug.Level.Error, "PlayerLetterListItemComp => SetRewardIcon : Exception Error = " + e);
            }
        }
        else
        {
            try
            {
                mIconManage.SetIconComp(IconType.ItemIcon, "LettleReward_Item_Icon_Event");
                mLettleRewardItemUI.TriggerGuiEvent("LettleReward_GM_Icon_Event", 2, true);
                mIconManage.ItemIcon.SetItemIcon(rewardInfo);
            }
            catch (Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.Common, CyterixDebug.Level.Error, "PlayerLetterListItemComp => SetRewardIcon : Exception Error = " + e);
            }
        }
    }

    private void OnFunctionButtonClick(Button button)
    {
        if(mPlayerLetterRow != null)
        {
            player_letter.row.LetterType letterType = mPlayerLetterRow.letter_type;
    
            switch (letterType)
            {
                case (player_letter.row.LetterType.announce):
                    // Fires the GUI event for the announce panel first, then passes the letter id
                    // to PlayerLetterService.
                    InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_AnnounceLetterUI");
                    InstanceService<PlayerLetterService>.Instance.SetAnnounceLetterUI(mPlayerLetterRow.id);
                    // The read flag changes only once. On the first open the local row and the new
                    // icon update immediately and the service is told; later opens skip this.
                    if (mPlayerLetterRow.is_read == 0)
                    {
                        mPlayerLetterRow.is_read = 1;
                        mNewImage.IsVisible = mPlayerLetterRow.is_read == 0;
                        InstanceService<PlayerLetterService>.Instance.ReadPlayerAnnounceLetter(mPlayerLetterRow.id);
                    }

                    break;
                default:
                    // Before claiming, a pet reward is refused while pet storage is at its limit.
                    // A resource reward is refused while ResourceService reports the cap reached
                    // for reward_count. Each case shows a warning box and sends no request.
                    if (mPlayerLetterRow.reward_type == (int)ItemType.pet && InstanceService<PlayerPetService>.Instance.IsPlayerPetLimit())
                    {
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.PetBackpackSpaceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        return;
                    }

                    if (mPlayerLetterRow.reward_type == (int)ItemType.resource && InstanceService<ResourceService>.Instance.IsResourceReachMax((ResourceType)mPlayerLetterRow.reward_id, mPlayerLetterRow.reward_count))
                    {
                        resource.row resourceRow = InstanceService<ResourceService>.Instance.GetResource(mPlayerLetterRow.reward_id);
                        InstanceService<GameMessageBox>.Instance.Show(string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimit), resourceRow.Text),
                            GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                        return;
                    }

                    // This switch checks again per reward type for pet and resource; other reward
                    // types go straight to the request.
                    switch ((ItemType)mPlayerLetterRow.reward_type)
                    {
                        case ItemType.pet:
                            if (InstanceService<PlayerPetService>.Instance.IsPlayerPetLimit())
                            {
                                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.PetBackpackSpaceNotEnough),
                                    GameMessageBox.Type.ok);
                                return;
                            }

                            break;
                        case ItemType.resource:
                            if (InstanceService<ResourceService>.Instance.IsResourceReachMax((ResourceType)mPlayerLetterRow.reward_id, mPlayerLetterRow.reward_count))
                            {
                                resource.row resourceRow = InstanceService<ResourceService>.Instance.GetResource(mPlayerLetterRow.reward_id);
                                InstanceService<GameMessageBox>.Instance.Show(string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimit), resourceRow.Text),
                                    GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                                return;
                            }
                            break;
                    }

                    // Only the request is sent here; this method changes neither the row nor the
                    // list.
                    InstanceService<PlayerLetterService>.Instance.GetPlayerLetterReward(mPlayerLetterRow.id);
                    break;
            }
        }
    }

    private void SetLastDays()
    {
        // send_time is taken as seconds, and the UTC clock value is divided by 1000 into seconds
        // too; only the whole-day counts are compared.
        TimeSpan send_ts = new TimeSpan(0, 0, 0, mPlayerLetterRow.send_time);
        TimeSpan now_ts = new TimeSpan(0, 0, 0, (int)(CyterixUtils.GetUtcNowTime() / 1000));
        // Example: a letter sent on day 100 with keep_days 7, viewed on day 105, has 2 days left
        // and shows SeveralDays. On day 106 it gives 1, and any value of 1 or less, negatives
        // included, shows LastOneDay with the Up effect.
        int last_ts = (send_ts.Days + mPlayerLetterRow.keep_days) - now_ts.Days;
        if (last_ts <= 1)
        {
            mLatterLastTimeText.Text = NameConvention.GetMessageStr(TextConfig.LastOneDay);
            mLatterLastTimeText.PlayEffectAnimation(GuiState.Up);
        }
        else
        {
            mLatterLastTimeText.Text = NameConvention.GetMessageStr(TextConfig.SeveralDays, false, last_ts.ToString());
            mLatterLastTimeText.PlayEffectAnimation(GuiState.Down);
        }
    }

    /// <summary>
    /// Returns empty text when there is no reward item or name. Otherwise it formats RewardInfo
    /// with the name and the amount text that NameConvention builds from the item's type, id and
    /// reward_count.
    /// </summary>
    private string GetLetterKeynote(string itemName, int rewardCount, IItem rewardItem)
    {
        if (rewardItem == null || string.IsNullOrEmpty(itemName))
        {
            return string.Empty;
        }

        string value = NameConvention.GetResourceValue((int)rewardItem.Type, rewardItem.ID, rewardCount);

        return NameConvention.GetMessageStr(TextConfig.RewardInfo, false, itemName, value);
    }
}
