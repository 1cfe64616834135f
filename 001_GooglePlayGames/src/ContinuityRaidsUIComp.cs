/*
 * Runs the multi-raid panel, where the player chooses how many times to repeat the current mission
 * at once. Each time the panel is shown, RefreshContinuityRaids works out the highest allowed
 * count from raid tickets, action points and any clear limit, and starts the counter there. The
 * text box and the +, − and max buttons all keep the count between 1 and that maximum, and each
 * goes through SetRaidsNumber to redraw the ticket and action point totals. OnDoRaidsClick checks
 * the limit, tickets and action points again before sending the raid request with the chosen
 * count.
 */
using System;
using Cyterix;

class ContinuityRaidsUIComp : CyterixComponent
{
    BaseUI mUI;
    BaseUI mContinuityRaids_UI;
    Button mLessNumber_Button;
    EditText mContinuityRaidsNumber_Text;
    Button mAddNumber_Button;
    Button mMaxNumber_Button;
    EditText mActionPoint_Text;
    EditText mRaidsTicketNumber_Text;
    Image mRemainingNumberTitle_Image;
    EditText mRemainingNumber_Text;
    Button mReturn_Button;
    Button mDoRaids_Button;

    /// <summary>
    /// Highest count the player may pick; it is always at least 1 after a refresh.
    /// </summary>
    int mMaxRaidsNum;
    int mCurrentRaidsNum;
    int mActionPoint;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mContinuityRaids_UI = mUI.GetChild("ContinuityRaids_Panel");
        mLessNumber_Button = (Button)mContinuityRaids_UI.GetChild("LessNumber_Button");
        mLessNumber_Button.OnMouseClick = OnLessNumberButtonClick;
        mContinuityRaidsNumber_Text = (EditText)mContinuityRaids_UI.GetChild("RaidsBg_Image/ContinuityRaidsNumber_Text");
        mContinuityRaidsNumber_Text.OnEditTextChange = OnRaidsNumberEditTextChange;
        mAddNumber_Button = (Button)mContinuityRaids_UI.GetChild("AddNumber_Button");
        mAddNumber_Button.OnMouseClick = OnAddNumberButtonClick;
        mMaxNumber_Button = (Button)mContinuityRaids_UI.GetChild("MaxNumber_Button");
        mMaxNumber_Button.OnMouseClick = OnMaxNumberButtonClick;
        mActionPoint_Text = (EditText)mContinuityRaids_UI.GetChild("ActionPoint_Bg/ActionPoint_Text");
        mRaidsTicketNumber_Text = (EditText)mContinuityRaids_UI.GetChild("RaidsTicket_Bg/RaidsTicketNumber_Text");
        mRemainingNumberTitle_Image = (Image)mContinuityRaids_UI.GetChild("RemainingNumberTitle_Image");
        mRemainingNumber_Text = (EditText)mContinuityRaids_UI.GetChild("RemainingNumber_Text");
        mReturn_Button = (Button)mContinuityRaids_UI.GetChild("Return_Button");
        mReturn_Button.OnMouseClick = OnReturnButtonClick;
        mDoRaids_Button = (Button)mContinuityRaids_UI.GetChild("DoRaids_Button");
        mDoRaids_Button.OnMouseClick = OnDoRaidsClick;


