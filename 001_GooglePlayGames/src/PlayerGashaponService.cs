/*
 * Runs the client side of a gacha store: it fetches the store and prize tables from the server,
 * checks and deducts the player's resources before a draw, and processes the draw result. A load
 * request fills both tables in OnLoadGashaponStores, and mIsLoad together with mReLoadCountdown
 * decides when the next LoadGashaponStores call may fetch again. A draw passes through
 * BuyGashapon, then an optional confirmation box, then GoBuyGashapon, which deducts the cost
 * locally and sends the request. The BuyGashaponResponse coroutine then grants the rewards or
 * refunds the cost. OnUpdate ticks the free-draw countdowns that CanDoFreeGashapon and BuyGashapon
 * read, and raises the UI delegates when one expires.
 */
using System;
using System.Collections;
using Cyterix;

internal class PlayerGashaponService : InstanceService<PlayerGashaponService>
{
    /// <summary>
    /// Prize rows by id. The table is rebuilt on each store load and looked up with the store rows'
    /// gashapon0 to gashapon3 ids.
    /// </summary>
    private TableService.Table mGashaponTable;
    /// <summary>
    /// Store rows by store id. Each row is linked to up to four prize rows when loaded.
    /// </summary>
    private TableService.Table mGashaponStoreTable;
    /// <summary>
    /// Load state. 0 means there is no valid data: never loaded, reload time passed, or a teaching
    /// draw finished. 1 means a request is in flight. 2 means a reply was handled and the reload
    /// countdown is running. LoadGashaponStores only sends when it is 0.
    /// </summary>
    private int mIsLoad;
    /// <summary>
    /// Counts down to the next refill of the type-12 free resource. While it is above zero,
    /// CanDoFreeGashapon also checks the restore countdown and the remaining count for type 12.
    /// </summary>
    private float mNextResetNormalFreeCountdown;
    /// <summary>
    /// While above zero, it blocks a type-12 free draw in both BuyGashapon and CanDoFreeGashapon.
    /// Reaching zero only notifies the UI.
    /// </summary>
    private float mNormalFreeRestoreTimeCountdown;
    /// <summary>
    /// While above zero, it blocks a type-13 free draw in CanDoFreeGashapon. Reaching zero refills
    /// the advance free resource to its max_count.
    /// </summary>
    private float mAdvanceFreeRestoreTimeCountdown;
    /// <summary>
    /// Time left before the loaded data expires. It is only decremented while mIsLoad is 2.
    /// </summary>
    private float mReLoadCountdown;
    public PlayerGashaponService.OnAfterBuyGashaponCheckFptr OnAfterBuyGashaponCheck;
    public PlayerGashaponService.OnBuyGashaponNotFreeFptr OnBuyGashaponNotFree;
    public PlayerGashaponService.OnCloseGashaponUIFptr OnCloseGashaponUI;
    public PlayerGashaponService.OnRefreshFreeGashaponCountFunptr OnRefreshFreeGashaponCount;
    public PlayerGashaponService.OnUpdateGashaponAreaListFptr OnUpdateGashaponAreaList;
    public PlayerGashaponService.OnUpdateUIFreeRTFptr OnUpdateUIFreeRT;
    /// <summary>
    /// Set when a buy request is sent, and cleared inside the response coroutine once all messages
    /// are received. OnBuyGashaponResponse drops any buy reply that arrives while it is false.
    /// </summary>
    private bool mIsWaitBuyGashaponResponse;

    /// <summary>
    /// Write-only, so other code can seed the refill countdown that OnUpdate ticks.
    /// </summary>
    public float NextResetNormalFreeCountdown
    {
        set
        {
            this.mNextResetNormalFreeCountdown = value;
        }
    }

    public float NormalFreeRestoreTimeCountdown
    {
        get
        {
            return this.mNormalFreeRestoreTimeCountdown;
        }
        set
        {
            this.mNormalFreeRestoreTimeCountdown = value;
        }
    }

    public float AdvanceFreeRestoreTimeCountdown
    {
        get
        {
            return this.mAdvanceFreeRestoreTimeCountdown;
        }
        set
        {
            this.mAdvanceFreeRestoreTimeCountdown = value;
        }
    }

