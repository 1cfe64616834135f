/*
 * Shows one item in an equipment or item grid that can be hosted by two different screens.
 * OnConstructor wires the refresh and click handlers, finds the child widgets, and looks three
 * transforms up for either ChangeMonsterEquipUIComp or ChooseEatItemUIComp. OnRefreshData stores
 * the row and draws its icon, count, level and new badge through SettingItem. It then sets the
 * selection highlight by comparing ids with the host's selected row. OnIntroItemRelease ignores
 * taps on the row already selected; otherwise it fires the select event and hands the row to
 * ListItem.ItemExecute.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

/// <summary>
/// 用於背包中道具的顯示
/// </summary>
public class ChangeMonsterEquipListItemComp: CyterixComponent
{
    const int mEquipMaxLevel= 10;

    BaseUI mUI;
    ListItem mListItem;
    EditText mItemCountEditText;
    EditText mItemLVEditText;
    Image mNewImage;
    ChangeMonsterEquipUIComp mChangeMonsterEquipUIComp;
    ChooseEatItemUIComp mChooseUseItemMessageBoxComp;
    /// <summary>
    /// Set by OnRefreshData and read by OnIntroItemRelease.
    /// </summary>
    player_item.row mPlayerItemRow;
    IconComp mIconComp;

    protected override void OnConstructor()
    {
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mUI = GetComponent<BaseUI>();
        Button iconButton = GetComponent<Button>();
        iconButton.OnMouseRelease = OnIntroItemRelease;
        BaseUI backPackIcon = iconButton.GetChild("BackPackIcon");
        mIconComp = backPackIcon.GetComponent<IconComp>();

        mItemCountEditText = (EditText)iconButton.GetChild("Count_EditText");
        mItemLVEditText = (EditText)iconButton.GetChild("EquipLV_EditText");
        mNewImage = (Image)iconButton.GetChild("New_Image");

        // The host screen is expected three transforms above this item. Either host may be
        // missing, so both are checked for null before use.
        Transform parentTransform = mUI.transform.parent.parent.parent;
        mChangeMonsterEquipUIComp = parentTransform.GetComponent<ChangeMonsterEquipUIComp>();
        mChooseUseItemMessageBoxComp = parentTransform.GetComponent<ChooseEatItemUIComp>();
    }

    /// <summary>
    ///當要使用道具時，修正UI的表示
    /// </summary>
    /// <param name="button"></param>
    private void OnIntroItemRelease(Button button)
    {
        if (mPlayerItemRow.Item != null)
        {
            // Selection is compared by reference here and by id in OnRefreshData.
            if (mChangeMonsterEquipUIComp != null && mChangeMonsterEquipUIComp.SelectedPlayerItem == mPlayerItemRow)
            {
                return;
            }
            else if (mChooseUseItemMessageBoxComp != null && mChooseUseItemMessageBoxComp.SelectedPlayerItemRow == mPlayerItemRow)
            {
                return;
            }

            mUI.TriggerGuiEvent("ChangeMonsterEquipListItem_Button_Select_Train_Event", (int)mPlayerItemRow.item_type, true);
        }
        else if(mPlayerItemRow.id == 0)
        {
            mUI.TriggerGuiEvent("ChangeMonsterEquipListItem_Button_Select_Train_Event", (int)mPlayerItemRow.item_type, true);
        }

        // Every path except the two early returns reaches ItemExecute, including a row with no
        // Item and a nonzero id, which fires no event.
        mListItem.ItemExecute(mPlayerItemRow);
    }

    private void OnRefreshData(object userData)
    {
        mPlayerItemRow = (player_item.row)userData;
        SettingItem(mPlayerItemRow);

        bool isSelect = false;
        // A real item or an id-0 row is checked against the equip screen's selection; only without
        // that screen is the eat-item screen used.
        if(mPlayerItemRow.id > 0 && mPlayerItemRow.Item != null && mChangeMonsterEquipUIComp != null)
        {
            isSelect = mChangeMonsterEquipUIComp.SelectedPlayerItem.id == mPlayerItemRow.id && mPlayerItemRow.id > 0;
        }
        else if(mPlayerItemRow.id == 0 && mChangeMonsterEquipUIComp != null)
        {
            isSelect = mChangeMonsterEquipUIComp.SelectedPlayerItem.id == mPlayerItemRow.id;
        }
        else if(mChooseUseItemMessageBoxComp != null)
        {
            isSelect = mChooseUseItemMessageBoxComp.SelectedPlayerItemRow.id == mPlayerItemRow.id;
        }

        // A selected row gets the SignIn1 highlight and any other row Idle.
        mUI.TriggerGuiEvent("ChangeMonsterEquipListItem_Button_Select_Train_Event", (isSelect ? (int)GuiState.SignIn1 : (int)GuiState.Idle), true);
    }

    private void SettingItem(player_item.row playerItemRow)
    {
        if(playerItemRow.item_id > 0 && playerItemRow.Item != null)
        {
            mIconComp.SetItemIcon(playerItemRow.Item.Type, playerItemRow.Item.ID);

            int itemCount = playerItemRow.GetCount();

            // A count at or above the configured item maximum plays EffectPlay_2_0; lower counts
            // play EffectPlay_2_1.
            if (itemCount >= Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Item_Max_value))
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.EffectPlay_2_0);
            }
            else
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.EffectPlay_2_1);
            }

            mItemCountEditText.Text = itemCount.ToString();
            mNewImage.IsVisible = playerItemRow.IsNew;
            mItemLVEditText.IsVisible = false;

            if (playerItemRow.item_type == ItemType.equip)
            {
                item_equip.row item = (item_equip.row)playerItemRow.Item;
                // The level label is shown only for crystal and rare crystal equipment.
                if (item.type == ItemEquipType.crystal || item.type == ItemEquipType.rare_crystal)
                {

                    mItemLVEditText.IsVisible = true;
                    mItemLVEditText.Text = playerItemRow.level.ToString();
                }
            }
        }
        else
        {
            // A row without an item id or Item shows the blank equip grid with no count, level or
            // badge.
            mIconComp.SetBaseGrid(ItemType.equip);
            mItemCountEditText.Text = string.Empty;
            mItemLVEditText.IsVisible = false;
            mNewImage.IsVisible = false;
        }
    }
}
