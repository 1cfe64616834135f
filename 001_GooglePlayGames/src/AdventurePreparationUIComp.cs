/*
 * Runs the screen shown before an adventure battle. StageService's refresh callback fills a
 * six-entry team list and a friend list of friends and strangers who can join the battle, sorted
 * by FriendComparer. Each friend row flips its FriendInfo.isConfirm and reports back through
 * OnFriendItemExecute, which tracks the one chosen friend in mSelectedFriendInfo. Start Mission
 * checks the chosen team's front slots, hands the chosen friend to BattleContentService, then
 * either raises GameUIEvent.OnAdventureStart or sends the start request. MissionEventService's
 * OnOnlyDialogLeft event later hides the screen after a scene transition.
 */
using System;
using System.Collections;
using Cyterix;

/// <summary>
/// Orders friend-list rows in three steps: non-strangers before strangers (false sorts before
/// true), then higher leader pet level first, then lower leader pet id. Example: leader levels 30
/// and 25 give -(30.CompareTo(25)) = -1, so the level-30 friend comes first. Anything that is not a
/// FriendInfo compares equal.
/// </summary>
public class FriendComparer : IComparer
{
    public int Compare(object x, object y)
    {
        AdventurePreparationUIComp.FriendInfo left = x as AdventurePreparationUIComp.FriendInfo;
        AdventurePreparationUIComp.FriendInfo right = y as AdventurePreparationUIComp.FriendInfo;
        if (left == null || right == null)
        {
            return 0;
        }

        int result = left.info.is_stranger.CompareTo(right.info.is_stranger);
        if (result == 0)
        {
            result = -left.info.leader_pet.level.CompareTo(right.info.leader_pet.level);
            if (result == 0)
            {
                result = left.info.leader_pet.id.CompareTo(right.info.leader_pet.id);
            }
        }
        return result;
    }
}

/// <summary>
/// 使用 : 冒險戰鬥準備畫面
/// </summary>
public class AdventurePreparationUIComp : CyterixComponent
{
    /// <summary>
    /// Number of teams loaded into the team list; they are fetched with 1-based indices 1 to 6.
    /// </summary>
    const int mSixPet = 6;
    BaseUI mUI;

