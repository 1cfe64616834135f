/*
 * Runs a tabbed community screen whose pages are the friend list, inviter, friend search and
 * invite reward panels, each opened and closed through GuiService events. ChangeShowUI is the
 * single switch point: it closes the page recorded in mType, opens the requested one, toggles the
 * matching tab buttons and sets the count bar and screen animation. Showing the screen reloads
 * social data and returns to the friend page, and friend detail data arriving from
 * PlayerFriendService opens the friend info panel. The static Instance lets other UI code reach
 * the helpers that split invite codes into three fields, fill a friend's basic info and set the
 * count text.
 */
using System;
using Cyterix;
using UnityEngine;

public class CommunityUIComp : CyterixComponent
{
    #region Paramter
    public enum CommunityPageType
    {
        friend,
        inviter,
        search,
        inviter_reward,
        none,
    }

    /// <summary>
    /// Starts as friend, the enum's first value, before any page is shown, so the call in OnInit
    /// first closes the friend page and then opens it.
    /// </summary>
    private CommunityPageType mType;
    private BaseUI mUI;
    private DetailInfoComp mDetailInfoComp;
    private MonsterData mMonsterData;
    private Button mFriendList_Btn;
    private Button mInviter_Btn;
    private Button mSearchFriend_Btn;
    private Button mInviteReward_Btn;
    private EditText mCommunityCount_Text;
    private BaseUI mCommunityCountUI;

    public CommunityPageType CurrentType
    {
        get
        {
            return mType;
        }
    }
    #endregion

    #region Mono
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // Handlers here and on the buttons are assigned with =, so each replaces any handler set
        // earlier on that control.
        mUI.OnVisibleChange = OnCommunityUIVisibleChange;

        mCommunityCountUI = mUI.GetChild("CommunityCounteBg_Image");
        mCommunityCount_Text = mCommunityCountUI.GetChild("CommunityCount_EditText") as EditText;

        Button back_Btn = mUI.GetChild("Bottom_Image/Back_Btn") as Button;
        back_Btn.OnMouseClick = OnBackBtnClick;

        mFriendList_Btn = mUI.GetChild("Bottom_Image/Friend_Btn") as Button;
        mFriendList_Btn.OnMouseClick = OnFriendBtnClick;
        mFriendList_Btn.PlayEffectAnimation(GuiState.Normalize);

        mInviter_Btn = mUI.GetChild("Bottom_Image/Inviter_Btn") as Button;
        mInviter_Btn.OnMouseClick = OnInviterBtnClick;
        mInviter_Btn.PlayEffectAnimation(GuiState.Normalize);

        mSearchFriend_Btn = mUI.GetChild("Bottom_Image/SearchFriend_Btn") as Button;
        mSearchFriend_Btn.OnMouseClick = OnSearchFriendBtnClick;
        mSearchFriend_Btn.PlayEffectAnimation(GuiState.Normalize);

        mInviteReward_Btn = mUI.GetChild("Bottom_Image/InviteReward_Btn") as Button;
        mInviteReward_Btn.OnMouseClick = OnInviteRewardBtnClick;
        mInviteReward_Btn.PlayEffectAnimation(GuiState.Normalize);

        Button socialInfoBtn = mUI.GetChild("Bottom_Image/SocialInfo_Btn") as Button;
        socialInfoBtn.OnMouseClick = OnSocialInfoBtnClick;
        // The social info button is hidden from the start, though its click handler is still
        // wired.
        socialInfoBtn.IsVisible = false;

