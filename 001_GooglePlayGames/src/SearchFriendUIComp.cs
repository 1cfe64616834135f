/*
 * Lets the player look up another player by a nine-character invite code and invite them as a
 * friend. The code is held across three edit texts filled through InviteCodeService's input UI,
 * and the search button is enabled only while the joined text is exactly nine characters. A search
 * result is stored, drawn in the result panel, and then used by the character-info and invite
 * buttons. The invite button is enabled only when the result's is_invited_or_be_invited_or_friend
 * flag is false, and it is checked again after an invitation completes.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class SearchFriendUIComp : CyterixComponent
{
    Cyterix.EditText mInputText1;
    Cyterix.EditText mInputText2;
    Cyterix.EditText mInputText3;
    Cyterix.Button mPlayerInviteCodeButton;

    Cyterix.Button mSearchButton;
    Cyterix.BaseUI mSearchResultUI;

    Cyterix.Image mLeaderStar;
    Cyterix.Image mPetRace;
    Cyterix.Image mPetGrid;
    Cyterix.EditText mFriendNameText;
    Cyterix.EditText mLastLoginText;
    Cyterix.Image mLeaderIcon;

    Cyterix.Button mInviteButton;

    /// <summary>
    /// Written only by OnSearchPlayerResult and null until a search returns; the info and invite
    /// buttons both read it.
    /// </summary>
    PlayerFriendService.playerFriendBasicInfo mSearchResultPlayerBasicInfo;

    /// <summary>
    /// Last code sent to a search, null until the first one; searching again for the same code is
    /// skipped.
    /// </summary>
    string mPreInviteCode;

    protected override void OnConstructor()
    {
        BaseUI ui = this.GetComponent<BaseUI>();

        this.mPlayerInviteCodeButton = (Cyterix.Button)ui.GetChild("InputInviteCodeBtn");
        this.mPlayerInviteCodeButton.OnMouseClick = this.OnInviteCodeButtonClick;

        this.mSearchButton = (Cyterix.Button)ui.GetChild("InviteCodeBg/Search_Btn");
        this.mSearchButton.OnMouseClick = this.OnSearchButtonClick;

        BaseUI inviteCodeUI = ui.GetChild("InviteCodeBg");
        this.mInputText1 = (Cyterix.EditText)inviteCodeUI.GetChild("InviteCode1_Image/InviteCodeText");
        this.mInputText2 = (Cyterix.EditText)inviteCodeUI.GetChild("InviteCode2_Image/InviteCodeText");
        this.mInputText3 = (Cyterix.EditText)inviteCodeUI.GetChild("InviteCode3_Image/InviteCodeText");

        this.mSearchResultUI = ui.GetChild("SearchResultPanel");
        this.mFriendNameText = (Cyterix.EditText)mSearchResultUI.GetChild("FriendName_EditText");
        this.mLastLoginText = (Cyterix.EditText)mSearchResultUI.GetChild("LastLoginText");

        this.mPetGrid = (Cyterix.Image)this.mSearchResultUI.GetChild("Grid_Image");
        this.mPetRace = (Cyterix.Image)this.mPetGrid.GetChild("PetRace_Image");
        this.mLeaderIcon = (Cyterix.Image)this.mPetGrid.GetChild("Pet_Image");
        this.mLeaderStar = (Cyterix.Image)this.mPetGrid.GetChild("PetStar_Image");

        Cyterix.Button characterInfo_Btn = (Cyterix.Button)this.mSearchResultUI.GetChild("CharacterInfo_Btn");
        characterInfo_Btn.OnMouseClick = this.OnCharacterInfoButtonClick;

        this.mInviteButton = (Cyterix.Button)this.mSearchResultUI.GetChild("InviteToBecomeFriend_Btn");
        this.mInviteButton.OnMouseClick = this.OnInviteToBecomeFriendButtonClick;

        // Runs once at construction so the search button matches whatever the three fields already
        // hold.
        SetSearchButtonEnable();
    }

    void OnInviteCodeButtonClick(Cyterix.Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_InputInviteCodeUI", 1, true);
        // The current joined code is handed to the input UI, which returns the edited code through
        // OnGetInputtedInviteCode.
        string inputCode = this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text;
        InstanceService<InviteCodeService>.Instance.OpenInputInviteCodeUI(inputCode, this.OnGetInputtedInviteCode);
    }

    void OnSearchButtonClick(Cyterix.Button button)
    {
        string inputCode = this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text;
        // For example, three filled three-character fields give length 9 and proceed, while a
        // missing field gives 6 and the click is ignored.
        if (inputCode.Length == 9)
        {
            if (this.mPreInviteCode == null || (!this.mPreInviteCode.Equals(inputCode)))
            {
                if(!InstanceService<InviteCodeService>.IsNull())
                {
                    // The callback is assigned before the request so the result is routed to this
                    // panel, and it replaces any handler set elsewhere.
                    InstanceService<InviteCodeService>.Instance.OnSearchPlayerEnd = this.OnSearchPlayerResult;
                }
                InstanceService<InviteCodeService>.Instance.SearchPlayerByInviteCode(inputCode);
                // Recorded when the request is issued, so a repeat click with the same code sends
                // nothing even if no result came back.
                this.mPreInviteCode = inputCode;
            }
        }
    }

    void SetSearchButtonEnable()
    {
        string inputCode = this.mInputText1.Text + this.mInputText2.Text + this.mInputText3.Text;
        // Only the length is checked, not the characters.
        this.mSearchButton.IsEnable = (inputCode.Length == 9);
    }

    void OnGetInputtedInviteCode(string inviteCode)
    {
        CommunityUIComp.Instance.SetInviteCodeToEditText(inviteCode, this.mInputText1, this.mInputText2, this.mInputText3);
        // Re-evaluates the search button after the returned code is spread across the three
        // fields.
        SetSearchButtonEnable();
    }

    void OnSearchPlayerResult(PlayerFriendService.playerFriendBasicInfo result_player_basic_info)
    {
        this.mSearchResultPlayerBasicInfo = result_player_basic_info;

        PetFrame leaderPetFrame = new PetFrame();
        leaderPetFrame.mGridImage = this.mPetGrid;
        leaderPetFrame.mPetHeadImage = this.mLeaderIcon;
        leaderPetFrame.mRaceImage = this.mPetRace;
        leaderPetFrame.mStarImage = this.mLeaderStar;

        CommunityUIComp.Instance.SetBasicInfos(this.mFriendNameText, this.mLastLoginText, leaderPetFrame, mSearchResultPlayerBasicInfo);
        this.mSearchResultUI.IsVisible = true;
        // The flag comes from the search result itself, so a player who is already a friend, or
        // already invited either way, cannot be invited again.
        this.mInviteButton.IsEnable = !this.mSearchResultPlayerBasicInfo.is_invited_or_be_invited_or_friend;
    }

    void OnCharacterInfoButtonClick(Cyterix.Button button)
    {
        if(mSearchResultPlayerBasicInfo != null)
        {
            InstanceService<PlayerFriendService>.Instance.GetPlayerDetailInfo(mSearchResultPlayerBasicInfo.account_id, CommunityUIComp.CommunityPageType.search, string.Empty, 0);
        }
    }

    void OnInviteToBecomeFriendButtonClick(Cyterix.Button button)
    {
        // Uses the stored search result, so it relies on a search having returned first;
        // OnInviteAsFriend runs when the invitation completes.
        InstanceService<PlayerFriendService>.Instance.InviteToBecomeFriend(mSearchResultPlayerBasicInfo.account_id, this.OnInviteAsFriend);
    }

    void OnInviteAsFriend()
    {
        // Re-reads the flag from the service's SearchedPlayerBasicInfo rather than the local copy;
        // if that is null, the button keeps its current state.
        if(InstanceService<PlayerFriendService>.Instance.SearchedPlayerBasicInfo != null)
        {
            this.mInviteButton.IsEnable = !InstanceService<PlayerFriendService>.Instance.SearchedPlayerBasicInfo.is_invited_or_be_invited_or_friend;
        }
    } 
}
