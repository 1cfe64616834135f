/*
 * Renders one row of the friend list and handles its three buttons. The ListItem pushes a
 * playerFriendBasicInfo into OnRefreshData, which stores it, sets the gift button from
 * can_send_gift and hands the name, last login and pet image widgets to CommunityUIComp to fill.
 * The buttons then act on the stored account id: open the detail screen, send a gift, or confirm
 * and delete the friend. For deletion, the id travels through the message box's user data to
 * OnDeleteFriend.
 */
using System;

using Cyterix;

public class FriendListItemComp : CyterixComponent
{
    // ===========================
    // Fields
    // ===========================
    #region field
    private Button mSendGiftButton = null;
    private Image mLeaderIcon = null;
    private Image mLeaderStar = null;
    private Image mPetRace = null;
    private Image mPetGrid = null;
    private EditText mFriendNameText = null;
    private EditText mLastLoginText = null;

    /// <summary>
    /// Row currently bound. Only OnRefreshData sets it, and the button handlers read it.
    /// </summary>
    private PlayerFriendService.playerFriendBasicInfo mFriendBasicInfo = null;
    #endregion
    // ===========================
    // Properties
    // ===========================
    #region property

    #endregion
    // ===========================
    // New Methods
    // ===========================
    #region New Methods

    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();

        ListItem listItem = GetComponent<ListItem>();
        // Without a ListItem, the row never receives data and mFriendBasicInfo stays null.
        if (listItem != null)
        {
            listItem.OnRefreshData = OnRefreshData;
        }
        mFriendNameText = (EditText)ui.GetChild("FriendName_EditText");
        mLastLoginText = (EditText)ui.GetChild("LastLoginText");

        mPetGrid = (Image)ui.GetChild("Grid_Image");
        mPetRace = (Image)mPetGrid.GetChild("PetRace_Image");
        mLeaderIcon = (Image)mPetGrid.GetChild("Pet_Image");
        mLeaderStar = (Image)mPetGrid.GetChild("PetStar_Image");

        var btn = (Button)ui.GetChild("CharacterInfo_Btn");
        btn.OnMouseClick = OnCharacterInfoBtnClick;

        btn = (Button)ui.GetChild("DeleteFriend_Btn");
        btn.OnMouseClick = OnDeleteFriendBtnClick;

        mSendGiftButton = (Button)ui.GetChild("SendGfit_Btn");
        mSendGiftButton.OnMouseClick = OnSendGiftBtnClick;
    }

    private void OnRefreshData(object userData)
    {
        // Null data leaves the previous binding and widgets in place.
        if (userData == null)
        {
            return;
        }

        var basicInfo = (PlayerFriendService.playerFriendBasicInfo)userData;

        if (basicInfo != null)
        {
            mFriendBasicInfo = basicInfo;

            mSendGiftButton.IsEnable = basicInfo.can_send_gift;
            // PetFrame bundles the four pet images so CommunityUIComp can fill them together with
            // the name and login text in one call.
            var petFrame = new PetFrame();

            petFrame.mGridImage = mPetGrid;
            petFrame.mPetHeadImage = mLeaderIcon;
            petFrame.mRaceImage = mPetRace;
            petFrame.mStarImage = mLeaderStar;

            CommunityUIComp.Instance.SetBasicInfos(mFriendNameText, mLastLoginText, petFrame, mFriendBasicInfo);
        }
    }

    private void OnCharacterInfoBtnClick(Button button)
    {
        if (mFriendBasicInfo != null)
        {
            // The detail request is tagged with the friend page type.
            InstanceService<PlayerFriendService>.Instance.GetPlayerDetailInfo(
                mFriendBasicInfo.account_id,
                CommunityUIComp.CommunityPageType.friend);
        }
    }

    private void OnSendGiftBtnClick(Button button)
    {
        InstanceService<PlayerFriendService>.Instance.SendGiftToFriend(mFriendBasicInfo.account_id);
    }

    private void OnDeleteFriendBtnClick(Button button)
    {
        // Deletion waits for OK. The account id is passed as user data, so the callback deletes
        // the friend shown when the box opened, even if the row is rebound in the meantime.
        InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ReallyWantToDeleteFriendQuestion), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none, OnDeleteFriend, null, mFriendBasicInfo.account_id);
    }

    private void OnDeleteFriend(object data)
    {
        // Unboxes the int account id given to Show above.
        int account_id = (int)data;
        InstanceService<PlayerFriendService>.Instance.DeleteFriend(account_id);
    }
    #endregion
}
