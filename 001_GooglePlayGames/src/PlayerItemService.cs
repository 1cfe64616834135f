/*
 * Keeps the client's cache of player items in the player_item table and fills it from the server
 * one item type at a time, in index ranges. GetPlayerItem asks LoadPlayerItem to send a request or
 * to queue behind one already in flight. The load handler and its coroutine then refresh and sort
 * the cached category, run the stored callbacks and start a follow-up request for any queued
 * range. The use-item path first changes counts locally, then sends a request and raises
 * mIsWaiting, which blocks further local changes. The response coroutine clears that flag and, for
 * each pet result, calls ProcessPetUseItem to apply item machines, server corrections and events.
 */
using System;
using Cyterix;
using CyterixSTL;

public class PlayerItemService : InstanceService<PlayerItemService>
{
    #region item load info

    /// <summary>
    /// Holds the paging state for one item type. Already_Load_Count is the cached row count after
    /// the last response, and Is_Loading is true while a request is in flight. Wait_Load_LastIdx is
    /// that request's end index, raised by later requests made while it loads. Callbacks of the
    /// in-flight request go in one list; callbacks arriving meanwhile go in the other, which the
    /// response handler drains into a follow-up call.
    /// </summary>
    private class ItemLoadInfo
    {
        public int Already_Load_Count;
        public bool Is_Loading;
        public int Wait_Load_LastIdx;

        public bool Is_AllLoaded;

        private readonly List<OnGetPlayerItemFptr> OnGetPlayerItems;
        private readonly List<OnGetPlayerItemFptr> WaitOnGetPlayerItems;

        public ItemLoadInfo()
        {

            OnGetPlayerItems = new List<OnGetPlayerItemFptr>();
            WaitOnGetPlayerItems = new List<OnGetPlayerItemFptr>();
        }

        /// <summary>
        /// Adds each callback at most once per list, judged by delegate equality in Contains, so
        /// registering the same method and target twice runs it once. A null array adds nothing;
        /// null entries can still be stored, and OnGetPlayerItem skips them.
        /// </summary>
        private static void AddCallback(List<OnGetPlayerItemFptr> list, params OnGetPlayerItemFptr[] onGetPlayerItems)
        {
            if (onGetPlayerItems == null)
            {
                return;
            }

            int length = onGetPlayerItems.Length;
            for (int i = 0; i < length; i++)
            {
                OnGetPlayerItemFptr cb = onGetPlayerItems[i];
                if (!list.Contains(cb))
                {
                    list.Add(cb);
                }
            }
        }
        public void AddOnGetPlayerItems(params OnGetPlayerItemFptr[] onGetPlayerItems)
        {
            AddCallback(OnGetPlayerItems, onGetPlayerItems);
        }
        public void AddWaitOnGetPlayerItems(params OnGetPlayerItemFptr[] onGetPlayerItems)
        {
            AddCallback(WaitOnGetPlayerItems, onGetPlayerItems);
        }
        /// <summary>
        /// Runs the callbacks with the whole cached category list, then empties the list, so each
        /// callback fires for exactly one response.
        /// </summary>
        public void OnGetPlayerItem(List<TableService.TableRow> list)
        {
            int length = OnGetPlayerItems.Count;
            for (int i = 0; i < length; i++)
            {
                OnGetPlayerItemFptr fptr = OnGetPlayerItems[i];
                if (fptr == null)
                {
                    continue;
                }
                fptr(list);
            }
            OnGetPlayerItems.Clear();
        }

        public bool IsWaiting()
        {
            return WaitOnGetPlayerItems.Count > 0;
        }
        /// <summary>
        /// Moves the queued callbacks out as an array and empties the queue; the response handler
        /// passes them on to GetPlayerItem for the next range.
        /// </summary>
        public OnGetPlayerItemFptr[] PopWaitFptr()
        {
            OnGetPlayerItemFptr[] result = WaitOnGetPlayerItems.ToArray();
            WaitOnGetPlayerItems.Clear();
            return result;
        }
    }

    #endregion

    #region delegate