    /// <summary>
    /// Takes the shared table objects once and never reassigns them. OnLoadGashaponStores empties
    /// and refills these same instances, so a caller holding the table from GetGashaponStoreTable
    /// sees the new rows after a reload.
    /// </summary>
    protected override void OnConstructor()
    {
        this.mGashaponTable = InstanceService<TableService>.Instance.GetTable(typeof(gashapon));
        this.mGashaponStoreTable = InstanceService<TableService>.Instance.GetTable(typeof(gashapon_store));
    }

    protected override void OnInit()
    {
        // Without a SmartFox service no handlers are registered, so store and buy replies never
        // reach this class.
        if (InstanceService<SmartFoxService>.IsNull())
            return;
        InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_GASHAPON_STORE), new SmartFoxService.OnReceiveFunPtr(this.OnLoadGashaponStores));
        InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_GASHAPON), new SmartFoxService.OnReceiveFunPtr(this.OnBuyGashaponResponse));
    }

    protected override void OnCompDestroy()
    {
        // Removes the same two handlers that OnInit registered, behind the same guard.
        if (InstanceService<SmartFoxService>.IsNull())
            return;
        InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_GASHAPON_STORE), new SmartFoxService.OnReceiveFunPtr(this.OnLoadGashaponStores));
        InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_GASHAPON), new SmartFoxService.OnReceiveFunPtr(this.OnBuyGashaponResponse));
    }

    public TableService.Table GetGashaponStoreTable()
    {
        return this.mGashaponStoreTable;
    }

    public gashapon_store.row GetGashaponStoreRow(int gashapon_store_id)
    {
        return (gashapon_store.row)this.mGashaponStoreTable.Find(gashapon_store_id);
    }

    /// <summary>
    /// Returns null when the store id is not in the table. Otherwise it defers to the store row for
    /// the prize at idx.
    /// </summary>
    public gashapon.row GetGashaponRow(int gashapon_store_id, int idx)
    {
        gashapon_store.row gashaponStoreRow = this.GetGashaponStoreRow(gashapon_store_id);
        if (gashaponStoreRow != null)
            return gashaponStoreRow.GetGashapon(idx);
        return null;
    }

    /// <summary>
    /// Returns false without sending while a request is pending or the loaded data has not expired.
    /// It returns true once it has called ReloadGashaponStores, even if that call sent nothing
    /// because no network service exists.
    /// </summary>
    public bool LoadGashaponStores()
    {
        if (this.mIsLoad > 0)
            return false;
        this.ReloadGashaponStores();
        return true;
    }

    private void ReloadGashaponStores()
    {
        if (InstanceService<INetworkService>.IsNull())
            return;
      // Marks the load as pending before sending, so repeated LoadGashaponStores calls do not send
      // duplicates.
      this.mIsLoad = 1;
      LoadGashaponStoreRequest gashaponStoreRequest = new LoadGashaponStoreRequest();
      gashaponStoreRequest.IsWaitForResponse = true;
        NetworkService.Instance.SendServerMessage(gashaponStoreRequest, true, false);
    }

    private void OnLoadGashaponStores(CyterixMessageObject mo)
    {
        // The waiting box is hidden first, so it closes on success, error and null replies alike.
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        // A null message stays null through this cast and skips straight to marking the load
        // handled.
        LoadGashaponStoreResponse storeResponse = (LoadGashaponStoreResponse)mo;
        if (storeResponse != null)
        {
            if (storeResponse.error_code == 0)
            {
                // Both tables are emptied before refilling, so rows the server no longer sends
                // disappear.
                this.mGashaponStoreTable.RemoveAll();
                this.mGashaponTable.RemoveAll();
                // Prize rows are added before store rows because the store loop below links each
                // store row to its prizes with Find on this table. A null prize row is logged and
                // skipped.
                for (int index = 0; index < storeResponse.gashapon_rows.Length; ++index)
                {
                    if (storeResponse.gashapon_rows[index] == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.client_feedback, CyterixDebug.Level.error, "PlayerGashponService : OnLoadGashaponStores => Service Return A Null GashponRow !!!!", null);
                    }
                    else
                    {
                        this.mGashaponTable.Add(storeResponse.gashapon_rows[index], -1);
                    }
                }
                for (int index = 0; index < storeResponse.gashapon_store_rows.Length; ++index)
                {
                    // Each store row keeps the resolved prize rows for its four prize ids, which
                    // GetGashaponRow later reaches through GetGashapon.
                    storeResponse.gashapon_store_rows[index].gashapon_row0 = (gashapon.row)this.mGashaponTable.Find(storeResponse.gashapon_store_rows[index].gashapon0);
                    storeResponse.gashapon_store_rows[index].gashapon_row1 = (gashapon.row)this.mGashaponTable.Find(storeResponse.gashapon_store_rows[index].gashapon1);
                    storeResponse.gashapon_store_rows[index].gashapon_row2 = (gashapon.row)this.mGashaponTable.Find(storeResponse.gashapon_store_rows[index].gashapon2);
                    storeResponse.gashapon_store_rows[index].gashapon_row3 = (gashapon.row)this.mGashaponTable.Find(storeResponse.gashapon_store_rows[index].gashapon3);
                    this.mGashaponStoreTable.Add(storeResponse.gashapon_store_rows[index], -1);
                }
                // Server-supplied lifetime of this data. When it runs out, OnUpdate sets mIsLoad
                // back to 0.
                this.mReLoadCountdown = storeResponse.reload_countdown;
                // The free-draw counts and countdowns are replaced from the server, overriding
                // whatever OnUpdate had ticked locally.
                InstanceService<PlayerDataService>.Instance.SetSelfResource(ResourceType.normal_free_gashapon, storeResponse.normal_free_resource_value);
                InstanceService<PlayerDataService>.Instance.SetSelfResource(ResourceType.advance_free_gashapon, storeResponse.advance_free_resource_value);
                this.mNextResetNormalFreeCountdown = storeResponse.next_normal_free_reset_time;
                this.mNormalFreeRestoreTimeCountdown = storeResponse.next_normal_free_restore_time;
                this.mAdvanceFreeRestoreTimeCountdown = storeResponse.next_advance_free_restore_time;
                if (this.OnUpdateGashaponAreaList != null)
                    this.OnUpdateGashaponAreaList();
            }
            else
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(storeResponse.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
        // Set even on an error reply. In that case mReLoadCountdown keeps its old value, which
        // starts at 0 and is at or below zero after an expiry. The next OnUpdate then drops
        // mIsLoad back to 0, so a later LoadGashaponStores can retry.
        this.mIsLoad = 2;
    }

    /// <summary>
    /// Validates a draw before it is sent. The store must be loaded, the prize row must exist, the
    /// cost type must be one of six accepted resources, and the player must hold enough of it.
    /// isFree picks priority_type and priority_value as the cost; otherwise currency_type and
    /// currency_value are used. Paid draws get a confirmation box, while free-resource draws go
    /// straight to GoBuyGashapon.
    /// </summary>
    public void BuyGashapon(int gashapon_store_id, int gashapon_idx, bool isFree)
    {
        // Data that expired or was never loaded cannot be bought from. The box's button closes the
        // gacha UI through OnReloadGashaponStore.
        if (this.mIsLoad == 0)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.GetOutOfStoreAndRefreshStoreItem), GameMessageBox.Type.ok, GameMessageBox.SkinType.none, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnReloadGashaponStore), null, null);
        }
        else
        {
            gashapon.row gashaponRow = this.GetGashaponRow(gashapon_store_id, gashapon_idx);
            ResourceType resourceType;
            int num;
            // The request is built before validation and only reaches GoBuyGashapon if every check
            // passes.
            BuyGashaponRequest obj = new BuyGashaponRequest();
            obj.IsWaitForResponse = true;
            // A missing prize row ends the call silently, with no message.
            if (gashaponRow != null)
            {
                obj.gashapon_idx = gashapon_idx;
                obj.gashapon_store_id = gashapon_store_id;
                if (isFree)
                {
                    // The client refuses a type-12 free draw while its restore countdown is still
                    // running, showing the same message id the server can return.
                    if (gashaponRow.priority_type == 12 && this.mNormalFreeRestoreTimeCountdown > 0.0)
                    {
                        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(60096, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
                        return;
                    }
                    resourceType = (ResourceType)gashaponRow.priority_type;
                    num = gashaponRow.priority_value;
                    // free_gashapon_type is set only on free draws. GoBuyGashapon and the reply
                    // handler treat a value above zero as the signal to use the free cost and the
                    // free refund.
                    obj.free_gashapon_type = gashaponRow.priority_type;
                }
                else
                {
                    resourceType = (ResourceType)gashaponRow.currency_type;
                    num = gashaponRow.currency_value;
                }
                // Any cost type other than gem, coin, friend points, tickets and the two free
                // types is logged, and the draw is dropped.
                if (resourceType != ResourceType.gem && resourceType != ResourceType.coin && (resourceType != ResourceType.friend_point && resourceType != ResourceType.gashapon_ticket) && (resourceType != ResourceType.normal_free_gashapon && resourceType != ResourceType.advance_free_gashapon))
                {
                    CyterixDebug.Log(CyterixDebug.Type.client_feedback, CyterixDebug.Level.error, "PlayerGashponService : BuyGashapon => Resource Not Correct! , Resource type = " + resourceType + ", gashapon_id = " + gashaponRow.id, null);
                    return;
                }
                if (!InstanceService<PlayerDataService>.Instance.IsHaveEnoughResource(resourceType, num))
                {
                    // A gem or coin shortfall shows an ok/cancel box whose button opens the
                    // deposit page or the buy-coin page. The other four types only show an ok
                    // message.
                    switch (resourceType)
                    {
                        case ResourceType.gem:
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.GemNotEnoughAndGoGemStore), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnBuyGem), null, null);
                            break;
                        case ResourceType.coin:
                            // ActiveFuctionType.buycoin is passed as user data so OnBuyCoin can
                            // check whether the buy-coin function is unlocked.
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.CoinNotEnough), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnBuyCoin), null, ActiveFuctionType.buycoin);
                            break;
                        case ResourceType.gashapon_ticket:
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ResourceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
                            break;
                        case ResourceType.friend_point:
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ResourceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
                            break;
                        case ResourceType.normal_free_gashapon:
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.FreeGashaponRunOutFormClient), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
                            break;
                        case ResourceType.advance_free_gashapon:
                            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.FreeGashaponRunOutFormClient), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
                            break;
                    }
                    return;
                }
            }
            else
                return;
            // Raised only after all checks pass, before any confirmation is shown.
            if (GameUIEvent.OnBuyGashaponClick != null)
                GameUIEvent.OnBuyGashaponClick(gashapon_store_id);
            string message = string.Empty;
            // The confirmation text is filled with the row's currency_value, the resource's
            // display name and _total_count, in that order.
            if (resourceType == ResourceType.gem)
                message = NameConvention.GetMessageStr(TextConfig.ConsumeResourceToBuyGashapon, false, new object[3]
        {
          gashaponRow.currency_value,
          NameConvention.GetMessageStr(TextConfig.Gem),
          gashaponRow._total_count
        });
            else if (resourceType == ResourceType.coin)
                message = NameConvention.GetMessageStr(TextConfig.ConsumeResourceToBuyGashapon, false, new object[3]
        {
          gashaponRow.currency_value,
          NameConvention.GetMessageStr(TextConfig.InGameCoin),
          gashaponRow._total_count
        });
            else if (resourceType == ResourceType.gashapon_ticket)
                message = NameConvention.GetMessageStr(TextConfig.ConsumeResourceToBuyGashapon, false, new object[3]
        {
          gashaponRow.currency_value,
          NameConvention.GetMessageStr(TextConfig.GashaponTicket),
          gashaponRow._total_count
        });
            else if (resourceType == ResourceType.friend_point)
                message = NameConvention.GetMessageStr(TextConfig.ConsumeResourceToBuyGashapon, false, new object[3]
        {
          gashaponRow.currency_value,
          NameConvention.GetMessageStr(TextConfig.FriendPoint),
          gashaponRow._total_count
        });
            else
            {
                // The two free resource types skip confirmation and are sent at once.
                this.GoBuyGashapon(obj);
                return;
            }

            // Sorting order is lowered for the box. Both the OK path through GoBuyGashapon and the
            // cancel lambda set it back to true, and obj comes back to GoBuyGashapon as the user
            // data.
            InstanceService<GameMessageBox>.Instance.ChangeSortingOrder(false);
            InstanceService<GameMessageBox>.Instance.Show(message, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.GoBuyGashapon), a => InstanceService<GameMessageBox>.Instance.ChangeSortingOrder(true), obj);
        }
    }

    /// <summary>
    /// Commits a validated draw: it deducts the cost from the local resource total before the
    /// server answers, sends the request, and raises OnBuyGashaponConfirm. It is called directly
    /// for free draws and as the OK handler of the confirmation box, which is why it resets the
    /// sorting order first.
    /// </summary>
    public void GoBuyGashapon(object userData)
    {
        InstanceService<GameMessageBox>.Instance.ChangeSortingOrder(true);
        BuyGashaponRequest buyGashaponRequest = (BuyGashaponRequest)userData;
        if (buyGashaponRequest != null)
        {
            gashapon.row gashaponRow = this.GetGashaponRow(buyGashaponRequest.gashapon_store_id, buyGashaponRequest.gashapon_idx);
            // The deduction is the negative of the cost chosen in BuyGashapon, and
            // BuyGashaponResponse adds the same amount back on an error. For example, a row
            // costing 300 coins lowers coins by 300 here and raises them by 300 again on a failed
            // reply.
            if (buyGashaponRequest.free_gashapon_type > 0)
                InstanceService<PlayerDataService>.Instance.AddSelfResource(InstanceService<PlayerDataService>.Instance.GetResourceType(gashaponRow.priority_type), -gashaponRow.priority_value, false);
            else
                InstanceService<PlayerDataService>.Instance.AddSelfResource(InstanceService<PlayerDataService>.Instance.GetResourceType(gashaponRow.currency_type), -gashaponRow.currency_value, false);
            // The waiting flag is set only when a request is actually sent, so without a network
            // service any later buy reply is ignored. The local deduction above has still been
            // made.
            if (!InstanceService<INetworkService>.IsNull())
            {
                this.mIsWaitBuyGashaponResponse = true;
                // The third argument is true only while a TeachService exists and reports
                // teaching.
                NetworkService.Instance.SendServerMessage(buyGashaponRequest, true, !InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching());
            }
            if (GameUIEvent.OnBuyGashaponConfirm == null)
                return;
            GameUIEvent.OnBuyGashaponConfirm(buyGashaponRequest.gashapon_store_id);
        }
    }

    /// <summary>
    /// Message handler for buy replies. Replies that arrive when no buy is pending are dropped.
    /// Otherwise any running processing coroutine is stopped and a new one is started with this
    /// message.
    /// </summary>
    public void OnBuyGashaponResponse(CyterixMessageObject mo)
    {
        if (!this.mIsWaitBuyGashaponResponse)
            return;
        // Both the stop and the start name the coroutine method as a string, so renaming
        // BuyGashaponResponse breaks both calls.
        this.StopCoroutine("BuyGashaponResponse");
        this.StartCoroutine("BuyGashaponResponse", mo);
    }

    /// <summary>
    /// Processes one buy reply once the network layer allows it. On success it grants the rewards
    /// and updates the free-draw timers; otherwise it shows an error box. When error_code is above
    /// zero it also refunds the local deduction.
    /// </summary>
    private IEnumerator BuyGashaponResponse(CyterixMessageObject mo)
    {
        // Yields a frame at a time until all pending messages are received. It then clears the
        // waiting flag and allows main message processing before waiting again for
        // CanStartProcessMsg.
        while (!NetworkService.Instance.AllMessageRecive)
            yield return false;
        this.mIsWaitBuyGashaponResponse = false;
        NetworkService.Instance.CanMainMsgProcess = true;
        while (!NetworkService.Instance.CanStartProcessMsg)
            yield return false;
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        BuyGashaponResponse response = (BuyGashaponResponse)mo;
        if (response != null)
        {
            CyterixDebug.Log(CyterixDebug.Type.client_feedback, CyterixDebug.Level.info, "PlayerGashponService : BuyGashaponResponse => error_code = " + response.error_code + " freetype = " + response.free_gashapon_type, null);
            if (response.error_code == 0)
            {
                // Results are handed to the gacha UI and granted before any asset loading, so the
                // items exist even if the wait below takes a while.
                GashaponMainUIComp.Instance.ResultList = response.reward_infos;
                InstanceService<RewardService>.Instance.GiveItem(response.reward_infos);
                // For the teaching store, the first reward's first table row is read as a pet row,
                // and that pet is placed in slot 2 of team 1. mIsLoad is reset to 0 so the next
                // LoadGashaponStores fetches fresh store data.
                if (response.gashapon_store_id == TeachService.TeachGashaponSubstanceId)
                {
                    player_pet.row row = (player_pet.row)response.reward_infos[0].table_info.GetTableRows()[0];
                    InstanceService<PlayerPetService>.Instance.GetPlayerTeam(1)[2] = InstanceService<PlayerPetService>.Instance.GetPetData(row.id);
                    this.mIsLoad = 0;
                }
                else
                {
                    gashapon.row row = this.GetGashaponRow(response.gashapon_store_id, response.gashapon_idx);
                    // The free branch runs only when the reply's free type matches the row's
                    // priority_type. Any other reply, including a free one that does not match, is
                    // reported through OnBuyGashaponNotFree with the row's currency type.
                    if (response.free_gashapon_type > 0 && response.free_gashapon_type == row.priority_type)
                    {
                        if (row.priority_type == 12)
                        {
                            // CanDoFreeGashapon reads the count already lowered by GoBuyGashapon.
                            // Say a reset countdown is running and the count was 3 before the
                            // draw: 2 remains, 2 - 1 is not below zero, and the restore countdown
                            // starts at restore_time * 60. Had the count dropped to 0, the
                            // countdown would not start. The UI is notified either way.
                            if (this.CanDoFreeGashapon(response.free_gashapon_type))
                                this.mNormalFreeRestoreTimeCountdown = InstanceService<ResourceService>.Instance.GetResource(response.free_gashapon_type).restore_time * 60;
                            if (this.OnUpdateUIFreeRT != null)
                                this.OnUpdateUIFreeRT(ResourceType.normal_free_gashapon);
                        }
                        else if (row.priority_type == 13 && this.CanDoFreeGashapon(response.free_gashapon_type))
                        {
                            // Type 13 starts its restore countdown and notifies the UI only when
                            // CanDoFreeGashapon allows it.
                            this.mAdvanceFreeRestoreTimeCountdown = InstanceService<ResourceService>.Instance.GetResource(row.priority_type).restore_time * 60;
                            if (this.OnUpdateUIFreeRT != null)
                                this.OnUpdateUIFreeRT(ResourceType.advance_free_gashapon);
                        }
                    }
                    else if (this.OnBuyGashaponNotFree != null)
                        this.OnBuyGashaponNotFree(row.id, (ResourceType)row.currency_type);
                }
                // Waits for the reward assets before raising OnAfterBuyGashaponCheck and
                // triggering the missions the server returned.
                yield return this.StartCoroutine(this.LoadRewardAsset(response.reward_infos));
                if (this.OnAfterBuyGashaponCheck != null)
                    this.OnAfterBuyGashaponCheck();
                InstanceService<StageService>.Instance.TriggerNewMissions(response.missionsTriggered, null);
            }
            else if (response.error_code == 60057)
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnReloadGashaponStore), null, null);
            else if (response.error_code == 60052 || response.error_code == 60053 || response.error_code == 60054 || (response.error_code == 60055 || response.error_code == 60056))
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnReloadGashaponStore), null, null);
            else if (response.error_code == 60096 || response.error_code == 60095)
            {
                // For these two codes the text shown is message 70004, with the error code as its
                // format argument. As in the branches above, the button closes the gacha UI.
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(70004, false, new object[1] { response.error_code }), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(this.OnReloadGashaponStore), null, null);
            }
            else
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code, true), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
            // Refund path. It mirrors the deduction in GoBuyGashapon and picks the free or paid
            // branch with the free_gashapon_type carried by the response.
            if (response.error_code > 0)
            {
                gashapon.row row = this.GetGashaponRow(response.gashapon_store_id, response.gashapon_idx);
                if (response.free_gashapon_type > 0)
                    InstanceService<PlayerDataService>.Instance.AddSelfResource(InstanceService<PlayerDataService>.Instance.GetResourceType(row.priority_type), row.priority_value, false);
                else
                    InstanceService<PlayerDataService>.Instance.AddSelfResource(InstanceService<PlayerDataService>.Instance.GetResourceType(row.currency_type), row.currency_value, false);
            }
        }
    }

    /// <summary>
    /// Preloads what the reward display needs, one download at a time, behind a waiting box. For
    /// each pet reward, the card asset is requested and the loop yields until its callback clears
    /// wait. A callback that fires during the request clears wait before the loop, so no frame is
    /// spent. Non-pet rewards are skipped, and a null array does nothing.
    /// </summary>
    private IEnumerator LoadRewardAsset(RewardInfo[] reward_infos)
    {
        if (reward_infos != null)
        {
            InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none);
            bool wait = false;
            int length = reward_infos.Length;
            int i = 0;
            while (i < length)
            {
                RewardInfo rewardInfo = reward_infos[i];
                if (rewardInfo.type == ItemType.pet)
                {
                    wait = true;
                    pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(rewardInfo.ref_id);
                    string fileName = NameConvention.GetPetFileName(petRow.model_id);
                    Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl("", ResourceGroupService.ResourceGroup.CardAsset, fileName, new ResourceGroupService.OnLoadResourceFromUrlFunPtr((asset, group, name) => wait = false), null);
                }
                while (wait)
                    yield return false;
                ++i;
            }
            // Only a single-reward draw also loads a reward effect, and only when
            // GetPetRewardFxName returns a non-empty name.
            if (length == 1)
            {
                RewardInfo rewardInfo = reward_infos[0];
                string fileName = NameConvention.GetPetRewardFxName(rewardInfo);
                if (!string.IsNullOrEmpty(fileName))
                {
                    wait = true;
                    Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.none, ResourceGroupService.ResourceGroup.Fx_Card_Reward, fileName, new ResourceGroupService.OnLoadResourceFromUrlFunPtr((asset, group, name) => wait = false), null);
                }
                while (wait)
                    yield return false;
            }
            // The waiting box shown at the start is hidden only after every load callback has
            // fired.
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        }
    }

    /// <summary>
    /// Serves as the button handler of the store-refresh and server-error boxes. It only raises
    /// OnCloseGashaponUI and ignores userData.
    /// </summary>
    private void OnReloadGashaponStore(object userData)
    {
        this.OnCloseGashaponUI();
    }

    /// <summary>
    /// Opens the deposit page when the player accepts the gem shortfall box.
    /// </summary>
    private void OnBuyGem(object userData)
    {
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, true, false);
    }

    /// <summary>
    /// Receives the ActiveFuctionType passed in BuyGashapon. If that function is open it opens the
    /// buy-coin page; otherwise it shows the level at which the function opens.
    /// </summary>
    private void OnBuyCoin(object userData)
    {
        ActiveFuctionType key = (ActiveFuctionType)(int)userData;
        if (userData != null && InstanceService<PlayerDataService>.Instance.CanOpenFunction(key))
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.BuyCoinVisible, true, false);
        else
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.FunctionIsNotOpen, false, new object[1] { InstanceService<PlayerDataService>.Instance.GetOpenFunctionLevel(key)}), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null, null);
    }

    /// <summary>
    /// Returns whether a free draw of the given type is allowed now. Zero or negative types return
    /// false, as do types 12 and 13 when their enable flag is off. While a reset countdown runs,
    /// type 12 is also refused if its restore countdown is running or its count is below 1. Type 13
    /// is refused while its restore countdown runs, and any other positive type returns true.
    /// </summary>
    public bool CanDoFreeGashapon(int freeGashaponType)
    {
        if (freeGashaponType <= 0)
            return false;
        if (freeGashaponType == 12 && !InstanceService<PlayerDataService>.Instance.IsFreeNormalGashaponEnable || freeGashaponType == 13 && !InstanceService<PlayerDataService>.Instance.IsFreeAdvanceGashaponEnable)
            return false;
        if (freeGashaponType == 12 && this.mNextResetNormalFreeCountdown > 0.0)
        {
            if (this.mNormalFreeRestoreTimeCountdown > 0.0)
                return false;
            // The count is cast to int before subtracting. A count of 0 gives -1 and refuses the
            // draw, while a count of 1 gives 0 and allows it.
            int num = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(InstanceService<PlayerDataService>.Instance.GetResourceType(freeGashaponType)) - 1 < 0 ? 1 : 0;
            if (num != 0)
                return false;
        }
        if (freeGashaponType == 13 && this.mAdvanceFreeRestoreTimeCountdown > 0.0)
            return false;
        return true;
    }

    /// <summary>
    /// Ticks the three free-draw countdowns and the reload countdown by RealDeltaTime on each
    /// update. A countdown only moves while it is above zero and is clamped to zero when it runs
    /// out.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (this.mNextResetNormalFreeCountdown > 0.0)
        {
            this.mNextResetNormalFreeCountdown -= InstanceService<SingletonService>.Instance.RealDeltaTime;
            if (this.mNextResetNormalFreeCountdown <= 0.0)
            {
                // When the reset countdown expires, the type-12 free resource is refilled to
                // max_count. The countdown restarts at 86400f, so the next refill needs no reload,
                // and any running restore countdown is cleared with a UI notification.
                InstanceService<PlayerDataService>.Instance.SetSelfResource(ResourceType.normal_free_gashapon, InstanceService<ResourceService>.Instance.GetResource(12).max_count);
                this.mNextResetNormalFreeCountdown = 86400f;
                if (this.mNormalFreeRestoreTimeCountdown > 0.0)
                {
                    this.mNormalFreeRestoreTimeCountdown = 0.0f;
                    if (this.OnUpdateUIFreeRT != null)
                        this.OnUpdateUIFreeRT(ResourceType.normal_free_gashapon);
                }
            }
        }
        if (this.mNormalFreeRestoreTimeCountdown > 0.0)
        {
            this.mNormalFreeRestoreTimeCountdown -= InstanceService<SingletonService>.Instance.RealDeltaTime;
            // Expiry of the type-12 restore countdown only notifies the UI. The count itself is
            // refilled by the reset above or by a store load.
            if (this.mNormalFreeRestoreTimeCountdown <= 0.0)
            {
                this.mNormalFreeRestoreTimeCountdown = 0.0f;
                if (this.OnUpdateUIFreeRT != null)
                    this.OnUpdateUIFreeRT(ResourceType.normal_free_gashapon);
            }
        }
        if (this.mAdvanceFreeRestoreTimeCountdown > 0.0)
        {
            this.mAdvanceFreeRestoreTimeCountdown -= InstanceService<SingletonService>.Instance.RealDeltaTime;
            if (this.mAdvanceFreeRestoreTimeCountdown <= 0.0)
            {
                this.mAdvanceFreeRestoreTimeCountdown = 0.0f;
                // Unlike type 12, expiry of the type-13 restore countdown refills that resource to
                // max_count.
                InstanceService<PlayerDataService>.Instance.SetSelfResource(ResourceType.advance_free_gashapon, InstanceService<ResourceService>.Instance.GetResource(13).max_count);
                if (this.OnUpdateUIFreeRT != null)
                    this.OnUpdateUIFreeRT(ResourceType.advance_free_gashapon);
            }
        }
        // The reload countdown only runs once a reply has been handled. A pending request (1) or
        // already-expired data (0) returns here.
        if (this.mIsLoad < 2)
            return;
        this.mReLoadCountdown -= InstanceService<SingletonService>.Instance.RealDeltaTime;
        if (this.mReLoadCountdown > 0.0)
            return;
        // The data has expired. The next LoadGashaponStores sends a new request, and until then
        // BuyGashapon shows the refresh message.
        this.mIsLoad = 0;
    }

    public delegate void OnUpdateGashaponAreaListFptr();

    public delegate void OnAfterBuyGashaponCheckFptr();

    public delegate void OnCloseGashaponUIFptr();

    /// <summary>
    /// Raised after a successful draw that did not take the free branch, with the prize row id and
    /// its currency type.
    /// </summary>
    public delegate void OnBuyGashaponNotFreeFptr(int gashapon_id, ResourceType resource_type);

    public delegate void OnRefreshFreeGashaponCountFunptr(int count);

    /// <summary>
    /// Tells listeners which free resource's countdown changed or expired, so the UI can refresh
    /// that timer.
    /// </summary>
    public delegate void OnUpdateUIFreeRTFptr(ResourceType type);
}
