/*
 * Drives the quick equip-change panel for one equipment slot of the monster shown in the basic
 * training panel. Opening the panel, on init or whenever it becomes visible, rebuilds the list of
 * owned equipment the pet can wear, with a blank row first. It also shows the slot's current item
 * and stats on the before side, and a preview of the stats without that item on the after side.
 * Picking a list row recomputes the after stats as the trained stats plus the difference between
 * the picked equipment and the one in the slot, and animates each before stat by the sign of that
 * difference. Confirm swaps the slot's equipment and asks the training panel to refresh; Back only
 * hides.
 */
using System;
using System.Collections.Generic;
using Cyterix;
using UnityEngine;

public class ChangeMonsterEquipUIComp : CyterixComponent
{
	#region 宣告結構
	/// <summary>
	/// Bundles the widgets for one side of the comparison; because it is a struct, copies passed to
	/// methods still hold the same widget references, so writing their Text updates the panel.
	/// </summary>
	public struct EquipInfoUIs
	{
		public IconComp ItemComp;
		public EditText ItemTitleText;
		public EditText ItemInfoText;
		public EditText HpText;
		public EditText AtkText;
		public EditText DefText;
		public EditText SpdText;
		public EditText MatkText;

		public void SetItemInfo(item_equip.row item_equip_row)
		{
			if(item_equip_row != null)
			{
                ItemComp.SetItemIcon(((IItem)item_equip_row).Type, ((IItem)item_equip_row).ID);
				ItemTitleText.Text = ((IItem)item_equip_row).Text;
                ItemInfoText.Text = ((IItem)item_equip_row).Comment(ShowCommonType.OnlyValue);
			}
			else
			{
				// A null row means an empty slot: the icon falls back to the blank equip grid and
				// both texts are cleared.
				ItemComp.SetBaseGrid(ItemType.equip);
				ItemTitleText.Text = string.Empty;
				ItemInfoText.Text = string.Empty;
			}
		}

		/// <summary>
		/// Writes the five stats; with isAllowMinus false each value is first raised to at least 1
		/// by BaseAbilityValueLimit, so -3 and 0 both show as 1 while 5 shows as 5.
		/// </summary>
		public void SetData(int hp, int atk, int def, int spd, int matk, bool isAllowMinus = true)
		{
			HpText.Text = isAllowMinus == true ? hp.ToString() : BaseAbilityValueLimit(hp).ToString();
			AtkText.Text = isAllowMinus == true ? atk.ToString() : BaseAbilityValueLimit(atk).ToString();
			DefText.Text = isAllowMinus == true ? def.ToString() : BaseAbilityValueLimit(def).ToString();
			SpdText.Text = isAllowMinus == true ? spd.ToString() : BaseAbilityValueLimit(spd).ToString();
			MatkText.Text = isAllowMinus == true ? matk.ToString() : BaseAbilityValueLimit(matk).ToString();
		}

		private int BaseAbilityValueLimit(int value)
		{
			if (value < 1)
			{
				return 1;
			}
			else
			{
				return value;
			}
		}
	}

	public delegate void OnUIVisibleChangeFunPtr();
	public delegate void OnChangeMonsterEquipUIVisibleChangeFunPtr();

	#endregion


	#region 宣告事件註冊

	// 快速換裝裝置解掉先前已穿上的
	public OnChangeMonsterEquipUIVisibleChangeFunPtr OnChangeMonsterEquipHide;

	// 快速換裝Ｗidget已出現
	public OnChangeMonsterEquipUIVisibleChangeFunPtr OnChangeMonsterEquipShow;

	#endregion

	#region 宣告私有Component

	// BaseUI元件
	private BaseUI mUI;

	// List元件
	private ListBox mEquipItemListBox;

	// 裝置前的數值
	private EquipInfoUIs mBeforeEquipData;

	// 裝置後的數值
	private EquipInfoUIs mAfterEquipData;

	// 怪物培訓(基本培訓)元件 (找到共用的點)
	private MonsterTrainInfoBasicTrainUIComp mMonsterTrainInfoBasicTrainUIComp;

	// 空白道具
    private player_item.row mEmptyItem;

	#endregion

	#region 宣告其他變數

	// 選擇中裝備
    private player_item.row mSelectedPlayerItem;

	// 未選擇中裝備
    private player_item.row mUnSelectedPlayerItem;

	#endregion

	#region 宣告屬性

	/// <summary>
	/// Row currently picked in the list; Show resets it to the blank row, list clicks replace it,
	/// and confirm equips it.
	/// </summary>
	public player_item.row SelectedPlayerItem
	{
		get { return mSelectedPlayerItem; }
	}

