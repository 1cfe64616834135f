/*
 * Drives the mission detail page. When the stage service reports a mission change, it fills the
 * name, action point cost, remaining challenge count, enemy slots and two reward rows from the
 * current player mission, and shows the raids panel for free or elite missions at the maximum star
 * count. The enemy and reward buttons share one press handler, which decodes each button's
 * CustomValue to open a tip, and one release handler, which hides it. Entering a mission first
 * checks action points and challenges. It then waits until both pet team data and friend data are
 * loaded, acting on whichever of the click or the two load callbacks comes last, before switching
 * to the preparation sub page. OnCompDestroy removes the pet, friend, menu and stage handlers
 * added in OnConstructor.
 */
using UnityEngine;
using Cyterix;

internal class MissionContentUIComp : CyterixComponent
{
    private const int EnemyFieldNum = 5;
    private const int RewardFieldNum = 6;

    private BaseUI mUI;

    private EditText mMissionName_Text;

    private EditText mActionPoint_Text;

    private EditText mRemainingNumber_Text;

    private Button mBuyEliteTrialChallengeNumber_Button;

    private Panel mStarInfoPanel;

    public MissionContentRewardComp[] mFinishMissionRewardComp;

    public MissionContentRewardComp[] mPossibleRewardComp;

    public MissionContentEnemyComp[] mMissionEnemyComp;

    private Image mNoBattle_Image;

    private BaseUI mRaids_Panel;

    private EditText mRaidsTicketCount_Text;

    private Button mRaids_Button;

    private Button mContinuityRaids_Button;

    private BaseUI mChallengeNumber_UI;

    private Button mEnterMission_Button;

    /// <summary>
    /// Set once team data is known to be loaded, either by the enter click or by
    /// OnLoadTeamFinished. Nothing in this class resets it, so later entries skip the team request.
    /// </summary>
    private bool mIsLoadTeamFinish;

    /// <summary>
    /// Remaining challenges as last computed by OnRefreshChallengeNumber. It is only recomputed
    /// when the mission's limit_count is above zero, so otherwise it keeps an earlier mission's
    /// value.
    /// </summary>
    private int mChallengeNumber;

    /// <summary>
    /// Kept after each refresh so the press handler can look up the reward behind a slot by its
    /// index.
    /// </summary>
    private RewardInfo[] mBattleRewardInfo;

    private RewardInfo[] mStageRewardInfo;

    private TipUIComp mTipUIcomp;

