/*
 * Runs the shop screen. When the screen becomes visible it asks TransactionService to load the
 * selected store, then fills in the store name, NPC art and dialogue, refresh time, currency icon
 * and balance. Items appear in a list box ordered by id. Tapping an item opens the purchase panel,
 * and the refresh button asks the service to refresh the store. Service events and the purchase
 * panel's callback lead to a result animation. When that animation finishes, the list and balance
 * are updated. mSelectedStoreItem is shared state: null means the last action was a refresh, and
 * non-null means it was a purchase.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

/// <summary>
/// 交易组件
/// </summary>
class TransactionUIComp : AdvanceComponent
{
	/// <summary>
	/// 交易物品的比较器
	/// </summary>
	public class TransactionItemComparer:System.Collections.IComparer
	{	
		/// <summary>
		/// Orders rows by ascending id. For example, ids 7 and 3 give a positive result, so id 3
		/// comes first. If either argument is null or not a shop_item.row, it returns 0 and the
		/// pair is treated as equal.
		/// </summary>
		public int Compare (object x, object y)
		{
			shop_item.row item1 = x as shop_item.row;
			shop_item.row item2 = y as shop_item.row;
			if (item1!= null && item2!=null)
			{
                return item1.id.CompareTo(item2.id);
			}
			return 0;
		}
	}
	
	private BaseUI mUi;
    private ListBox mTransactionItemList_Listbox;
    private EditText mStoreName_Text;
    private EditText mNextRefreshTime_Text;
	private EditText mRefreshTime_Text;
	private Image mStoreResource_Image;
	private Image mCharacter_Image;
	private EditText mDialogue_Text;
	private EditText mPlayerStoreResource_Text;
	private Panel mRefreshResult;
	private Image mItemIcon_Image;
	private EditText mItemName_Text;
	private EditText mSuccess_Text;
	private Image mBg_Image;
	private TransactionPurchaseUIComp mTransactionPurchaseUIComp;
    /// <summary>
    /// True only for stores 4 and 5; in that case OnUpdate writes a live countdown into
    /// mRefreshTime_Text.
    /// </summary>
    private bool mIsReloadCountdown;
    /// <summary>
    /// The player's state for the selected store. It is null until a successful load, and most
    /// methods below dereference it without checking.
    /// </summary>
    private player_shop_store.row mPlayerStoreRow;
    /// <summary>
    /// The row being bought, or null after the refresh button is pressed; OnAnimationFinish
    /// branches on this value.
    /// </summary>
    private shop_item.row mSelectedStoreItem;
	
	#region
	protected override void OnConstructor ()
	{
		mUi=GetComponent<BaseUI>();
        mTransactionItemList_Listbox = (ListBox)mUi.GetChild("TransactionItemList_Listbox");
        // Assigned here so every list built later can be ordered by row id.
        mTransactionItemList_Listbox.SortComparer = new TransactionItemComparer();
		mStoreName_Text = (EditText)mUi.GetChild("Title_Background_Image/StoreName_Text");
        mNextRefreshTime_Text=(EditText)mUi.GetChild("NextRefreshTime_Text");
		mRefreshTime_Text=(EditText)mUi.GetChild("RefreshTime_Text");
		mStoreResource_Image=(Image)mUi.GetChild("StoreResource_Image");
		mPlayerStoreResource_Text=(EditText)mUi.GetChild("StoreResource_Image/PlayerStoreResource_Text");
		mCharacter_Image=(Image)mUi.GetChild("Character_Image");
		mDialogue_Text=(EditText)mUi.GetChild("Dialogue_Image/Dialogue_Text");
		mBg_Image=(Image)mUi.GetChild("Background_Image");
		
		Button update=(Button)mUi.GetChild("BottomBg_Image/Update_Button");
		update.OnMouseClick=OnRefreshButtonClick;
		Button red=(Button)mUi.GetChild("BottomBg_Image/Return_Button");
		red.OnMouseClick=OnReturnButtonClick;
		
		mUi.OnVisibleChange=OnVisibleChange;
		// The handlers are subscribed once here and removed in OnCompDestroy, so the service does
		// not keep calling into a destroyed component.
		TransactionService ts=InstanceService<TransactionService>.Instance;
		ts.OnRefreshStoreItemEnd+=OnRefreshStoreItemEnd;
		ts.OnCloseShopStore += OnCloseShopStore;
		mTransactionItemList_Listbox.OnItemExecute=OnItemExecute;
	}
	
	protected override void OnInit ()
	{
		// The result popup is a separate widget fetched through GuiService rather than a child of
		// this UI. Its animation-finish event is what updates the list and balance.
		mRefreshResult = (Panel)InstanceService<GuiService>.Instance.GetWidget("RefreshResult");
		mItemIcon_Image = (Image)mRefreshResult.GetChild("ItemIcon_Image");
		mSuccess_Text = (EditText)mRefreshResult.GetChild("Success_Text");
		mItemName_Text = (EditText)mRefreshResult.GetChild("ItemName_Text");
		mRefreshResult.OnPlayAnimationFinish=OnAnimationFinish;
	}
	
	
	protected override void OnCompDestroy ()
	{
		// Unsubscribes only while the service still exists.
		if(!InstanceService<TransactionService>.IsNull())
		{
			InstanceService<TransactionService>.Instance.OnRefreshStoreItemEnd-=OnRefreshStoreItemEnd;
			InstanceService<TransactionService>.Instance.OnCloseShopStore -= OnCloseShopStore;
		}
	}
	#endregion
	private void OnVisibleChange(BaseUI ui,bool isVisible)
	{
		// Loads the store items before reading the player row, so the row reflects the freshly
		// loaded data. If the row is null, the method returns early and the texts from the
		// previous showing stay on screen.
		if (isVisible ==true) 
		{
			InstanceService<TransactionService>.Instance.LoadShopStoreItems(InstanceService<TransactionService>.Instance.SelectedStoreId);
			mPlayerStoreRow=InstanceService<TransactionService>.Instance.GetPlayerShopStore(InstanceService<TransactionService>.Instance.SelectedStoreId);
			if(mPlayerStoreRow==null)return ;
			SetStoreName();
			SetNpcContent(InstanceService<TransactionService>.Instance.SelectedStoreId);
			SetRefreshTime(InstanceService<TransactionService>.Instance.SelectedStoreId);
			SetResourceIcon(InstanceService<TransactionService>.Instance.SelectedStoreId);
			string commonIconTextureName = NameConvention.GetCommonIconTextureName(((ResourceType)mPlayerStoreRow.GetShopStore().r_currency_type).ToString());
			mStoreResource_Image.TextureName = commonIconTextureName;
			UpdateResourceCount();
		}
	}
    /// <summary>
    /// 商店物品刷新事件处理
    /// </summary>
    /// <param name="shopStoreType"></param>
    /// <param name="is_refresh_manually">是否是点击更新按钮手动刷新的</param>
    /// <param name="resource_type"></param>
    private void OnRefreshStoreItemEnd(shop_store.ShopStoreType shopStoreType, bool is_refresh_manually, ResourceType resource_type)
    {
		// Re-reads the row so the list and the currency shown below reflect the state after the
		// refresh.
		mPlayerStoreRow = InstanceService<TransactionService>.Instance.GetPlayerShopStore(InstanceService<TransactionService>.Instance.SelectedStoreId);
        // An automatic refresh rebuilds the list at once. A manual refresh first shows the result
        // popup; the list is rebuilt in OnAnimationFinish, because OnRefreshButtonClick has
        // cleared mSelectedStoreItem.
        if (!is_refresh_manually)
        {
            UpdateTransactionItemList();
        }
        else
        {
            mItemName_Text.IsVisible = false;
            mSuccess_Text.Text = NameConvention.GetMessageStr(TextConfig.RefreshSuccess);
            int r_currency_type = InstanceService<TransactionService>.Instance.GetShopStoreRow(mPlayerStoreRow.shop_store_id).r_currency_type;
            mItemIcon_Image.TextureName = NameConvention.GetCommonIconTextureName(((ResourceType)r_currency_type).ToString());
            mRefreshResult.PlayEffectAnimation(GuiState.TransactionRefreshShow);
        }
    }

	/// <summary>
	/// 动画完成事件
	/// </summary>
	private void OnAnimationFinish (GuiState guiState)
	{
		// Any other popup animation is ignored. Both a refresh and a non-pet purchase play
		// TransactionRefreshShow, so the selected item is what tells them apart.
		if(guiState== GuiState.TransactionRefreshShow||guiState== GuiState.TransactionBuySuccessShow)
		{
            if (mSelectedStoreItem == null)//刷新
            {
                UpdateResourceCount();
                UpdateTransactionItemList();
            }
            else//购买
            {
                UpdateResourceCount();
                // After a purchase only the bought entry is redrawn, not the whole list.
                mTransactionItemList_Listbox.UpdateItem(mSelectedStoreItem);
            }
		}
	}
	
	private void OnItemExecute (ListItem listItem, object userData)
	{
		// userData is the shop_item.row passed to AddItem; a click without data is ignored.
		if(userData!=null)
		{
			mSelectedStoreItem = (shop_item.row)userData;
			InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_TransactionPurchaseUI", 1, true);
			if(mTransactionPurchaseUIComp==null)
			{
				// The purchase panel's component is looked up on the first click and then cached.
				mTransactionPurchaseUIComp = InstanceService<GuiService>.Instance.GetWidget("TransactionPurchase_Panel").GetComponent<TransactionPurchaseUIComp>();
			}
			mTransactionPurchaseUIComp.SetPurchaseInfo(mSelectedStoreItem,mPlayerStoreRow);
			// The callback is reassigned on each click, so only this component receives the
			// purchase result.
			mTransactionPurchaseUIComp.OnBuyItemEndFromTransactionPurchaseUI = OnBuyItemEndFromTransactionPurchaseUI;
		}
	}
	
	private void OnBuyItemEndFromTransactionPurchaseUI ()
	{
		// Relies on OnItemExecute having set mSelectedStoreItem before the purchase panel calls
		// back.
		shop_item.row row=mSelectedStoreItem;  
		var item=InstanceService<RewardService>.Instance.GetRewardInfo(row.item_type,row.ref_id);
		mItemName_Text.IsVisible = true;
        mItemName_Text.Text = item.Text;
        mSuccess_Text.Text = NameConvention.GetMessageStr(TextConfig.BuyItemSuccess);
		// Pets get their picture from PetService and play the buy-success animation. Other items
		// use the reward icon and reuse the refresh animation. Either way, OnAnimationFinish
		// updates just this item, because the selection is non-null.
		if(row.item_type== ItemType.pet)
		{
			InstanceService<PetService>.Instance.CreatePetImage(mItemIcon_Image,row.ref_id,true);
			mRefreshResult.PlayEffectAnimation(GuiState.TransactionBuySuccessShow);
		}
		else
		{
			mItemIcon_Image.TextureName=item.Icon;
			mRefreshResult.PlayEffectAnimation(GuiState.TransactionRefreshShow);	
		}
	}
	
	/// <summary>
	/// 更新交易物品列表
	/// </summary>
	private void UpdateTransactionItemList()
	{
        // The list is cleared first so repeated refreshes do not append duplicate entries.
        mTransactionItemList_Listbox.CleanItem();
		var itemList = mPlayerStoreRow.getShopItems();
		foreach (shop_item.row item in itemList) 
		{
            mTransactionItemList_Listbox.AddItem(item);
		}
	}

    private void UpdateResourceCount()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(mPlayerStoreResource_Text, (ResourceType)mPlayerStoreRow.GetShopStore().r_currency_type);
    }
	/// <summary>
	/// 设置商店名字
	/// </summary>
	private void SetStoreName()
	{
        mStoreName_Text.Text = NameConvention.GetMessageStr(mPlayerStoreRow.GetShopStore().text);
	}
	/// <summary>
	/// 设置商店的刷新时间
	/// </summary>
	/// <param name='shop_store_id'>
	/// Shop_store_id.
	/// </param>
	private void SetRefreshTime(int shop_store_id)
	{
        // Stores 4 and 5 show a running countdown driven by OnUpdate. Every other store shows a
        // fixed next-refresh clock time.
        if (shop_store_id == 4|| shop_store_id == 5)
        {
            mUi.PlayEffectAnimation(GuiState.TransactionArenaRefreshShow);
            mNextRefreshTime_Text.Text = NameConvention.GetMessageStr(TextConfig.BusinessmanOutTime);
            mIsReloadCountdown = true;
        }
        else
        {
            mIsReloadCountdown = false;
            mNextRefreshTime_Text.Text = NameConvention.GetMessageStr(TextConfig.NextRefreshTime);
            mUi.PlayEffectAnimation(GuiState.TransactionAutoRefreshShow);
            int leftTime; string deadline;
            mPlayerStoreRow.GetShopStore().getNextRefreshTime(out leftTime,out deadline);
            // deadline is expected as "HH:MM" or longer. A store with no refresh time gives an
            // empty deadline, and no time is shown.
            string[] strs = deadline.Split(':');
            if (strs.Length < 2)
            {
                mRefreshTime_Text.Text = string.Empty;
                return;
            }
            // A leftTime of 0 picks the "today" text, and any other value picks "tomorrow". For
            // example, a deadline of "21:00:00" passes "21" and "00" as the hour and minute.
            if (leftTime == 0)
            {
                mRefreshTime_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreRefreshTimeToday, false, new object[] { strs[0], strs[1] });
            }
            else
            {
                mRefreshTime_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreRefreshTimeTomorrow, false, new object[] { strs[0], strs[1] });
            }
        }
	}
	/// <summary>
	/// 设置商店的Npc显示内容
	/// </summary>
	/// <param name='shop_store_id'>
	/// Shop_store_id.
	/// </param>
	private void SetNpcContent(int shop_store_id)
	{
		// Ids are zero-padded to three digits, so store 4 uses "storenpc_004" and "storebg_004".
		// Ids outside 1 to 5 match no case below, and the previous dialogue text stays.
		mCharacter_Image.TextureName = "storenpc_"+shop_store_id.ToString("000");
		mBg_Image.TextureName="storebg_"+shop_store_id.ToString("000");
		switch(shop_store_id)
		{
			case 1:
                mDialogue_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreNpcDialogue_Normal);
				break;
			case 2:
				mDialogue_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreNpcDialogue_Arena);
				break;
            case 3:
                mDialogue_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreANpcDialogue_Tower);
                break;
			case 4:
				mDialogue_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreANpcDialogue_LimitA);
				break;
			case 5:
				mDialogue_Text.Text = NameConvention.GetMessageStr(TextConfig.StoreANpcDialogue_LimitB);
				break;
		}
	}
	/// <summary>
	/// 根据商店id设置底部商店资源图片
	/// </summary>
	/// <param name='shop_store_id'>
	/// Shop_store_id.
	/// </param>
	private void SetResourceIcon(int shop_store_id)
	{
		int r_currency_type=0;
        r_currency_type = mPlayerStoreRow.GetShopStore().r_currency_type;
		// Stores 2 and 3 set the currency icon here and play the arena resource animation; all
		// other stores play the shop resource animation.
		switch(shop_store_id)
		{
			case 2:
			case 3:
                string commonIconTextureName = NameConvention.GetCommonIconTextureName(((ResourceType)r_currency_type).ToString());
				mStoreResource_Image.TextureName = commonIconTextureName;
				mUi.PlayEffectAnimation(GuiState.TransactionArenaResourceShow);
				break;
			default:
				mUi.PlayEffectAnimation(GuiState.TransactionShopResourceShow);
				break;
		}
	}

	private void OnRefreshButtonClick(Button button)
	{
		// Clearing the selection marks the coming result animation as a refresh rather than a
		// purchase.
		mSelectedStoreItem = null;
		InstanceService<TransactionService>.Instance.BuyRefreshStore(mPlayerStoreRow);
	}
    
	private void OnReturnButtonClick(Button button)
	{
        // Store 2 returns by switching to the arena store UI and reshowing the main and head UIs.
        // Every other store goes back through MenuMainUIComp.
        if (mPlayerStoreRow.shop_store_id == 2)
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ArenaStoreUI", 2, true);
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", 1, true);
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", 1, true);
        }
        else
        {
            MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn,
            MenuMainUIComp.MainUIEffectState.FadeOutAndOpenMainFunctionUI, false, null, 2, 1);
        }
	}

    private void OnCloseShopStore(shop_store.ShopStoreType shopStoreType)
    {
        // A close requested by the service takes the same back path that non-arena stores use.
        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn,
            MenuMainUIComp.MainUIEffectState.FadeOutAndOpenMainFunctionUI, false, null, 2, 1);
    }

    #region Update
    protected override void OnUpdate(float dt)
    {
        // Once the countdown goes negative, updates stop and the last text stays.
        if (mPlayerStoreRow != null && mIsReloadCountdown && mPlayerStoreRow._reload_countdown >= 0)
        {
            // The countdown is truncated to whole seconds and split into hours, minutes and
            // seconds. For example, 3725 gives m=62 and s=5, then hour=1 and min=2, which displays
            // as "01:02:05".
            int total = (int)mPlayerStoreRow._reload_countdown ;
            int m = total / 60;
            int s = total % 60;
            int hour = m / 60;
            int min = m % 60;
            mRefreshTime_Text.Text = hour.ToString("00") + ":" + min.ToString("00")+":"+s.ToString("00");
        }
    }

    #endregion
 }
