/*
 * Runs the client side of the shop and in-app purchase flows. OnInit registers four server message
 * handlers and a verification-finished callback, and caches four shop tables; OnCompDestroy
 * removes the same handlers. A cash purchase goes from CashBuyProduct into the BuyProduct
 * coroutine, which sends an order request, waits for TransactionResponse to publish an order id,
 * and then hands off to TransactionVerifyService, whose finish event credits the gems. Store
 * loading, refreshing, buying and selling first change local resources or inventory, then send a
 * request; the response handlers confirm the change or reverse it. Per-store state (load flag,
 * active, reload countdown) lives on player_shop_store rows, which OnUpdate ticks, and results
 * reach the UI through the public delegate fields.
 */
using System.Collections;
using System.Collections.Generic;
using Cyterix;

public class TransactionService : InstanceService<TransactionService>
{
    /// <summary>
    /// Shared by OnRefreshStoreItemEnd and OnTriggerLimitStore. The bool is true only when the
    /// player paid for a manual refresh; AddPlayerStore always passes false for it. The resource
    /// type passed is the store's r_currency_type.
    /// </summary>
    public delegate void OnRefreshStoreItemFunptr(shop_store.ShopStoreType shopStoreType, bool is_refresh_manually, ResourceType resource_type);

    /// <summary>
    /// Created lazily by AddPlayerStore the first time a store with probability &gt; 0 is
    /// activated. ShowLimitStoreInfo drains it one entry at a time from the front. It is null until
    /// that first activation, so readers of OpenLimitStoreList must handle null.
    /// </summary>
    private CyterixSTL.List<shop_store.ShopStoreType> mOpenLimitStoreList = null;
    public CyterixSTL.List<shop_store.ShopStoreType> OpenLimitStoreList { get { return mOpenLimitStoreList; } }

    /// <summary>
    /// These table handles are fetched once in OnInit. Every lookup below dereferences them, so no
    /// store method may run before OnInit.
    /// </summary>
    private TableService.Table mShopStoreTable = null;
    private TableService.Table mShopItemTable = null;
    /// <summary>
    /// Holds the player's state for each store, keyed by shop_store_id. Rows are inserted or
    /// replaced through RefreshRow from refresh responses, AddPlayerStore and LoadShopStoreItems.
    /// Fields such as active, the load flag and _reload_countdown are also changed in place on the
    /// cached row objects.
    /// </summary>
    private TableService.Table mPlayerShopStoreTable = null;
    private TableService.Table mShopStoreContentTable = null;

    private int mSelectedStoreId = 0;
    public int SelectedStoreId { get { return mSelectedStoreId; } set { mSelectedStoreId = value; } }

    /// <summary>
    /// 購物打開就會 refresh
    /// </summary>
    public OnRefreshStoreItemFunptr OnRefreshStoreItemEnd = null;

    /// <summary>
    /// 觸發限購的次數
    /// </summary>
    public OnRefreshStoreItemFunptr OnTriggerLimitStore = null;

    public delegate void OnCloseStoreItemFunptr(shop_store.ShopStoreType shopStoreType);
    public OnCloseStoreItemFunptr OnCloseShopStore = null;

    public delegate void OnBuyItemFunPtr(shop_store.ShopStoreType storeType, RewardInfo rewardinfo, int shop_item_id);
    public OnBuyItemFunPtr OnBuyItemEnd = null;

    public delegate void OnSellItemFunPtr(bool isSuccess);
    public OnSellItemFunPtr OnSellItemEnd = null;

    public delegate void OnMessageBoxSelectOKFunPtr();
    public OnMessageBoxSelectOKFunPtr OnMessageBoxSelectOK = null;

    /// <summary>
    /// The first two flags gate the response handlers: OnRefreshStoreItem and OnTransactionResponse
    /// drop any message that arrives when their flag was not set by a request. mIsBuying makes
    /// CashBuyProduct a no-op until the BuyProduct coroutine reaches its end.
    /// </summary>
    private bool mIsWaitRefreshStoreItemResponse = false;
    private bool mIsWaitTransactionResponse = false;
    private bool mIsBuying = false;

    /// <summary>
    /// TransactionResponse uses these two fields to pass the server's order id to the waiting
    /// BuyProduct coroutine. When mIsOrderResponse is true and mOrderId is empty, the order request
    /// failed and verification is skipped.
    /// </summary>
    private bool mIsOrderResponse = false;
    private string mOrderId = null;

    public delegate void OnShowTransactionInfoFunPtr(TransactionVerifyResponse response, int errorCode);
    public OnShowTransactionInfoFunPtr OnShowTransactionInfo = null;