        mUI.OnVisibleChange = OnVisibleChange;
        // Plain assignment, so it replaces any other handler on this StageService callback.
        InstanceService<StageService>.Instance.OnRefreshContinuityRaidsAp = OnRefreshAp;
        MenuMainUIComp.Instance.OnDeRecordSubPage += OnDeRecordSubPage;
    }

    protected override void OnCompDestroy()
    {
        if(MenuMainUIComp.Instance != null) //改OnExitMainUI， 會導致proxy 晚於Component的OnCompDestroy
        {
            MenuMainUIComp.Instance.OnDeRecordSubPage -= OnDeRecordSubPage;
        }

        if (!InstanceService<StageService>.IsNull())
            InstanceService<StageService>.Instance.OnRefreshContinuityRaidsAp -= OnRefreshAp;
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            mDoRaids_Button.IsEnable = true;
            RefreshContinuityRaids();
        }
    }

    /// <summary>
    /// Example: 50 action points at a cost of 8 per run allow 6 runs, and 4 tickets lower that to
    /// 4. With a limit of 5, a VIP bonus of 1 and 4 clears, 2 runs remain, so the text reads "2/6"
    /// and the maximum becomes 2.
    /// </summary>
    void RefreshContinuityRaids()
    {
        player_mission.row curPlayerMissionRow = InstanceService<StageService>.Instance.CurrentPlayerMission;
        mission.row curMissionRow = InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow;

        mMaxRaidsNum = 0;

        int raidsTicket = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.raids_ticket);
        int currentActionPoint = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.action_point);
        // A mission cost of 0 divides by 1 instead, so the action point total itself becomes the
        // cap.
        int actionPointNum = curMissionRow.action_point == 0 ? currentActionPoint / 1 : currentActionPoint / curMissionRow.action_point;
        mMaxRaidsNum = Math.Min(raidsTicket, actionPointNum);

        if (curMissionRow.limit_type != MissionLimitType.No_Limit)
        {
            int maxVal = curMissionRow.limit_count + curPlayerMissionRow.vip_elite_count;
            int remaining = maxVal - curPlayerMissionRow.clear_count;
            mMaxRaidsNum = Math.Min(mMaxRaidsNum, remaining);
            mRemainingNumber_Text.IsVisible = true;
            mRemainingNumberTitle_Image.IsVisible = true;
            // OnDoRaidsClick reads the remaining count back from this "remaining/max" text.
            mRemainingNumber_Text.Text = remaining + "/" + maxVal;
            if (remaining == 0)
                mRemainingNumber_Text.PlayEffectAnimation(GuiState.MissionCount_finish);
            else
                mRemainingNumber_Text.PlayEffectAnimation(GuiState.MissionCount);
        }
        else // AP限制
        {
            mRemainingNumber_Text.IsVisible = false;
            mRemainingNumberTitle_Image.IsVisible = false;
        }

        // Raised to 1 even when nothing is affordable, so the counter never shows 0;
        // OnDoRaidsClick then blocks the request with a message.
        mMaxRaidsNum = mMaxRaidsNum < 1 ? 1 : mMaxRaidsNum;
        mCurrentRaidsNum = mMaxRaidsNum;
        SetRaidsNumber();
    }

    void OnRaidsNumberEditTextChange(EditText text)
    {
        // The typed value is clamped: 0 or less becomes 1, and anything above the maximum becomes
        // the maximum.
        int num = CyterixConvert.ToInt(text.Text);
        if (num > mMaxRaidsNum)
        {
            mCurrentRaidsNum = mMaxRaidsNum;
        }
        else if (num < 1)
        {
            mCurrentRaidsNum = 1;
        }
        else
        {
            mCurrentRaidsNum = num;
        }
        SetRaidsNumber();
    }

    void OnAddNumberButtonClick(Button button)
    {
        if (mCurrentRaidsNum < mMaxRaidsNum)
        {
            mCurrentRaidsNum++;
            SetRaidsNumber();
        }
    }

    void OnLessNumberButtonClick(Button button)
    {
        if (mCurrentRaidsNum > 1)
        {
            mCurrentRaidsNum--;
            SetRaidsNumber();
        }
    }

    void OnMaxNumberButtonClick(Button button)
    {
        mCurrentRaidsNum = mMaxRaidsNum;
        SetRaidsNumber();
    }
    
    /// <summary>
    /// Writes the count to the text box, then redraws the action point and ticket totals; when the
    /// need is larger than what the player holds, the finish animation plays instead of the normal
    /// one.
    /// </summary>
    void SetRaidsNumber()
    {
        mContinuityRaidsNumber_Text.Text = mCurrentRaidsNum.ToString();
        OnRefreshAp();

        int raidsTicket = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.raids_ticket);
        mRaidsTicketNumber_Text.Text = mCurrentRaidsNum + "/" + raidsTicket;
        if (raidsTicket < mCurrentRaidsNum)
        {
            mRaidsTicketNumber_Text.PlayEffectAnimation(GuiState.MissionCount_finish);
        }
        else
        {
            mRaidsTicketNumber_Text.PlayEffectAnimation(GuiState.MissionCount);
        }
    }

    void OnRefreshAp()
    {
        player_mission.row curPlayerMissionRow = InstanceService<StageService>.Instance.CurrentPlayerMission;
        // Total cost is the per-run cost times the chosen count, for example 8 × 3 = 24 against
        // the current points.
        int consumeAp = curPlayerMissionRow.MissionRow.action_point * mCurrentRaidsNum;
        int currentActionPoint = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.action_point);
        mActionPoint_Text.Text = consumeAp + "/" + currentActionPoint;
        if (currentActionPoint < consumeAp)
        {
            mActionPoint_Text.PlayEffectAnimation(GuiState.MissionCount_finish);
        }
        else
        {
            mActionPoint_Text.PlayEffectAnimation(GuiState.MissionCount);
        }
    }
    
    void OnReturnButtonClick(Button button)
    {
        // 回到上一頁
        mUI.PlayEffectAnimation(GuiState.MissionCount);
        // Hides whichever sub page is current.
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false);
    }

    void OnDoRaidsClick(Button button)
    {
        // While a raid is in progress, the click does nothing.
        if (!InstanceService<StageService>.Instance.IsRaids)
        {
            mission.row missionRow = InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow;
            string[] remainingTime = mRemainingNumber_Text.Text.Split('/');
            // This check applies only to limited missions, since the remaining text is filled in
            // only for them.
            if(missionRow.limit_type != MissionLimitType.No_Limit && CyterixConvert.ToInt(remainingTime[0]) < mCurrentRaidsNum)
            {
                string text = NameConvention.GetMessageStr(TextConfig.ReachedMaximumNumberOfChallenge);
                InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }

            int raidsTicket = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.raids_ticket);
            if (raidsTicket < mCurrentRaidsNum)
            {
                string text = NameConvention.GetMessageStr(TextConfig.RaidsTicketNotEnough);
                InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }

            int apMaxValue = missionRow.action_point * mCurrentRaidsNum;
            int currentActionPoint = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.action_point);
            if (currentActionPoint < apMaxValue)
            {
                string notice = NameConvention.GetMessageStr(TextConfig.ActionPointNotEnough);
                string text = NameConvention.GetMessageStr(TextConfig.ActionPointNotEnough);
                InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
            // The button stays disabled until the panel is shown again, when OnVisibleChange turns
            // it back on.
            button.IsEnable = false;
            InstanceService<StageService>.Instance.SendRaidsRequest(mCurrentRaidsNum);
        }
    }

    void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        // Shows this panel again when the multi-raid sub page is removed from the record.
        if (subPage.Equals(MenuMainUIComp.SubPageType.ContinuityRaidsUI))
            mUI.IsVisible = true;
    }
}
