/*
 * Renders one row of the daily reward list. On refresh, it resolves the row's reward through
 * RewardService and shows the day number, VIP badge and claimed state. It then uses GUI events to
 * switch between an item panel and a pet panel, binding the chosen panel's children the first time
 * it is used. When the row's flag asks for it, it plays a get effect. When that effect's animation
 * finishes, it opens the reward window through DailyRewardService.
 */
using UnityEngine;
using Cyterix;

public class DailyRewardListBoxItem : CyterixComponent
{
    private Panel mUI;
    private ListItem mListBoxItem;

    // Day
    private EditText mCountEditText;
    private Image mVipImage;
    private EditText mVipEditText;
    private EditText mDayValueEditText;

    // 道具
    private Panel mItemPanel;
    private Panel mPetPanel;
    /// <summary>
    /// Reward resolved from the row's type and value; the pet branch casts it to pet.row.
    /// </summary>
    private IItem rewardItem;
    private IconComp mItemIconComp;
    private PetIconComp mPetIconComp;

    protected override void OnConstructor()
    {
        mListBoxItem = GetComponent<ListItem>();
        if (mListBoxItem != null)
        {
            mListBoxItem.OnRefreshData = OnRefreshData;
        }

        mUI = GetComponent<Panel>();
        mDayValueEditText = (EditText)mUI.GetChild("DayValue_Text");

        mVipImage = (Image)GetComponent<Panel>().GetChild("Vip_Bg");
        mVipEditText = (EditText)mVipImage.GetChild("Vip_Text");
    }

    /// <summary>
    /// The ui argument is not used: the panel is looked up by name under mUI. Children are bound
    /// once; later calls return early.
    /// </summary>
    private void InitItemPanel(BaseUI ui)
    {
        if (mItemPanel != null)
        {
            return;
        }
        mItemPanel = (Panel)mUI.GetChild("Item_Panel");
        mItemPanel.OnPlayAnimationFinish = OnAnimationFinish;

        BaseUI _icon = mItemPanel.GetChild("DailyRewardItem_Icon");

        mItemIconComp = _icon.GetComponent<IconComp>();
        // mCountEditText is bound only here, so a row that has only ever shown pets leaves it
        // null.
        mCountEditText = (EditText)mItemPanel.GetChild("Count_Text");
    }

    /// <summary>
    /// Binds the panel returned by the pet panel event, once per item.
    /// </summary>
    private void InitPetPanel(BaseUI ui)
    {
        if (mPetPanel != null)
        {
            return;
        }
        mPetPanel = (Panel)ui;
        mPetPanel.OnPlayAnimationFinish = OnPetAnimationFinish;

        mPetIconComp = mPetPanel.GetChild("DailyReward_PetFrame_Image").GetComponent<PetIconComp>();
    }

    private void OnAnimationFinish(GuiState state)
    {
        if (state == GuiState.AppearanceToDisappear)
        {
            InstanceService<DailyRewardService>.Instance.OpenGetRewardWindow();
        }
    }

    private void OnPetAnimationFinish(GuiState state)
    {
        // The pet get effect plays DisappearanceComplete offset by the pet's element, so finishing
        // any state in this range opens the reward window.
        if (state >= GuiState.DisappearanceComplete && state <= GuiState.BoxDisSelectedToSelected)
        {
            InstanceService<DailyRewardService>.Instance.OpenGetRewardWindow();
        }
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }
        DailyRewardListItemData rewardListItem = (DailyRewardListItemData)userData;
        // 获取道具信息

        rewardItem = InstanceService<RewardService>.Instance.GetRewardInfo(rewardListItem.DailyRewardRow.type, rewardListItem.DailyRewardRow.value);

        // A reward with no info, or with an empty icon, leaves the item's display unchanged.
        if (rewardItem == null)
        {
            return;
        }

        string icon = string.Empty;
        icon = rewardItem.Icon;

