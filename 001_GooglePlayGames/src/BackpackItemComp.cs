/*
 * Draws one backpack list row from a player_item.row: icon, count with a cap effect, crystal level
 * for crystal equipment, the new mark, and the selection highlight. The highlight comes from
 * comparing the row's id with the static BackpackContentUIComp.CurrentChooseItem, so a row changes
 * look whenever the list box redraws it. Releasing the row fires the selection GUI event and
 * passes the row to the list item's execute handler, which BackpackContentUIComp receives.
 */
using Cyterix;
using UnityEngine;

    public class BackpackItemComp : CyterixComponent
    {
        private BaseUI mUI;
        private ListItem mListItem;
        private EditText mItemCountEditText;                        // 物件數量
        private EditText mItemLVEditText;                           // 結晶強化等級
        private Image mNewImage;                                       // 點一次就消失的圖
        private player_item.row mPlayerItemRow;

        private IconComp mIconComp;
        private const int mEquipMaxLevel = 10;

        protected override void OnConstructor()
        {
            #region UI初始化
            mUI = GetComponent<BaseUI>();
            mListItem = GetComponent<ListItem>();
            if (mListItem != null)
            {
                mListItem.OnRefreshData = OnRefreshData;
            }

            Button button = GetComponent<Button>();
            button.OnMouseRelease = OnIntroItemRelease;

            // UI設定
            BaseUI ui = button.GetChild("BackPackIcon");
            mIconComp = ui.GetComponent<IconComp>();
            // EditText設定
            mItemCountEditText = button.GetChild("Count_EditText") as EditText;
            mItemLVEditText = button.GetChild("EquipLV_EditText") as EditText;
            mNewImage = button.GetChild("New_Image") as Image;
            #endregion
        }

        #region MonoBehavior Method
        private void OnIntroItemRelease(Button button)
        {
            // An empty or blank row has no data and does nothing on release.
            if (mPlayerItemRow != null)
            {
                mUI.TriggerGuiEvent("SelectBackPackItem_Button_Event", (int)mPlayerItemRow.item_type);
                // Hands the row to the list box's OnItemExecute, which the content panel uses to
                // change the selection.
                mListItem.ItemExecute(mPlayerItemRow);
            }
        }

        /// <summary>
	    /// 刷新資料
	    /// </summary>
	    /// <param name="userData"></param>
	    private void OnRefreshData(object userData)
        {
            #region On refresh Data
            // Blank padding rows refresh with null and keep whatever they showed before.
            if (userData == null)
            {
                return;
            }

            mPlayerItemRow = (userData as player_item.row);
            // Cleared first so a reused row never keeps the level of the item it showed before.
            mItemLVEditText.Text = string.Empty;
            // 如果不是裝備兩個都不顯示
            if (mPlayerItemRow.item_type != ItemType.equip)
            {
                // 顯示圖片
                SettingItem(mPlayerItemRow);
                mItemLVEditText.IsVisible = false;
            }
            else
            {
                item_equip.row item = mPlayerItemRow.Item as item_equip.row;
                // The level is shown only for crystal and rare crystal equipment. Other equipment,
                // and equip rows whose Item is not item_equip, hide it.
                if (item != null && (item.type == ItemEquipType.crystal || item.type == ItemEquipType.rare_crystal))
                {
                    mItemLVEditText.IsVisible = true;
                    mItemLVEditText.Text = mPlayerItemRow.level.ToString();
                }
                else
                {
                    mItemLVEditText.IsVisible = false;
                }
                
                // 顯示圖片
                SettingItem(mPlayerItemRow);
            }
            #endregion
        }

        /// <summary>
        /// 設定Controller
        /// </summary>
        /// <param name="playerItemRow"></param>
        private void SettingItem(player_item.row playerItemRow)
        {
            if (playerItemRow.Item != null)
            {
                mIconComp.SetItemIcon(playerItemRow.Item.Type, playerItemRow.Item.ID);
            }
            else
            {
                // A row with no item table entry falls back to equip icon 0.
                mIconComp.SetItemIcon(ItemType.equip, 0);
            }

            int itemCount = playerItemRow.GetCount();

            // 顯示New
            mNewImage.IsVisible = playerItemRow.IsNew;

            // Same cap rule as the detail pane: count at or above Player_Item_Max_value plays
            // effect_0, otherwise effect_1.
            if (itemCount >= Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Item_Max_value))
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.effect_0);
            }
            else
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.effect_1);
            }

            mItemCountEditText.Text = playerItemRow.GetCount().ToString();

            // 看是不是此物品，如果是就用不同顏色
            var IsCurrentItem = BackpackContentUIComp.CurrentChooseItem != null &&
                BackpackContentUIComp.CurrentChooseItem.id == playerItemRow.id &&
                BackpackContentUIComp.CurrentChooseItem.id > 0;

            // The highlighted row sends its own item type. Every other row sends
            // ItemType.fighting, which puts it in the unselected look.
            mUI.TriggerGuiEvent("SelectBackPackItem_Button_Event", IsCurrentItem ? (int)playerItemRow.item_type : (int)ItemType.fighting);
        }
        #endregion
    }
