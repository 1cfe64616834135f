/*
 * Keeps the inviter list box in step with PlayerFriendService. OnRefreshInviter rebuilds the list
 * from InviterBasicInfos, and the accept and reject events each remove the single item passed to
 * them. The shared count text shows TotalInviterCount against the maximum inviter count from
 * MiscellaneousConfig. Subscriptions made in OnConstructor are removed in OnCompDestroy, both
 * guarded by the same service check.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class InviterUIComp : CyterixComponent
{
    BaseUI mUI;
    ListBox mListBox;

    protected override void OnConstructor()
    {
        this.mUI = this.GetComponent<BaseUI>();
        this.mUI.OnVisibleChange = this.OnVisibleChange;
        this.mListBox = (ListBox)mUI.GetChild("InviterListbox");

        if(!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnRefreshInviter += this.OnRefreshInviter;
            InstanceService<PlayerFriendService>.Instance.OnAcceptInviteAsFriend += this.OnAcceptInvite;
            InstanceService<PlayerFriendService>.Instance.OnRejectInviteAsFriend += this.OnRejectInvite;
        }

    }

    protected override void OnInit()
    {
        // Fills the list once at init rather than waiting for the first refresh event.
        this.OnRefreshInviter();
    }

    protected override void OnCompDestroy()
    {
        if(!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnRefreshInviter -= this.OnRefreshInviter;
            InstanceService<PlayerFriendService>.Instance.OnAcceptInviteAsFriend -= this.OnAcceptInvite;
            InstanceService<PlayerFriendService>.Instance.OnRejectInviteAsFriend -= this.OnRejectInvite;
        }
    }

    void OnRefreshInviter()
    {
        // Clearing first makes the rebuild a full replacement, so no inviter appears twice.
        this.mListBox.CleanItem();
        for(int i = 0; i < InstanceService<PlayerFriendService>.Instance.InviterBasicInfos.Count; ++i)
        {
            this.mListBox.AddItem(InstanceService<PlayerFriendService>.Instance.InviterBasicInfos[i]);
        }

        // CommunityUIComp.SetCount is also called by other panels, so the count is written only
        // while this panel is visible; OnVisibleChange writes it when the panel is shown.
        if(this.mUI.IsVisible)
        {
            this.UpdateInviterCountText();
        }
    }

    void OnAcceptInvite(PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        // Removes the item matching the basic info the event passes, then refreshes the total.
        this.mListBox.RemoveItem(basicInfo);
        this.UpdateInviterCountText();
    }

    void OnRejectInvite(PlayerFriendService.playerFriendBasicInfo inviterBasicInfo)
    {
        this.mListBox.RemoveItem(inviterBasicInfo);
        this.UpdateInviterCountText();
    }

    void OnVisibleChange(BaseUI baseUI, bool isVisble)
    {
        if(isVisble)
        {
            this.UpdateInviterCountText();
        }
    }

    void UpdateInviterCountText()
    {
        // The first argument is the current inviter total and the second is the configured cap.
        CommunityUIComp.Instance.SetCount(InstanceService<PlayerFriendService>.Instance.TotalInviterCount, Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Max_Inviter_Count));
    }
}