        if (icon != string.Empty)
        {
            // The list index is zero-based, so item 0 is shown as day 1.
            mDayValueEditText.Text = (mListBoxItem.Index + 1).ToString();

            // The badge shows only for a VIP player on rows with a vip_level above 0.
            mVipImage.IsVisible = InstanceService<GameSettingComp>.Instance._IsVIP && rewardListItem.DailyRewardRow.vip_level > 0;
            mVipEditText.Text = NameConvention.GetMessageStr(TextConfig.VipX, false, rewardListItem.DailyRewardRow.vip_level, rewardListItem.DailyRewardRow.vip_value_count_multiple);

            int daliyRewardCount = PlayerDataService.Instance.SelfPlayerData.PlayerMisc.get_daily_reward_count;
            // 是否播放渐开特效
            mUI.PlayEffectAnimation(HasBeenGetDailyReward(daliyRewardCount)
                    ? GuiState.DisabledFlash
                    : GuiState.DisabledFlashReverse);

            if (rewardItem.Type == ItemType.pet)
            {
                // Event value 2 on one panel's event and 1 on the other switches which panel
                // shows; TriggerGuiEvent returns the panel used for binding.
                mUI.TriggerGuiEvent(mUI.name + "_Item_Panel_Event", 2);

                BaseUI ui = mUI.TriggerGuiEvent(mUI.name + "_Pet_Item_Panel_Event", 1);
                InitPetPanel(ui);

                if (mCountEditText != null)
                {
                    // The "#,0" format groups thousands, so 12345 shows as 12,345.
                    mCountEditText.Text = rewardListItem.DailyRewardRow.value_count.ToString("#,0");
                }
                pet.row _row = (pet.row)rewardItem;
                mPetIconComp.SetPetInfo(_row, false);

                if (HasBeenGetDailyReward(daliyRewardCount))
                {
                    // Claimed pets play DisabledFlash offset by the pet's element, so each element
                    // gets its own state.
                    mPetPanel.PlayEffectAnimation(GuiState.DisabledFlash + (int)_row.element);
                }
                else
                {
                    mPetPanel.PlayEffectAnimation(GuiState.BoxSelectedToDisSelected);
                }

                // 是否播放获取特效
                if (rewardListItem.IsPlayingAnimation)
                {
                    mPetPanel.TriggerGuiEvent(mUI.name + "_Pet_Get_Effect_Event", 1);
                    mPetPanel.PlayEffectAnimation(GuiState.DisappearanceComplete + (int)_row.element);
                }
            }
            else
            {
                mUI.TriggerGuiEvent(mUI.name + "_Pet_Item_Panel_Event", 2);

                BaseUI ui = mUI.TriggerGuiEvent(mUI.name + "_Item_Panel_Event", 1);
                InitItemPanel(ui);

                if (mCountEditText != null)
                {
                    mCountEditText.Text = rewardListItem.DailyRewardRow.value_count.ToString("#,0");
                }
                mItemIconComp.SetItemIcon(rewardItem);

                if (HasBeenGetDailyReward(daliyRewardCount))
                {
                    mItemPanel.PlayEffectAnimation(GuiState.DisabledFlash);
                }
                else
                {
                    mItemPanel.PlayEffectAnimation(GuiState.DisabledFlashReverse);
                }

                // 是否播放获取特效
                if (rewardListItem.IsPlayingAnimation)
                {
                    mItemPanel.TriggerGuiEvent(mUI.name + "_Item_Get_Effect_Event", 1);
                    mItemPanel.PlayEffectAnimation(GuiState.AppearanceToDisappear);
                }
            }
        }
    }

    /// <summary>
    /// True when the claim counter is 0 but a claim time has been recorded.
    /// </summary>
    private bool IsLastDay()
    {
        return PlayerDataService.Instance.SelfPlayerData.PlayerMisc.get_daily_reward_count == 0 &&
              PlayerDataService.Instance.SelfPlayerData.PlayerMisc.last_get_daily_reward_time > 0;
    }

    /// <summary>
    /// An item counts as claimed when its index is below the claim count: with a count of 3, days 1
    /// to 3 are claimed. When IsLastDay holds and no claim is available, every item counts as
    /// claimed.
    /// </summary>
    private bool HasBeenGetDailyReward(int count)
    {
        return mListBoxItem.Index < count
               || (IsLastDay() && PlayerDataService.Instance.SelfPlayerData.CanGetDailyReward != 1);

    }
}
