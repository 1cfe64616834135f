/*
 * Drives one backpack page. It holds the item list box that sits on the parent panel, the detail
 * pane for the chosen item, and the sell and use buttons. BackpackUIComp's OnChangePage reaches
 * OnItemPageChange, then OpenContent, then GetPlayerItem. GetPlayerItem clears the list and asks
 * PlayerItemService for items of the current type. Its callback fills the list through AddItem,
 * selects the first item, and calls BackpackUIComp.ChangeCurrentPage to show the content. The
 * chosen item is kept in a static field that every BackpackItemComp row reads to decide whether it
 * is highlighted.
 */
using Cyterix;

using System.Collections.Generic;

using UnityEngine;

public class BackpackContentUIComp : CyterixComponent
{
    #region Member

    // UIs
    private BaseUI mBaseUI;                                 // ContentUI
    private ListBox mBackpackItemListBox;                    // 列表
    private EditText mItemNameEditText;                      // Title
    private EditText mItemCountEditText;                    // NumberText
    private EditText mItemIntroEditText;                      // 物品介紹
    private Button mSellButton;            //售出按鈕
    private Button mUseButton;                            //使用按鈕
    private Image mMagnifierImage;                  // Image 放在Text上

    // 當前裝備類型
    private ItemType mCurrentItemType;
    // Comp
    private static player_item.row mCurrentChooseItem = null;
    /// <summary>
    /// Static so each BackpackItemComp row can compare its own id with the selection when it
    /// redraws. SettingItemIntro(null) leaves it unchanged; only AddItem and SettingItemIntro with
    /// a row replace it.
    /// </summary>
    public static player_item.row CurrentChooseItem { get { return mCurrentChooseItem; } }
    private BackpackUIComp mBackpackUIComp;
    private SellItemUIComp mSellItemUIComp;
    private IconComp mIconComp;
    private ItemDetailInfoUIComp mItemDetailInfoUIComp;
    #endregion

    #region UI初始化
    protected override void OnConstructor()
    {
        // BackpackUIComp
        mBaseUI = GetComponent<BaseUI>();

        // LeftUI初始化
        BaseUI chooseItem = mBaseUI.GetChild("ChooseItem");
        mIconComp = chooseItem.GetComponent<IconComp>();
        mMagnifierImage = chooseItem.GetChild("Magnifier_Image") as Image;
        mItemNameEditText = chooseItem.GetChild("ItemNameEditText") as EditText;
        mItemCountEditText = chooseItem.GetChild("ItemCountEditText") as EditText;
        mItemIntroEditText = chooseItem.GetChild("IntroItemTitle_EditText") as EditText;
        Button button = chooseItem.GetChild("ShowItemDetail_Btn") as Button;
        button.OnMouseClick = OnShowDetailInfoMouseClick;

        // RightUI初始化
        BaseUI parent = mBaseUI.transform.parent.GetComponent<BaseUI>();
        // The list box is a child of the parent panel, not of this content UI. Rows picked in it
        // come back through OnIntorItemExecute.
        mBackpackItemListBox = parent.GetChild("ItemList_ListBox") as ListBox;
        mBackpackItemListBox.OnItemExecute = OnIntorItemExecute;

        // 出售按鈕
        mSellButton = mBaseUI.GetChild("Sell_Btn") as Button;
        mSellButton.OnMouseClick = OnSellMouseClick;
        // 使用按鈕
        mUseButton = mBaseUI.GetChild("Use_Btn") as Button;
        mUseButton.OnMouseClick = OnUseMouseClick;
    }

    protected override void OnInit()
    {
        // 取得BackpackUIComp並註冊換頁事件
        mBackpackUIComp = mBaseUI.transform.parent.GetComponent<BackpackUIComp>();
        // Plain assignment, so this replaces any handler set earlier. mBackpackUIComp is only set
        // here, yet the GetPlayerItem callback and the detail-pane lookup both use it.
        mBackpackUIComp.OnChangePage = OnItemPageChange;
    }

    /// <summary>
    /// Shows the overlay and fetches SellItemUI_Panel on the first sale only, hooking OnSellEnd
    /// once. It then passes the current row to the sell panel.
    /// </summary>
    void OnSellMouseClick(Button btn)
    {
        if (CurrentChooseItem.Item == null)
        {
            return;
        }

        // show 半透明介面 UI
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SellItemUI", (int)GuiState.show);
        // 取得販賣介面
        if (mSellItemUIComp == null)
        {
            BaseUI ui = InstanceService<GuiService>.Instance.GetWidget("SellItemUI_Panel");
            mSellItemUIComp = ui.GetComponent<SellItemUIComp>();
            mSellItemUIComp.OnSellEnd = OnSellEnd;
        }

        // 進行販賣
        mSellItemUIComp.UpdateSellUIInfo(CurrentChooseItem);
    }

