/*
 * Renders one invite reward row and lets the player claim it. OnRefreshData takes an invite_reward
 * row and picks a pet or item icon through IconManage. It enables the claim button only when the
 * local invite_success_count reaches the row's count and the row id is absent from the
 * comma-separated receive_invite_reward text. Clicking asks InviteCodeService to grant the reward
 * by id. The OnGetInviteRewardEnd event, subscribed in OnInit, then disables the row whose id
 * matches.
 */
using System;

using Cyterix;

public class InviteRewardListItemComp : CyterixComponent
{
    private BaseUI mUI = null;
    private ListItem mListItem = null;
    private EditText mItemCount = null;
    private Button mGetInviteRewardButton = null;
    private Image mGetInviteRewardButtonImage = null;
    private EditText mGetInviteRewardButtonText = null;
    /// <summary>
    /// Row bound by the last OnRefreshData; the click and reward-end handlers read its id.
    /// </summary>
    private invite_reward.row mInviteRewardRow = null;
    
    private IconManage mIconManage = null;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        BaseUI reward = mUI.GetChild("InviteRewardItem");
        mItemCount = (EditText)reward.GetChild("ItemCount");
        mIconManage = reward.GetComponent<IconManage>();

        mGetInviteRewardButton = (Button)mUI.GetChild("GetInviteRewardButton");
        mGetInviteRewardButtonText = (EditText)mGetInviteRewardButton.GetChild("NeedInviteCount"); 
        mGetInviteRewardButton.OnMouseClick = OnGetInviteRewardButtonClick;
    }

    protected override void OnInit()
    {
        // Each row subscribes, so one reward-end event reaches every row and each one compares the
        // id itself.
        if (!InstanceService<InviteCodeService>.IsNull())
        {
            InstanceService<InviteCodeService>.Instance.OnGetInviteRewardEnd += OnReceivedReward;
        }
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<InviteCodeService>.IsNull())
        {
            InstanceService<InviteCodeService>.Instance.OnGetInviteRewardEnd -= OnReceivedReward;
        }
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }

        var inviteRewardRow = (invite_reward.row)userData;
        if (inviteRewardRow != null)
        {
            mInviteRewardRow = inviteRewardRow;

            // The button label shows the required invite count.
            mGetInviteRewardButtonText.Text = inviteRewardRow.count.ToString();
            // The button starts enabled and is then turned off by each rule below that fails.
            mGetInviteRewardButton.IsEnable = true;

            // 這邊需要在決定是哪種獎勵(item or pet)
            int invite_success_count = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.invite_success_count;

            IItem rewardRow = InstanceService<RewardService>.Instance.GetRewardInfo(inviteRewardRow.type, inviteRewardRow.value);

            // With no reward info, the method returns with the button still enabled, skipping the
            // icon, quantity and claimed checks.
            if (rewardRow == null)
            {
                return;
            }

            CyterixDebug.Log(CyterixDebug.Type.INVITE, CyterixDebug.Level.INFO, "InviteRewardListItemComp => OnRefreshData : ItemType = " + inviteRewardRow.type);
            if (inviteRewardRow.type == ItemType.pet)
            {
                mIconManage.SetIconComp(IconType.PetIcon, "InviteReward_Pet_Icon_Event");
                var petRow = (pet.row)rewardRow;
                // Icon errors are logged and swallowed so the quantity and claimed checks below
                // still run.
                try
                {
                    // For a pet, the icon is filled in for both locked and unlocked rewards.
                    if (invite_success_count < inviteRewardRow.count)
                    {
                        // Locked when successful invites fall short; for example, 2 of 5 disables
                        // the button. The second SetPetInfo argument is true when locked and false
                        // when unlocked.
                        mGetInviteRewardButton.IsEnable = false;
                        mIconManage.PetIcon.SetPetInfo(petRow, true);
                    }
                    else
                    {
                        mIconManage.PetIcon.SetPetInfo(petRow, false);
                    }
                }
                catch(Exception e)
                {
                    CyterixDebug.Log(CyterixDebug.Type.INVITE, CyterixDebug.Level.ERROR, "InviteRewardListItemComp => OnRefreshData : Exception Error = " + e);
                }
				
                // Pet rewards show no quantity text.
                mItemCount.Text = string.Empty;
            }
            else
            {
                mIconManage.SetIconComp(IconType.ItemIcon, "InviteReward_Item_Icon_Event");
                try
                {
                    mIconManage.ItemIcon.SetItemIcon(inviteRewardRow.type, inviteRewardRow.value, null);
                    if (invite_success_count < inviteRewardRow.count)
                    {
                        mGetInviteRewardButton.IsEnable = false;
                        // Locked items get the gray frame and icon; unlocked items get the
                        // highlight versions.
                        mIconManage.PlayMainAnimaion(GuiState.INVITE_GIFT_ICON_ITEM_GRAY);
                        mIconManage.ItemIcon.PlayAnimation(GuiState.ITEM_ICON_GRAY);
                    }
                    else
                    {
                        mIconManage.PlayMainAnimaion(GuiState.INVITE_GIFT_ICON_ITEM_HIGH_LIGHT);
                        mIconManage.ItemIcon.PlayAnimation(GuiState.ITEM_ICON_HIGH_LIGHT);
                    }
                }
                catch (Exception e)
                {
                    CyterixDebug.Log(CyterixDebug.Type.INVITE, CyterixDebug.Level.ERROR, "InviteRewardListItemComp => OnRefreshData : Exception Error = " + e);
                }
				
                // Quantity uses group separators from the current culture; for example, 12500
                // shows 12,500.
                mItemCount.Text = inviteRewardRow.value_count.ToString("#,0");
            }

            // Ids of rewards already claimed, stored as comma-separated text.
            string receivedRewards = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.receive_invite_reward;

            if (!string.IsNullOrEmpty(receivedRewards))
            {
                int[] rewardList = CyterixConvert.ToIntArray(receivedRewards, ',');

                for (int i = 0; i < rewardList.Length; i++ )
                {
                    // A match disables the button and plays the claimed look even if the reward is
                    // unlocked, and the return ends the scan.
                    if (rewardList[i] == inviteRewardRow.id)
                    {
                        mGetInviteRewardButton.IsEnable = false;
                        mUI.PlayEffectAnimation(GuiState.VIP_FRAME_NOT_VIP);
                        return;
                    }
                }
            }
        }
    }

    private void OnGetInviteRewardButtonClick(Button button)
    {
        // Only the id is sent. The button changes when the service raises OnGetInviteRewardEnd.
        InstanceService<InviteCodeService>.Instance.GetInviteReward(mInviteRewardRow.id);
    }

    private void OnReceivedReward(int invite_reward_id)
    {
        // Only the row whose id matches the claimed reward changes; the others ignore the event.
        if (mInviteRewardRow.id == invite_reward_id)
        {
            mGetInviteRewardButton.IsEnable = false;
            mUI.PlayEffectAnimation(GuiState.VIP_FRAME_NOT_VIP);
        }
    }
}
