/*
 * Renders one inviter in a list row: whenever the list box refreshes the row, it stores the given
 * basic info and draws the name, last login and leader pet through CommunityUIComp.SetBasicInfos.
 * Its three buttons pass the stored account id to PlayerFriendService to open details, accept or
 * reject.
 */
using UnityEngine;
using Cyterix;

public class InviterListItemComp : CyterixComponent
{
    Cyterix.Image mLeaderIcon;
    Cyterix.Image mLeaderStar;
    Cyterix.Image mPetRace;
    Cyterix.Image mPetGrid;
    Cyterix.EditText mFriendNameText;
    Cyterix.EditText mLastLoginText;

    PlayerFriendService.playerFriendBasicInfo mInviterBasicInfo;

    protected override void OnConstructor()
    {
        BaseUI ui = this.GetComponent<BaseUI>();

        ListItem li = this.GetComponent<ListItem>();
        // Refresh is wired only when a ListItem is present; without one the row never receives
        // data and mInviterBasicInfo stays null.
        if(li != null)
        {
            li.OnRefreshData = this.OnRefreshData;
        }

        this.mFriendNameText = (Cyterix.EditText)ui.GetChild("FriendName_EditText");
        this.mLastLoginText = (Cyterix.EditText)ui.GetChild("LastLoginText");
        this.mPetGrid = (Cyterix.Image)ui.GetChild("Grid_Image");
        this.mPetRace = (Cyterix.Image)this.mPetGrid.GetChild("PetRace_Image");
        this.mLeaderIcon = (Cyterix.Image)this.mPetGrid.GetChild("Pet_Image");
        this.mLeaderStar = (Cyterix.Image)this.mPetGrid.GetChild("PetStar_Image");

        Cyterix.Button characterInfo_Btn = (Cyterix.Button)ui.GetChild("CharacterInfo_Btn");
        characterInfo_Btn.OnMouseClick = this.OnCharacterInfoBtnClick;

        Cyterix.Button accept_Btn = (Cyterix.Button)ui.GetChild("Accept_Btn");
        accept_Btn.OnMouseClick = this.OnAcceptInviteBtnClick;

        Cyterix.Button reject_Btn = (Cyterix.Button)ui.GetChild("Reject_Btn");
        reject_Btn.OnMouseClick = this.OnRejectInviteBtnClick;
    }

    void OnRefreshData(object userData)
    {
        // A null userData leaves the previously drawn inviter and stored info unchanged.
        if(userData == null) { return; }

        // The cast throws if userData is a non-null object of another type.
        PlayerFriendService.playerFriendBasicInfo basicInfo = (PlayerFriendService.playerFriendBasicInfo)userData;
        if(basicInfo != null)
        {
            this.mInviterBasicInfo = basicInfo;
            // A fresh PetFrame is built on each refresh, but it always points at the same four
            // images.
            PetFrame leaderPetFrame = new PetFrame();
            leaderPetFrame.mGridImage = this.mPetGrid;
            leaderPetFrame.mPetHeadImage = this.mLeaderIcon;
            leaderPetFrame.mRaceImage = this.mPetRace;
            leaderPetFrame.mStarImage = this.mLeaderStar;

            CommunityUIComp.Instance.SetBasicInfos(this.mFriendNameText, this.mLastLoginText, leaderPetFrame, this.mInviterBasicInfo);
        }
    }

    void OnCharacterInfoBtnClick(Cyterix.Button button)
    {
        if(mInviterBasicInfo != null)
        {
            InstanceService<PlayerFriendService>.Instance.GetPlayerDetailInfo(mInviterBasicInfo.account_id, CommunityUIComp.CommunityPageType.inviter, string.Empty, 0);
        }
    }

    void OnAcceptInviteBtnClick(Cyterix.Button button)
    {
        // Accept and reject read mInviterBasicInfo directly, so they rely on OnRefreshData having
        // stored it first.
        InstanceService<PlayerFriendService>.Instance.AcceptInvite(mInviterBasicInfo.account_id);
    }

    void OnRejectInviteBtnClick(Cyterix.Button button)
    {
        InstanceService<PlayerFriendService>.Instance.RejectInvite(mInviterBasicInfo.account_id);
    }
}