        // Instance always refers to the most recently constructed component.
        mInstance = this;
    }

    private static CommunityUIComp mInstance = null;
    public static CommunityUIComp Instance
    {
        get
        {
            return mInstance;
        }
    }

    protected override void OnInit()
    {
        ChangeShowUI(CommunityPageType.friend);
        GuiService.Instance.TriggerGuiEvent("Event_DetailInformationUI", (int)GuiPanel.PanelCmd.CLOSE, true);

        // When the friend service finishes receiving a friend's detail info, OnOpenFriendInfoUI
        // opens the panel for it.
        PlayerFriendService.Instance.OnReceiveFriendDetailInfoEnd += OnOpenFriendInfoUI;
    }

    protected override void OnCompDestroy()
    {
        // The handler is removed only when IsNull reports false, so Instance is not used when no
        // friend service is present.
        if(!PlayerFriendService.IsNull())
        {
            PlayerFriendService.Instance.OnReceiveFriendDetailInfoEnd -= OnOpenFriendInfoUI;
        }
    }
    #endregion

    #region Event
    void OnCommunityUIVisibleChange(BaseUI UI, bool IsVisible)
    {
        if(IsVisible)
        {
            // Each time the screen becomes visible, social data reloads and the page resets to the
            // friend list; if that page is already current it is closed and reopened.
            PlayerFriendService.Instance.LoadSocialData(true, true, false);
            ChangeShowUI(CommunityPageType.friend);
        }
    }

    void OnBackBtnClick(Button btn)
    {
        // Switching to none closes the current page without opening another before returning to
        // the main menu.
        ChangeShowUI(CommunityPageType.none);
        MenuMainUIComp.Instance.Back(
            MenuMainUIComp.MainUIEffectState.FadeIn, 
            MenuMainUIComp.MainUIEffectState.FadeOutAndOpenMainFunctionUI,
            false,
            null,
            2,
            1);
    }

    void OnFriendBtnClick(Button btn)
    {
        ChangeShowUI(CommunityPageType.friend);
    }

    void OnInviterBtnClick(Button btn)
    {
        ChangeShowUI(CommunityPageType.inviter);
    }

    void OnSearchFriendBtnClick(Button btn)
    {
        ChangeShowUI(CommunityPageType.search);
    }

    void OnInviteRewardBtnClick(Button btn)
    {
        ChangeShowUI(CommunityPageType.inviter_reward);
    }

    void OnSocialInfoBtnClick(Button button)
    {
        if(TeachDialogService.IsNull())
        {
            return;
        }

        TeachDialogService.Instance.OpenTeachDialog(eTEACH_DIALOG_FUNCTION_TYPE.SOCIAL_STATE, null, null);
    }

    #endregion

    #region UI Function

    void ChangeShowUI(CommunityPageType type)
    {
        // The first switch undoes the old page: it closes that panel, re-enables its tab button
        // and plays Lock on it; when the old page is none nothing happens.
        switch (mType)
        {
            case CommunityPageType.friend:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_FriendUI", (int)GuiPanel.PanelCmd.CLOSE, true);
                    mFriendList_Btn.IsEnable = true;
                    mFriendList_Btn.PlayEffectAnimation(GuiState.Lock);
                }
                break;
            case CommunityPageType.inviter:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_InviterUI", (int)GuiPanel.PanelCmd.CLOSE, true);
                    mInviter_Btn.IsEnable = true;
                    mInviter_Btn.PlayEffectAnimation(GuiState.Lock);
                }
                break;
            case CommunityPageType.search:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_SearchFriendUI", (int)GuiPanel.PanelCmd.CLOSE, true);
                    mSearchFriend_Btn.IsEnable = true;
                    mSearchFriend_Btn.PlayEffectAnimation(GuiState.Lock);
                }
                break;
            case CommunityPageType.inviter_reward:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_InviteRewardUI", (int)GuiPanel.PanelCmd.CLOSE, true);
                    mInviteReward_Btn.IsEnable = true;
                    mInviteReward_Btn.PlayEffectAnimation(GuiState.Lock);
                }
                break;
        }

        // The new page's panel opens and its tab button is disabled so the active tab cannot be
        // clicked again; none opens nothing.
        switch(type)
        {
            case CommunityPageType.friend:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_FriendUI", (int)GuiPanel.PanelCmd.OPEN, true);
                    mFriendList_Btn.IsEnable = false;
                }
                break;
            case CommunityPageType.inviter:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_InviterUI", (int)GuiPanel.PanelCmd.OPEN, true);
                    mInviter_Btn.IsEnable = false;
                }
                break;
            case CommunityPageType.search:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_SearchFriendUI", (int)GuiPanel.PanelCmd.OPEN, true);
                    mSearchFriend_Btn.IsEnable = false;
                }
                break;
            case CommunityPageType.inviter_reward:
                {
                    GuiService.Instance.TriggerGuiEvent("Event_InviteRewardUI", (int)GuiPanel.PanelCmd.OPEN, true);
                    mInviteReward_Btn.IsEnable = false;
                }
                break;
        }

        mType = type;
        // The count bar is hidden only on the search page; on the reward page it stays visible but
        // plays Lock.
        mCommunityCountUI.IsVisible = mType != CommunityPageType.search;

        if(mType != CommunityPageType.inviter_reward)
        {
            mCommunityCountUI.PlayEffectAnimation(GuiState.Normalize);
        }
        else
        {
            mCommunityCountUI.PlayEffectAnimation(GuiState.Lock);
        }
        // The screen animation is offset by the page's position in the enum: friend gives Special
        // + 0, search Special + 2, none Special + 4.
        mUI.PlayEffectAnimation(GuiState.Special + (int)mType);
    }

    public void OnOpenFriendInfoUI(PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        // The panel is opened before the detail data is handed to the friend service.
        GuiService.Instance.TriggerGuiEvent("Event_FriendInfoUI", (int)GuiPanel.PanelCmd.OPEN, true);
        PlayerFriendService.Instance.SetPlayerDetailInfo(basicInfo);
    }

    public void SetInviteCodeToEditText(string inviteCode, EditText inputText1, EditText inputText2, EditText inputText3)
    {
        // All three fields are cleared first, so a null or empty code leaves them blank instead of
        // showing earlier text.
        inputText1.Text = string.Empty;
        inputText2.Text = string.Empty;
        inputText3.Text = string.Empty;

        if (string.IsNullOrEmpty(inviteCode))
        {
            return;
        }

        // The code is spread three characters per field: "12345678" gives "123", "456" and "78";
        // anything past the ninth character is dropped, and shorter codes leave later fields
        // empty.
        inviteCode = SplitCode(inputText1, inviteCode);

        if (!string.IsNullOrEmpty(inviteCode))
        {
            inviteCode = SplitCode(inputText2, inviteCode);
        }

        if (!string.IsNullOrEmpty(inviteCode))
        {
            inviteCode = SplitCode(inputText3, inviteCode);
        }
    }

    private string SplitCode(EditText editText, string inviteCodeContent)
    {
        if (inviteCodeContent.Length <= 3)
        {
            editText.Text = inviteCodeContent;
            inviteCodeContent = string.Empty;
        }
        else
        {
            editText.Text = inviteCodeContent.Substring(0, 3);
            // The remainder starts after the text just written to the field, at index 3 here.
            inviteCodeContent = inviteCodeContent.Substring(editText.Text.Length, inviteCodeContent.Length - editText.Text.Length);
        }

        return inviteCodeContent;
    }

    public void SetBasicInfos(EditText nameText, EditText lastLoginText, PetFrame newPetFrame, PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        nameText.Text = basicInfo.nickname;

        var petIconComp = newPetFrame.mGridImage.GetComponent<PetIconComp>();

        petIconComp.SetPetInfo(basicInfo.leader_pet, basicInfo.player_level);

        // The last login field is optional; passing null skips it.
        if (lastLoginText != null)
        {
            lastLoginText.Text = NameConvention.GetLastLoginTime(basicInfo.latest_login);
        }
    }

    public void SetCount(int currentCount, int maxCount = 0)
    {
        // A maxCount of 0 shows only the current count; SetCount(12, 50) shows "12 / 50".
        mCommunityCount_Text.Text = maxCount == 0 ? currentCount.ToString() : currentCount + " / " + maxCount;
    }
    #endregion
}