	/// <summary>
	/// Row picked just before the current one, kept so its list item can be redrawn as no longer
	/// selected.
	/// </summary>
	public player_item.row UnSelectedPlayerItem
	{
		get { return mUnSelectedPlayerItem; }
	}

	#endregion

	#region 宣告完成元件(OnConstructor)時的事件

	// 事件初始化
	protected override void OnConstructor()
	{
		// 交換裝置快捷元件初始化
		mUI = GetComponent<BaseUI>();
		// Show runs again on every re-open through this handler, so each opening starts with a
		// fresh list and a blank selection.
		mUI.OnVisibleChange = OnBaseUIUIVisibleChanged;

		// 跑完動畫
		mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;


		// 取消換裝備
		Button backBtn = (Button)mUI.GetChild("Back_Btn");
		backBtn.OnMouseClick = OnBackBtnClick;

		// 確定換裝備
		Button confirmBtn = (Button)mUI.GetChild("Confirm_Btn");
		confirmBtn.OnMouseClick = OnConfirmClick;

		// 穿裝備的說明文字
		mBeforeEquipData = new EquipInfoUIs();
		// Before-side stat texts are found by name at the panel root, while the after-side ones
		// below are their children named AfterData_Text, so each stat row shows both values
		// together.
		mBeforeEquipData.ItemComp = mUI.GetChild("Item1_Panel/Item_Icon").GetComponent<IconComp>();
		mBeforeEquipData.ItemTitleText = (EditText)mUI.GetChild("Item1_Panel/ItemTitle_Text");
		mBeforeEquipData.ItemInfoText = (EditText)mUI.GetChild("Item1_Panel/ItemContent_Text");
		mBeforeEquipData.HpText = (EditText)mUI.GetChild("BeforeData_HP_Text");
		mBeforeEquipData.AtkText = (EditText)mUI.GetChild("BeforeData_ATK_Text");
		mBeforeEquipData.DefText = (EditText)mUI.GetChild("BeforeData_DEF_Text");
		mBeforeEquipData.SpdText = (EditText)mUI.GetChild("BeforeData_SPD_Text");
		mBeforeEquipData.MatkText = (EditText)mUI.GetChild("BeforeData_MATK_Text");

		// 裝備換的說明文字
		mAfterEquipData = new EquipInfoUIs();
		mAfterEquipData.ItemComp = mUI.GetChild("Item2_Panel/Item_Icon").GetComponent<IconComp>();
		mAfterEquipData.ItemTitleText = (EditText)mUI.GetChild("Item2_Panel/ItemTitle_Text");
		mAfterEquipData.ItemInfoText = (EditText)mUI.GetChild("Item2_Panel/ItemContent_Text");
		mAfterEquipData.HpText = (EditText)mBeforeEquipData.HpText.GetChild("AfterData_Text");
		mAfterEquipData.AtkText = (EditText)mBeforeEquipData.AtkText.GetChild("AfterData_Text");
		mAfterEquipData.DefText = (EditText)mBeforeEquipData.DefText.GetChild("AfterData_Text");
		mAfterEquipData.SpdText = (EditText)mBeforeEquipData.SpdText.GetChild("AfterData_Text");
		mAfterEquipData.MatkText = (EditText)mBeforeEquipData.MatkText.GetChild("AfterData_Text");

		// 玩家佩服的裝備List box
		mEquipItemListBox = (ListBox)mUI.GetChild("ItemList_ListBox");
		mEquipItemListBox.OnItemExecute = OnEquipItemExecute;

		// 如果有怪物培訓
		if (mMonsterTrainInfoBasicTrainUIComp == null)
		{
			// The training panel is found by widget name; Show reads the monster and the clicked
			// slot from it, so it must exist before the first Show.
			BaseUI widget = InstanceService<GuiService>.Instance.GetWidget("MonsterTrainInfoBasicTrainUI_Panel");
			Panel panel = widget as Panel;
			mMonsterTrainInfoBasicTrainUIComp = panel.GetComponent<MonsterTrainInfoBasicTrainUIComp>();
		}
		
        // Blank row with no owned equipment behind it; it heads the list so the player can choose
        // to leave the slot empty, and it is the resting value of both selection fields.
        mEmptyItem = new player_item.row();
        mEmptyItem.item_type = ItemType.equip;
	}

	#endregion

	#region 宣告初始化OnInit時執行的事件

	// 初始化顯示
	protected override void OnInit()
	{
		// The first showing goes through the same path as later re-openings.
		Show();
	}
	#endregion

	#region 宣告事件註冊註銷

	/// <summary>
	/// Only the end of the show animation fires OnChangeMonsterEquipShow; other animation states
	/// are ignored.
	/// </summary>
	private void OnPlayAnimationFinish(GuiState state)
	{
		if (state == GuiState.Show)
		{
			if (OnChangeMonsterEquipShow != null)
				OnChangeMonsterEquipShow();
		}
	}

