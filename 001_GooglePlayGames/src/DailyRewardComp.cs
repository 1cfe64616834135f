/*
 * Fills a list box with one entry per daily_reward table row and drives the confirm button. When a
 * claim is available, clicking asks DailyRewardService for the reward and disables the button. The
 * service's success callback then marks that row to play its get animation and refreshes it. When
 * nothing can be claimed, clicking hides the window. Whether a claim is available is read from
 * player data in OnInit and again each time the window becomes visible.
 */
using UnityEngine;
using Cyterix;

public class DailyRewardListItemData
{
    /// <summary>
    /// Read by the list item when it refreshes, to decide whether to play the get effect.
    /// </summary>
    public bool IsPlayingAnimation;
    public daily_reward.row DailyRewardRow;

    public DailyRewardListItemData(bool isPlay, daily_reward.row row)
    {
        IsPlayingAnimation = isPlay;
        DailyRewardRow = row;
    }
}

public class DailyRewardComp : CyterixComponent
{
    private BaseUI baseUI;
    private ListBox mRewardListBox;
    private Button mConfirmButton;
    private Image[] mTitleBgImage;

    /// <summary>
    /// Prevents the table rows from being added to the list box a second time.
    /// </summary>
    private bool mIsFinishLoadData;
    private bool mCanGetDailyReward;

    protected override void OnInit()
    {
        baseUI = GetComponent<BaseUI>();
        baseUI.OnVisibleChange = OnVisibleChange;



        // UI
        Panel rewardContentPanel = (Panel)baseUI.GetChild("RewardContent_Panel");

        mRewardListBox = (ListBox)rewardContentPanel.GetChild("Reward_List");
        mConfirmButton = (Button)rewardContentPanel.GetChild("Confirm_Button");

        // Only this branch sets mCanGetDailyReward to true; in the other branch it stays false
        // until OnVisibleChange reads player data.
        if (PlayerDataService.Instance.SelfPlayerData.CanGetDailyReward == 1)
        {
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlash);

            InitDailyRewardTable();
            mIsFinishLoadData = true;
            mCanGetDailyReward = true;
        }
        else
        {
            if (!mIsFinishLoadData)
            {
                InitDailyRewardTable();
            }
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlashReverse);
        }

        // Button
        mConfirmButton.OnMouseClick = OnConfirmButtonMouseClick;
        mConfirmButton.OnMouseDown = OnCollectButtonDown;
        mConfirmButton.OnMouseExit = OnMouseExitOrRelease;
        mConfirmButton.OnMouseRelease = OnMouseExitOrRelease;

        // DailyRewardService reports a successful claim with the list index of the claimed row.
        DailyRewardService.Instance.OnSuccessReceiveDailyReward = OnRefreshListBox;

    }

    private void OnRefreshListBox(int index)
    {
        // Sets the row's flag and refreshes only that item, so the get effect plays on that row
        // alone; the button then switches to its nothing-to-claim look.
        DailyRewardListItemData data = (DailyRewardListItemData)mRewardListBox.GetItem(index);
        data.IsPlayingAnimation = true;
        mRewardListBox.UpdateItem(index);

        mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlashReverse);
    }

    public void InitDailyRewardTable()
    {
        TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(daily_reward));
        // Rows are looked up by id 1 through table.Count, so a 7-row table adds ids 1 to 7 in list
        // order.
        for (int i = 1; i <= table.Count; i++)
        {
            daily_reward.row _row = (daily_reward.row)table.Find(i);
            mRewardListBox.AddItem(new DailyRewardListItemData(false, _row));
        }
        mIsFinishLoadData = true;
    }

    private void OnVisibleChange(BaseUI ui, bool isvisible)
    {
        if (isvisible)
        {
            // The button is re-enabled because OnConfirmButtonMouseClick disables it after a claim
            // request.
            mConfirmButton.IsEnable = true;
            mCanGetDailyReward = PlayerDataService.Instance.SelfPlayerData.CanGetDailyReward == 1;
            mConfirmButton.PlayEffectAnimation(mCanGetDailyReward ? GuiState.DisabledFlash : GuiState.DisabledFlashReverse);
        }
    }

    private void OnConfirmButtonMouseClick(Button button)
    {
        if (mCanGetDailyReward)
        {
            // The button is disabled until the window is shown again, so one visit sends only one
            // claim request.
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlash);
            InstanceService<DailyRewardService>.Instance.GetDailyReward();
            mConfirmButton.IsEnable = false;
        }
        else
        {
            baseUI.IsVisible = false;
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlashReverse);
        }
    }

    private void OnMouseExitOrRelease(Button button)
    {
        if (mCanGetDailyReward)
        {
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlash);
        }
        else
        {
            mConfirmButton.PlayEffectAnimation(GuiState.DisabledFlashReverse);
        }
    }

    /// <summary>
    /// Pressing plays the transition state that matches the current mode; OnMouseExitOrRelease puts
    /// back the resting state.
    /// </summary>
    private void OnCollectButtonDown(Button button)
    {
        if (mCanGetDailyReward)
        {
            mConfirmButton.PlayEffectAnimation(GuiState.AppearanceToDisappear);
        }
        else
        {
            mConfirmButton.PlayEffectAnimation(GuiState.DisappearanceToAppearance);
        }
    }
}
