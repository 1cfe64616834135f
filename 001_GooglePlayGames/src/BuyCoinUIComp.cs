/*
 * Runs the coin-buying page that spends gems for coins under a limit on purchases. Showing the
 * page asks TransactionService to load the coin store; its refresh event redraws the remaining
 * count, price and buttons. A buy click sends the purchase, the buy-end event builds a history
 * record, and a shared effect component plays the animation before the record is added to the
 * history list and the counts are redrawn. Store and main-menu events are subscribed in the
 * constructor and removed on destroy.
 */
using System;
using Cyterix;




public class BuyCoinUIComp:CyterixComponent
{
    BaseUI mBaseUI;
    Image mBuyInfoBgImage;
    ListBox mBuyCoinHistoryListBox;
    EditText mBuyLimitEditText;
    EditText mGetCoinEditText;
    EditText mUseGemEditText;
    EditText mBuyAllCountEditText;
    Button mBuyAllButton;
    Button mBuyButton;
    
    /// <summary>
    /// Stays unused here; the shown limit is computed from VipService each time.
    /// </summary>
    int mBuyLimit;  
    BuyCoinEffectUIComp mBuyCoinEffectUIComp;

    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<BaseUI>();
        // Each time the page becomes visible the store reloads and the history resets.
        mBaseUI.OnVisibleChange = OnVisibleChange;

        mBuyInfoBgImage = (Image)mBaseUI.GetChild("BuyInfoBg_Image");
        mBuyLimitEditText = (EditText)mBaseUI.GetChild("BuyCoinCountBg_Image/BuyCoinCount_EditText");
        mUseGemEditText = (EditText)mBaseUI.GetChild("BuyInfoBg_Image/Gem_Image/GemCount_EditText");
        mGetCoinEditText = (EditText)mBaseUI.GetChild("BuyInfoBg_Image/Coin_Image/CoinCount_EditText");

        mBuyCoinHistoryListBox = (ListBox)mBaseUI.GetChild("BuyHistoryList");
        mBuyButton = (Button)mBaseUI.GetChild("BuyCoin_Button");
        mBuyButton.OnMouseClick = OnBuyClick;

        mBuyAllButton = (Button)mBaseUI.GetChild("BuyAllCoin_Button");
        mBuyAllButton.OnMouseClick = OnBuyAllClick;
        mBuyAllCountEditText = (EditText)mBuyAllButton.GetChild("BuyAllCount_EditText");

        Button returnBack = (Button)mBaseUI.GetChild("Return_Button");
        returnBack.OnMouseClick = OnReturnBack;

        ChangeBuyAllImage();

        // Plays the show animation at construction only when the game setting's _IsVIP is false.
        if (!InstanceService<GameSettingComp>.Instance._IsVIP)
        {
            mBaseUI.PlayEffectAnimation(GuiState.Show);
        }

        // These subscriptions outlive visibility and are removed only in OnCompDestroy.
        InstanceService<TransactionService>.Instance.OnBuyItemEnd += OnBuyCoinResultUpdate;
        InstanceService<TransactionService>.Instance.OnCloseShopStore += OnCloseShopStore;
        InstanceService<TransactionService>.Instance.OnRefreshStoreItemEnd += OnRefreshShopStoreItemEnd;

