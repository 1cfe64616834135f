/*
 * Draws one battle-friend row from an AdventurePreparationUIComp.FriendInfo: name, leader pet
 * icon, friend-or-stranger badge and the look for its isConfirm state. Its button flips isConfirm
 * and passes the same FriendInfo to ItemExecute; the preparation screen listens on the friend
 * list's OnItemExecute, applies its selection logic and calls UpdateItem for the row.
 */
using Cyterix;

internal class ApFriendListItemComp : CyterixComponent
{
    BaseUI mUI;
    ListItem mListItem;
    EditText mFriendNameText;
    Image mFriendIcon_Image;
    Image mFriendFrameImage;
    Image mFriendOrAdventureIcon;
    Button mConfirmOrCancel_Button;
    AdventurePreparationUIComp.FriendInfo mFriendInfo;
    PetIconComp mIconComp;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();
        mFriendNameText = mUI.GetChild("FramePanel/PlayerNameText") as EditText;
        mFriendOrAdventureIcon = mUI.GetChild("FramePanel/FriendOrAdventureIcon") as Image;
        mIconComp = mUI.GetChild("FramePanel/SupporterFrame").GetComponent<PetIconComp>();
        mConfirmOrCancel_Button = mUI.GetChild("FramePanel/ConfirmOrCancel_Button") as Button;
        
        mListItem.OnRefreshData = OnRefreshData;
        mConfirmOrCancel_Button.OnMouseClick = OnConfirmOrCancelButtonClick;
    }

    private void OnRefreshData(object userData)
    {
        if (userData != null)
        {
            AdventurePreparationUIComp.FriendInfo info = (AdventurePreparationUIComp.FriendInfo)userData;
            mFriendInfo = info;
            if (mFriendInfo == null)
            {
                return;
            }
            PlayerFriendService.playerFriendBasicInfo friendBasicInfo = info.info;

            mConfirmOrCancel_Button.CustomValue = friendBasicInfo.account_id;

            mFriendNameText.Text = friendBasicInfo.nickname.ToString();
            
            // The icon is set only when the leader pet's pet_id is found in the pet table;
            // otherwise it is left untouched.
            TableService.Table petTable = InstanceService<TableService>.Instance.GetTable(typeof(pet));
            pet.row petRow = (pet.row)petTable.Find(friendBasicInfo.leader_pet.pet_id);
            if (petRow != null)
            {
                mIconComp.SetPetInfo(friendBasicInfo.leader_pet, friendBasicInfo.leader_pet.level);
            }

            // Strangers play hover_focus_leave on the badge and friends hover_focus_enter, so one
            // image covers both cases.
            if (friendBasicInfo.is_stranger)
            {
                mFriendOrAdventureIcon.PlayEffectAnimation(GuiState.hover_focus_leave);
            }
            else
            {
                mFriendOrAdventureIcon.PlayEffectAnimation(GuiState.hover_focus_enter);
            }

            // Untouched (null) and unchosen (false) rows both get the panel's enter look, and only
            // a null row also resets the button; a chosen (true) row gets the leave look.
            if (mFriendInfo.isConfirm == null)
            {
                mConfirmOrCancel_Button.PlayEffectAnimation(GuiState.hover_focus_enter);
                mUI.PlayEffectAnimation(GuiState.hover_focus_enter);
            }
            else
            {
                if(mFriendInfo.isConfirm == true)
                {
                    mUI.PlayEffectAnimation(GuiState.hover_focus_leave);
                }
                else
                {
                    mUI.PlayEffectAnimation(GuiState.hover_focus_enter);
                }
            }
        }
    }

    private void OnConfirmOrCancelButtonClick(Button button)
    {
        // Cycle: null becomes false and then falls into the else branch, so the first click yields
        // true; later clicks alternate between false and true.
        if (mFriendInfo.isConfirm == null)
        {
            mFriendInfo.isConfirm = false;
        }
        if (mFriendInfo.isConfirm == true)
        {
            mFriendInfo.isConfirm = false;
        }
        else
        {
            mFriendInfo.isConfirm = true;
        }
        mListItem.ItemExecute(mFriendInfo);
    }
}
