/*
 * Drives an invite-reward panel: it finds its child widgets by path, fills a list box with every
 * row of the invite_reward table, shows the player's own invite code and success count, and lets
 * the player enter, search and send someone else's invite code. That code is held across three
 * edit texts and is always read back by joining them in order, and searching only proceeds when
 * the joined string is nine characters long. Entry goes through InviteCodeService's input UI,
 * which calls back OnGetInputtedInviteCode, and search results arrive through OnSearchPlayerEnd.
 * Completion of a send comes through the OnSendInviteCodeEnd event, which locks all three buttons.
 */
using System;
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class InviteRewardUIComp : CyterixComponent
{
    Cyterix.EditText mInputText1;
    Cyterix.EditText mInputText2;
    Cyterix.EditText mInputText3;
    Cyterix.Button mInputInviteCodeButton;

    Cyterix.Button mSearchButton;
    Cyterix.BaseUI mSearchResul;

    Cyterix.EditText mLastLoginText;

    Cyterix.Image mLeaderIcon;
    Cyterix.Image mLeaderStar;
    Cyterix.Image mPetRace;
    Cyterix.Image mPetGrid;

    Cyterix.EditText mFriendNameText;

    Cyterix.Button mSendInviteCodeButton;

    Cyterix.ListBox mInviteRewardListBox;
    /// <summary>
    /// Last code passed to a search, null until the first one; a second click with the same nine
    /// characters sends no new request.
    /// </summary>
    string mPreInviteCode;
    /// <summary>
    /// Cached invite success count, written only by ChangeInviteSuccessCount.
    /// </summary>
    int mSelfInviteCount;

    protected override void OnConstructor()
    {
        BaseUI ui = this.GetComponent<BaseUI>();
        // Each visibility change re-reads the success count, so the panel shows the current value
        // when reopened.
        ui.OnVisibleChange = this.OnInviteRewardUIVisibleChance;

        Cyterix.EditText mSelfInviteCodeText = (Cyterix.EditText)ui.GetChild("UpperImage/SelfInviteCodeText");
        mInviteRewardListBox = (Cyterix.ListBox)ui.GetChild("UpperImage/InviteRewardListbox");

        Cyterix.Button shareFB_Btn = (Cyterix.Button)ui.GetChild("ShareFB_Btn");
        shareFB_Btn.OnMouseClick = this.OnShareFBClick;
        // Both share buttons get handlers but start disabled, and nothing in this class enables
        // them.
        shareFB_Btn.IsEnable = false;
        shareFB_Btn = (Cyterix.Button)ui.GetChild("ShareGoogle_Btn");
        shareFB_Btn.OnMouseClick = this.OnShareGoogleClick;
        shareFB_Btn.IsEnable = false;

        Cyterix.Image inveteBg = (Cyterix.Image)ui.GetChild("InviteCodeBg");
        mInputText1 = (Cyterix.EditText)inveteBg.GetChild("InviteCode1_Image/InviteCodeText");
        mInputText2 = (Cyterix.EditText)inveteBg.GetChild("InviteCode2_Image/InviteCodeText");
        mInputText3 = (Cyterix.EditText)inveteBg.GetChild("InviteCode3_Image/InviteCodeText");
        mInputInviteCodeButton = (Cyterix.Button)inveteBg.GetChild("InputInviteCodeBtn");
        mInputInviteCodeButton.OnMouseClick = this.OnInputInviteButtonClick;
        mSearchButton = (Cyterix.Button)inveteBg.GetChild("Search_Btn");

        mSearchResul = ui.GetChild("SearchResultPanel");
        mFriendNameText = (Cyterix.EditText)mSearchResul.GetChild("FriendName_EditText");
        mPetGrid = (Cyterix.Image)mSearchResul.GetChild("Grid_Image");
        mPetRace = (Cyterix.Image)mPetGrid.GetChild("PetRace_Image");
        mLeaderIcon = (Cyterix.Image)mPetGrid.GetChild("Pet_Image");
        mLeaderStar = (Cyterix.Image)mPetGrid.GetChild("PetStar_Image");
        mLastLoginText = (Cyterix.EditText)mSearchResul.GetChild("LastLoginText");
        mSendInviteCodeButton = (Cyterix.Button)mSearchResul.GetChild("SendInviteCode_Btn");

        // If the player has already entered an invite code, it is split back into the three fields
        // and the input button is disabled so a second code cannot be entered.
        if((!string.IsNullOrEmpty(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.inputted_invite_code)))
        {
            CommunityUIComp.Instance.SetInviteCodeToEditText(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.inputted_invite_code, mInputText1, mInputText2, mInputText3);
            mInputInviteCodeButton.IsEnable = false;
        }
        // Search starts disabled; OnGetInputtedInviteCode enables it once a nine-character code
        // comes back from the input UI.
        mSearchButton.IsEnable = false;

        TableService.Table inviteRewardTable = InstanceService<TableService>.Instance.GetTable(typeof(invite_reward));
        // Adds one list item per table row, in the order GetAllTableRow returns them.
        foreach(invite_reward.row temp in inviteRewardTable.GetAllTableRow())
        {
            mInviteRewardListBox.AddItem(temp);
        }

        mSelfInviteCodeText.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.CurrentPlayerData.GetSelfInviteCode();
        // The second SetCount argument is 0 here and in ChangeInviteSuccessCount, whereas
        // InviterUIComp passes a configured maximum.
        CommunityUIComp.Instance.SetCount(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.invite_success_count, 0);

        mSearchButton.OnMouseClick = this.OnSearchButtonClick;
        mSendInviteCodeButton.OnMouseClick = this.OnSendInviteCodeButtonClick;

        // Subscribes only when the service exists; OnCompDestroy applies the same check, so every
        // += is matched by a -=.
        if (!InstanceService<InviteCodeService>.IsNull())
        {
            InstanceService<InviteCodeService>.Instance.OnSendInviteCodeEnd += this.OnSendInviteCode;
            InstanceService<InviteCodeService>.Instance.OnChangeInviteSuccessCount += this.OnChangeInviteSuccessCount;
        }
    }

    protected override void OnCompDestroy()
    {
        if(!InstanceService<InviteCodeService>.IsNull())
        {
            InstanceService<InviteCodeService>.Instance.OnSendInviteCodeEnd -= this.OnSendInviteCode;
            InstanceService<InviteCodeService>.Instance.OnChangeInviteSuccessCount -= this.OnChangeInviteSuccessCount;
        }
    }

    /// <summary>
    /// Stores the count, updates the shared count display, and refreshes every reward row so each
    /// row can redraw against the new count.
    /// </summary>
    void ChangeInviteSuccessCount(int count)
    {
        mSelfInviteCount = count;
        CommunityUIComp.Instance.SetCount(mSelfInviteCount, 0);
        mInviteRewardListBox.UpdateAllItem();
    }

    void OnInputInviteButtonClick(Cyterix.Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_InputInviteCodeUI", 1, true);
        // The input UI receives the current code joined from the three fields and returns the
        // edited code through OnGetInputtedInviteCode.
        string inputCode = this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text;
        InstanceService<InviteCodeService>.Instance.OpenInputInviteCodeUI(inputCode, this.OnGetInputtedInviteCode);
    }

    void OnSearchButtonClick(Cyterix.Button button)
    {
        if (InstanceService<InviteCodeService>.IsNull()) {
            return;
        }

        string inputCode = this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text;
        // For example, if only two fields hold three characters each, the length is 6 and the
        // click does nothing.
        if(inputCode.Length == 9)
        {
            if(this.mPreInviteCode == null || (!this.mPreInviteCode.Equals(inputCode)))
            {
                // The callback is assigned rather than added, replacing any handler set earlier,
                // and it is set before the request so the result is routed here.
                InstanceService<InviteCodeService>.Instance.OnSearchPlayerEnd = this.OnSearchPlayerResult;
                InstanceService<InviteCodeService>.Instance.SearchPlayerByInviteCode(inputCode);
                // The code is recorded as soon as the request is issued, so clicking again with
                // the same code does not resend it, whatever the outcome of the first search.
                this.mPreInviteCode = inputCode;
            }
        }
    }

    void OnSendInviteCodeButtonClick(Cyterix.Button button)
    {
        InstanceService<InviteCodeService>.Instance.SendInviteCode(this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text);
    }

    void OnGetInputtedInviteCode(string inviteCode)
    {
        CommunityUIComp.Instance.SetInviteCodeToEditText(inviteCode, this.mInputText1, this.mInputText2, this.mInputText3);
        // Enabling depends on length alone: nine characters enables search, and any other length
        // disables it.
        if (inviteCode.Length == 9) {
            this.mSearchButton.IsEnable = true;
        } else {
            this.mSearchButton.IsEnable = false;
        }
    }

    void OnSearchPlayerResult(PlayerFriendService.playerFriendBasicInfo result_player_basic_info)
    {
        PetFrame result_pet_frame = new PetFrame(this.mPetGrid, this.mLeaderIcon, this.mPetRace, this.mLeaderStar, null);
        CommunityUIComp.Instance.SetBasicInfos(mFriendNameText, mLastLoginText, result_pet_frame, result_player_basic_info);
        this.mSearchResul.IsVisible = true;
        // After a result is shown, search stays enabled only while the player has no inputted
        // invite code on record.
        this.mSearchButton.IsEnable = string.IsNullOrEmpty(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.inputted_invite_code);
    }

    /// <summary>
    /// Runs when sending ends and disables input, search and send together, so the same code cannot
    /// be submitted again from this panel.
    /// </summary>
    void OnSendInviteCode()
    {
        this.mInputInviteCodeButton.IsEnable = false;
        this.mSearchButton.IsEnable = false;
        this.mSendInviteCodeButton.IsEnable = false;
    }

    void OnChangeInviteSuccessCount()
    {
        this.ChangeInviteSuccessCount(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.invite_success_count);
    }

    /// <summary>
    /// The isvisible flag is ignored, so the count refreshes on both show and hide.
    /// </summary>
    void OnInviteRewardUIVisibleChance(BaseUI ui, bool isvisible)
    {
        this.ChangeInviteSuccessCount(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.invite_success_count);
    }

    #region ShareToOtherApp
    void OnShareFBClick(Cyterix.Button btn){}
    void OnShareGoogleClick(Cyterix.Button btn){}
    #endregion
}