        // 避免按扭連點兩次造成半透明卡住
        if(MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
        }
    }

    protected override void OnInit()
    {

    }

    protected override void OnCompDestroy()
    {
        // Guards against the service being torn down before this page, so unsubscribing does not
        // recreate or touch a missing instance.
        if(!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnBuyItemEnd -= OnBuyCoinResultUpdate;
            InstanceService<TransactionService>.Instance.OnCloseShopStore -= OnCloseShopStore;
            InstanceService<TransactionService>.Instance.OnRefreshStoreItemEnd -= OnRefreshShopStoreItemEnd;
        }

        if(MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
        }
    }

    void OnVisibleChange(BaseUI ui, bool isvisible)
    {
        if (isvisible == true)
        {
            // Loading completes through OnRefreshShopStoreItemEnd, which redraws the counts.
            InstanceService<TransactionService>.Instance.LoadShopStoreItems((int)shop_store.ShopStoreType.Coin);

            // Clears history on every show, so it only lists purchases made since the page opened.
            if(mBuyCoinHistoryListBox.ItemCount > 0)
            {
                mBuyCoinHistoryListBox.CleanItem();
            }
        }
    }

    void OnBuyClick(Button btn)
    {
        // Buys the store's last shop item; with none, the click does nothing.
        shop_item.row shopItem = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.Coin).getLastShopItems();
        if(shopItem != null)
        {
            InstanceService<TransactionService>.Instance.BuyStoreItem((int)shop_store.ShopStoreType.Coin, shopItem.id);
        }
    }

    void OnBuyAllClick(Button btn)
    {
        BuyCoinInformation[] infos = new BuyCoinInformation[10];
        for(int idx = 0; idx < 10; ++ idx)
        {
            BuyCoinInformation info = new BuyCoinInformation();
            int rand = 0;
            if(idx % 2.0f < 0.5f)
            {
                rand = CyterixUtils.Random(1, 999);
            }
            else
            {
                rand = CyterixUtils.Random(10000, 99999);
            }
            info.GetCoinCount = rand;
            info.DoubleRate = idx + 1;
            infos[idx] = info;
        }

        
        PlayBuyCoinAnimationAndShowHistory(infos);
        
        if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel > Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.OPEN_BUY_ALL_NEED_VIP_LEVEL))
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "BuyCoinUIComp => OnBuyAllClick : Reach Target VIP Level!!", null, true, false);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "BuyCoinUIComp => OnBuyAllClick : Not Reach Target VIP Level!!", null, true, false);
        }
    }

    /// <summary>
    /// Hides the page and records the current sub-page as closed so the main menu's page state
    /// matches.
    /// </summary>
    void OnReturnBack(Button btn)
    {
        mBaseUI.PlayEffectAnimation(GuiState.Hide);
        if(MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false, false);
        }
    }
    
    /// <summary>
    /// Remaining = max minus items already sold: with a max of 10 and 3 sold the text reads "7/10".
    /// </summary>
    void UpdateBuyCoinInformation()
    {
        player_shop_store.row playerShopStore = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.Coin);

        // Without a player store record yet, the page keeps what it showed before.
        if(playerShopStore == null){ return; }

        int maxBuyCoinCount = InstanceService<VipService>.Instance.GetMaxBuyCoinCount();
        int alreadyBuyCoinCount = playerShopStore.GetSaleOutItems().Count;
        mBuyLimitEditText.Text = (maxBuyCoinCount - alreadyBuyCoinCount) + "/" + maxBuyCoinCount;

        // At or over the limit, both buttons are disabled and the price panel hidden.
        if(maxBuyCoinCount <= alreadyBuyCoinCount)
        {
            mGetCoinEditText.Text = NameConvention.GetMessageStr((int)Language.UI.Lang_Empty,false);
            mUseGemEditText.Text = NameConvention.GetMessageStr((int)Language.UI.Lang_Empty, false);
            mBuyLimitEditText.PlayEffectAnimation(GuiState.Hide);
            mBuyAllButton.IsEnable = false;
            mBuyButton.IsEnable = false;
            mBuyInfoBgImage.PlayEffectAnimation(GuiState.Hide);
        }
        else
        {   
            // Only the single-buy button is re-enabled here; the buy-all button is left as it was.
            mBuyButton.IsEnable = true;
            shop_item.row shopItem = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.Coin).getLastShopItems();
            if(shopItem != null)
            {
                // "#,0" adds group separators: 12000 shows as "12,000".
                mGetCoinEditText.Text = shopItem.GetCount().ToString("#,0");
                mUseGemEditText.Text = shopItem.currency_value.ToString("#,0");
            }
            mBuyLimitEditText.PlayEffectAnimation(GuiState.Show);
            mBuyInfoBgImage.PlayEffectAnimation(GuiState.Show);
        }
    }

    /// <summary>
    /// Other store types share this event, so only Coin results are handled.
    /// </summary>
    void OnBuyCoinResultUpdate(shop_store.ShopStoreType storeType, RewardInfo info, int shop_item_id)
    {
        if(storeType == shop_store.ShopStoreType.Coin)
        {
            player_shop_store.row playerShopStore = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.Coin);
            shop_item.row lastBuiedShopItem = playerShopStore.getLastBuiedShopItem();

            if (lastBuiedShopItem != null)
            {
                BuyCoinInformation info1 = new BuyCoinInformation();
                // Rate is the reward count over the item's base count: a reward of 3000 for a
                // 1000-coin item gives 3.
                info1.DoubleRate = info.count / lastBuiedShopItem.GetCount();
                info1.GetCoinCount = lastBuiedShopItem.GetCount();
                info1.UseGemCount = lastBuiedShopItem.currency_value;

                BuyCoinInformation[] infos = new BuyCoinInformation[1];
                infos[0] = info1;
                PlayBuyCoinAnimationAndShowHistory(infos);
            }
        }
    }
    /// <summary>
    /// The comparison is strict: a threshold of 5 needs VIP level 6 to take the first branch.
    /// </summary>
    void ChangeBuyAllImage()
    {
        if(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel > Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.OPEN_BUY_ALL_NEED_VIP_LEVEL))
        {
            mBuyAllButton.PlayEffectAnimation(GuiState.Hide);
        }
        else
        {
            mBuyAllCountEditText.IsVisible = false;
            mBuyAllButton.PlayEffectAnimation(GuiState.Show);
        }
    }

    
    /// <summary>
    /// A coin store closed by the service hides this page and records the sub-page as closed, as
    /// the return button does.
    /// </summary>
    void OnCloseShopStore(shop_store.ShopStoreType shopStoreType)
    {
        if(shopStoreType == shop_store.ShopStoreType.Coin)
        {
            mBaseUI.PlayEffectAnimation(GuiState.Hide);
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false, false);
        }
    }

    void OnRefreshShopStoreItemEnd(shop_store.ShopStoreType shopStoreType, bool is_refresh_manually, ResourceType resource_type)
    {
        if(shopStoreType == shop_store.ShopStoreType.Coin)
        {
            UpdateBuyCoinInformation();
        }
    }

    /// <summary>
    /// Recording the deposit page also records this buy-coin page as hidden, so the two are not
    /// open together.
    /// </summary>
    void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if(subPage.Equals(MenuMainUIComp.SubPageType.DepositUIVisible) == true)
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.BuyCoinVisible, false, true);
        }
    }

    /// <summary>
    /// The effect component is created once through a GUI event and then reused for every purchase.
    /// </summary>
    void PlayBuyCoinAnimationAndShowHistory(BuyCoinInformation[] buyCoinInformations)
    {
        if(mBuyCoinEffectUIComp == null)
        {
            mBuyCoinEffectUIComp = InstanceService<GuiService>.Instance.TriggerGuiEvent("BuyCoinEffect_Event", 1, true).GetComponent<BuyCoinEffectUIComp>();
        }

        mBuyCoinEffectUIComp.SetEffectAndPlayerAnimation(buyCoinInformations);
        // The callback is reassigned on each call, so only the latest batch is added when an
        // animation finishes.
        mBuyCoinEffectUIComp.OnPlayAnimFinish = delegate()
        {
            mBuyCoinHistoryListBox.CurrentItemIndex = 0;
            for (int idx = 0; idx < buyCoinInformations.Length; ++idx)
            {
                // Inserting each at index 0 reverses the order: [a, b, c] ends listed as c, b, a
                // at the top.
                mBuyCoinHistoryListBox.InsertItem(0, buyCoinInformations[idx]);
            }
            // Redraws remaining counts only after the animation, so the numbers change when the
            // history row appears.
            UpdateBuyCoinInformation();
        };
    }
}