	private void OnBaseUIUIVisibleChanged(BaseUI UI, bool IsVisible)
	{
		// 若是顯示出來
		if (IsVisible == true)
		{
			Show();
		}
	}
	#endregion

	#region 宣告公開方式
	#endregion

	#region 宣告私有方法

	/// <summary>
	/// Resets the selection, rebuilds the list and fills both sides of the comparison for the
	/// clicked slot.
	/// </summary>
	private void Show()
	{
		// 先將上次選的Item 移出來
		if (mEquipItemListBox.ItemCount > 0)
		{
			// Moving the old pick into the unselected field before resetting lets UpdateItem
			// redraw that list item without its selected look.
			mUnSelectedPlayerItem = mSelectedPlayerItem;
			mSelectedPlayerItem = mEmptyItem;
			mEquipItemListBox.UpdateItem(mUnSelectedPlayerItem);
		}

		mSelectedPlayerItem = mEmptyItem;
		mUnSelectedPlayerItem = mEmptyItem;

		// 更新未穿過的裝置資料
		int equipPos = mMonsterTrainInfoBasicTrainUIComp.CurrentClickedPetEquipPos;
		MonsterData monsterData = mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData;

        // The list is rebuilt in this callback: cleared, the blank row added first, then each
        // owned equip row with a count above 0 whose equipment accepts the pet's row via
        // IsCanEquip.
        InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.equip, delegate(CyterixSTL.List<TableService.TableRow> list)
            {
                // 先將清掉
                mEquipItemListBox.CleanItem();

                // 先加一個空白道具進去
                mEquipItemListBox.AddItem(mEmptyItem);

                for (int i = 0; i < list.Count; ++i)
                {
                    player_item.row row = (player_item.row)list[i];

                    // 若有裝備且裝備數量有大於0
                    if (row != null && row.GetCount() > 0)
                    {
                        item_equip.row equip_rdw = (item_equip.row)row.Item;

                        // 若裝備可以用在此寵物裝備上
                        if (equip_rdw.IsCanEquip(monsterData.petData.PetRow) == true)
                        {
                            mEquipItemListBox.AddItem(row);
                        }
                    }
                }
            });

		// 穿過的裝備資料
        item_equip.row equipedItemEquipRow = monsterData.petData.GetEquip(equipPos);

		// 設定穿裝備中的資料
		SetEquipedData(monsterData, equipedItemEquipRow, mBeforeEquipData);

		// 更新未被選擇的List Item
		mEquipItemListBox.UpdateItem(mUnSelectedPlayerItem);

		// 設定裝備換完的資料 還沒換前 先顯示
		SetEquipedData(mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData, null, mAfterEquipData);

