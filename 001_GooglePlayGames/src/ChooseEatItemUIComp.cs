/*
 * Lets the player pick one training food from a list and hands the pick back through OnUseItem,
 * together with the index given to Refresh. Refresh fills the list from the client's owned items
 * and selects the first usable one. List clicks then move the selection while the detail area
 * shows the selected row.
 */
using System;
using Cyterix;
using UnityEngine;

public class ChooseEatItemUIComp : CyterixComponent
{
	#region 宣告變數

	public delegate void OnUseItemFunptr(player_item.row player_item_row, int idx);
	#endregion


	#region 宣告私有參數

	private BaseUI mUI;

	//	道具名稱
	private EditText mSellItemName_EditText;
	//	數量
	private EditText mItemCount_EditText;
	//	內容
	private EditText mItemContent_EditText;

    // 未選中的道具
    private player_item.row mUnselectedPlayerItemRow;

    // 有選中的道具
    private player_item.row mSelectedPlayerItemRow;

    private IconComp mIconComp;

	#endregion

	#region 宣告私有類別
	/// <summary>
	/// Receives the confirmed row and mIdx when OK is pressed; assigned by the owner.
	/// </summary>
	public OnUseItemFunptr OnUseItem;
	private int mIdx;

    private ListBox mListBox;
	#endregion

	/// <summary>
	/// Hides the panel first, then reports the current selection with the index stored by the last
	/// Refresh.
	/// </summary>
	private void OnOkClick(Button button)
    {
        mUI.IsVisible = false;

        if (OnUseItem != null)
        {
            OnUseItem(mSelectedPlayerItemRow, mIdx);
        }
    }

	private void OnCancelClick(Button button)
    {
        mUI.IsVisible = false;
    }


	#region 宣告共用參數

	public player_item.row UnselectedPlayerItemRow
	{
		get { return mUnselectedPlayerItemRow; }
	}

	public player_item.row SelectedPlayerItemRow
	{
		get { return mSelectedPlayerItemRow; }
	}

	#endregion

	#region 宣告公開方法

	#endregion

	#region 宣告共用類別
	#endregion

	#region 宣告共用方法

    protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();

		Button button = (Button)mUI.GetChild("Confirm_Btn");
		button.OnMouseClick = OnOkClick;

		button = (Button)mUI.GetChild("Back_Btn");
		button.OnMouseClick = OnCancelClick;

		BaseUI ChooseItemPanel = mUI.GetChild("ChooseItem");

		mIconComp = ChooseItemPanel.GetComponent<IconComp>();
		mSellItemName_EditText = (EditText)ChooseItemPanel.GetChild("ItemNameEditText");
		mItemCount_EditText = (EditText)ChooseItemPanel.GetChild("ItemCountEditText");
		mItemContent_EditText = (EditText)ChooseItemPanel.GetChild("IntroItemTitle_EditText");

        mListBox = (ListBox)mUI.GetChild("ItemList_ListBox");
        mListBox.OnItemExecute = OnItemExecute;
	}

	/// <summary>
	/// Requires a non-null selected row, since every line reads from it.
	/// </summary>
	public void UpdateItemInfo()
	{
        mSellItemName_EditText.Text = mSelectedPlayerItemRow.Item.Text;
        mIconComp.SetItemIcon(mSelectedPlayerItemRow.Item.Type, mSelectedPlayerItemRow.Item.ID);
        mItemCount_EditText.Text = mSelectedPlayerItemRow.GetCount().ToString();
        mItemContent_EditText.Text = mSelectedPlayerItemRow.Item.Comment(ShowCommonType.OnlyValue);
	}

	/// <summary>
	/// idx is only stored and handed back on confirm. Each id is looked up as a training item; only
	/// rows of food type with a count above 0 enter the list, and the first one kept becomes the
	/// selection with its details shown.
	/// </summary>
	public void Refresh(int[] foodIds, int idx)
	{
		mIdx = idx;

        if (mListBox.ItemCount > 0)
        {
            mListBox.CleanItem();
        }

        for (int k = 0; k < foodIds.Length; k++)
        {
            // 因為訓練食材也可以設成100, 先讓客戶端以訓練為主
            player_item.row row = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(ItemType.train, foodIds[k]);

            if (row != null && ((item_train.row)row.Item).type == ItemTrainType.food && row.GetCount() > 0)
            {
                // ItemCount is 0 only for the first kept row, because the list was cleared above.
                if (mListBox.ItemCount == 0)
                {
                    mSelectedPlayerItemRow = row;

                    mUnselectedPlayerItemRow = null;

                    UpdateItemInfo();
                }

                mListBox.AddItem(row);
            }
        }
	}

    /// <summary>
    /// A click on the row that is already selected changes nothing visible; a different row
    /// refreshes the details and redraws the previous row's list item.
    /// </summary>
    private void OnItemExecute(ListItem listItem, object userData)
    {
        if (userData != null)
        {
            mUnselectedPlayerItemRow = mSelectedPlayerItemRow;

            mSelectedPlayerItemRow = (player_item.row)userData;

            if (mUnselectedPlayerItemRow != mSelectedPlayerItemRow)
            {
                UpdateItemInfo();

                mListBox.UpdateItem(mUnselectedPlayerItemRow);
            }
        }
    }
	#endregion
}