    #region InstanceService
    /// <summary>
    /// Handler registration depends on the services existing, but the table lookups do not, so
    /// TableService must already exist when this runs. OnCompDestroy removes each handler with the
    /// same method, so a new message type has to be added in both places.
    /// </summary>
    protected override void OnInit()
    {
        if (!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_REFRESH_STORE_ITEM.ConvertCustomEnum<MessageType>(), OnRefreshStoreItem);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_BUY_STORE_ITEM.ConvertCustomEnum<MessageType>(), OnBuyStoreItem);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_SELL_PLAYER_ITEM.ConvertCustomEnum<MessageType>(), OnSellPlayerItem);
            SmartFoxService.Instance.RegisterMessageHandler(CustomMessageType.EVENT_BUY_RECEIVE.ConvertCustomEnum<MessageType>(), OnTransactionResponse);
        }

        if (!TransactionVerifyService.IsNull())
        {
            TransactionVerifyService service = TransactionVerifyService.Instance;
            service.OnTransactionFinish += OnTransactionFinish;
        }

        mShopStoreTable = TableService.Instance.GetTable(typeof(shop_store));
        mShopItemTable = TableService.Instance.GetTable(typeof(shop_item));
        mShopStoreContentTable = TableService.Instance.GetTable(typeof(shop_store_content));
        mPlayerShopStoreTable = TableService.Instance.GetTable(typeof(player_shop_store));
    }

    /// <summary>
    /// Method-group delegates created here compare equal to the ones registered in OnInit, because
    /// they target the same instance and method. That equality is what lets the unregister and -=
    /// calls find them.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if(!SmartFoxService.IsNull())
        {
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_REFRESH_STORE_ITEM.ConvertCustomEnum<MessageType>(), OnRefreshStoreItem);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_BUY_STORE_ITEM.ConvertCustomEnum<MessageType>(), OnBuyStoreItem);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_SELL_PLAYER_ITEM.ConvertCustomEnum<MessageType>(), OnSellPlayerItem);
            SmartFoxService.Instance.UnRegisterMessageHandler(CustomMessageType.EVENT_BUY_RECEIVE.ConvertCustomEnum<MessageType>(), OnTransactionResponse);
        }

        if (!TransactionVerifyService.IsNull())
        {
            TransactionVerifyService service = TransactionVerifyService.Instance;
            service.OnTransactionFinish -= OnTransactionFinish;
        }
    }

    /// <summary>
    /// Called by TransactionVerifyService when verification completes. Analytics are recorded for
    /// every result. Gems, the IAP id and monthly_end_time are applied only on success. The waiting
    /// box opened by BuyProduct is hidden on every path. OnShowTransactionInfo is always given
    /// NoError as its code, so subscribers must read response.result_type to learn the outcome.
    /// </summary>
    private void OnTransactionFinish(TransactionVerifyResponse response, TransactionVerifyService.TransactionInfo info)
    {
        if(!AnalyticsUnityService.IsNull())
        {
            AnalyticsUnityService.Instance.AnalyticsTransaction(response, info);
        }
        
        if (response.result_type == TransactionResultType.success)
        {
            // Credits response.count gems locally; for example, a success with count 300 and 50
            // gems held leaves 350.
            PlayerDataService.Instance.AddSelfResource(
                PlayerDataService.Instance.GetResourceType((int)ResourceType.gem), response.count, false);
            PlayerDataService.Instance.SelfPlayerData.AddIapId(response.item_id);
            // Overwritten with custom_value on every successful verification, whatever item was
            // bought.
            PlayerDataService.Instance.SelfPlayerData.PlayerMisc.monthly_end_time = response.custom_value;
        }

        CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : OnTransactionFinish => response = " + response.result_type);
        if(!GameMessageBox.IsNull())
        {
            GameMessageBox.Instance.Hide(GameMessage.Waiting);
        }

        if(OnShowTransactionInfo != null)
        {
            OnShowTransactionInfo(response, CyterixConstantTable.NoError);
        }
    }

    /// <summary>
    /// Clears mIsOrderResponse before sending, so BuyProduct's wait loop ends only on this
    /// request's reply. It sets mIsWaitTransactionResponse so OnTransactionResponse accepts that
    /// reply. The request carries the iap row id, product id, payment type and the current currency
    /// setting.
    /// </summary>
    private void SendTransaction(int iapRow_id, string product_id, PaymentType paymentType)
    {
        this.mIsOrderResponse = false;
        BuyItemRequest request = new BuyItemRequest();
        request.IsWaitForResponse = true;
        this.mIsWaitTransactionResponse = true;
        request.iapRowId = iapRow_id;
        request.product_id = product_id;
        request.paymentType = paymentType;
        request.currency_type = GameSettingComp.Instance._CurrentType;
        NetworkService.Instance.SendServerMessage(request, true, false);
    }    

    /// <summary>
    /// Coroutine started by CashBuyProduct; it shows the waiting box first. An order is requested
    /// only for the test payment type or when the platform reports it can make payments. When an
    /// order id comes back, test payments are completed at once as a success through
    /// BuyProductForTest. Real payments run TransactionVerifyService.BuyProduct as a nested
    /// coroutine, and this coroutine waits for it to finish. mIsBuying is cleared at the end on
    /// every path, which is what allows the next CashBuyProduct.
    /// </summary>
    private IEnumerator BuyProduct(int iapRow_id, string product_id,
        PaymentType paymentType, int cash)
    {
        if(!GameMessageBox.IsNull())
        {
            GameMessageBox.Instance.Show(GameMessage.Waiting);
        }

        // When neither condition holds, no request is sent and control goes straight to clearing
        // mIsBuying.
        if (paymentType == PaymentType.test_money_api || 
            MobileSdkPlugin.CanMakePayments())
        {
            SendTransaction(iapRow_id, product_id, paymentType);
            
            while (!mIsOrderResponse) yield return false;

            // TransactionResponse sets mOrderId to string.Empty on failure, and CashBuyProduct
            // resets it the same way before starting, so an empty id means no order was issued.
            if(this.mOrderId != string.Empty
                && !TransactionVerifyService.IsNull())
            {
                if (paymentType == PaymentType.test_money_api)
                {
                    TransactionVerifyService.Instance.BuyProductForTest(cash, product_id,
                        this.mOrderId, TransactionResultType.success);
                }
                else
                {
                    yield return StartCoroutine(TransactionVerifyService.Instance.BuyProduct(
                        cash, this.mOrderId, product_id, paymentType.ToString()));
                }
            }

            // Cleared after use so a later purchase cannot pick up this order id.
            this.mOrderId = string.Empty;            
        }

        this.mIsBuying = false;
    }

    /// <summary>
    /// Replies that arrive with no order request outstanding are ignored. StopCoroutine by name
    /// cancels a TransactionResponse that is still waiting for earlier pages, so only the newest
    /// reply is processed. The string form of StartCoroutine is needed for that stop by name to
    /// find it.
    /// </summary>
    private void OnTransactionResponse(CyterixMessageObject mo)
    {
        if (!this.mIsWaitTransactionResponse)
        {
            return;
        }
        
        StopCoroutine("TransactionResponse");
        StartCoroutine("TransactionResponse", mo);
    }

    /// <summary>
    /// Waits until NetworkService reports that all messages have arrived, then clears the wait
    /// flag. Both branches set mIsOrderResponse to true, so BuyProduct always leaves its wait loop.
    /// On error the id stays empty, the waiting box is hidden and the server's error message is
    /// shown.
    /// </summary>
    private IEnumerator TransactionResponse(CyterixMessageObject mo)
    {
        //只等所有頁面都傳回再繼續進行
        while (!NetworkService.Instance.AllMessageRecive) yield return false;

        this.mIsWaitTransactionResponse = false;
        // The direct cast throws if the message is not a BuyItemResponse, so this handler depends
        // on EVENT_BUY_RECEIVE carrying only that type.
        BuyItemResponse response = (BuyItemResponse)mo;
        if (response.error == CyterixConstantTable.NoError)
        {
            this.mOrderId = response.order_id;
            this.mIsOrderResponse = true;
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error, "TransactionService : OnTransactionResponse => Get Order Id Failed!!!!");
            this.mOrderId = string.Empty;
            this.mIsOrderResponse = true;
            GameMessageBox.Instance.Hide(GameMessage.Waiting);
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error), 
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
    }

    /// <summary>
    /// Fills the product id, gem value and price from the iap row, and takes the payment type from
    /// the current game setting.
    /// </summary>
    public void CashBuyProduct(iap.row iap_row)
    {
        CashBuyProduct(iap_row.id, iap_row.GetProductId(), GameSettingComp.Instance._PaymentType, iap_row.to_value, iap_row.GetPrice());
    }

    /// <summary>
    /// Guards run in order before a purchase starts. A purchase already in progress makes the call
    /// a no-op. A monthly card is refused once the remaining card days reach the configured limit.
    /// Any purchase whose gem_value would push gems past their maximum is refused. mIsBuying is set
    /// and the coroutine started only after every check passes.
    /// </summary>
    public void CashBuyProduct(int iapRow_id,string product_id, 
        PaymentType paymentType, int gem_value, int cash)
    {
        if (this.mIsBuying) return;

        if(IsMonthlyCard(iapRow_id))
        {
            int buy_monthly_card_limit_count = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Buy_Monthly_Card_Limit);
            int monthly_card_last_days = PlayerDataService.Instance.GetMonthlyCardLastDays();

            // The comparison is >=, so with a limit of 5 a player who has exactly 5 days left is
            // refused and shown the text with 5 filled in; a player with 4 days left passes.
            if(monthly_card_last_days >= buy_monthly_card_limit_count)
            {
                string showMsg = CyterixConvert.StringFormat(
                    Singleton<TextService>.Instance.GetText(TextConfig.CanNotBuyMonthCard),
                    buy_monthly_card_limit_count);
                GameMessageBox.Instance.Show(showMsg,
                    GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }      

        // This checks gem_value, the gems the purchase would grant, not the price; cash is only
        // passed on to the verification step.
        if(ResourceService.Instance.IsResourceReachMax(ResourceType.gem,gem_value))
        {
            resource.row resourceRow = ResourceService.Instance.GetResource((int)ResourceType.gem);

            GameMessageBox.Instance.Show(
                    string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimitWarningAndNoBuying), 
                                    resourceRow.Text)
                    , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }

        // Set before the coroutine starts, so a second call in the same frame returns at the first
        // check.
        this.mIsBuying = true;
        this.mOrderId = string.Empty;
        StartCoroutine(BuyProduct(iapRow_id, product_id, paymentType, cash));
    }

    /// <summary>
    /// Finds the iap row by id and compares its function field with MonthlyCard. The result of Find
    /// is dereferenced without a null check, so the id must exist in the iap table.
    /// </summary>
    public bool IsMonthlyCard(int iap_id)
    {
        var iap_table = TableService.Instance.GetTable(typeof(iap));
        var iap_row = (iap.row)iap_table.Find(iap_id);
        return iap_row.function == (int)iap.FunctionType.MonthlyCard;
    }

    /// <summary>
    /// Returns NoError or a message code, and the callers below treat any positive code as "store
    /// closed". When the player has a row, an inactive row is reported before the level is checked.
    /// Without a player row, a store with probability &gt; 0 is reported as not open. With neither
    /// row, the table-error code is returned. For example, an active row for a store with
    /// limit_level 15 and a player at level 10 yields 60074.
    /// </summary>
    public int IsCanOpenStore(shop_store.ShopStoreType type)
    {
        int errorCode = CyterixConstantTable.NoError;

        player_shop_store.row player_shop_store_row = GetPlayerShopStore((int)type);
        shop_store.row shop_store_row = GetShopStoreRow((int)type);

        if (player_shop_store_row != null)
        {
            if (player_shop_store_row.active == 0)
            {
                errorCode = 60076;//不在供應時間
            }
            else if (shop_store_row.limit_level > PlayerDataService.Instance.SelfPlayerData.PlayerLevel)
            {
                errorCode = 60074;//等級不足
            }              
        }
        else if (shop_store_row != null)
        {
            if (shop_store_row.limit_level > PlayerDataService.Instance.SelfPlayerData.PlayerLevel)
            {
                errorCode = 60074;//等級不足
            }
            else if(shop_store_row.probability > 0)
            {
                errorCode = 60076;//不在供應時間 如果沒有player_shop_store 那一定是還沒被開啟
            }                                 
        }
        else
        {
            errorCode = 60073;//無等級/Table之格式錯誤
        }

        return errorCode;
    }

    /// <summary>
    /// Opens a store. With no player row, stores that are missing from the table or have
    /// probability &gt; 0 are shown as closed; any other store gets a fresh local row. With a
    /// player row, a failed IsCanOpenStore closes the store and deactivates the row. A row whose
    /// load flag is above 0 reuses its cached items: OnRefreshStoreItemEnd fires with manual false
    /// and nothing is sent. Every remaining case sets the flag to 1 and sends a free refresh.
    /// </summary>
    public void LoadShopStoreItems(int shop_store_id)
    {
        player_shop_store.row player_shop_store_row = GetPlayerShopStore(shop_store_id);
        shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)shop_store_id;

        if(player_shop_store_row == null)
        {
            shop_store.row shop_store_row = GetShopStoreRow(shop_store_id);

            if(shop_store_row == null || shop_store_row.probability > 0)
            {
                GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
                   GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                    null, shopStoreType);
                return;
            }

            // The new row has only shop_store_id set. Its other fields keep their defaults until
            // RefreshStoreItemResponse replaces it with the server's row.
            player_shop_store_row = new player_shop_store.row();
            player_shop_store_row.shop_store_id = shop_store_id;
            mPlayerShopStoreTable.RefreshRow(player_shop_store_row);
        }
        else
        {
            int code = IsCanOpenStore(shopStoreType);

            if(code > 0)
            {
                GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
                   GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                    null, shopStoreType);
                // Deactivating the row makes OnUpdate skip it, and makes later IsCanOpenStore
                // calls return the not-in-supply-time code because active is 0.
                player_shop_store_row.active = 0;
                return;                
            }
            else if(player_shop_store_row.IsLoad()> 0)
            {
                if (OnRefreshStoreItemEnd != null)
                {
                    OnRefreshStoreItemEnd((shop_store.ShopStoreType)player_shop_store_row.shop_store_id, false, (ResourceType)player_shop_store_row.GetShopStore().r_currency_type);
                }

                return;
            }
        }

        // The flag is set to 1 before the request is sent. A repeated LoadShopStoreItems while
        // waiting therefore takes the cached branch instead of sending a second request.
        player_shop_store_row.SetIsLoad(1);
        RefreshStoreItem(player_shop_store_row.shop_store_id, false);
    }

    /// <summary>
    /// Asks the player to confirm a paid manual refresh. The store is checked again first and
    /// closed if the check fails. The prompt states the cost r_currency_value together with a label
    /// chosen from r_currency_type. Pressing OK calls OnRefreshShopShopItemManually with the row as
    /// user data.
    /// </summary>
    public void BuyRefreshStore(player_shop_store.row player_shop_store_row)
    {
        CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : BuyRefreshStore");

        shop_store.row shopStoreRow = player_shop_store_row.GetShopStore();
        shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)player_shop_store_row.shop_store_id;
        int code = IsCanOpenStore(shopStoreType);

        if (code > 0)
        {
            GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                null, shopStoreType);
            player_shop_store_row.active = 0;
            return;
        }

        ResourceType resourceType = (ResourceType)shopStoreRow.r_currency_type;
        string content = string.Empty;

        // Gem, coin, gashapon ticket and arena coin get their own label; every other currency type
        // is labelled as friend points by the final else.
        if(resourceType == ResourceType.gem)
        {
            content = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.RefreshItemStoreManuallyQuestion),
                shopStoreRow.r_currency_value, Singleton<TextService>.Instance.GetText(TextConfig.Gem));
            
        }
        else if (resourceType == ResourceType.coin)
        {
            content = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.RefreshItemStoreManuallyQuestion),
                shopStoreRow.r_currency_value, Singleton<TextService>.Instance.GetText(TextConfig.InGameCoin));
        }        
        else if (resourceType == ResourceType.gashapon_ticket)
        {
            content = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.RefreshItemStoreManuallyQuestion),
                shopStoreRow.r_currency_value, Singleton<TextService>.Instance.GetText(TextConfig.GashaponTicket));
        } 
        else if (resourceType == ResourceType.arena_coin)
        {
            content = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.RefreshItemStoreManuallyQuestion),
                shopStoreRow.r_currency_value, Singleton<TextService>.Instance.GetText(TextConfig.ArenaCoin));
        }
        else
        {
            content = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.RefreshItemStoreManuallyQuestion),
                shopStoreRow.r_currency_value, Singleton<TextService>.Instance.GetText(TextConfig.FriendPoint));
        }                  

        GameMessageBox.Instance.Show(content,
            GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none, OnRefreshShopShopItemManually,
            null, player_shop_store_row);
    }

    /// <summary>
    /// OK callback for the refresh prompt. It checks the balance against the store's refresh price.
    /// If the player is short, it shows a prompt for that currency and stops. Otherwise it deducts
    /// the price locally before sending the request; for example, a 50-gem refresh with 120 gems
    /// held shows 70 at once. RefreshStoreItemResponse adds the 50 back if the server reports an
    /// error for a manual refresh.
    /// </summary>
    private void OnRefreshShopShopItemManually(object data)
    {
        player_shop_store.row container = (player_shop_store.row)data;
        shop_store.row shop_store_row = (shop_store.row)this.mShopStoreTable.Find(container.shop_store_id);
        ResourceType type = (ResourceType)shop_store_row.r_currency_type;

        if (!PlayerDataService.Instance.IsHaveEnoughResource(type, shop_store_row.r_currency_value))
        {
            //背後有處理告警showmessage
            switch (type)
            {
                case ResourceType.gem:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GemNotEnoughAndGoGemStore),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyGem);
                    break;
                case ResourceType.coin:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CoinNotEnough),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyCoin,
                        null, ActiveFuctionType.buycoin);
                    break;
                case ResourceType.gashapon_ticket:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ResourceNotEnough),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
                case ResourceType.friend_point:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ResourceNotEnough),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
                case ResourceType.arena_coin:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ResourceNotEnough),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
            }

            return;
        }

        // The negated price makes AddSelfResource a deduction; this is the local charge that the
        // error path in RefreshStoreItemResponse reverses.
        PlayerDataService.Instance.AddSelfResource(PlayerDataService.Instance.GetResourceType(shop_store_row.r_currency_type), -shop_store_row.r_currency_value, false);
        
        container.SetIsLoad(1);
        RefreshStoreItem(container.shop_store_id, true);
    }

    /// <summary>
    /// Sends the refresh request and sets the wait flag that OnRefreshStoreItem checks. Without a
    /// network service instance, nothing is sent and the flag is left as it was.
    /// </summary>
    public void RefreshStoreItem(int shop_store_id, bool is_refresh_manually = false)
    {
        CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : RefreshStoreItem " +
            "=> shop_store_id = " + shop_store_id + " is_refresh_manually = " + is_refresh_manually);

        if (!InstanceService<INetworkService>.IsNull())
        {
            RefreshStoreItemRequest request = new RefreshStoreItemRequest();
            request.shop_store_id = shop_store_id;
            request.is_refresh_manually = is_refresh_manually;
            request.IsWaitForResponse = true;
            mIsWaitRefreshStoreItemResponse = true;

            NetworkService.Instance.SendServerMessage(request, true, false);
        }        
    }

    /// <summary>
    /// Same pattern as OnTransactionResponse: a reply with no outstanding request is dropped, and a
    /// handler still waiting for earlier pages is restarted with the newest message.
    /// </summary>
    private void OnRefreshStoreItem(CyterixMessageObject mo)
    {
        if (!this.mIsWaitRefreshStoreItemResponse)
        {
            return;
        }

        StopCoroutine("RefreshStoreItemResponse");
        StartCoroutine("RefreshStoreItemResponse",mo);
    }

    /// <summary>
    /// After all pages arrive, it hides the waiting box and dispatches on the server's error code.
    /// On success, the server's row replaces the local one and listeners learn the store and
    /// currency. Some errors prompt the player to buy currency; others close the store and
    /// deactivate its row. Error codes not listed in the switch show nothing here. The block after
    /// the switch handles every positive code.
    /// </summary>
    private IEnumerator RefreshStoreItemResponse(CyterixMessageObject mo)
    {
        //只等所有頁面都傳回再繼續進行
        while (!NetworkService.Instance.AllMessageRecive) yield return false;

        this.mIsWaitRefreshStoreItemResponse = false;
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        RefreshStoreItemResponse response = (RefreshStoreItemResponse)mo;
        if(response != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : OnRefreshStoreItem " +
            "=> error_code = " + ((ErrorType)response.error_code));

            shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)response.shop_store_id;
            ErrorType error_type = (ErrorType)response.error_code;

            switch (error_type)
            {
                case ErrorType.None:
                    player_shop_store.row player_shop_store_row = response.player_shop_store_row;
                    // The server's row becomes the local state, including its item list, load
                    // flag, active value and countdown.
                    this.mPlayerShopStoreTable.RefreshRow(player_shop_store_row);

                    if (OnRefreshStoreItemEnd != null)
                    {
                        OnRefreshStoreItemEnd(shopStoreType, response.is_refresh_manually, (ResourceType)player_shop_store_row.GetShopStore().r_currency_type);
                    }

                    break;
                case ErrorType.GemNotEnoughError:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GemNotEnoughAndGoGemStore),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyGem);
                    break;
                case ErrorType.CoinNotEnoughError:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CoinNotEnough),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyCoin,
                        null, ActiveFuctionType.buycoin);
                    break;
                case ErrorType.ResourceNotEnough:
                case ErrorType.ResourceUpdateFailed:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(response.error_code),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
                case ErrorType.NotFindShopStore:
                case ErrorType.LevelNotEnoughToOpenLimitStore:
                case ErrorType.ShopStoreNotActive:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                        null, shopStoreType);
                    player_shop_store.row container = GetPlayerShopStore(response.shop_store_id);
                    if (container != null)
                    {
                        container.active = 0;
                    }
                    break;
            }

            // This block runs after the switch, so stores closed above still get their flag reset
            // and their refund. For example, a manual 50-coin refresh that fails with
            // CoinNotEnoughError shows the coin prompt and then returns the 50 coins.
            if(response.error_code > CyterixConvert.ZERO)
            {
                player_shop_store.row container = GetPlayerShopStore(response.shop_store_id);
                if (container != null)
                {
                    // Flag 2 is the state in which OnUpdate ticks the row's countdown, provided
                    // the row is still active. When the countdown reaches zero, the flag drops to
                    // 0 and the next open requests items again.
                    container.SetIsLoad(2);
                    this.mPlayerShopStoreTable.RefreshRow(container);
                }

                //退還刷新手費
                if(response.is_refresh_manually)
                {
                    // The refund repeats the price lookup on the static shop_store row, so it
                    // matches the amount OnRefreshShopShopItemManually deducted as long as the
                    // table has not changed in between.
                    shop_store.row shop_store_row = (shop_store.row)mShopStoreTable.Find(response.shop_store_id);
                    PlayerDataService.Instance.AddSelfResource(PlayerDataService.Instance.GetResourceType(shop_store_row.r_currency_type), shop_store_row.r_currency_value, false);
                }                
            }
        }
    }

    /// <summary>
    /// Client-side checks before buying one item, in order: the store is open, its items are loaded
    /// (flag not 0), the item is not already sold out, and the row still lists it. Coin items also
    /// need ref_id equal to the sold-out count plus one and a VIP level that allows buying coin.
    /// Then the price is checked, followed by capacity limits. Only when all pass does BuyItem
    /// deduct the price and send the request.
    /// </summary>
    public void BuyStoreItem(int store_id, int store_item_id)
    {
        player_shop_store.row player_shop_store_row = GetPlayerShopStore(store_id);
        shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)store_id;

        int code = IsCanOpenStore(shopStoreType);

        if (code > 0)
        {
            GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                null, shopStoreType);

            if(player_shop_store_row != null)
            {
                player_shop_store_row.active = 0;
            }            
            return;
        }        
        else if (player_shop_store_row.IsLoad() == 0)
        {
            GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GetOutOfStoreAndRefreshStoreItem),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                 null, shopStoreType);

            if (player_shop_store_row.IsAlwaysOpen())
            {
                player_shop_store_row.active = 0;
            }

            // OnCloseShopStore is fired here directly, and OnCloseStore is also given to the
            // message box above as its callback.
            if(OnCloseShopStore != null)
            {
                OnCloseShopStore((shop_store.ShopStoreType)store_id);
            }
            return;
        }
        else if (player_shop_store_row.GetSaleOutItems().Contains(store_item_id))
        {
            // Item ids already sold out in this round are refused locally, without a request.
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warn, "TransactionService : BuyStoreItem => Already buyed!");
            GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ShopItemSoldOut),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }

        if (!player_shop_store_row.HasThisShopItem(store_item_id))
        {
            //Link:client_server_dirt_data
            GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ShopItemSoldOut),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }

        shop_item.row shopItemRow = GetShopItemRow(store_item_id);

        if(shopItemRow.item_type == ItemType.coin)
        {
            // The sold-out count covers every item bought from this store. For example, with two
            // items already sold out, only a coin item whose ref_id is 3 passes; ref_id 2 or 4 is
            // refused.
            if(shopItemRow.ref_id != player_shop_store_row.GetSaleOutItems().Count + 1)
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60081),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }

            //VIP等級是否足夠
            if(!VipService.Instance.CanBuyCoin())
            {
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60080),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }

        ResourceType type = (ResourceType)shopItemRow.currency_type;

        // The price is checked in the item's own currency, and only gem and coin shortages offer a
        // way to buy more.
        if (!PlayerDataService.Instance.IsHaveEnoughResource(type, shopItemRow.currency_value))
        {
            //背後有處理告警showmessage
            switch (type)
            {
                case ResourceType.gem:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GemNotEnoughAndGoGemStore),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyGem);
                    break;
                case ResourceType.coin:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CoinNotEnough),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyCoin,
                        null, ActiveFuctionType.buycoin);
                    break;
                default:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.ResourceNotEnough),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
            }

            return;
        }

        BuyStoreItemRequest request = new BuyStoreItemRequest();
        request.IsWaitForResponse = true;
        request.shop_store_id = player_shop_store_row.shop_store_id;
        request.shop_item_id = store_item_id;

        // Capacity checks are done after the request object is built; returning here simply
        // discards it. For coin items, the amount granted (count) is tested against the coin
        // maximum.
        if(shopItemRow.item_type == ItemType.coin)
        {
            //檢查零錢數量是否可以接受
            if (ResourceService.Instance.IsResourceReachMax(ResourceType.coin, shopItemRow.count))
            {
                resource.row resourceRow = ResourceService.Instance.GetResource((int)ResourceType.coin);

                GameMessageBox.Instance.Show(
                        string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimitWarningAndNoBuying),
                                        resourceRow.Text)
                        , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }
        else
        {
            bool isReachUpperLimit = false;

            var player_item_row = PlayerItemService.Instance.GetPlayerItemFromClient(shopItemRow.item_type,shopItemRow.ref_id);

            // An item already held must stay within Player_Item_Max_value after the purchase. For
            // example, with a maximum of 99, holding 95 and buying 10 gives 105 and is refused,
            // while buying 4 gives exactly 99 and passes, because the test is a strict >.
            if(player_item_row != null)//已經有該道具
            {
                int max_player_item_count = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Item_Max_value);

                isReachUpperLimit = (player_item_row.count + shopItemRow.count > max_player_item_count);
            }
            else
            {
                // For items not yet held, only pets have a limit: the current pet count plus count
                // must not exceed PlayerMaxPetCount. Other new item types pass unchecked.
                switch(shopItemRow.item_type)
                {
                    case ItemType.pet:

                        int appendCount = shopItemRow.count;

                        isReachUpperLimit = (PlayerPetService.Instance.PetDataList.Count + appendCount >
                        PlayerDataService.Instance.SelfPlayerData.PlayerMaxPetCount);

                        break;
                }
            }

            if(isReachUpperLimit)
            {
                IItem itemInfo = RewardService.Instance.GetRewardInfo(shopItemRow.item_type, shopItemRow.ref_id);
                GameMessageBox.Instance.Show(
                        string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimitWarningAndNoBuying),
                                        itemInfo.Text)
                        , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }

        BuyItem(request);
    }

    /// <summary>
    /// Deducts the item's price locally before sending, so the balance drops at once;
    /// OnBuyStoreItem refunds it when the server returns a positive error code. If no shop_item row
    /// is found, the request is still sent and nothing is deducted. None of BuyStoreItem's checks
    /// run here.
    /// </summary>
    public void BuyItem(BuyStoreItemRequest request)
    {
        var shopItemRow = GetShopItemRow(request.shop_item_id);

        if (shopItemRow != null)
        {
            PlayerDataService.Instance.AddSelfResource(PlayerDataService.Instance.GetResourceType(shopItemRow.currency_type),
                -shopItemRow.currency_value, false);
        }

        if (!InstanceService<INetworkService>.IsNull())
        {
            NetworkService.Instance.SendServerMessage(request, true, false);
        }
    }

    /// <summary>
    /// Unlike the refresh and transaction handlers, this one has no wait flag and no coroutine, so
    /// the reply is processed as soon as it arrives. On success it marks the item sold out, grants
    /// the reward, notifies OnBuyItemEnd and returns. Every other code goes through the switch,
    /// then shows the message for the first code and refunds the price when that code is positive.
    /// </summary>
    private void OnBuyStoreItem(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        BuyStoreItemResponse response = (BuyStoreItemResponse)mo;
        if (response != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : OnBuyStoreItem " +
            "=> error_code = " + response.error_code);

            shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)response.shop_store_id;
            // error_code is a comma-separated list: the first number is the error type, and an
            // optional second number carries extra data. For example, for an error string of the
            // form "<code>,7", errors[1] is 7.
            int[] errors = CyterixConvert.ToIntArray(response.error_code,',');
            ErrorType error_type = (ErrorType)errors[CyterixConvert.ZERO];
            
            switch (error_type)
            {
                case ErrorType.None:
                    player_shop_store.row player_shop_store_row = GetPlayerShopStore(response.shop_store_id);
                    // Recording the sale locally is what makes the later Contains check in
                    // BuyStoreItem refuse this item without a request.
                    player_shop_store_row.AddSaleOutItem(response.shop_item_id);
                    RewardInfo[] items = { response.reward_info };
                    RewardService.Instance.GiveItem(items);

                    if(OnBuyItemEnd != null)
                    {
                        OnBuyItemEnd((shop_store.ShopStoreType)response.shop_store_id, items[0], response.shop_item_id);
                    }

                    return;
                case ErrorType.ReachShopStoreRefreshTime:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.GetOutOfStoreAndRefreshStoreItem),
                   GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                    null, shopStoreType);
                    player_shop_store.row container = GetPlayerShopStore(response.shop_store_id);
                    // Zeroing the countdown makes OnUpdate drop the load flag to 0 on its next
                    // tick, as long as the row is active with a flag of at least 2. After that the
                    // store reloads on the next open.
                    container._reload_countdown = CyterixConvert.Float_ZERO;
                    break;
                case ErrorType.NotFindShopStore:
                case ErrorType.ShopStoreNotActive:
                    GameMessageBox.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.CloseShopStore),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                        null, shopStoreType);
                    player_shop_store.row container1 = GetPlayerShopStore(response.shop_store_id);
                    if(container1 != null)
                    {
                        container1.active = 0;
                    }                                        
                    break;
                case ErrorType.GemNotEnoughError:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.GemNotEnoughAndGoGemStore, false),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyGem);
                    break;
                case ErrorType.CoinNotEnoughError:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.CoinNotEnough, false),
                        GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyCoin,
                        null, ActiveFuctionType.buycoin);
                    break;
                case ErrorType.ResourceNotEnough:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.ResourceNotEnough, false),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
                case ErrorType.ResourceUpdateFailed:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60002),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                    break;
                case ErrorType.ShopItemSoldOut:
                case ErrorType.ItemIsNotExist:
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.ShopItemSoldOut, false),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnCloseStore,
                        null, shopStoreType);
                    break;
                case ErrorType.ReachBuyCoinLimitCount:
                    // The extra value is applied as the player's VIP level only when the server
                    // sent one.
                    if (errors.Length > CyterixConvert.ONE)
                    {
                        PlayerDataService.Instance.SelfPlayerData.PlayerVipLevel = errors[CyterixConvert.ONE];
                    }
                    break;
                case ErrorType.BuyCoinCountNotCorrect:
                    //背後有告警
                    break;
            }

            // Runs for every non-success code, including the cases above that already opened their
            // own box, and for codes the switch does not list.
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(errors[CyterixConvert.ZERO]),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);

            // Reverses BuyItem's deduction. For example, a 30-gem item bought with 100 gems showed
            // 70; a positive error code brings the balance back to 100.
            if (errors[0] > CyterixConvert.ZERO)
            {
                shop_item.row shopItemRow = GetShopItemRow(response.shop_item_id);
                if (shopItemRow != null)
                {
                    PlayerDataService.Instance.AddSelfResource(PlayerDataService.Instance.GetResourceType(shopItemRow.currency_type),
                        shopItemRow.currency_value, false);
                }
            }
        }
    }

    /// <summary>
    /// Validates the row, the sell resource and the count, then removes the items from the local
    /// inventory before sending the sale. It returns true only when the request was sent. Proceeds
    /// are not added here; OnSellPlayerItem adds them from the server's return values. Without a
    /// network service, the items have already been removed locally and false is returned.
    /// </summary>
    public bool SellPlayerItem(player_item.row player_item_row, int sellCount)
    {
        if(player_item_row == null || player_item_row.Item == null)
        {
            //在地端看來不可能發生
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60063),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return false;
        }

        // The item's SellType must resolve to a resource row; an item with no such resource cannot
        // be sold.
        resource.row r_resource_row = ResourceService.Instance.GetResource(player_item_row.Item.SellType);

        if (r_resource_row == null)
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60084),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return false;
        }

        // Selling exactly the held amount is allowed; for example, 3 held and 3 sold passes, while
        // 4 is refused.
        if (player_item_row.GetCount() < sellCount)
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60083),
                       GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return false;
        }

        // Removal happens before the request, so the error paths in OnSellPlayerItem are what
        // restore the count when the server refuses.
        if(!PlayerItemService.Instance.removePlayerItem(player_item_row.id,player_item_row.item_type,player_item_row.item_id,sellCount))
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60084),
                       GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return false;
        }

        if(!InstanceService<INetworkService>.IsNull())
        {
            SellPlayerItemRequest request = new SellPlayerItemRequest();
            request.sell_count = sellCount;
            request.item_ref_id = player_item_row.item_id;
            request.item_type = player_item_row.item_type;

            NetworkService.Instance.SendServerMessage(request, true, false);

            return true;
        }

        return false;

    }

    /// <summary>
    /// On success, it credits the returned currency, or shows a warning if the server returned no
    /// currency type. On error, it corrects the local count that SellPlayerItem already lowered,
    /// using the second value when present. A message for the first code is then shown.
    /// isSellItemSuccess is false only when SomeOfPlayerResourceReachMaxCountAndWillSendLetter is
    /// the sole code, and it is passed to GetMessageStr.
    /// </summary>
    public void OnSellPlayerItem(CyterixMessageObject mo)
    {
        GameMessageBox.Instance.Hide(GameMessage.Waiting);
        SellPlayerItemResponse response = (SellPlayerItemResponse)mo;
        
        if (response != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Info, "TransactionService : OnSellPlayerItem " +
            "=> error_code = " + response.error_code);

            // Same comma-separated format as in OnBuyStoreItem: the error type first, then an
            // optional value such as a corrected item count.
            int[] errors = CyterixConvert.ToIntArray(response.error_code, ',');

            if (errors[0] == 0)
            {
                if (response.return_currency_type != 0)
                {                                       
                    PlayerDataService.Instance.AddSelfResource(
                        ResourceService.Instance.GetResource(response.return_currency_type).my_type,
                        response.return_currency_value, false);
                }
                else
                {
                    //出售了無法換取資源的物品不應該會發生
                    GameMessageBox.Instance.Show(NameConvention.GetMessageStr(60084),
                        GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                }
            }
            else
            {
                // Looked up again by type and ref id, because the row may have been removed or
                // changed by SellPlayerItem; it can be null.
                player_item.row player_item_row = PlayerItemService.Instance.GetPlayerItemFromClient(response.item_type, response.item_ref_id);

                bool isSellItemSuccess = true;

                if (errors.Length > CyterixConvert.ONE)
                {
                    switch ((ErrorType)errors[CyterixConvert.ZERO])
                    {
                        case ErrorType.ItemIsNotExist:
                            
                            if (errors[CyterixConvert.ONE] == CyterixConstantTable.ZERO)
                            {
                                //當該道具是代表 玩家手邊是0個 並且這次玩家想出售的數量>0
                                //在背後資料已經重置完成此數量 所以不用再做出售重置資料的工作
                                if (player_item_row != null)
                                {
                                    // Sets the count to the quantity the player tried to sell, for
                                    // example 4 when the request was for 4.
                                    PlayerItemService.Instance.SetPlayerItemCount(player_item_row, response.sell_count);
                                }                                
                            }
                            else
                            {
                                // A missing player_item_row counts as none held.
                                int row_row = player_item_row != null ? player_item_row.GetCount() : 0;

                                // The loop bound is read once before the loop, so consuming items
                                // inside it does not shorten it. For example, a train item with 3
                                // held makes three UsePlayerItemFromClient calls; an equip item
                                // calls EquipPet three times.
                                for(int i = 0;i<row_row;i++)
                                {
                                    if (player_item_row.item_type == ItemType.fighting)
                                    {
                                        PlayerItemService.Instance.UsePlayerItemFromClient(player_item_row.id);
                                    }
                                    else if (player_item_row.item_type == ItemType.tame)
                                    {
                                        PlayerItemService.Instance.UsePlayerItemFromClient(player_item_row.id);
                                    }
                                    else if (player_item_row.item_type == ItemType.train)
                                    {
                                        PlayerItemService.Instance.UsePlayerItemFromClient(player_item_row.id);
                                    }
                                    else if (player_item_row.item_type == ItemType.equip)
                                    {
                                        PlayerItemService.Instance.EquipPet(player_item_row);
                                    }
                                }                                                                           
                            }

                            break;
                        case ErrorType.NotHaveEnoughCountToSell:
                            if (player_item_row != null)
                            {
                                // The count becomes the server's second value; for example, a
                                // reply of the form "<code>,2" sets it to 2.
                                PlayerItemService.Instance.SetPlayerItemCount(player_item_row, errors[CyterixConvert.ONE]);
                            }
                            break;
                        case ErrorType.SellItemFailed:
                            if (player_item_row != null && errors.Length > CyterixConvert.ONE)
                            {
                                PlayerItemService.Instance.SetPlayerItemCount(player_item_row, errors[CyterixConvert.ONE]);
                            }
                            else if (player_item_row != null)
                            {
                                PlayerItemService.Instance.SetPlayerItemCount(player_item_row, response.sell_count);
                            }
                            break;
                        // Any other code that comes with a second value sets the count back to
                        // sell_count.
                        default:
                            if (player_item_row != null)
                            {
                                PlayerItemService.Instance.SetPlayerItemCount(player_item_row, response.sell_count);
                            }
                            break;
                    }
                }
                else if (errors.Length == CyterixConvert.ONE)
                {
                    switch ((ErrorType)errors[CyterixConvert.ZERO])
                    {                        
                        case ErrorType.SomeOfPlayerResourceReachMaxCountAndWillSendLetter:
                            isSellItemSuccess = false;//6009
                            break;
                    }
                }
                
                //6000開頭視為warning級數的提示 背後會有檢查
                GameMessageBox.Instance.Show(NameConvention.GetMessageStr(errors[CyterixConvert.ZERO], isSellItemSuccess),
               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }

            // Called for successes and failures alike; the bool is true only when the first code
            // is zero.
            if(OnSellItemEnd!=null)
            {
                OnSellItemEnd(errors[CyterixConvert.ZERO] == CyterixConstantTable.ZERO);
            }
        }
    }

    /// <summary>
    /// 增加新激活的Store
    /// </summary>
    /// <param name="info"></param>
    public void AddPlayerStore(TableService.TableInfo info)
    {
        // Stores each row from info in the player store table. Rows for stores with probability >
        // 0 are queued in mOpenLimitStoreList and announced through OnTriggerLimitStore. A store
        // that arrives twice is queued twice.
        if (info != null)
        {
            foreach (var it1 in info.GetTableRows())
            {
                // A null row is skipped, but a row of another type makes the cast throw, so info
                // must hold only player_shop_store rows.
                var container = (player_shop_store.row)it1;
                if (container != null)
                {
                    this.mPlayerShopStoreTable.RefreshRow(container);

                    shop_store.row shopstoreRow = container.GetShopStore();

                    if (shopstoreRow.probability > 0)
                    {
                        //發現進入限購商店
                        if (mOpenLimitStoreList == null)
                        {
                            mOpenLimitStoreList = new CyterixSTL.List<shop_store.ShopStoreType>();
                        }

                        shop_store.ShopStoreType shopStoreType = (shop_store.ShopStoreType)container.shop_store_id;
                        mOpenLimitStoreList.Add(shopStoreType);

                        if (OnTriggerLimitStore != null)
                        {
                            OnTriggerLimitStore(shopStoreType, false, (ResourceType)container.GetShopStore().r_currency_type);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// LoadShopStoreItems and IsCanOpenStore read a null result as "the player has no state for
    /// this store".
    /// </summary>
    public player_shop_store.row GetPlayerShopStore(int shop_store_id)
    {
        return (player_shop_store.row)mPlayerShopStoreTable.Find(shop_store_id);
    }

    /// <summary>
    /// Adds a shop item row from the server's summary only when its id is unknown. An existing row
    /// is left untouched, so later price or count changes in simpleData are not applied to it.
    /// </summary>
    public void RefreshShopItemRow(ShopItemSimpleData simpleData)
    {
        if(this.mShopItemTable.Find(simpleData.id) == null)
        {
            shop_item.row shopItemRow = new shop_item.row();
            shopItemRow.id = simpleData.id;
            shopItemRow.item_type = simpleData.item_type;
            shopItemRow.ref_id = simpleData.ref_id;
            shopItemRow.count = simpleData.count;
            shopItemRow.currency_type = simpleData.currency_type;
            shopItemRow.currency_value = simpleData.currency_value;
            this.mShopItemTable.RefreshRow(shopItemRow);
        }
    }

    public shop_item.row GetShopItemRow(int shop_item_id)
    {
        return (shop_item.row)mShopItemTable.Find(shop_item_id);
    }

    public shop_store.row GetShopStoreRow(shop_store.ShopStoreType shopStoreType)
    {
        return (shop_store.row)this.mShopStoreTable.Find((int)shopStoreType);
    }

    public shop_store.row GetShopStoreRow(int shop_store_id)
    {
        return (shop_store.row)this.mShopStoreTable.Find(shop_store_id);
    }

    /// <summary>
    /// 只會返回有資訊的表格
    /// </summary>
    /// <param name="shop_store_id"></param>
    /// <returns></returns>
    public CyterixSTL.List<shop_item.row> GetShopItemsListByShopStoreId(int shop_store_id)
    {
        // Two-level lookup: the store's content rows name shop item groups, and each group's items
        // are appended in order. For example, content rows pointing to groups with 3 and 2 items
        // yield 5 rows. Null is returned when the store has no content category.
        var shopStoreGroup = this.mShopStoreContentTable.GetCategory(shop_store_id);
        if(shopStoreGroup!= null)
        {
            CyterixSTL.List<shop_item.row> rets = new CyterixSTL.List<shop_item.row>();
            foreach (var it1 in shopStoreGroup)
            {
                var shopStoreRow = (shop_store_content.row)it1;
                var shopItemGroup = this.mShopItemTable.GetCategory(shopStoreRow.shop_item_group_id);
                foreach(var it2 in shopItemGroup)
                {
                    var iteminfo = (shop_item.row)it2;
                    rets.Add(iteminfo);
                }
            }

            return rets;
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Each frame, lowers _reload_countdown by SingletonService's RealDeltaTime for rows that are
    /// active and have a load flag of 2 or more. Once the countdown reaches zero, the flag becomes
    /// 0, which makes BuyStoreItem refuse purchases and LoadShopStoreItems request fresh items. For
    /// example, a countdown of 1.5 with frames of 0.02 reaches zero after 75 frames. Rows with flag
    /// 0 or 1 are left alone.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (this.mPlayerShopStoreTable != null && this.mPlayerShopStoreTable.Count > 0)
        {
            var it123 = this.mPlayerShopStoreTable.GetCollection().GetEnumerator();

            while (it123.MoveNext())
            {
                player_shop_store.row tableRow = (player_shop_store.row)it123.Current;

                if (tableRow.IsLoad() < 2 || tableRow.active == 0)
                {
                    continue;
                }

                tableRow._reload_countdown -= SingletonService.Instance.RealDeltaTime;

                if (tableRow._reload_countdown <= CyterixConvert.Float_ZERO)
                {
                    // The flag is set to 0 on every frame while the countdown stays at or below
                    // zero, but the row then fails the IsLoad() < 2 test, so only the first such
                    // frame reaches this line.
                    tableRow.SetIsLoad(0);
                }
            }
        }
    }

    #region view event
    /// <summary>
    /// Message-box callback for the not-enough-gem prompts; userData is ignored. It notifies
    /// OnMessageBoxSelectOK, then opens the deposit page on the main menu when that menu exists.
    /// Otherwise it fires GUI events named after the deposit and buy-coin page types plus "_Event",
    /// with values 1 and 2.
    /// </summary>
    public void OnBuyGem(object userData)
    {
        if(OnMessageBoxSelectOK!= null)
        {
            OnMessageBoxSelectOK();
        }

        if (MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, true);
        }
        else
        {
            GuiService.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.DepositUIVisible.ToString() + "_Event", 1);
            GuiService.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.BuyCoinVisible.ToString() + "_Event", 2);
        }
    }

    /// <summary>
    /// Callback for the not-enough-coin prompts. It opens the buy-coin page only when the player
    /// can use that function; otherwise it shows the function-not-open message with the level the
    /// function requires. The GUI event order is the reverse of OnBuyGem: the buy-coin page gets 1
    /// and the deposit page gets 2.
    /// </summary>
    public void OnBuyCoin(object userData) {
        // The callers here pass a boxed ActiveFuctionType.buycoin; unboxing a boxed enum as int is
        // allowed when the enum's underlying type is int.
        ActiveFuctionType csTypeEvent = (ActiveFuctionType)(int)userData;
        if (userData != null && PlayerDataService.Instance.CanOpenFunction(csTypeEvent))
        {
            if (OnMessageBoxSelectOK != null)
            {
                OnMessageBoxSelectOK();
            }

            if (MenuMainUIComp.Instance != null)
            {
                MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.BuyCoinVisible, true);
            }
            else
            {
                GuiService.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.BuyCoinVisible.ToString() + "_Event", 1);
                GuiService.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.DepositUIVisible.ToString() + "_Event", 2);
            }
        }
        else
        {
            GameMessageBox.Instance.Show(NameConvention.GetMessageStr(TextConfig.FunctionIsNotOpen, false, PlayerDataService.Instance.GetOpenFunctionLevel(csTypeEvent))
                , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }

    }
    #endregion

    /// <summary>
    /// Callback for the store-closed boxes. userData is the boxed ShopStoreType given to Show; it
    /// is unboxed the same way as in OnBuyCoin and forwarded to OnCloseShopStore.
    /// </summary>
    private void OnCloseStore(object userData)
    {
        shop_store.ShopStoreType shopType = (shop_store.ShopStoreType)((int)userData);

        if (OnCloseShopStore != null)
        {
            OnCloseShopStore(shopType);
        }
    }

    /// <summary>
    /// Shows one message for each queued limited store, oldest first, and passes itself as the box
    /// callback so each OK shows the next. When the queue is empty or was never created, it moves
    /// on to the first-login ads. For example, with a queue of LimitB then LimitA, the first call
    /// shows the B text, OK shows the A text, and the next OK calls the ads.
    /// </summary>
    public void ShowLimitStoreInfo(object userData)
    {
        if(mOpenLimitStoreList != null && mOpenLimitStoreList.Count > CyterixConvert.ZERO)
        {
            string showStr = string.Empty;

            // Only LimitA and LimitB have texts. Any other queued type shows an empty message but
            // still uses up its queue entry.
            switch (mOpenLimitStoreList[CyterixConvert.ZERO])
            {
                case shop_store.ShopStoreType.LimitA:
                    showStr = Singleton<TextService>.Instance.GetText(TextConfig.OpenLimitShopStoreA);
                    break;
                case shop_store.ShopStoreType.LimitB:
                    showStr = Singleton<TextService>.Instance.GetText(TextConfig.OpenLimitShopStoreB);
                    break;
            }

            GameMessageBox.Instance.Show(showStr, GameMessageBox.Type.ok, GameMessageBox.SkinType.none, ShowLimitStoreInfo);

            // The entry is removed after Show, and the chained callback runs only when the player
            // presses OK, so by then the list is already shorter and the next call moves on to the
            // next store.
            mOpenLimitStoreList.RemoveAt(0);
        }
        else
        {
            ActiveAdService.Instance.ShowActiveAdsTodayFirstTimeLogin();
        }
    }
}