		// 設定裝備還沒換 換後的差價
		SetAfterEquipData(null);
	}

	/// <summary>
	/// The stat numbers always come from the pet's stats with training foods; the item argument
	/// only sets the icon and texts. For the after side, SetAfterEquipData then overwrites the
	/// numbers.
	/// </summary>
	private void SetEquipedData(MonsterData monsterData, item_equip.row item_equip_row, EquipInfoUIs equipInfoUIs)
	{
		// 穿裝備前或後的裝備
		PetElement petEl = monsterData.petData.GetBasicPetElementDataWithTrainFoods();

		// 道具設定
		equipInfoUIs.SetItemInfo(item_equip_row);

		// 裝置前的裝備數量
		equipInfoUIs.SetData(petEl.hp, petEl.atk, petEl.def, petEl.spd, petEl.matk);
	}

	// 列表被選擇事件
    private void OnEquipItemExecute(ListItem listItem, object userData)
	{
        // 記錄下之前選的
        mUnSelectedPlayerItem = mSelectedPlayerItem;

        // 若有選過
        if (userData != null)
        {
            // 選到的道具
            mSelectedPlayerItem = (player_item.row)userData;

            // 換的道具資料
            item_equip.row item_equip_row = (item_equip.row)mSelectedPlayerItem.Item;

            // 設定裝備換完後的資料
            SetEquipedData(mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData, (item_equip.row)mSelectedPlayerItem.Item, mAfterEquipData);

            // 設定差價
            SetAfterEquipData(item_equip_row);
        }
	}

	// 設定換裝備後相差的數值
	private void SetAfterEquipData(item_equip.row item_equip_row)
	{

        // The slot's current equipment stats; stays a fresh PetElement when the slot is empty.
        PetElement unequipEl;
        unequipEl = new PetElement();
		
		item_equip.row baseEquipRow = mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData.petData.GetEquip(mMonsterTrainInfoBasicTrainUIComp.CurrentClickedPetEquipPos);


        if (baseEquipRow != null)
        {
            unequipEl = baseEquipRow.GetPetElement();
        }
        // Picked equipment stats, or a fresh PetElement when nothing is picked, which is how Show
        // previews the stats with the slot's equipment taken off.
        PetElement equipEl = item_equip_row == null ? new PetElement() : item_equip_row.GetPetElement();

		// 怪物培訓的怪物
		MonsterData monsterData = mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData;

		// 訓練食物帶來的PetElement差異
		PetElement trainData = monsterData.petData.GetBasicPetElementDataWithTrainFoods();

        // 差價的數值
        PetElement diffEl = equipEl - unequipEl;

		// 設定裝備後的詳細數值
        mAfterEquipData.SetData(trainData.hp + diffEl.hp, trainData.atk + diffEl.atk, trainData.def + diffEl.def, trainData.spd + diffEl.spd, trainData.matk + diffEl.matk, false);

        // 根據差值，比較哪個高
        SetDataEffectAnimation(mBeforeEquipData.HpText, diffEl.hp);
        // Example: trained atk 20, current equip atk 5 and picked equip atk 8 give a diff of 3, so
        // the after side shows 23 and the before atk text plays the positive-difference animation;
        // after values below 1 are shown as 1.
        SetDataEffectAnimation(mBeforeEquipData.AtkText, diffEl.atk);
        SetDataEffectAnimation(mBeforeEquipData.DefText, diffEl.def);
        SetDataEffectAnimation(mBeforeEquipData.SpdText, diffEl.spd);
        SetDataEffectAnimation(mBeforeEquipData.MatkText, diffEl.matk);

        // 未選之前的項目
        mEquipItemListBox.UpdateItem(mUnSelectedPlayerItem);
	}

	/// <summary>
	/// 設定換裝後的數值資訊
	/// </summary>
	/// <param name="ui">輸入的數值ＵＩ</param>
	/// <param name="number">裝備Number</param>
	/// <param name="isShow">是否顯示</param>
	private void SetDataEffectAnimation(BaseUI ui, int number, bool isShow = false)
	{
		// A zero difference (or isShow true) plays one state, a positive difference another and a
		// negative one a third, so the stat text marks whether the swap raises or lowers it.
		if (isShow == true || number == 0)
		{
            ui.PlayEffectAnimation(GuiState.TalkSetting);
		}
		else if (number > 0)
		{
            ui.PlayEffectAnimation(GuiState.SetSkillIntoMouse);
		}
		else if(number < 0)
		{
            ui.PlayEffectAnimation(GuiState.FromMouseToSkillBarPosition);
		}
	}

	#endregion

	#region 宣告事件處理程序

    /// <summary>
    /// Cancels without touching the pet; the hide callback still fires.
    /// </summary>
    private void OnBackBtnClick(Button btn)
	{
        mUI.IsVisible = false;

		if (OnChangeMonsterEquipHide != null)
			OnChangeMonsterEquipHide();
	}

    /// <summary>
    /// The panel hides and OnChangeMonsterEquipHide fires before any check, so listeners run even
    /// when the swap is then skipped.
    /// </summary>
    private void OnConfirmClick(Button btn)
    {
        mUI.IsVisible = false;

        if (OnChangeMonsterEquipHide != null)
            OnChangeMonsterEquipHide();

        // 若有道具
        if (mSelectedPlayerItem != null && mSelectedPlayerItem.Item != null)
        {
            // When the picked row has no Item, this check is skipped and the slot is unequipped,
            // then EquipItem is called with that row.
            item_equip.row equip = mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData.petData.GetEquip(mMonsterTrainInfoBasicTrainUIComp.CurrentClickedPetEquipPos);

            if (equip != null)
            {
                // 那怪物裝備上的必須要和選中的道具不一樣
                if (((item_equip.row)mSelectedPlayerItem.Item).id == equip.id)
                {
                    // Picking the equipment already in the slot ends here, with no unequip, equip
                    // or ChangeEquip call.
                    return;
                }
            }
        }

        // 脫下寵物裝備
        mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData.petData.UnEquipItem(mMonsterTrainInfoBasicTrainUIComp.CurrentClickedPetEquipPos);

        // 穿上寵物裝備
        mMonsterTrainInfoBasicTrainUIComp.MonsterTrainInfoUIComp.MonsterData.petData.EquipItem(mSelectedPlayerItem, mMonsterTrainInfoBasicTrainUIComp.CurrentClickedPetEquipPos);

        // 換裝備
        mMonsterTrainInfoBasicTrainUIComp.ChangeEquip();
    }

	#endregion

}
