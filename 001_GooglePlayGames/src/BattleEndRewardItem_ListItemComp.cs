/*
 * Shows a reward item in the battle-end list. OnInit wires the button's press, release and exit
 * events and the list item's refresh callback. OnRefreshData receives a RewardInfo, then sets the
 * icon, the bonus marker and the count. When the parent list's CustomValue is 1, the item stays
 * hidden until OnUpdate reveals it after a delay scaled by the item's index. Press and release
 * wrap the reward in an ItemListItemData with the matching drag state and pass it to
 * ListItem.ItemExecute.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// Payload passed to ItemExecute; a new instance starts in the normal drag state until the caller
/// sets itemState.
/// </summary>
public struct ItemListItemData
{
    public int index;
    public RewardInfo reward;
    public DragItemState itemState;
    public ItemListItemData(int i, RewardInfo re)
    {
        index = i;
        reward = re;
        itemState = DragItemState.normal;
    }
}

public class BattleEndRewardItem_ListItemComp : AdvanceComponent
{
    /// <summary>
    /// Delay in seconds added per list index, shared by all instances, which staggers the reveal.
    /// </summary>
    private static float mDelayTime = 0.1f;
    private BaseUI baseUI;

    private Button mUI;
    private Cyterix.EditText mNumEditText;
    private ListItem mListBoxItem;
    private bool mIsPlayAnim = false;
    private float mTime;
    private RewardInfo mRewardItem;
    private IconComp mIconComp;

    protected override void OnInit()
    {
        mListBoxItem = GetComponent<ListItem>();
        mUI = GetComponent<Cyterix.Button>();
        mUI.OnMousePress = OnMousePress;
        mUI.OnMouseExit = OnMouseExitReward;
        mUI.OnMouseRelease = OnMouseRelease;

        if (null != mListBoxItem)
        {
            mListBoxItem.OnRefreshData = OnRefreshData;
        }

        baseUI = GetComponent<BaseUI>();
        BaseUI child = baseUI.GetChild("BattleEndRewardItem_Icon");
        mIconComp = child.GetComponent<IconComp>();
        mNumEditText = (EditText)baseUI.GetChild("Num_EditText");
    }

    protected override void OnUpdate(float dt)
    {
        if (mIsPlayAnim)
        {
            mTime += dt;
            // The threshold grows with the index: the item at index 3 appears once 0.3 seconds
            // have built up, and index 0 appears on the first update.
            if (mTime >= mDelayTime * mListBoxItem.Index)
            {
                mUI.IsVisible = true;
                baseUI.PlayEffectAnimation(GuiState.GuiState_Preallocate0);
                mIsPlayAnim = false;
            }
        }
    }

    void OnMousePress(Button btn)
    {
        SetReward(DragItemState.press);
    }

    void OnMouseRelease(Button btn)
    {
        SetReward(DragItemState.release);
    }

    void OnMouseExitReward(Button btn)
    {
        // Leaving the button counts as a release, so a press never stays active after the pointer
        // moves off the button.
        SetReward(DragItemState.release);
    }

    private void OnRefreshData(object userData)
    {
        if (null == userData)
        {
            return;
        }

        //得到物品数据
        mRewardItem = (RewardInfo)userData;
        if (mRewardItem.type != ItemType.none)
        {
            // If the lookup fails, the method logs and returns before touching the UI, so the
            // previous icon and count stay on screen.
            IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(mRewardItem.type, mRewardItem.ref_id);
            if (item == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_REWARD, CyterixDebug.Level.Info, "GetRewardInfo Failed, The Reward Item is NULL with type = " + mRewardItem.type
                             + "  ref_id = " + mRewardItem.ref_id);
                return;
            }

            mUI.IsVisible = false;
            // The bonus image event gets 1 for an extra reward and 2 for a normal one.
            mUI.TriggerGuiEvent(mUI.name + "_Bonus_Image_Event", mRewardItem.is_extra_reward ? 1 : 2, true);
            mIconComp.SetItemIcon(mRewardItem.type, mRewardItem.ref_id);
            // 批量之后的回调处理
            if (mListBoxItem.ParentListBox.CustomValue == 1)
            {
                mTime = 0;
                mIsPlayAnim = true;
            }
            else
            {
                mUI.IsVisible = true;
            }
            mNumEditText.Text = mRewardItem.count.ToString();
        }
        else
        {
            // An empty slot plays its own state and clears the count text.
            mUI.PlayEffectAnimation(GuiState.GuiState_Preallocate1);
            mNumEditText.Text = string.Empty;
        }
    }

    private void SetReward(DragItemState state)
    {
        // Press and release on an empty slot send nothing to the list.
        if (mRewardItem.type != ItemType.none)
        {
            ItemListItemData data = new ItemListItemData(mListBoxItem.Index, mRewardItem);
            data.itemState = state;
            mListBoxItem.ItemExecute(data);
        }
    }
}
