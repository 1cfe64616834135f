/*
 * Shows another player's profile screen: name, VIP level, player level, formatted invite code,
 * last login, the leader pet with its ultra skill, and a browsable list of that player's pet
 * teams. The constructor finds each widget by child path on the attached BaseUI, wires the button
 * handlers and subscribes to two PlayerFriendService events, and OnCompDestroy removes those
 * subscriptions. SetFriendInfo, raised through the service, fills the widgets and shows the
 * screen, but skips the rebuild when the same account is shown again. The team title follows
 * mCurrentTeamIndex, which the arrow handlers read back from the list box and wrap at both ends.
 */
using System;

using UnityEngine;
using Cyterix;

public class FriendInfoUIComp : CyterixComponent
{
    // ===========================================================
    // Fields
    // ===========================================================
    #region field
    private BaseUI mUI = null;

    /// <summary>
    /// Player currently displayed. SetFriendInfo compares its account_id to skip a rebuild, and the
    /// invite and leader icon handlers read it, so they rely on SetFriendInfo having run first.
    /// </summary>
    private PlayerFriendService.playerFriendBasicInfo mBasicInfo = null;

    private EditText mPlayerNameText = null;
    private EditText mVipLevelText = null;
    private EditText mInviteCodeText = null;
    private EditText mPlayerLevelText = null;
    private EditText mLastLoginText = null;

    private EditText mPetHeaderName_Text = null;
    private Button mInviteButton = null;

    private PetIconComp mPetIconComp = null;

    private EditText mDetailInfoUltraSkillNameEditText = null;
    private EditText mDetailInfoUltraSkillLvEditText = null;
    private EditText mDetailInfoUltraSkillPowerEditText = null;
    private Image mDetailInfoUltraSkillRaceBgImage = null;
    /// <summary>
    /// Zero-based team index last read back from mTeamList_Listbox. The arrow handlers compare it
    /// to CurrentItemIndex to spot a press made at either end of the list.
    /// </summary>
    private int mCurrentTeamIndex = 0;

    /// <summary>
    /// Set on the first mouse-down and cleared on release or exit, so repeated down events do not
    /// reposition the skill tip.
    /// </summary>
    private bool mIsSkillButtonMouseDown = false;
    private SkillTipUIComp mSkillTipUIComp = null;

    private ListBox mTeamList_Listbox = null;
    private EditText mTeamTitleText = null;
    #endregion
    // ===========================================================
    // Properties
    // ===========================================================

    // ===========================================================
    // New Methods
    // ===========================================================
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mPlayerNameText = (EditText)mUI.GetChild("PlayerName_Text");
        mVipLevelText = (EditText)mUI.GetChild("VIPInfor_Text");
        mInviteCodeText = (EditText)mUI.GetChild("IDInfor_Text");
        mPlayerLevelText = (EditText)mUI.GetChild("LVInfor_Text");
        mLastLoginText = (EditText)mUI.GetChild("LatestLoginText_Text");

        // When GameSettingComp reports no VIP, the non-VIP frame animation plays. This is decided
        // once at construction, not for each friend displayed.
        if (!InstanceService<GameSettingComp>.Instance._IsVIP)
        {
            mUI.PlayEffectAnimation(GuiState.VIP_FRAME_NOT_VIP);
        }

        mPetIconComp = mUI.GetChild("Grid").GetComponent<PetIconComp>();
		mPetHeaderName_Text = (EditText)mUI.GetChild("PlayeMainPetrName_Text");

        Button btn = (Button)mUI.GetChild("MainPet_button");
        btn.OnMousePress = OnLeaderIconButtonPress;

        btn = (Button)mUI.GetChild("UltraSkill_Button");
        // Pressing shows the tip, and releasing or leaving the button hides it, so the tip is
        // visible only while the button is held.
        btn.OnMouseDown = OnSkillButtonMouseDown;
        btn.OnMouseRelease = OnSkillButtonMouseRelease;
        btn.OnMouseExit = OnSkillButtonMouseRelease;

        mDetailInfoUltraSkillNameEditText = (EditText)btn.GetChild("SkillName_Text");
        mDetailInfoUltraSkillLvEditText = (EditText)btn.GetChild("SkillValueBg/StarNum_Text");
        mDetailInfoUltraSkillPowerEditText = (EditText)btn.GetChild("SkillValueBg/PowerValue_Text");
        mDetailInfoUltraSkillRaceBgImage = (Image)btn.GetChild("SkillValueBg/RaceBorder_Image");

        btn = (Button)mUI.GetChild("Return_Button");
        btn.OnMouseClick = OnReturnBtnClick;

        mInviteButton = (Button)mUI.GetChild("Invite_Button");
		mInviteButton.OnMouseClick = OnInviteButtonClick;

		mSkillTipUIComp = mUI.GetChild("Skill_Tip_Panel").GetComponent<SkillTipUIComp>();

        mTeamList_Listbox = (ListBox)mUI.GetChild("Team_Panel/TeamList_Listbox");
        btn = (Button)mTeamList_Listbox.GetChild("ListBoxSlider/Minus");
        btn.OnMouseClick = OnTeamListBoxPreButtonClick;