    public delegate void OnGetPlayerItemFptr(List<TableService.TableRow> list);

    public delegate void OnItemChangeFunPtr(player_item.row row);

    public delegate void OnUpgradePetResponseFptr(PetData petData);

    public delegate void OnUseItemFinishedFunPtr(PetData petData);

    #endregion

    public event OnItemChangeFunPtr OnItemCounChange;
    public event OnItemChangeFunPtr OnAddItem;
    /// <summary>
    /// Used as a player_item_id that marks an unequip entry in ProcessPetUseItem. It is also the
    /// error code used when a result has fewer error entries than item groups.
    /// </summary>
    public const int UnEquipmentItem = -1;
    public OnUseItemFinishedFunPtr OnUseItemFinished;
    /// <summary>
    /// Raised when a load request is sent; OnLoadPlayerItem drops load messages while it is false.
    /// </summary>
    private bool mWaitLoadPlayerItemResponse = false;
    public OnUpgradePetResponseFptr OnUpgradePetResponse;

    /// <summary>
    /// Created lazily by GetItemLoadInfo; LoadPlayerItemResponse reads it directly.
    /// </summary>
    private Dictionary<ItemType, ItemLoadInfo> mAlreadyLoadIndex;

    private TableService.Table mPlayerItemTable;

    /// <summary>
    /// Raised by SendUsePlayerItem and lowered by ReceivedUseItemMessage. While it is raised, the
    /// client-side use, cancel, equip and unequip methods return without changing any count.
    /// </summary>
    public bool mIsWaiting = false;
    /// <summary>
    /// Gates OnReceivedUseItemMessage, so use-item messages are handled only after this service has
    /// sent a use request.
    /// </summary>
    public bool mIsWaitUseItemResponse = false;


    protected override void OnConstructor()
    {

        // Every cache lookup, category read and insertion below goes through this one table
        // reference.
        mPlayerItemTable = InstanceService<TableService>.Instance.GetTable(typeof(player_item));
    }