    EditText mMissionName_Text;
    ListBox mTeamList_Listbox;
    Image mNoneBattleFriend_Image;
    ListBox mFriendList_Listbox;
    Button mReturn_Button;
    Button mStartMission_Button;
    /// <summary>
    /// The friend whose row is currently confirmed; null when none is, and reset on every refresh.
    /// </summary>
    FriendInfo mSelectedFriendInfo;
    EditText mTeamTitleText;
    /// <summary>
    /// 0-based index of the team page the title was last set for; the Minus and Plus handlers
    /// compare it with the list box index to spot a press at either end.
    /// </summary>
    int mCurrentTeamIndex;
    TipUIComp mTipUIcomp;
    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // Re-enables Start Mission, which OnStartMissionButtonClick disables, each time the screen
        // becomes visible.
        if (isVisible)
        {
            mStartMission_Button.IsEnable = true;
        }
    }


    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mUI.OnVisibleChange = OnVisibleChange;
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;
        
        mMissionName_Text = mUI.GetChild("Frame_Panel/MissionName_Text") as EditText;
        BaseUI team = mUI.GetChild("Frame_Panel/Team_Panel");
        mTeamList_Listbox = team.GetChild("TeamList_Listbox") as ListBox;
        Button tmpBtn = mTeamList_Listbox.GetChild("ListBoxSlider/Minus") as Button;
        tmpBtn.OnMouseClick = OnTeamListBoxPreButtonClick;
        tmpBtn = mTeamList_Listbox.GetChild("ListBoxSlider/Plus") as Button;
        tmpBtn.OnMouseClick = OnTeamListBoxNextButtonClick;
        mTeamTitleText = team.GetChild("AdventurePreparationUI_ListSlider_page/teamText") as EditText;

        mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, 1);
        mFriendList_Listbox = mUI.GetChild("FriendList_Listbox").GetComponent<ListBox>();
        mNoneBattleFriend_Image = mFriendList_Listbox.GetChild("NoneBattleFriend_Image") as Image;
        mReturn_Button = mUI.GetChild("Frame_Panel/Return_Button") as Button;
        mStartMission_Button = mUI.GetChild("Frame_Panel/StartMission_Button") as Button;

        BaseUI uiTipProto = mUI.GetChild("TipInfo_ProtoTip");
        if (uiTipProto != null)
        {
            mTipUIcomp = uiTipProto.GetComponent<TipUIComp>();
        }
        mReturn_Button.OnMouseClick = OnReturnButtonClick;
        mStartMission_Button.OnMouseClick = OnStartMissionButtonClick;
        mTeamList_Listbox.OnItemExecute = OnTeamItemExecute;
        mFriendList_Listbox.OnItemExecute = OnFriendItemExecute;
        // StageService triggers the refresh that fills both lists; the screen has no content until
        // that callback runs.
        InstanceService<StageService>.Instance.OnRefreshAdventurePreparation = OnRefreshAdventurePreparation;

        // OnStartMission closes this screen when MissionEventService raises this event.
        Singleton<MissionEventService>.Instance.OnOnlyDialogLeft += OnStartMission;
    }

    protected override void OnCompDestroy()
    {
        // StageService may already be gone during teardown, so it is checked before unsubscribing;
        // MissionEventService is used directly.
        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnRefreshAdventurePreparation -= OnRefreshAdventurePreparation;
        }
        Singleton<MissionEventService>.Instance.OnOnlyDialogLeft -= OnStartMission;
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        if(state == GuiState.active_visible_enter)
        {
            // 戰鬥前預備播完之後 要把冒險 Loading 秀關掉
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        }
    }

    void OnTeamListBoxPreButtonClick(Button button)
    {
        // If the list box index has not moved and is still 0, the press came at the first team, so
        // MaxItemIndex is handed to OnNextMouseDown to wrap toward the last team;
        // mCurrentTeamIndex is then re-read from the list box.
        if (mTeamList_Listbox.CurrentItemIndex == mCurrentTeamIndex && mCurrentTeamIndex == 0)
        {
            mTeamList_Listbox.OnNextMouseDown(mTeamList_Listbox.MaxItemIndex);
        }
        mCurrentTeamIndex = mTeamList_Listbox.CurrentItemIndex;
        // The title is 1-based: index 6 (number 7) gets the arena-team label, others get TeamNum
        // with the number, e.g. index 2 shows team 3.
        if (mCurrentTeamIndex + 1 == 7)
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.ArenaTeam, false);
        }
        else
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, mCurrentTeamIndex + 1);
        }
    }

    void OnTeamListBoxNextButtonClick(Button button)
    {
        // Mirror of the Minus handler: an unchanged index sitting at MaxItemIndex means the press
        // came at the last team, so OnPreviousMouseDown wraps back.
        if (mTeamList_Listbox.CurrentItemIndex == mCurrentTeamIndex && mTeamList_Listbox.CurrentItemIndex == mTeamList_Listbox.MaxItemIndex)
        {
            mTeamList_Listbox.OnPreviousMouseDown(mTeamList_Listbox.MaxItemIndex);
        }
        mCurrentTeamIndex = mTeamList_Listbox.CurrentItemIndex;
        if (mCurrentTeamIndex + 1 == 7)
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.ArenaTeam, false);
        }
        else
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, mCurrentTeamIndex + 1);
        }
    }

    void OnReturnButtonClick(Button button)
    {
        mUI.PlayEffectAnimation(GuiState.hover_focus_enter);
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false, false);
    }

    void OnStartMissionButtonClick(Button button)
    {
        // The team comes from the list box page, not mCurrentTeamIndex, and the same value goes on
        // to the start event or request.
        int teamIndex = mTeamList_Listbox.GetPage();
        CyterixSTL.Dictionary<int, PetData> team = InstanceService<PlayerPetService>.Instance.GetPlayerTeam(teamIndex);

        // Slots 1 to 3 form the front row; if all three are empty the player gets a warning and
        // nothing starts.
        if (team[1] == null && team[2] == null && team[3] == null)
        {
            InstanceService<GameMessageBox>.Instance.Show(
                NameConvention.GetMessageStr(TextConfig.PartyFrontCanNotNull, false),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);

            return;
        }

        // Battle state is reset for a new mission: the death counter goes to 0, and friend data is
        // set only when a friend is confirmed, since the refresh already cleared any earlier one.
        InstanceService<BattleContentService>.Instance.NumberOfPetDie = 0;

        if(mSelectedFriendInfo != null)
        {
            InstanceService<BattleContentService>.Instance.SetFriendData(mSelectedFriendInfo.info);
        }

        // Disabled so repeated clicks cannot send a second start; OnVisibleChange turns it back
        // on.
        button.IsEnable = false;

        // A subscriber to OnAdventureStart takes over with the team index; only when there is none
        // is the start-mission request sent for the current mission.
        if (GameUIEvent.OnAdventureStart != null)
        {
            // 送出冒險前的事件
            GameUIEvent.OnAdventureStart(teamIndex);
        }
        else
        {
            InstanceService<StageService>.Instance.SendStartMissionRequest(
                    teamIndex,
                    InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id, false);
        }
    }

    void OnRefreshAdventurePreparation()
    {
        player_mission.row tmp = InstanceService<StageService>.Instance.CurrentPlayerMission;
        if (tmp != null)
        {
            mMissionName_Text.Text = tmp.MissionRow.Name;
        }

        OnRefreshAdventurePreparationTeamInfo();

        mFriendList_Listbox.CleanItem();

        // The list is rebuilt on each refresh, friends first and then strangers, with the flag
        // carried through both passes so it ends false if either pass added a row.
        bool noBattleFriend = true;

        noBattleFriend = SetBattleFriendListBox(InstanceService<PlayerFriendService>.Instance.FriendBasicInfos, noBattleFriend);
        noBattleFriend = SetBattleFriendListBox(InstanceService<PlayerFriendService>.Instance.StrangerBasicInfos, noBattleFriend);

        FriendComparer comparer = new FriendComparer();

        if (comparer != null)
        {
            mFriendList_Listbox.SortComparer = comparer;
            mFriendList_Listbox.Sort();
        }

        mFriendList_Listbox.UpdateAllItem();

        // The placeholder image shows only when neither pass produced an eligible row.
        if (noBattleFriend)
        {
            mNoneBattleFriend_Image.IsVisible = true;
        }
        else
        {
            mNoneBattleFriend_Image.IsVisible = false;
        }
        // Any earlier choice is dropped because every row was recreated with isConfirm null, and
        // BattleContentService clears its friend data to match.
        mSelectedFriendInfo = null;

        InstanceService<BattleContentService>.Instance.UnSetFriendData();
    }

    bool OnStartMission()
    {
        // Plays the scene-change transition and hides this screen from its completion callback;
        // true is returned to the event's caller.
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, OnAdventurePreparationClose);
        return true;
    }

    void OnAdventurePreparationClose()
    {
        mUI.IsVisible = false;
    }

    /// <summary>
    /// Adds one FriendInfo row per entry with canBeBattleFriend set and a non-null nickname;
    /// returns false once any row is added, otherwise the incoming flag unchanged.
    /// </summary>
    private bool SetBattleFriendListBox(CyterixSTL.List<PlayerFriendService.playerFriendBasicInfo> playerBasicInfos, bool noBattleFriend)
    {
        for (int i = 0; i < playerBasicInfos.Count; i++)
        {
            PlayerFriendService.playerFriendBasicInfo basicInfo = playerBasicInfos[i];
            if (basicInfo.canBeBattleFriend)
            {
                FriendInfo tinyUserData = new FriendInfo();
                tinyUserData.info = basicInfo;
                if (tinyUserData.info.nickname == null)
                {
                    continue;
                }

                // null marks a row the player has not toggled yet.
                tinyUserData.isConfirm = null;

                mFriendList_Listbox.AddItem(tinyUserData);
                noBattleFriend = false;
            }
        }
        return noBattleFriend;
    }

    private void OnRefreshAdventurePreparationTeamInfo()
    {
        mTeamList_Listbox.CleanItem();

        // Teams are stored 1-based, so i from 0 to 5 loads teams 1 to 6.
        for (int i = 0; i < mSixPet; i++)
        {
            CyterixSTL.Dictionary<int, PetData> playerTeam = InstanceService<PlayerPetService>.Instance.GetPlayerTeam(i + 1);
            mTeamList_Listbox.AddItem(playerTeam);
        }

        // After CleanItem the previously viewed page is restored by stepping with the stored
        // index; index 0 needs no step.
        if (mCurrentTeamIndex > 0)
        {
            mTeamList_Listbox.OnNextMouseDown(mCurrentTeamIndex);
        }
    }

    private void OnTeamItemExecute(ListItem listItem, object userData)
    {
        // userData is the pet slot Button: its CustomValue is the slot key into the current team,
        // and the tip is placed at the button's position relative to this panel. Empty slots show
        // nothing; null userData hides the tip.
        if (userData != null)
        {
            Button btn = (Button)userData;
            CyterixSTL.Dictionary<int, PetData> team = InstanceService<PlayerPetService>.Instance.GetPlayerTeam(mTeamList_Listbox.GetPage());
            PetData pet = team[btn.CustomValue];
            if (pet != null)
            {
                mTipUIcomp.SetTip(btn.RealPos - mUI.RealPos, pet.PetRow);
            }
        }
        else
        {
            mTipUIcomp.IsVisible = false;
        }
    }

    private void OnFriendItemExecute(ListItem listItem, object userData)
    {
        if (userData != null)
        {
            // isConfirm has just been flipped by the row's button. A confirmed row replaces the
            // previous choice, whose row is set back to false and redrawn; an unconfirmed row
            // clears the choice. The clicked row is redrawn either way.
            bool? confirm = ((FriendInfo)userData).isConfirm;

            if (confirm.Value)
            {
                if (GameUIEvent.OnFriendConfirm != null)
                {
                    GameUIEvent.OnFriendConfirm();
                }
                if (mSelectedFriendInfo != null && mSelectedFriendInfo != userData)
                {
                    mSelectedFriendInfo.isConfirm = false;
                    mFriendList_Listbox.UpdateItem(mSelectedFriendInfo);
                }
                mSelectedFriendInfo = (FriendInfo)userData;
            }
            else
            {
                mSelectedFriendInfo = null;
            }
            mFriendList_Listbox.UpdateItem(userData);
        }
    }
    /// <summary>
    /// Row data for the friend list: the friend's basic info plus a three-state choice, where null
    /// is untouched, true is chosen and false is unchosen.
    /// </summary>
    public class FriendInfo
    {
        public PlayerFriendService.playerFriendBasicInfo info;
        public bool? isConfirm;
    }
}