    protected override void OnConstructor()
    {
        // The slot counts match RewardFieldNum and EnemyFieldNum. A slot stays null if its button
        // is not found in the layout.
        this.mFinishMissionRewardComp = new MissionContentRewardComp[6];
        this.mPossibleRewardComp = new MissionContentRewardComp[6];
        this.mMissionEnemyComp = new MissionContentEnemyComp[5];
        this.mUI = base.GetComponent<BaseUI>();
        // OnVisibleChange re-enables the entry buttons, and OnPlayAnimationFinish closes the
        // Waiting box opened on entry.
        this.mUI.OnVisibleChange = new BaseUI.OnVisibleChangedFunPtr(this.OnVisibleChange);
        this.mUI.OnPlayAnimationFinish = new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayAnimationFinish);
        this.mMissionName_Text = (EditText)this.mUI.GetChild("Frame_Panel/MissionName_Text");
        this.mChallengeNumber_UI = this.mUI.GetChild("Frame_Panel/RemainingNumberImage");
        this.mRemainingNumber_Text = (EditText)this.mChallengeNumber_UI.GetChild("RemainingNumber_Text");
        this.mBuyEliteTrialChallengeNumber_Button = (Button)this.mChallengeNumber_UI.GetChild("BuyEliteTrialChallengeNumber_Button");
        this.mBuyEliteTrialChallengeNumber_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnBuyEliteTrialChallengeNumberButtonClick);
        this.mActionPoint_Text = (EditText)this.mUI.GetChild("Frame_Panel/ActionPoint_Bg/ActionPoint_Text");

        Button tmpButton;
        BaseUI missionPossibleRewardInfoUI = this.mUI.GetChild("Frame_Panel/PossibleGetRewardTitle");
        BaseUI rewardInfoUI = this.mUI.GetChild("Frame_Panel/RewardInfoTitle");
        for (int i = 0; i < this.mFinishMissionRewardComp.Length; i++)
        {
            tmpButton = (Button)rewardInfoUI.GetChild("FinishMissionReward" + (i + 1) + "_Button");
            if (tmpButton != null)
            {
                this.mFinishMissionRewardComp[i] = tmpButton.GetComponent<MissionContentRewardComp>();
                // Finish-mission slots get 200 plus their index and possible-reward slots get 100
                // plus their index. The press handler splits this into the hundreds (TipType) and
                // the remainder (slot), so 203 means stageReward, slot 3.
                tmpButton.CustomValue = i + 200;
                tmpButton.OnMousePress = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonPress);
                tmpButton.OnMouseRelease = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
                tmpButton.OnMouseExit = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
            }

            tmpButton = (Button)missionPossibleRewardInfoUI.GetChild("PossibleReward" + (i + 1) + "_Button");
            if (tmpButton != null)
            {
                this.mPossibleRewardComp[i] = tmpButton.GetComponent<MissionContentRewardComp>();
                tmpButton.CustomValue = i + 100;
                tmpButton.OnMousePress = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonPress);
                tmpButton.OnMouseRelease = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
                tmpButton.OnMouseExit = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
            }
        }

        BaseUI enemyUI = this.mUI.GetChild("Frame_Panel/Enemy_title");
        for (int i = 0; i < this.mMissionEnemyComp.Length; i++)
        {
            if (i < this.mMissionEnemyComp.Length)
            {
                tmpButton = (Button)enemyUI.GetChild("Enemy" + (i + 1) + "_Button");
                if (tmpButton != null)
                {
                    this.mMissionEnemyComp[i] = tmpButton.GetComponent<MissionContentEnemyComp>();
                    // The bare index decodes as hundreds 0, which is TipType.enemy.
                    tmpButton.CustomValue = i;
                    tmpButton.OnMousePress = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonPress);
                    tmpButton.OnMouseRelease = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
                    tmpButton.OnMouseExit = new Button.OnButtonEventFunPtr(this.OnEnemyOrRewardButtonReleaseOrExit);
                }
            }
        }

        this.mNoBattle_Image = (Image)enemyUI.GetChild("NoBattle_Image");
        this.mRaids_Panel = this.mUI.GetChild("Frame_Panel/RaidsLeftUpBg");
        this.mRaidsTicketCount_Text = (EditText)this.mRaids_Panel.GetChild("RaidTicketCountText");
        this.mRaids_Button = (Button)this.mRaids_Panel.GetChild("Raids_Button");
        this.mRaids_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnRaidsButtonClick);
        this.mContinuityRaids_Button = (Button)this.mRaids_Panel.GetChild("ContinuityRaids_Button");
        this.mContinuityRaids_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnContinuityRaidsButtonClick);
        this.mStarInfoPanel = (Panel)this.mRaids_Panel.GetChild("Star_Panel");
        tmpButton = (Button)this.mUI.GetChild("Frame_Panel/Return_Button");
        tmpButton.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnReturnButtonClick);
        this.mEnterMission_Button = (Button)this.mUI.GetChild("Frame_Panel/EnterMission_Button");
        this.mEnterMission_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnEnterMissionClick);
        BaseUI TipUI = this.mUI.GetChild("TipInfo_ProtoTip");
        // If the tip child is absent, mTipUIcomp stays null.
        if (TipUI != null)
        {
            mTipUIcomp = TipUI.GetComponent<TipUIComp>();
        }

        // The stage and VIP callbacks are single delegates replaced by assignment, while the pet,
        // friend and menu handlers are added with +=.
        InstanceService<StageService>.Instance.OnRefreshMissionContent = new StageService.OnRefreshMissionContentFptr(this.OnRefreshMissionContent);
        InstanceService<VipService>.Instance.OnRefreshChallengeNumber = new VipService.OnRefreshChallengeNumberFptr(OnRefreshChallengeNumber);
        InstanceService<PlayerPetService>.Instance.OnGetPlayerPetTeamData += OnLoadTeamFinished;
        InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriend += OnLoadFriendFinished;

        MenuMainUIComp.Instance.OnDeRecordSubPage += OnDeRecordSubPage;
        MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
    }

    protected override void OnCompDestroy()
    {
        // The pet and friend handlers are removed together under the pet service check alone.
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnGetPlayerPetTeamData -= OnLoadTeamFinished;
            InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriend -= OnLoadFriendFinished;
        }

        if (MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.OnDeRecordSubPage -= OnDeRecordSubPage;
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
        }

        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnRefreshMissionContent -= OnRefreshMissionContent;
        }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            // OnEnterMissionClick disables the enter button to block repeat clicks; showing the
            // page again restores it.
            mEnterMission_Button.IsEnable = true;
            mRaids_Button.IsEnable = true;

            InstanceService<GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event", 2, true);
        }
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.LoadFinish)
        {
            // Closes the Waiting box from OnEnterMissionClick once the load-finish animation ends.
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        }
    }

    private void OnBuyEliteTrialChallengeNumberButtonClick(Button button)
    {
        InstanceService<VipService>.Instance.BuyEliteTrialChallengeNumberConfirm();
    }

    private void OnRaidsButtonClick(Button button)
    {
        // The click does nothing while the stage service reports a raid in progress.
        if (!InstanceService<StageService>.Instance.IsRaids)
        {
            player_mission.row missionPlayer = InstanceService<StageService>.Instance.CurrentPlayerMission;
            mission.row mission = missionPlayer.MissionRow;
            // Any limited mission needs at least one remaining challenge, judged by the value
            // OnRefreshChallengeNumber last stored.
            if (mission.limit_type != MissionLimitType.No_Limit)
            {
                if (mChallengeNumber < 1)
                {
                    InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ReachedMaximumNumberOfChallenge), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    return;
                }
            }
            // Checks run in this order: challenges, then tickets, then action points. Only the
            // action point failure offers the buy-AP confirm as the dialog's callback.
            int ticket = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.raids_ticket);
            if (ticket < 1)
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.RaidsTicketNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }

            int ap = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.action_point);
            if (ap < mission.action_point)
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ActionPointNotEnough), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, InstanceService<VipService>.Instance.BuyAPConfirm);
                return;
            }


            // The request is sent only after all three checks pass.
            InstanceService<StageService>.Instance.SendRaidsRequest();
        }
    }

    private void OnContinuityRaidsButtonClick(Button button)
    {
        InstanceService<VipService>.Instance.ContinuityRaidsConfirm();
    }

    private void OnReturnButtonClick(Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("AdventureUIVisible_Event", 1, true);
        mUI.PlayEffectAnimation(GuiState.AdNewPageEffectOutTween);

        // Marks the current sub page as hidden in the main menu's record.
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false, false);
    }

    private void OnEnterMissionClick(Button button)
    {
        mission.row mission = InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow;
        int ap = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.action_point);
        // Action points are checked before challenges here, the reverse of the raids order.
        if (ap < mission.action_point)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ActionPointNotEnough), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, InstanceService<VipService>.Instance.BuyAPConfirm);
            return;
        }

        // The challenge check applies only while the counter is visible, that is while limit_count
        // is above zero, because mChallengeNumber is not recomputed otherwise.
        if (mChallengeNumber < 1 && mChallengeNumber_UI.IsVisible)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ReachedMaximumNumberOfChallenge), GameMessageBox.Type.ok);
            return;
        }

        // The button stays disabled and a modal Waiting box stays open until the page switches.
        // OnVisibleChange and OnPlayAnimationFinish undo these.
        this.mEnterMission_Button.IsEnable = false;
        InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 0f);

        if (!mIsLoadTeamFinish)
        {
            // If team data is missing it is requested, and OnLoadTeamFinished later sets the flag.
            // If it is already present, the flag is set now.
            if (!InstanceService<PlayerPetService>.Instance.HasTeamData)
            {
                InstanceService<PlayerPetService>.Instance.GetPlayerPetTeamData();
            }
            else
            {
                this.mIsLoadTeamFinish = true;
            }
        }

        // Social data is requested when friends are not loaded or strangers need a refresh, and
        // then only if both lists are empty or strangers need a refresh. Friends are asked for
        // only when they are not yet loaded.
        if ((!InstanceService<PlayerFriendService>.Instance.IsLoadedFriendData) || InstanceService<PlayerFriendService>.Instance.NeedRefreshStrangerData)
        {
            if ((InstanceService<PlayerFriendService>.Instance.FriendBasicInfos.Count == 0
                && InstanceService<PlayerFriendService>.Instance.StrangerBasicInfos.Count == 0)
                || InstanceService<PlayerFriendService>.Instance.NeedRefreshStrangerData)
            {
                if (!InstanceService<PlayerFriendService>.Instance.LoadSocialData(!InstanceService<PlayerFriendService>.Instance.IsLoadedFriendData, false, InstanceService<PlayerFriendService>.Instance.NeedRefreshStrangerData))
                {

                }
            }
        }

        // If both are ready the page switches at once. Otherwise OnLoadTeamFinished or
        // OnLoadFriendFinished finishes the step when the pending load completes.
        if (mIsLoadTeamFinish && InstanceService<PlayerFriendService>.Instance.IsLoadedFriendData)
        {
            ChangePageToAdventurePreparationUI();
        }
    }

    private void OnLoadTeamFinished()
    {
        mIsLoadTeamFinish = true;
        // The page switches only if friend data is also in; otherwise OnLoadFriendFinished does it
        // later.
        if (InstanceService<PlayerFriendService>.Instance.IsLoadedFriendData)
        {
            ChangePageToAdventurePreparationUI();
        }
    }

    private void OnLoadFriendFinished()
    {
        // This handler switches the page only when team data is already in. It does not recheck
        // IsLoadedFriendData.
        if (mIsLoadTeamFinish)
        {
            ChangePageToAdventurePreparationUI();
        }       
    }

    private void ChangePageToAdventurePreparationUI()
    {
        // Load callbacks that arrive after the page was hidden do nothing here.
        if (mUI.IsVisible)
        {
            mUI.PlayEffectAnimation(GuiState.AdNewPageEffectInTween);
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.AdventurePreparationUIVisible, true, false);
        }
    }

    private void OnRefreshMissionContent(int mission_id)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.HIGH, "MissionContentUIComp => OnRefreshMissionContent : mission_id = " + mission_id);
        
        player_mission.row missionPlayer = InstanceService<StageService>.Instance.CurrentPlayerMission;
        mission.row mission = missionPlayer.MissionRow;
        // Only elite missions offer buying extra challenges.
        if (mission.mission_type == MissionType.ELITE)
        {
            mBuyEliteTrialChallengeNumber_Button.IsVisible = true;
        }
        else
        {
            mBuyEliteTrialChallengeNumber_Button.IsVisible = false;
        }

        if (mission.mission_type == MissionType.FREE || mission.mission_type == MissionType.ELITE )
        {
            // The raids panel appears only for free or elite missions cleared with the maximum
            // star count.
            if (missionPlayer.star == InstanceService<StageService>.Instance.MaxMissionStar)
            {
                mRaids_Panel.IsVisible = true;
                // The star panel state is AdNewStarCount3 offset by the star count.
                mStarInfoPanel.PlayEffectAnimation(GuiState.AdNewStarCount3 + missionPlayer.star);

                // Non-VIP players get the AdNewStarCount3 state on the raids panel itself.
                if (!InstanceService<GameSettingComp>.Instance._IsVIP)
                {
                    mRaids_Panel.PlayEffectAnimation(GuiState.AdNewStarCount3);
                }
            }
            else
            {
                mRaids_Panel.IsVisible = false;
            }
        }
        else
        {
            mRaids_Panel.IsVisible = false;
        }

        mMissionName_Text.Text = mission.Name;

        mActionPoint_Text.Text = mission.action_point.ToString();

        // Also refreshes the raid ticket count and the challenge counter for this mission.
        OnRefreshChallengeNumber();

        MissionEnemyData.EnemyInfo[] enemyInfo = mission.GetEnemyData().ShowEnemys;
        // Fills the five enemy slots in order. Slots past the enemy list, or all slots when the
        // list is null, are hidden; for example, 3 enemies fill slots 0 to 2 and hide slots 3 and
        // 4.
        for (int i = 0; i < mMissionEnemyComp.Length; i++)
        {
            if (enemyInfo != null && i < enemyInfo.Length)
            {
                mMissionEnemyComp[i].SetEnemyInfo(enemyInfo[i]);
            }
            else
            {
                mMissionEnemyComp[i].SetVisible(false);
            }
        }

        // The no-battle image shows only when there are no enemies to list.
        mNoBattle_Image.IsVisible = (enemyInfo == null || enemyInfo.Length == 0);

        // Both reward rows have six slots, so one loop resets both before they are refilled.
        for (int i = 0; i < mPossibleRewardComp.Length; i++)
        {
            mPossibleRewardComp[i].Reset();
            mFinishMissionRewardComp[i].Reset();
        }

        mBattleRewardInfo = InstanceService<RewardService>.Instance.GetBattleBonusReward(mission);

        // Rewards past the sixth stay in mBattleRewardInfo but get no slot, so the press handler
        // only reaches indices that have a button.
        for (int i = 0; mBattleRewardInfo != null && i < mBattleRewardInfo.Length; i++)
        {
            if (i < mPossibleRewardComp.Length)
            {
                mPossibleRewardComp[i].SetRewrdInfo(mBattleRewardInfo[i]);
            }
        }

        // Finish rewards come from the mission's reward_id and fill the second row the same way.
        mStageRewardInfo = InstanceService<RewardService>.Instance.GetStageReward(mission.reward_id);
        for (int i = 0; mStageRewardInfo != null && i < mStageRewardInfo.Length; i++)
        {
            if (i < mFinishMissionRewardComp.Length)
            {
                mFinishMissionRewardComp[i].SetRewrdInfo(mStageRewardInfo[i]);
            }
        }
    }

    private void OnRefreshChallengeNumber()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(mRaidsTicketCount_Text, ResourceType.raids_ticket);

        player_mission.row missionPlayer = InstanceService<StageService>.Instance.CurrentPlayerMission;
        mission.row mission = missionPlayer.MissionRow;

        int limitCount = mission.limit_count;
        // A limit_count of 0 hides the counter and leaves mChallengeNumber unchanged.
        mChallengeNumber_UI.IsVisible = (limitCount > 0);
        if (limitCount == 0)
        {
            return;
        }

        // Clears use up the limit and VIP-bought elite attempts add to it. With limit 3, 2 clears
        // and 1 bought attempt, the result is 2, shown as "2/3".
        mChallengeNumber = limitCount - missionPlayer.clear_count + missionPlayer.vip_elite_count;
        // A negative remainder is displayed as 0.
        mRemainingNumber_Text.Text = (mChallengeNumber>0? mChallengeNumber : 0).ToString()+"/"+limitCount;
        // LevelNum2 marks zero left or more than the limit, such as limit 3, 0 clears and 1 bought
        // attempt giving 4. Other values use LevelNum1.
        if (mChallengeNumber == 0 || mChallengeNumber > limitCount)
        {
            mRemainingNumber_Text.PlayEffectAnimation(GuiState.LevelNum2);
        }
        else
        {
            mRemainingNumber_Text.PlayEffectAnimation(GuiState.LevelNum1);
        }
    }

    private void OnEnemyOrRewardButtonPress(Button button)
    {
        player_mission.row missionPlayer = InstanceService<StageService>.Instance.CurrentPlayerMission;
        mission.row mission = missionPlayer.MissionRow;
        int customValue =  button.CustomValue;
        // For example, CustomValue 104 gives type 1 (battleReward) and index 4.
        int type = customValue / 100;
        int index = customValue % 100;
        if (type == (int)TipType.enemy)
        {
            // The index is applied to ShowEnemys, the list the slots were filled from.
            MissionEnemyData.EnemyInfo enemyInfo = mission.GetEnemyData().ShowEnemys[index];

            // The tip is placed at the pressed button's position.
            mTipUIcomp.SetTip(button.RealPos, enemyInfo);
        }
        else if (type == (int)TipType.battleReward)
        {
            RewardInfo rewardInfo = mBattleRewardInfo[index];
            IItem item = this.GetRewardTip(rewardInfo);
            mTipUIcomp.SetTip(button.RealPos, item);
        }
        else if (type == (int)TipType.stageReward )
        {
            RewardInfo rewardInfo = mStageRewardInfo[index];
            IItem item = this.GetRewardTip(rewardInfo);
            mTipUIcomp.SetTip(button.RealPos, item);
        }
    }

    private IItem GetRewardTip(RewardInfo info)
    {
        // The tip item is looked up by reward type and referenced id.
        return InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);
    }

    private void OnEnemyOrRewardButtonReleaseOrExit(Button button)
    {
        // Release and exit both hide the tip, so it shows only while the button is held.
        mTipUIcomp.IsVisible = false;
    }

    /// <summary>
    /// The values equal the hundreds of each button's CustomValue set in OnConstructor.
    /// </summary>
    private enum TipType
    {
        enemy = 0,
        battleReward = 1,
        stageReward = 2,
    }

    private void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        // When the mission content entry is removed from the menu's sub-page record, this page is
        // shown again.
        if (subPage.Equals(MenuMainUIComp.SubPageType.MissionContentUIVisible))
        {
            mUI.IsVisible = true;
        }
    }

    private void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        // Recording the preparation page refreshes its stage data and then raises
        // OnAdventureConfirm if anyone listens.
        if (subPage.Equals(MenuMainUIComp.SubPageType.AdventurePreparationUIVisible))
        {
            InstanceService<StageService>.Instance.OnRefreshAdventurePreparation();
            if (GameUIEvent.OnAdventureConfirm != null)
            {
                GameUIEvent.OnAdventureConfirm();
            }
        }
    }
}
