/*
 * Shows one owned item as a list entry. Each data refresh fills in the icon and the count left
 * after used copies are subtracted, and enables the button only while copies remain. A click hands
 * the bound TameItemData back through the ListItem's ItemExecute. The first refresh after the
 * button is hidden arms a one-shot effect animation, which OnUpdate plays after a delay scaled by
 * the entry's list index.
 */
using Cyterix;
using System.Linq;
using UnityEngine;

public class PetLikeItemComp : AdvanceComponent
{
    private ListItem mListItem;
    private EditText mItemCountEditText;
    private Button mUsingItemButton;
    /// <summary>
    /// Per-index stagger shared by every instance: the entry at index 3 animates once its
    /// accumulated time reaches 0.3 seconds.
    /// </summary>
    private static float mDelayTime = 0.1f;
    private TameItemData mPlayerItem;
    private bool mIsPlayAnim = false;
    private float mTime = 0;
    private IconComp mIconComp;
    /// <summary>
    /// Set again whenever the button is hidden, so the next refresh replays the entry animation.
    /// </summary>
    private bool mIsFirstSet = true;

    protected override void OnConstructor()
    {
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mUsingItemButton = GetComponent<Button>();
        mUsingItemButton.OnMouseClick = OnChoosePetLikeItemClick;
        mUsingItemButton.OnVisibleChange = OnItemVisibleChange;

        BaseUI uiCompObj = mUsingItemButton.GetChild("PetLikeItem_Icon");
        mIconComp = uiCompObj.GetComponent<IconComp>();
        mItemCountEditText = mUsingItemButton.GetChild("Count_EditText") as EditText;
    }

    protected override void OnUpdate(float dt)
    {
        if(mIsPlayAnim)
        {
            mTime += dt;
            // Index 0 plays on the first update after arming, since 0 >= 0.
            if (mTime >= mDelayTime * mListItem.Index)
            {
                mUsingItemButton.PlayEffectAnimation(GuiState.UI_GUI_STATE_ANIMTION);
                mIsPlayAnim = false;
            }
        }
    }

    private void OnChoosePetLikeItemClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "PetLikeItemComp => OnChoosePetLikeItemClick");
        // Empty slots carry no row, so clicks on them do nothing.
        if (mPlayerItem != null && mPlayerItem.mPlayerItemRow != null)
        {
            mListItem.ItemExecute(mPlayerItem);
        }
    }

    private void OnItemVisibleChange(BaseUI ui, bool isvisible)
    {
       if(isvisible == false)
        {
            mIsFirstSet = true;
        }
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }

        // A non-null payload must be a TameItemData, or this cast throws; a null payload leaves
        // the previous item and display unchanged.
        mPlayerItem = (TameItemData)userData;

        if (mPlayerItem.mPlayerItemRow != null)
        {
            mUsingItemButton.IsVisible = true;

            // For a row with count 5 and 2 used, this shows 3 and keeps the button enabled. With
            // all 5 used, it shows 0 and disables the button.
            int diffCount = mPlayerItem.mPlayerItemRow.count - mPlayerItem.mUsedCount;

            mUsingItemButton.IsEnable = diffCount > 0;
            mItemCountEditText.Text = $"{diffCount}";

            mIconComp.SetItemIcon(mPlayerItem.mPlayerItemRow.Item.Type, mPlayerItem.mPlayerItemRow.Item.ID);

        }else
        {
            mUsingItemButton.IsEnable = false;

            mIconComp.CleanItemIcon(false);

            mItemCountEditText.Text = string.Empty;

            mUsingItemButton.IsVisible = false;
        }


        // Runs after both branches, so an empty slot also arms the animation on its first refresh.
        if(mIsFirstSet)
        {
            mIsFirstSet = false;
            mIsPlayAnim = true;
        }

    }
}