    void OnUseMouseClick(Button btn)
    {
        if (CurrentChooseItem.Item == null)
        {
            return;
        }
        // The chosen row's id and the row itself are stored on GameSettingComp and MenuMainUIComp
        // before the menu switches to the monster train page with fades.
        InstanceService<GameSettingComp>.Instance._player_item_id = CurrentChooseItem.id;
        MenuMainUIComp.Instance.SelectedPlayerItemRow = CurrentChooseItem;
        MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.MonsterTrainUIVisible,
            MenuMainUIComp.MainUIEffectState.FadeIn,
            MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI);
    }

    void OnShowDetailInfoMouseClick(Button btn)
    {
        if (CurrentChooseItem != null)
        {
            // show 半透明介面 UI
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ItemDetailInfoWithMapUI", (int)GuiState.show);
            // 根據制定物品秀出物品詳細資料
            if (mItemDetailInfoUIComp == null)
            {
                mItemDetailInfoUIComp = mBackpackUIComp.UI.GetChild("ItemDetailInfo_Panel").GetComponent<ItemDetailInfoUIComp>();
                mItemDetailInfoUIComp.OnItemDetailInfoShow += OnItemDetailInfoShow;
                mItemDetailInfoUIComp.OnItemDetailInfoHide += OnItemDetailInfoHide;
            }

            // 進行物品資料刷新
            mItemDetailInfoUIComp.Refresh(CurrentChooseItem.Item, CurrentChooseItem.GetCount());
        }
    }

    private void OnItemDetailInfoShow()
    {
        // 隱藏Content Map
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BackpackContentUI", (int)GuiState.hide);
    }

    private void OnItemDetailInfoHide()
    {
        if (mItemDetailInfoUIComp == null)
        {
            mItemDetailInfoUIComp = mBackpackUIComp.UI.GetChild("ItemDetailInfo_Panel").GetComponent<ItemDetailInfoUIComp>();
            mItemDetailInfoUIComp.OnItemDetailInfoShow -= OnItemDetailInfoShow;
            mItemDetailInfoUIComp.OnItemDetailInfoHide -= OnItemDetailInfoHide;
        }

        // The reverse of OnItemDetailInfoShow: closing the detail pane brings this content panel
        // back.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BackpackContentUI", (int)GuiState.show);
    }

    /// <summary>
    /// 設定Left UI
    /// </summary>
    /// <param name="playerItem"></param>
    private void SettingItemIntro(player_item.row playerItem)
    {
        // Taken before the selection changes, so UpdateItem below redraws the previously chosen
        // row. That row then compares itself against the new selection and drops its highlight.
        player_item.row itemRow = mCurrentChooseItem;
        // Never changed, so the use button's visibility at the end depends only on
        // mCurrentItemType.
        bool showItemText = true;
        if (playerItem != null)
        {
            if (playerItem.id != mCurrentChooseItem.id)
            {
                mCurrentChooseItem = playerItem;
            }

            // 將新物品通知拿掉
            mBackpackItemListBox.UpdateItem(itemRow);
            mMagnifierImage.IsVisible = true;

            if (playerItem.Item != null)
            {
                mItemNameEditText.Text = playerItem.Item.Text;
                mItemIntroEditText.Text = playerItem.Item.Comment(ShowCommonType.OnlyValue);
                mIconComp.SetItemIcon(playerItem.Item.Type, playerItem.Item.ID);
            }
            else
            {
                mItemNameEditText.Text = string.Empty;
                mItemIntroEditText.Text = string.Empty;
                mIconComp.SetItemIcon(ItemType.equip, 0);
            }

            mItemCountEditText.Text = playerItem.GetCount().ToString();
            // 設定物品數量
            if (playerItem.GetCount() >= Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Item_Max_value))
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.effect_0);
            }
            else
            {
                mItemCountEditText.PlayEffectAnimation(GuiState.effect_1);
            }

            // 設定按鈕
            mSellButton.IsEnable = true;
            mUseButton.IsEnable = true;
        }
        else
        {
            mMagnifierImage.IsVisible = false;
            mItemCountEditText.Text = string.Empty;
            mItemNameEditText.Text = string.Empty;
            mItemIntroEditText.Text = string.Empty;
            mIconComp.CleanItemIcon(true);
            mSellButton.IsEnable = false;
            mUseButton.IsEnable = false;
            // The empty state still shows a placeholder icon chosen by the current page's item
            // type.
            mIconComp.SetNonItem(mCurrentItemType);
        }

        // 設定使用按鈕與是否為重生
        mUseButton.IsVisible = !(mCurrentItemType == ItemType.tame || mCurrentItemType == ItemType.equip || !showItemText);
    }

    private void AddItem(CyterixSTL.List<TableService.TableRow> list)
    {
        // Real rows exclude the blank padding at both ends. For example, ItemCount 15 with 2 front
        // and 1 rear blanks gives 12 real rows.
        int itemCounts = mBackpackItemListBox.ItemCount - (mBackpackItemListBox.RearBlankItemCount + mBackpackItemListBox.FrontBlankItemCount);
        if (list.Count > itemCounts)
        {
            // 若不相同表是有新物品
            for (int i = 0; i < list.Count; ++i)
            {
                TableService.TableRow tableRow = list[i];
                player_item.row playerItemRow = tableRow as player_item.row;
                // Each row in the fetched list loses its new flag while the list is scanned,
                // whether or not it is added.
                if (playerItemRow.IsNew)
                {
                    playerItemRow.IsNew = false;
                }

                // 將有物品也有Count的物品做添加
                if (playerItemRow.GetCount() > 0 && !mBackpackItemListBox.IsContain(playerItemRow))
                {
                    mBackpackItemListBox.AddItem(playerItemRow);
                }
            }
        }

        // 顯示物品
        if (mBackpackItemListBox.ItemCount - (mBackpackItemListBox.RearBlankItemCount + mBackpackItemListBox.FrontBlankItemCount) > 0)
        {
            // 找出第一個物品
            mCurrentChooseItem = mBackpackItemListBox.GetItem(mBackpackItemListBox.FrontBlankItemCount) as player_item.row;
            mBackpackItemListBox.UpdateItem(mCurrentChooseItem);
            // 設定
            SettingItemIntro(mCurrentChooseItem);
        }
        else
        {
            SettingItemIntro(null);
        }
    }
    #endregion

    #region Method

    /// <summary>
    /// 開啟Content裡面的Page
    /// </summary>
    /// <param name="pageType"></param>
    public void OpenContent(int pageType)
    {
        mCurrentItemType = (ItemType)pageType;
        GetPlayerItem();
    }
    
    /// <summary>
    /// 受到Event執行
    /// </summary>
    /// <param name="pageType"></param>
    public void OnItemPageChange(int pageType)
    {
        // Page values of 4 or more are ignored here and leave the current list as it is.
        if (pageType < 4)
        {
            OpenContent(pageType);
        }
    }

    /// <summary>
    /// 透過PlayerItemService 獲取物料
    /// </summary>
    private void GetPlayerItem()
    {
        // The list is emptied before the request so the callback fills a fresh list for the new
        // type.
        mBackpackItemListBox.CleanItem();
        bool result = InstanceService<PlayerItemService>.Instance.GetPlayerItem(mCurrentItemType, list =>
        {
            // 取得資料
            if (list.Count > 0)
            {
                // 新增到ListBox裡
                AddItem(list);
            }
            else
            {
                // 秀出記號Image讓使用者知道沒有物品
                SettingItemIntro(null);
            }
            // Runs after either branch. BackpackUIComp then shows the content panel for list pages
            // and hides the waiting message it showed when the page changed.
            mBackpackUIComp.ChangeCurrentPage();
        });

        // On a false return only the empty state is shown. ChangeCurrentPage is called from the
        // callback alone.
        if (!result)
        {
            SettingItemIntro(null);
        }
    }
    #endregion

    #region Method
    private void OnIntorItemExecute(ListItem listItem, object userData)
    {
        player_item.row playerItem = userData as player_item.row;
        // Picking the row that is already chosen changes nothing.
        if (null == mCurrentChooseItem || mCurrentChooseItem.id != playerItem.id)
        {
            SettingItemIntro(playerItem);
        }
    }

    private void OnSellEnd()
    {
        // The row is read again from the client-side item data by type and id, so the count
        // reflects the sale.
        player_item.row selfItem = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(mCurrentChooseItem.item_type, mCurrentChooseItem.item_id);
        // When none are left, the row leaves the list and the pane shows the empty state.
        // Otherwise the row and the pane are redrawn with the new count.
        if (selfItem.GetCount() == 0)
        {
            // Item 沒有數量就刪掉
            mBackpackItemListBox.RemoveItem(selfItem);
            mBackpackItemListBox.UpdateItem(selfItem);
            SettingItemIntro(null);
        }
        else
        {
            // 更新 Item
            mBackpackItemListBox.UpdateItem(selfItem);
            SettingItemIntro(mCurrentChooseItem);
        }
    }

    #endregion
}
