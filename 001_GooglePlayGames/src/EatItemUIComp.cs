/*
 * Confirmation panel for feeding one item. Refresh shows the row's icon, name, count, description
 * and a prompt built from the item name, and stores an index. OK hides the panel and passes the
 * row and index to OnUseItem; Cancel only hides.
 */
using System;
using Cyterix;
using UnityEngine;

public class EatItemUIComp : CyterixComponent
{
	#region 宣告變數

	public delegate void OnUseItemFunptr(player_item.row player_item_row, int idx);
	#endregion


	#region 宣告私有參數

	private BaseUI mUI;

	//	道具名稱
	private EditText mItemName_EditText;
	//	數量
	private EditText mItemCount_EditText;
	//	內容
	private EditText mItemContent_EditText;
	private EditText mUseItemInfoText;

	private IconComp mIconComp;

	#endregion

	#region 宣告私有類別
	public OnUseItemFunptr OnUseItem;
	private player_item.row mPlayerItemRow;
	private int mIdx;
	#endregion

	protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();

		Button button = (Button)mUI.GetChild("Content_Panel/Ok_Button");
		button.OnMouseClick = OnOkClick;

		button = (Button)mUI.GetChild("Content_Panel/Cancel_Button");
		button.OnMouseClick = OnCancelClick;

		BaseUI ChooseItemPanel = mUI.GetChild("Content_Panel/ChooseItem");

		mIconComp = ChooseItemPanel.GetComponent<IconComp>();
		mItemName_EditText = (EditText)ChooseItemPanel.GetChild("ItemNameEditText");
		mItemCount_EditText = (EditText)ChooseItemPanel.GetChild("ItemCountEditText");
		mItemContent_EditText = (EditText)ChooseItemPanel.GetChild("IntroItemTitle_EditText");
		mUseItemInfoText = (EditText)mUI.GetChild("Content_Panel/FeedInfoText");
	}

	/// <summary>
	/// A null row leaves the stored row and all texts as they were. The prompt is the
	/// AreYourSureFeed text with the item name put into its format placeholder.
	/// </summary>
	public void UpdateItemInfo(player_item.row playerItem, IItem item = null)
	{
		if (playerItem != null)
		{
			mPlayerItemRow = playerItem;
			mItemName_EditText.Text = playerItem.Item.Text;
			mIconComp.SetItemIcon(mPlayerItemRow.Item.Type, mPlayerItemRow.Item.ID);
			mItemCount_EditText.Text = playerItem.GetCount().ToString();
			mItemContent_EditText.Text = playerItem.Item.Comment(ShowCommonType.OnlyValue);
			mUseItemInfoText.Text = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.AreYourSureFeed), playerItem.Item.Text);
		}
	}

	/// <summary>
	/// The row is stored before the index, and both are what OnOkClick reports.
	/// </summary>
	public void Refresh(player_item.row player_item_row, int idx)
	{
		UpdateItemInfo(player_item_row);
		mIdx = idx;
	}


	#region 宣告共用參數

	#endregion

	#region 宣告公開方法

	/// <summary>
	/// Hides first; if no row was ever passed to Refresh, OnUseItem receives null.
	/// </summary>
	private void OnOkClick(Button button)
	{
		mUI.IsVisible = false;

		if (OnUseItem != null)
		{
			OnUseItem(mPlayerItemRow, mIdx);
		}
	}

	private void OnCancelClick(Button button)
	{
		mUI.IsVisible = false;
	}
	#endregion

	#region 宣告共用類別
	#endregion

	#region 宣告共用方法
	#endregion
}