    protected override void OnInit()
    {

        // Server use-item and load-item messages reach this service only through these two
        // registrations.
        InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_USE_ITEM), OnReceivedUseItemMessage);
        InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_ITEM), OnLoadPlayerItem);
    }

    #region use player item from server

    /// <summary>
    /// Only train and equip items have a machine. For any other type this returns null, and
    /// ProcessPetUseItem then skips that group.
    /// </summary>
    private IItemMachine GetItemMachine(ItemType item_type)
    {
        switch (item_type)
        {
            case ItemType.train:
                return Singleton<TrainItemMachine>.Instance;
            case ItemType.equip:
                return Singleton<EquipItemMachine>.Instance;
        }

        return null;
    }

    private void OnReceivedUseItemMessage(CyterixMessageObject mo)
    {
        if (!mIsWaitUseItemResponse)
        {
            return;
        }
        // Stopping the coroutine by name before starting it means a newer use-item response
        // replaces one still waiting in its loops. Only the latest response is processed.
        StopCoroutine("ReceivedUseItemMessage");
        StartCoroutine("ReceivedUseItemMessage", mo);
    }

	System.Collections.IEnumerator  ReceivedUseItemMessage(CyterixMessageObject mo)
	{
        // Yields each frame until the network layer reports that all messages have arrived; the
        // flags below change only after that.
        while (!NetworkService.Instance.AllMessageRecive)
        {
            yield return false;
        }

        mIsWaitUseItemResponse = false;
        // Processing is signalled as allowed before the wait on CanStartProcessMsg; the results
        // below are applied only once that flag is true.
        NetworkService.Instance.CanMainMsgProcess = true;
        while (!NetworkService.Instance.CanStartProcessMsg)
        {
            yield return false;
        }

        // Clearing mIsWaiting here unblocks the client-side count methods before the per-pet
        // results are applied.
        mIsWaiting = false;
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        UseItemResponse response = (UseItemResponse)mo;
        if (response.pet_use_item_results == null)
        {
            yield break;
        }

        // Across all pets the smallest non-zero code wins. For example, error arrays {0, 12} and
        // {7} give 7, and only a positive result produces a single message after every pet is
        // processed.
        int error_id = 0;
        for (int i = 0; i < response.pet_use_item_results.Length; i++)
        {
            ProcessPetUseItem(response.pet_use_item_results[i]);
            // A null errors array is skipped here, as with the length guard inside
            // ProcessPetUseItem.
            for (int e = 0; response.pet_use_item_results[i].errors != null && e < response.pet_use_item_results[i].errors.Length; e++)
            {
                if (response.pet_use_item_results[i].errors[e] == 0)
                {
                    continue;
                }
                if (error_id == 0 || response.pet_use_item_results[i].errors[e] < error_id)
                {
                    error_id = response.pet_use_item_results[i].errors[e];
                }
            }
        }

        if (error_id > 0)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(error_id), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
    }

    /// <summary>
    /// Applies one pet's result. Each item group goes to its item machine as a success or a
    /// failure, then server corrections overwrite client rows. A star upgrade result and the finish
    /// callback follow.
    /// </summary>
    private void ProcessPetUseItem(PetUseItemResult petUseItemResult)
    {
        PlayerItemInfo[][] petUseItem = petUseItemResult.player_item_infos;

        IItemMachine itemMachine = null;

        PetData petData = InstanceService<PlayerPetService>.Instance.GetPetData(petUseItemResult.player_pet_id);
        int len = petUseItemResult.errors != null ? petUseItemResult.errors.Length : 0;
        int num = petUseItem != null ? petUseItem.Length : 0;
        // itemMachine is declared outside the loop, so a null group keeps the machine chosen for
        // the previous group. The type of each group is read from its first entry only.
        for (int index = 0; index < num; index++)
        {
            //lazy to check whether all items are same type
            if (petUseItem[index] != null)
            {
                if (petUseItem[index][0].PlayerItemRow != null)
                {
                    itemMachine = GetItemMachine(petUseItem[index][0].PlayerItemRow.item_type);
                }
                else if (petUseItem[index][0].player_item_id == PlayerItemService.UnEquipmentItem)
                {
                    itemMachine = GetItemMachine(ItemType.equip);
                }
            }

            // Errors are matched to groups by index. With three groups and only two error entries,
            // the third group gets -1 and is compared with ErrorType.None like any other code.
            int error_code = index < len ? petUseItemResult.errors[index] : PlayerItemService.UnEquipmentItem;
            // A group is skipped without a log when the pet is not found or no machine was chosen.
            // Success continues with the next group; any other code calls useFail and logs the
            // code.
            if (petData != null && itemMachine != null)
            {
                if (error_code == (int)ErrorType.None)
                {
                    itemMachine.execute(petUseItem[index], petData);
                    continue;
                }
                else
                {
                    itemMachine.useFail(petUseItem[index], petData);
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "PlayerItemService : Error_code = " + (ErrorType)error_code);
                }
            }
        }

        // Each corrected row overwrites the item_id, item_type, count and using_count of the
        // client row with the same id. The server's values therefore replace the local changes
        // made by UsePlayerItemFromClient or EquipPet.
        player_item.row[] correctRows = petUseItemResult.correct_data;
        if (correctRows != null)
        {
            for (int i = 0; i < correctRows.Length; i++)
            {
                player_item.row serverRow = correctRows[i];
                player_item.row clientRow = GetPlayerItemFromClient(serverRow.id);
                clientRow.item_id = serverRow.item_id;
                clientRow.item_type = serverRow.item_type;
                clientRow.count = serverRow.count;
                clientRow.using_count = serverRow.using_count;
            }
        }
        //升星
        if (petUseItemResult.is_upgrade_star)
        {
            // The star is raised locally only when the server reports no error; otherwise the
            // error text is shown. OnUpgradePetResponse fires in both cases and may receive a null
            // petData.
            if (petUseItemResult.upgrade_star_error == (int)ErrorType.None)
            {
                if (petData != null)
                {
                    petData.RealUpgradeStar();
                }
            }
            else
            {
                InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(petUseItemResult.upgrade_star_error), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
            if (OnUpgradePetResponse != null)
            {
                OnUpgradePetResponse(petData);
            }
        }

        // Fires once per pet result, after corrections, whether or not its groups succeeded;
        // petData may be null.
        if (OnUseItemFinished!=null)
        {
            OnUseItemFinished(petData);
        }
    }

    /// <summary>
    /// Shows positive codes one dialog at a time, each next one opened from the previous dialog's
    /// callback, and skips zeros. For {0, 5, 0, 9}, it shows 5, then 9 after that dialog closes,
    /// then stops when the index passes the end. A negative entry also ends the chain.
    /// </summary>
    private void ShowErrorMessage(int[] errors, int index = 0)
    {
        int errorId = index < errors.Length ? errors[index] : PlayerItemService.UnEquipmentItem;

        if (errorId > 0)
        {
            string str = Singleton<TextService>.Instance.GetText(errorId);

            InstanceService<GameMessageBox>.Instance.Show(str, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, delegate (object data)
            {
                ShowErrorMessage(errors, index + 1);
            }, null);

        }
        else if (errorId == 0)
        {
            ShowErrorMessage(errors, index + 1);
        }
    }

	#endregion

	#region Load Player Item

	private void OnLoadPlayerItem(CyterixMessageObject mo)
	{
		if (!mWaitLoadPlayerItemResponse)
		{
			return;
		}
		// Each response gets its own coroutine, so one still waiting for AllMessageRecive is not
		// dropped by a later response of another type.
		StartCoroutine("LoadPlayerItemResponse", mo);
	}
	System.Collections.IEnumerator LoadPlayerItemResponse(CyterixMessageObject mo)
	{
		while (!NetworkService.Instance.AllMessageRecive)
		{
			yield return false;
		}
		// The flag is lowered here and then recomputed from every type's Is_Loading below.
		mWaitLoadPlayerItemResponse = false;
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);

		LoadPlayerItemResponse response = (LoadPlayerItemResponse)mo;
		ItemType itemType = response.item_type;
		// A response for a type with no load info only logs a warning; no callbacks run for it.
		ItemLoadInfo info = mAlreadyLoadIndex.ContainsKey(itemType) ? mAlreadyLoadIndex[itemType] : null;
		if (info == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "PlayerItemService : can't find ItemLoadInfo! ItemType is " + itemType);
			yield break;
		}

		info.Is_AllLoaded = response.is_allLoaded;
		if (response.player_items != null)
		{
			response.player_items.RefreshTableRows();
		}
		// Callbacks get the whole cached category, not only this response's rows. It is re-sorted
		// with the type's custom sort, and its size becomes the start index of the next request.
		List<TableService.TableRow> list = mPlayerItemTable.GetCategory(itemType);
		list.Sort(player_item.CustomSort.Get(itemType));
        info.Already_Load_Count = list.Count;

        info.OnGetPlayerItem(list);
		info.Is_Loading = false;
		// The flag stays raised while a request of another type is still unanswered.
		foreach (ItemLoadInfo other in mAlreadyLoadIndex.Values)
		{
			// The entry for this response is already false at this point, so only other types can
			// keep the flag raised.
			mWaitLoadPlayerItemResponse |= other.Is_Loading;
		}

		if (!info.IsWaiting())
		{
			yield break;
		}
		// Example: the first request ended at 30, and a later one raised Wait_Load_LastIdx to 50.
		// If 30 rows are now cached, the follow-up asks for start 30, count 20 and carries the
		// queued callbacks. If the type is now fully loaded, GetPlayerItem runs them at once with
		// the cached list.
		int startIdx = info.Already_Load_Count;
		int count = info.Wait_Load_LastIdx - startIdx;

		GetPlayerItem(itemType, startIdx, count, info.PopWaitFptr());
	}

	/// <summary>
	/// Creates the dictionary and the per-type entry on first use, so later calls for the same type
	/// share one ItemLoadInfo.
	/// </summary>
	private ItemLoadInfo GetItemLoadInfo(ItemType itemType)
	{
		if (mAlreadyLoadIndex == null)
		{
			mAlreadyLoadIndex = new Dictionary<ItemType, ItemLoadInfo>();
		}
		if (mAlreadyLoadIndex.ContainsKey(itemType))
		{
			return mAlreadyLoadIndex[itemType];
		}
		ItemLoadInfo result = new ItemLoadInfo();
		// The third argument is passed through to CyterixSTL's Dictionary.Add as it stands.
		mAlreadyLoadIndex.Add(itemType, result, -1);
		return result;
	}

    /// <summary>
    /// just request data from server. If you want to process data, use function GetPlayerItem
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="startIdx"></param>
    /// <param name="count"></param>
    /// <param name="onGetPlayerItems"></param>
    /// <returns>Return true, if it has request same data and process later in waiting queue.</returns>
	private bool LoadPlayerItem(ItemType itemType, int startIdx, int count, params OnGetPlayerItemFptr[] onGetPlayerItems)
	{
		// Returns false when the data can be served now (the type is fully loaded or the range is
		// cached), and true when the callbacks were stored for a response.
		ItemLoadInfo info = GetItemLoadInfo(itemType);
		//All item for this item type has already been loaded.
		if (info.Is_AllLoaded)
		{
			return false;
		}
		//Items you want to request have already loaded.
		int lastIdx = startIdx + count;
		int all_load_lastIdx = info.Already_Load_Count;
		// Example: startIdx 0, count 30 with 40 rows cached gives lastIdx 30 ≤ 40, so nothing is
		// sent. A count of zero or less never passes this check.
		if (count > 0 && lastIdx <= all_load_lastIdx)
		{
			return false;
		}

		//Already Waiting same Data.
		if (info.Is_Loading)
		{
			// A request made while one is in flight only extends the end index and queues its
			// callbacks; the follow-up in LoadPlayerItemResponse fetches the extra range.
			if (info.Wait_Load_LastIdx < lastIdx)
			{
				info.Wait_Load_LastIdx = lastIdx;
			}
			info.AddWaitOnGetPlayerItems(onGetPlayerItems);
			return true;
		}

		info.Is_Loading = true;
		info.Wait_Load_LastIdx = lastIdx;
		info.AddOnGetPlayerItems(onGetPlayerItems);

		LoadPlayerItemRequest request = new LoadPlayerItemRequest();
		request.item_type = itemType;
		// Only the missing tail is requested: with 20 rows cached and lastIdx 30, this asks for
		// start 20, count 10. With startIdx 0 and count -1, lastIdx is -1, so request.count
		// becomes -1 on a first load and -21 with 20 rows cached.
		request.start_index = all_load_lastIdx;
		request.count = lastIdx - all_load_lastIdx;
		request.IsWaitForResponse = true;

		mWaitLoadPlayerItemResponse = true;
		NetworkService.Instance.SendServerMessage(request);
		return true;
	}

	public bool IsNeedDownload(ItemType type)
	{
		// Only these four types are treated as needing a download; any other type returns false.
		return type == ItemType.equip || type == ItemType.tame || type == ItemType.train || type == ItemType.fighting;
	}

	public bool GetPlayerItem(ItemType itemType, params OnGetPlayerItemFptr[] onGetPlayerItems)
	{
        // Passes count -1, which the overload below documents as a request for all items of the
        // type.
        return GetPlayerItem(itemType, 0, -1, onGetPlayerItems);
    }

    /// <summary>
    /// if you want to request all player item, simply set count==-1
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="startIdx"></param>
    /// <param name="count">count==-1, mean to request all</param>
    /// <param name="onGetPlayerItems"></param>
    /// <returns></returns>
    private bool GetPlayerItem(ItemType itemType, int startIdx, int count, params OnGetPlayerItemFptr[] onGetPlayerItems)
    {
        // True from LoadPlayerItem means the callbacks were stored and will run from the load
        // response, so this returns false. Otherwise the callbacks run right away with the cached
        // list, and this returns true.
        if (LoadPlayerItem(itemType, startIdx, count, onGetPlayerItems))
        {
            return false;
        }

        List<TableService.TableRow> list = mPlayerItemTable.GetCategory(itemType);
        // A params array is null only when null is passed explicitly; calling with no callbacks
        // gives an empty array and returns true.
        if (onGetPlayerItems == null)
        {
            return false;
        }
        int length = onGetPlayerItems.Length;
        for (int i = 0; i < length; i++)
        {
            OnGetPlayerItemFptr fptr = onGetPlayerItems[i];
            if (fptr == null)
            {
                continue;
            }
            fptr(list);
        }
        return true;
    }

	public int GetStartIndex(ItemType itemType)
	{
		List<TableService.TableRow> list = mPlayerItemTable.GetCategory(itemType);

		// Counts the cached rows of the type. After a load response this equals
		// Already_Load_Count, unless AddPlayerItem has inserted rows since.
		return list.Count;
	}

    #endregion

    public player_item.row GetPlayerItemFromClient(int player_item_id)
    {
        // Looks the row up by its primary id across all types.
        return (player_item.row)mPlayerItemTable.Find(player_item_id);
    }

    public player_item.row GetPlayerItemFromClient(ItemType itemType, int itemId)
    {
        // Linear search of the cached category that returns the first row with the matching
        // item_id, or null when none is cached.
        List<TableService.TableRow> items = mPlayerItemTable.GetCategory(itemType);
        foreach (TableService.TableRow row in items)
        {
            player_item.row item = (player_item.row)row;
            if (item.item_id == itemId)
            {
                return item;
            }
        }
        return null;
    }

    public List<TableService.TableRow> GetPlyaerItemFromClient(ItemType itemType)
    {
        return mPlayerItemTable.GetCategory(itemType);
    }

    public void AddPlayerItem(int playerItemId, ItemType itemType, int itemId, int count)
    {
        // For an existing row the count is replaced, not added to: a row at 5 called with 8 ends
        // at 8. The row is also flagged new, and the count event fires.
        player_item.row row = GetPlayerItemFromClient(playerItemId);
        if (row != null)
        {
            row.IsNew = true;

            row.count = count;
            if (OnItemCounChange != null)
            {
                OnItemCounChange(row);
            }
            return;
        }

        ItemLoadInfo info = GetItemLoadInfo(itemType);
        // When the type is not fully loaded, no row is created and OnAddItem does not fire.
        if (!info.Is_AllLoaded)
        {
            return;
        }

        row = new player_item.row();
        row.id = playerItemId;
        row.item_type = itemType;
        row.item_id = itemId;
        row.count = count;
        row.using_count = 0;
        row.account_id = InstanceService<PlayerDataService>.Instance.AccountId;
        row.IsNew = true;

        mPlayerItemTable.Add(row);
        // Re-sorting after the insert keeps the category in the same order that
        // LoadPlayerItemResponse gives it.
        mPlayerItemTable.GetCategory(itemType).Sort(player_item.CustomSort.Get(itemType));

        if (OnAddItem != null)
        {
            OnAddItem(row);
        }
    }

    public void SetPlayerItemCount(player_item.row playerItemRow, int count)
    {
        // The count event fires before the limit check, and the warning shows once the count
        // reaches or exceeds the configured maximum. A null row does nothing.
        int maxValue = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Player_Item_Max_value);
        if (playerItemRow != null)
        {
            playerItemRow.count = count;
            if (OnItemCounChange != null)
            {
                OnItemCounChange(playerItemRow);
            }
            if (playerItemRow.count >= maxValue)
            {
                InstanceService<GameMessageBox>.Instance.Show(string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimit), playerItemRow.Item.Text), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
        }
    }

    public bool removePlayerItem(int playerItemId, ItemType itemType, int itemId, int count)
    {
        player_item.row row = GetPlayerItemFromClient(playerItemId);
        if (row == null)
        {
            return false;
        }

        // Any failed check returns false and leaves the row unchanged; only a full match subtracts
        // and refreshes the row in the table.
        if (row.GetCount() < count)
        {
            return false;
        }

        if (row.item_type != itemType || row.item_id != itemId)
        {
            return false;
        }

        row.count -= count;
        mPlayerItemTable.RefreshRow(row);
        return true;
    }

    public void UsePlayerItemFromServer(PetData petData, player_item.row playerItemRow, int custom_value = 0)
    {
        // The item is first taken off the local count. If UsePlayerItemFromClient refuses (a
        // request is pending, the count is empty or the type is not consumable), nothing is sent.
        if (!UsePlayerItemFromClient(playerItemRow))
        {
            return;
        }

        PlayerItemInfo[] infos = new[] { new PlayerItemInfo(playerItemRow, custom_value) };
        // One group holding one item.
        int[] groupCount = { 1 };

        SendUsePlayerItem(petData, infos, groupCount);
    }

    /// <summary>
    /// 所有Pet一起使用相同種類的item
    /// this will use all the item
    /// </summary>
    /// <param name="petDataList"></param>
    /// <param name="itemType"></param>
    public void UsePlayerItemFromServer(PetData[] petDataList, ItemType itemType)
    {
        if (petDataList == null || petDataList.Length <= 0)
        {
            return;
        }

        // Builds one entry per pet, with all of its items of the type as a single group. Pets with
        // no items are skipped, and if none remain, SendUsePlayerItem sends nothing.
        List<PetUseItem> petUsedItem = new  List<PetUseItem>();
        for (int p = 0; p < petDataList.Length; p++)
        {
            PlayerItemInfo[] infos = petDataList[p].GetTrainItems(itemType).ToArray();
            if (infos == null || infos.Length <= 0)
            {
                continue;
            }

            PetUseItem petUsedItems = new PetUseItem();
            petUsedItems.player_pet_id = petDataList[p].PlayerPetID;
            petUsedItems.player_item_infos = infos;
            petUsedItems.group_count = new int[] { infos.Length };
            petUsedItem.Add(petUsedItems);
        }

        SendUsePlayerItem(petUsedItem.ToArray());
    }

    public bool UsePlayerItemFromServer(PetData petData, Dictionary<ItemType, List<PlayerItemInfo>> trainItems, bool isUpgradeStar = false)
    {
        if (trainItems == null || trainItems.Count == 0)
        {
            if (isUpgradeStar)
            {
                // A star upgrade with no items is still sent, with null item and group arrays.
                SendUsePlayerItem(petData, null, null, true);
                return true;
            }
            return false;
        }

        // Example: train 3 items, tame 0, fighting 2 gives group_count {3, 2} and 5 items in that
        // order. Both loops rely on the same key order of an unchanged dictionary.
        List<PlayerItemInfo> items = new List<PlayerItemInfo>();

        int length = 0;
        foreach (ItemType itemTypes in trainItems.Keys)
        {
            List<PlayerItemInfo> playerItemInfos = trainItems[itemTypes];
            if (playerItemInfos.Count > 0)
            {
                length++;
            }
        }
        int[] group_count = new int[length];

        int idx = 0;
        foreach (ItemType itemTypes in trainItems.Keys)
        {
            List<PlayerItemInfo> playerItemInfos = trainItems[itemTypes];
            if (playerItemInfos.Count == 0)
            {
                continue;
            }
            items.AddRange(playerItemInfos);
            group_count[idx] = playerItemInfos.Count;
            idx++;
        }
        if (items.Count == 0)
        {
            return false;
        }

        SendUsePlayerItem(petData, items.ToArray(), group_count, isUpgradeStar);
        return true;
    }

    /// <summary>
    /// Wraps a single pet's items into a one-element array for the sender below.
    /// </summary>
    private void SendUsePlayerItem(PetData petData, PlayerItemInfo[] infos, int[] group_count, bool isUpgradeStar = false)
    {
        PetUseItem petUsedItem = new PetUseItem();
        petUsedItem.player_pet_id = petData.PlayerPetID;
        petUsedItem.player_item_infos = infos;
        petUsedItem.group_count = group_count;
        petUsedItem.is_upgrade_star = isUpgradeStar;
        PetUseItem[] petUsedItems = { petUsedItem };
        SendUsePlayerItem(petUsedItems);
    }

    private void SendUsePlayerItem(PetUseItem[] petUsedItems)
    {
        if (petUsedItems == null || petUsedItems.Length <= 0)
        {
            return;
        }
        // Both flags are raised before sending, so local count changes stay blocked until the
        // response coroutine clears mIsWaiting.
        mIsWaiting = true;
        UseItemRequest request = new UseItemRequest();
        request.pet_use_items = petUsedItems;
        request.IsWaitForResponse = true;
        mIsWaitUseItemResponse = true;

        // IsNull is checked first, and && skips reading Instance when it reports true.
        bool isTeaching = !InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching();
        NetworkService.Instance.SendServerMessage(request, true, isTeaching);
    }
     

        #region count and equipments

    public bool UsePlayerItemFromClient(int playerItemId)
        {
            player_item.row row = GetPlayerItemFromClient(playerItemId);
            if (row == null)
            {
                return false;
            }

            return UsePlayerItemFromClient(row);
        }

        /// <summary>
        /// Only train, tame and fighting items are consumed here: one unit is taken off the count
        /// and the change event fires. Equip items and empty rows return false.
        /// </summary>
        public bool UsePlayerItemFromClient(player_item.row row)
        {
            if (mIsWaiting)
            {
                return false;
            }

            if (row.GetCount() <= 0)
            {
                return false;
            }
            if (row.item_type == ItemType.train || row.item_type == ItemType.tame || row.item_type == ItemType.fighting)
            {
                row.count--;
                if (OnItemCounChange != null)
                {
                    OnItemCounChange(row);
                }
                return true;
            }
            return false;
        }

        public void CancelUsePlayerItemFromClient(int playerItemId)
        {
            player_item.row row = GetPlayerItemFromClient(playerItemId);
            if (row == null)
            {
                return;
            }

            CancelUsePlayerItemFromClient(row);
        }

        /// <summary>
        /// Gives one unit back for consumable types, with no upper bound and no check that a use
        /// took place; it is blocked only while a request is pending.
        /// </summary>
        public void CancelUsePlayerItemFromClient(player_item.row row)
        {
            if (mIsWaiting)
            {
                return;
            }

            if (row.item_type == ItemType.train || row.item_type == ItemType.tame || row.item_type == ItemType.fighting)
            {
                row.count++;
                if (OnItemCounChange != null)
                {
                    OnItemCounChange(row);
                }
            }
        }

        public bool EquipPet(int playerItemId)
        {
            player_item.row row = GetPlayerItemFromClient(playerItemId);
            if (row == null)
            {
                return false;
            }
            return EquipPet(row);
        }

        /// <summary>
        /// Equipping raises using_count, not count, and needs a positive count; other types return
        /// false.
        /// </summary>
        public bool EquipPet(player_item.row row)
        {
            if (mIsWaiting)
            {
                return false;
            }

            if (row.GetCount() <= 0)
            {
                return false;
            }
            if (row.item_type == ItemType.equip)
            {
                row.using_count++;
                if (OnItemCounChange != null)
                {
                    OnItemCounChange(row);
                }
                return true;
            }
            return false;
        }

        public void UnEquipPet(int playerItemId)
        {
            player_item.row row = GetPlayerItemFromClient(playerItemId);
            if (row == null)
            {
                return;
            }
            UnEquipPet(row);
        }

        /// <summary>
        /// Lowers using_count for equip rows with no lower bound; it does nothing for a null row or
        /// while a request is pending.
        /// </summary>
        public void UnEquipPet(player_item.row row)
        {
            if (mIsWaiting)
            {
                return;
            }

            if (row != null && row.item_type == ItemType.equip)
            {
                row.using_count--;
                if (OnItemCounChange != null)
                {
                    OnItemCounChange(row);
                }
            }
        }
    #endregion
}