        btn = (Button)mTeamList_Listbox.GetChild("ListBoxSlider/Plus");
        btn.OnMouseClick = OnTeamListBoxNextButtonClick;

        mTeamTitleText = (EditText)mUI.GetChild("Team_Panel/TeamBg_Image/teamText");

        // These subscriptions drive the screen. SetFriendInfo receives the player to display, and
        // an accepted invite turns the invite button off.
        InstanceService<PlayerFriendService>.Instance.OnSetPlayerDetailInfo += SetFriendInfo;
        InstanceService<PlayerFriendService>.Instance.OnAcceptInviteAsFriend += OnAcceptInviteRefreshButton;
    }

    protected override void OnCompDestroy()
    {
        // Unsubscribe only while the service still exists at teardown.
        if (!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnSetPlayerDetailInfo -= SetFriendInfo;
            InstanceService<PlayerFriendService>.Instance.OnAcceptInviteAsFriend -= OnAcceptInviteRefreshButton;
        }

    }

    private void OnTeamListBoxPreButtonClick(Button button)
    {
        // list box是當第一個時，再按往前按紐就是跳到最後一個
        // list 已經到了第一個，再按一次往前就是跳到最後一個
        if (mTeamList_Listbox.CurrentItemIndex == mCurrentTeamIndex && mCurrentTeamIndex == 0)
        {
            // Passing MaxItemIndex here makes the wrap to the last item. CurrentItemIndex is read
            // back right after, so the title follows the list box's own state.
            mTeamList_Listbox.OnNextMouseDown(mTeamList_Listbox.MaxItemIndex);
        }

        // The index is read from the list box instead of being decremented locally, so it matches
        // what the list shows.
        mCurrentTeamIndex = mTeamList_Listbox.CurrentItemIndex;

        // Index 6 (the seventh team) uses the ArenaTeam text. Every other index shows TeamNum with
        // a one-based number; for example, index 2 shows team 3.
        if (mCurrentTeamIndex + 1 == 7)
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.ArenaTeam);
        }
        else
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, mCurrentTeamIndex + 1);
        }
    }

    private void OnTeamListBoxNextButtonClick(Button button)
    {
        // list box是當最後第一個是，再按往前按紐就是跳到第一個
        // list 已經到了最後一個，再按一次往前就是跳到第一個
        if (mTeamList_Listbox.CurrentItemIndex == mCurrentTeamIndex && mTeamList_Listbox.CurrentItemIndex == mTeamList_Listbox.MaxItemIndex)
        {
            mTeamList_Listbox.OnPreviousMouseDown(mTeamList_Listbox.MaxItemIndex);
        }
        
        mCurrentTeamIndex = mTeamList_Listbox.CurrentItemIndex;

        if (mCurrentTeamIndex + 1 == 7)
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.ArenaTeam);
        }
        else
        {
            mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, mCurrentTeamIndex + 1);
        }
    }

    /// <summary>
    /// Hides the screen but keeps mBasicInfo, so reopening the same account later takes the
    /// early-return path in SetFriendInfo.
    /// </summary>
    private void OnReturnBtnClick(Button button)
    {
        mUI.IsVisible = false;
    }

    private void SetFriendInfo(PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        // Invite is allowed only when there is no pending invite or friendship and the account is
        // not the local player's. Viewing your own profile therefore always disables it.
        mInviteButton.IsEnable =
                !basicInfo.is_invited_or_be_invited_or_friend &&
            !(basicInfo.account_id == InstanceService<PlayerDataService>.Instance.AccountId);

        if (CommunityUIComp.Instance != null)
        {
            // When the screen is opened from the search or inviter page of CommunityUIComp, invite
            // is forced off regardless of the checks above.
            if (CommunityUIComp.Instance.CurrentType == CommunityUIComp.CommunityPageType.search ||
                CommunityUIComp.Instance.CurrentType == CommunityUIComp.CommunityPageType.inviter)
            {
                mInviteButton.IsEnable = false;
            }
        }

        // 在同一好友詳細情報介面，不需要重新設定
        if ((basicInfo != null && mBasicInfo != null) &&
            (basicInfo != null && mBasicInfo != null) &&
            basicInfo.account_id == mBasicInfo.account_id)
        {
            mUI.IsVisible = true;
            return;
        }

        mBasicInfo = basicInfo;

        // The title is reset to team 1 because mCurrentTeamIndex is reset to 0 below and the list
        // is rebuilt from its first item.
        mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, 1);

        mPlayerNameText.Text = mBasicInfo.nickname;
        mVipLevelText.Text = mBasicInfo.vip_level.ToString();
        mInviteCodeText.Text = NameConvention.GetFormatedInviteCode(mBasicInfo.invite_code);
        mPlayerLevelText.Text = mBasicInfo.player_level.ToString();
        mLastLoginText.Text = NameConvention.GetLastLoginTime(mBasicInfo.latest_login);

        // The leader pet data feeds the head icon, the skill tip and the ultra skill panel.
        var petData = new PetData(mBasicInfo.leader_pet);
        if (petData != null)
        {
            SetMainPetInfo(petData);
        }
        mSkillTipUIComp.PetSkillData = petData;

        // A skill id of 0 is treated as no ultra skill. The skill panel then keeps whatever it
        // showed before, and it also does if the row lookup below finds nothing.
        int skillId = petData.PetRow.ultra_skill_id;
        if (skillId != 0)
        {
            var skillTable = InstanceService<TableService>.Instance.GetTable(typeof(skill));
            var skillRow = (skill.row)skillTable.Find(skillId);

            if (skillRow != null)
            {
                mDetailInfoUltraSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
                mDetailInfoUltraSkillLvEditText.Text = mBasicInfo.ultra_skill_level.ToString();
                int skillPowerBonus = petData.PlayerPetRow.ultra_skill_level_bonus.power;
                // Shown power is the absolute base attack plus the pet's level bonus. For example,
                // atk_base -120 with a bonus of 30 shows 150.
                mDetailInfoUltraSkillPowerEditText.Text = (Math.Abs(skillRow.atk_base) + skillPowerBonus).ToString();
                // The element value is an offset from RACE_ICON_PUMPKIN that picks the race frame.
                // A negative element hides the image.
                mDetailInfoUltraSkillRaceBgImage.PlayEffectAnimation(GuiState.RACE_ICON_PUMPKIN + ((int)skillRow.element));
                mDetailInfoUltraSkillRaceBgImage.IsVisible = (int)skillRow.element > -1;
            }
        }

        // The index is reset before the refill so the arrow handlers' wrap checks start from the
        // first team.
        mCurrentTeamIndex = 0;
        mTeamList_Listbox.CleanItem();
        
        // Team count comes from the local PlayerPetService. Each team gets a six-slot array, and
        // slots with no pet stay null.
        for (int index = 0; index < InstanceService<PlayerPetService>.Instance.TotalTeamCount; index++)
        {
            var pets = new PetData[6];
            for (int j = 0; j < 6; j++)
            {
                if (mBasicInfo.playerPetTeams[index, j] != null)
                {
                    pets[j] = mBasicInfo.playerPetTeams[index, j];
                }
            }

            // Each team is paired with the displayed player's level and handed to the list box as
            // item data.
            var playerTeam = new FriendTeamListItemComp.PlayerTeam(pets, mBasicInfo.player_level);
            mTeamList_Listbox.AddItem(playerTeam);
        }

        mUI.IsVisible = true;
    }

    private void SetMainPetInfo(PetData petData)
    {
        // The icon is filled from the player-owned pet row, and the header name from the pet
        // table's text id.
        mPetIconComp.SetPetInfo(petData.PlayerPetRow, 0);
		mPetHeaderName_Text.Text = Singleton<TextService>.Instance.GetText(petData.PetRow.text);
    }

    private void OnInviteButtonClick(Button button)
    {
        // Same rule as the button state in SetFriendInfo, checked again on click.
        // OnInviteRefreshButton is handed to the service as the completion callback.
        if (!mBasicInfo.is_invited_or_be_invited_or_friend &&
            !(mBasicInfo.account_id == InstanceService<PlayerDataService>.Instance.AccountId))
        {
            InstanceService<PlayerFriendService>.Instance.InviteToBecomeFriend(mBasicInfo.account_id, OnInviteRefreshButton);
        }
    }

    private void OnLeaderIconButtonPress(Button button)
    {
        // Opens the pet detail screen for the leader pet at the displayed player's level.
        InstanceService<PlayerFriendService>.Instance.OpenDetailInformationUI(mBasicInfo.leader_pet, mBasicInfo.player_level);
    }

    private void OnInviteRefreshButton()
    {
        // Button state follows the service's SearchedPlayerBasicInfo, not mBasicInfo. When that is
        // null, the button is left as it is.
        if (InstanceService<PlayerFriendService>.Instance.SearchedPlayerBasicInfo != null)
        {
            mInviteButton.IsEnable =
                !InstanceService<PlayerFriendService>.Instance.SearchedPlayerBasicInfo.is_invited_or_be_invited_or_friend;
        }
    }

    private void OnAcceptInviteRefreshButton(PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        // The passed info is not compared with the shown player, so any accepted invite disables
        // the button.
        mInviteButton.IsEnable = false;
    }

    private void OnSkillButtonMouseDown(Button button)
    {
        if (!mIsSkillButtonMouseDown)
        {
            mIsSkillButtonMouseDown = true;
            // The tip position is the button's position relative to this screen's origin, in mUI's
            // coordinate space.
            Vector2 pos = button.RealPos - mUI.RealPos;
            mSkillTipUIComp.SetTip(pos, PetData.PetSkillType.ultra_skill);
        }
    }

    private void OnSkillButtonMouseRelease(Button button)
    {
        // Bound to both release and exit, so dragging off the button also hides the tip.
        mIsSkillButtonMouseDown = false;
        mSkillTipUIComp.IsVisible = false;
    }
}
