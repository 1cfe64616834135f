/*
 * Keeps the friend list box in step with PlayerFriendService and reports the friend count to
 * CommunityUIComp. OnInit subscribes to the service's refresh, gift and delete events and fills
 * the list once, and OnCompDestroy removes those subscriptions. A full refresh rebuilds the list
 * from FriendBasicInfos, while gift and delete events update or remove a single item. The count
 * text is updated when the screen is shown, and on a refresh only while it is visible.
 */
using Cyterix;

public class FriendUIComp : CyterixComponent
{
    // ===========================
    // Fields
    // ===========================
    #region field
    private ListBox mListBox = null;
    private BaseUI mUI = null;
    #endregion
    // ===========================
    // Properties
    // ===========================
    #region property
    #endregion
    // ===========================
    // New Methods
    // ===========================

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // The count text is refreshed each time the screen becomes visible.
        mUI.OnVisibleChange = OnVisibleChange;

        mListBox = (ListBox)mUI.GetChild("Friend_Listbox");
    }

    protected override void OnInit()
    {
        if (!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriend += OnRefreshPlayerFriend;
            InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriendGift += OnRefreshPlayerFriendGiftButton;
            InstanceService<PlayerFriendService>.Instance.OnSuccessDeleteFriend += OnDeleteFriend;
        }
        // Initial fill, so the list holds data before any refresh event arrives.
        OnRefreshPlayerFriend();
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriend -= OnRefreshPlayerFriend;
            InstanceService<PlayerFriendService>.Instance.OnRefreshPlayerFriendGift -= OnRefreshPlayerFriendGiftButton;
            InstanceService<PlayerFriendService>.Instance.OnSuccessDeleteFriend -= OnDeleteFriend;
        }
    }

    private void OnRefreshPlayerFriend()
    {
        // Full rebuild: the items are cleared, then each non-stranger entry is added in the
        // service's order. Strangers never appear in the list.
        mListBox.CleanItem();

        for (int i = 0; i < InstanceService<PlayerFriendService>.Instance.FriendBasicInfos.Count; i++)
        {
            if (!InstanceService<PlayerFriendService>.Instance.FriendBasicInfos[i].is_stranger)
            {
                mListBox.AddItem(InstanceService<PlayerFriendService>.Instance.FriendBasicInfos[i]);
            }
        }

        //檢查好友數量
        if (mUI.IsVisible)
            UpdateFriendCountText();
    }

    private void OnRefreshPlayerFriendGiftButton(PlayerFriendService.playerFriendBasicInfo friendBasicInfo)
    {
        // Refreshes only the row bound to this info instead of rebuilding the whole list.
        mListBox.UpdateItem(friendBasicInfo); 
    }

    private void OnAddFriend(PlayerFriendService.playerFriendBasicInfo friendBasicInfo)
    {
        mListBox.AddItem(friendBasicInfo);
        UpdateFriendCountText();
    }

    private void OnDeleteFriend(PlayerFriendService.playerFriendBasicInfo friendBasicInfo)
    {
        // Removes the single row, then updates the count even if the screen is hidden.
        mListBox.RemoveItem(friendBasicInfo);
        UpdateFriendCountText();
    }

    private void OnVisibleChange(BaseUI baseUI, bool isVisble)
    {
        if (isVisble)
        {
            UpdateFriendCountText();
        }
    }

    private void UpdateFriendCountText()
    {
        // Shows TotalFriendCount against the maximum from MiscellaneousConfig. The total comes
        // from the service, not from the row count, which leaves out strangers.
        CommunityUIComp.Instance.SetCount(
            InstanceService<PlayerFriendService>.Instance.TotalFriendCount,
            Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Max_Friend_Count));
    }
}
