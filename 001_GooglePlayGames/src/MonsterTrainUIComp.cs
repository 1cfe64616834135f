/*
 * Drives the screen where a chosen inventory item is applied to pets. When the panel becomes
 * visible, it reads the item selected in the main menu and sorts it into a TrainType. It then
 * shows the item's icon, count, name and text, and filters the pet list box down to pets that can
 * still take that item. Behaviour that differs by type lives in IMonsterTrainListItem handlers,
 * which are cached in a static dictionary shared by all instances and emptied on destroy.
 * Item-service events refresh the view after each use. The return button submits queued experience
 * items, navigates away and marks the view so it resets its filter and selection once hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyterix;
using CyterixSTL;

public class MonsterTrainUIComp : CyterixComponent
{
    public enum TrainType
    {
        /// <summary>
        /// Marks that no item has been sorted into a type yet; Refresh replaces it on the first
        /// show.
        /// </summary>
        Init = -1,
        None = 0,
        Exp,
        Attitude,
        Equipment,
        Food,
        Personality,
    }

    /// <summary>
    /// Invoked first by OnReturnBackRelease, before any submission or navigation.
    /// </summary>
    public delegate void OnReturnBackFunPtr();
    public OnReturnBackFunPtr OnReturnBack;

    /// <summary>
    /// Static, so every instance shares one handler per type; OnCompDestroy destroys each handler
    /// and nulls the dictionary, and the next GetInterface call rebuilds it lazily.
    /// </summary>
    private static CyterixSTL.Dictionary<TrainType, IMonsterTrainListItem> mMonsterTrainListItems;
 
    private BaseUI mBaseUI;
    private ListBox mPetListBox;
    private Image mUseItemInfo_Image;
    private Image mItemIcon_Image;
    private EditText mItemCount_Text;
    private EditText mItemName_Text;
    private EditText mItemExplanation_Text;

    private player_item.row mPlayerItemRow;
    private IMonsterTrainListItem mIMonsterTrainListItem;
    private MonsterTrainInfoUIComp mMonsterTrainInfoUIComp;
    private CyterixSTL.List<PetData> mPetDataList;
    private MonsterData mMonsterData;
    private bool mIsClickReturn;
    private TrainType mCurrentTrainType = TrainType.Init;

    /// <summary>
    /// Returns the shared handler for a train type and creates it on first request. Food is folded
    /// into None before the lookup, so food items and unclassified items share one
    /// NormalMonsterTrainListItem; for example GetInterface(Food) and GetInterface(None) return the
    /// same object.
    /// </summary>
    public static IMonsterTrainListItem GetInterface(TrainType type)
    {
        if (mMonsterTrainListItems == null)
        {
            mMonsterTrainListItems = new CyterixSTL.Dictionary<TrainType, IMonsterTrainListItem>();
        }

        switch (type)
        {
            case TrainType.Food: { type = TrainType.None; break; }
            default: { break; }
        }

        if (mMonsterTrainListItems.ContainsKey(type))
        {
            return mMonsterTrainListItems[type];
        }
       
        switch (type)
        {
            case TrainType.Exp: { mMonsterTrainListItems.Add(type, new ExpMonsterTrainListItem()); break; }
            case TrainType.Attitude: { mMonsterTrainListItems.Add(type, new AttitudeMonsterTrainListItem()); break; }
            case TrainType.Equipment: { mMonsterTrainListItems.Add(type, new EquipMonsterTrainListItem()); break; }
            case TrainType.Personality: { mMonsterTrainListItems.Add(type, new PersonalityMonsterTrainListItem()); break; }
            case TrainType.None: { mMonsterTrainListItems.Add(type, new NormalMonsterTrainListItem()); break; }
            // Only Init can reach this branch, since Food was already folded into None above; it
            // logs a warning.
            default: { CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Warning, "MonsterTrainUI:Type:" + type + " not have the Implement from IMonsterTrainListItem"); break; }
        }

        return mMonsterTrainListItems[type];
    }

	/// <summary>
	/// Maps an inventory row to a train type. Equipment rows become Equipment, and train rows are
	/// split by their book or food subtype. A null row, any other item type or an unmatched train
	/// subtype ends at None.
	/// </summary>
	private TrainType GetTrainType(player_item.row player_item_row)
	{
		if(player_item_row != null)
		{
			switch(player_item_row.item_type)
			{
				case ItemType.equip:
					{
						return TrainType.Equipment;
					}
				case ItemType.train:
					{
                         // The cast relies on train rows carrying an item_train.row in Item.
                         item_train.row item_train_row = (item_train.row)player_item_row.Item;

                         CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Info, "MonsterTrainUIComp : GetTrainType => item_train_row.id = " + item_train_row.id + " item_train_row.type = " + item_train_row.type + "  player_item_row.id = " + player_item_row.id);

                         if (item_train_row.type == ItemTrainType.exp_book)
						{
						   return TrainType.Exp;
						}
                        else if (item_train_row.type == ItemTrainType.personality_book)
                        {
                           return TrainType.Personality;
                        }

                        else if(item_train_row.type == ItemTrainType.attitude_book)
						{
							return TrainType.Attitude;
						}
                        else if(item_train_row.type == ItemTrainType.food)
                        {
                           return TrainType.Food;
                        }
						// An unmatched train subtype breaks out here and falls through to the None
						// return below.
						break;
					}
			}
		}
		return TrainType.None;
	}

    public TrainType CurrentTrainType 
    {
        get { return mCurrentTrainType; }
    }

    public player_item.row PlayerItemRow
    {
        get { return mPlayerItemRow; }
    }

    public  CyterixSTL.List<PetData> PetDataList
    {
        get { return mPetDataList; }
    }

    public MonsterData TrainingPet
    {
        get { return mMonsterData; }
    }

    /// <summary>
    /// Wires the view once. It caches child widgets by path, routes visibility changes and the
    /// list's return button here, and installs the per-pet filter. It subscribes to the item
    /// service's events and, only if the pet service exists, to its error event, then sorts the
    /// list by rank; OnCompDestroy undoes each subscription.
    /// </summary>
    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<BaseUI>();
        mBaseUI.OnVisibleChange = OnVisibleChange;
        MonsterListComp monsterListComp = GetComponent<MonsterListComp>();
        monsterListComp.OnReturnBackRelease = OnReturnBackRelease;
        mPetListBox = (ListBox)mBaseUI.GetChild("MonsterList_Listbox");
        // The filter only takes effect while ActiveFilter is set, which Refresh turns on for Food,
        // Exp and Attitude items.
        mPetListBox.Filter = MonsterCanUseItemFilter;
        mUseItemInfo_Image = (Image)mBaseUI.GetChild("UseItemInfo_Image");
        mItemIcon_Image = (Image)mBaseUI.GetChild("UseItemInfo_Image/ItemIcon_Image");
        mItemCount_Text = (EditText)mBaseUI.GetChild("UseItemInfo_Image/ItemCount_Text");
        mItemName_Text = (EditText)mBaseUI.GetChild("UseItemInfo_Image/ItemName_Text");
        mItemExplanation_Text = (EditText)mBaseUI.GetChild("UseItemInfo_Image/ItemExplanation_Text");
        InstanceService<PlayerItemService>.Instance.OnUseItemFinished += OnUseItemFinished;
        InstanceService<PlayerItemService>.Instance.OnItemCounChange += OnItemCounChange;
        mPetDataList = new CyterixSTL.List<PetData>();
        // Guarded because the pet service may not exist yet; OnCompDestroy uses the same guard
        // when unsubscribing.
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnErrorChange += OnErrorChange;
        }
        
        monsterListComp.Sort(SortType.Rank);
    }
    
    protected override void OnCompDestroy()
    {
        // Handlers are destroyed before the dictionary is dropped, so each can release its own
        // subscriptions, as PersonalityMonsterTrainListItem does.
        if (mMonsterTrainListItems != null)
        {
            foreach (KeyValuePair<TrainType, IMonsterTrainListItem> kv in mMonsterTrainListItems)
            {
                kv.Value.Destroy();
            }
        }
        mMonsterTrainListItems = null;
        if (!InstanceService<PlayerItemService>.IsNull())
        {
            InstanceService<PlayerItemService>.Instance.OnUseItemFinished -= OnUseItemFinished;
            InstanceService<PlayerItemService>.Instance.OnItemCounChange -= OnItemCounChange;
        }
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnErrorChange -= OnErrorChange;
        }
    }

    /// <summary>
    /// Reads ui.IsVisible rather than the isVisible argument. On show it lets listeners adjust the
    /// list, switches music and rebuilds from the item currently selected in the main menu. On
    /// hide, the filter, chosen pet and list position are reset only when the hide followed a
    /// return press, so other hides keep the pet list as it was.
    /// </summary>
    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (ui.IsVisible)
        {
            if (GameUIEvent.OnTrainUiSetting != null)
            {
                GameUIEvent.OnTrainUiSetting(mPetListBox);
            }

            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TrainPet);
            Refresh(MenuMainUIComp.Instance.SelectedPlayerItemRow);
        }
        else
        {
            if (mIsClickReturn)
            {
                if (mPetListBox.ActiveFilter)
                {
                    mPetListBox.ActiveFilter = false;
                }
                mMonsterData = null;
				mPetListBox.CurrentItemIndex = 0;
                mIsClickReturn = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the item panel and the filter for an item row. It also runs after each item use and
    /// after a level error, so it is called repeatedly with the same row. A null row hides the item
    /// panel but still redraws the list rows.
    /// </summary>
    private void Refresh(player_item.row player_item_row)
    {
        mPlayerItemRow = player_item_row;
        mCurrentTrainType = GetTrainType(mPlayerItemRow);

        if (mPlayerItemRow != null)
        {
            IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(mPlayerItemRow.item_type, mPlayerItemRow.item_id);
            mItemIcon_Image.TextureName = item.Icon;
            mItemCount_Text.Text = mPlayerItemRow.GetCount().ToString();
            mItemName_Text.Text = item.Text;
            mUseItemInfo_Image.IsVisible = true;

            switch(mCurrentTrainType)
            {
                case TrainType.Exp:
                    // Exp items get a config message formatted with the item name; Equipment shows
                    // no text, and every other type shows the item's own value comment.
                    mItemExplanation_Text.Text = NameConvention.GetMessageStr(TextConfig.PressCanKeepUsing, false, item.Text);
                    break;
                case TrainType.Equipment:
                    mItemExplanation_Text.Text = string.Empty;
                    break;
                default:
                    mItemExplanation_Text.Text = item.Comment(ShowCommonType.OnlyValue);
                    break;
            }

            switch (mCurrentTrainType)
            {
                // Food re-applies the filter every time, because feed state changes after each
                // use. The current index is saved first and restored afterwards, unless it was 0,
                // so the player's place survives the re-filter.
                case TrainType.Food:
                    int itemIndex = mPetListBox.CurrentItemIndex;
                    if (!mPetListBox.ActiveFilter)
                    {
                        mPetListBox.ActiveFilter = true;
                    }
                    mPetListBox.FilterChanged();
                    if (itemIndex > 0)
                    {
						mPetListBox.CurrentItemIndex = itemIndex;
                    }
                    break;
                // Exp and Attitude only switch the filter on the first time; an already active
                // filter is left as is. Other types leave the filter setting untouched.
                case TrainType.Exp: 
                case TrainType.Attitude: 
                    if (!mPetListBox.ActiveFilter)
                    {
                        mPetListBox.ActiveFilter = true;
                        mPetListBox.FilterChanged();
                    }
                    break;
            }
        }
        else
        {
            mUseItemInfo_Image.IsVisible = false;
        }
        // Redraws every row so each pet's handler shows the new item state; skipped when the list
        // is empty.
        if (mPetListBox.ItemCount > 0)
        {
            mPetListBox.UpdateAllItem();
        }
    }

    /// <summary>
    /// List box filter that keeps a pet only if the current item can still be used on it. A null
    /// entry is dropped, and types without a rule here keep every pet.
    /// </summary>
    public bool MonsterCanUseItemFilter(object userdata)
    {
        MonsterData monsterData = (MonsterData)userdata;
        if (monsterData != null)
        {
            switch(mCurrentTrainType)
            {
                case TrainType.Food:
                    // Food keeps a pet if any of six feed slots both accepts this item and has not
                    // yet been fed it; a pet that was fed this item in one slot and is refused by
                    // all the others is dropped.
                    for (int i = 0; i < 6; ++i)
                    {
                        if (monsterData.petData.CanFeed(i, mPlayerItemRow) && !monsterData.petData.IsAlreadyFeed(mPlayerItemRow, i))
                        {
                            return true;
                        }
                    }
                    return false;
                case TrainType.Exp:
                    // Exp eligibility also depends on the player's own level, not only on the pet.
                    return monsterData.petData.IsCanAddExp(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);
                case TrainType.Attitude:
                    // Attitude keeps pets below max attitude, and keeps pets at max only when a
                    // previous attitude row is recorded in changeAttitudeData.
                    if (monsterData.petData.IsMaxAttitude())
                    {
                        if (monsterData.changeAttitudeData.beforeAttitudeRow != null)
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                default:
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles the monster list's return button. Only for Exp items are the pets queued in
    /// PetDataList sent to the server, in a single train-item request. None items go back to the
    /// main menu and every other type returns to the backpack. mIsClickReturn then tells
    /// OnVisibleChange to reset the list when it hides.
    /// </summary>
    private void OnReturnBackRelease()
    {
        if (OnReturnBack != null)
        {
            OnReturnBack();
        }

        if (mCurrentTrainType == TrainType.Exp)
        {
            InstanceService<PlayerItemService>.Instance.UsePlayerItemFromServer(mPetDataList.ToArray(), ItemType.train);
        }

        if (mCurrentTrainType == TrainType.None)
        {
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0.0f);
            MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndOpenMainFunctionUI);
        }
        else
        {
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0.0f);
            MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.BackpackVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI);
        }
        mIsClickReturn = true;
    }

    /// <summary>
    /// After the server confirms a use, the view is rebuilt with the same item row and the queued
    /// pet list is emptied.
    /// </summary>
    private void OnUseItemFinished(PetData petData)
    {
        Refresh(mPlayerItemRow);
        mPetDataList.Clear();
    }

    private void OnItemCounChange(player_item.row row)
    {
        mItemCount_Text.Text = row.GetCount().ToString();
    }
    
    /// <summary>
    /// Stores the pet and updates an info view that was already found, then switches page. In teach
    /// mode the page changes without an effect and setup runs at once; otherwise setup runs as the
    /// effect's callback.
    /// </summary>
    public void OpenTrainInfoUI(MonsterData monsterData, bool isTeach = false)
    {
        mMonsterData = monsterData;
        if (mMonsterTrainInfoUIComp != null)
        {
            mMonsterTrainInfoUIComp.SetMonsterData(monsterData, MenuMainUIComp.PageType.MonsterTrainUIVisible);  
        }

        if (isTeach)
        {
            MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.MonsterTrainInfoUIVisible, false);
            InitMonsterTrainInfoUIMonsterData();
        }
        else
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.MonsterTrainInfoUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, false, InitMonsterTrainInfoUIMonsterData);
        }
    }

    /// <summary>
    /// Looks up the info panel only on the first call; later calls return early because
    /// OpenTrainInfoUI has already passed the pet to the cached view.
    /// </summary>
    private void InitMonsterTrainInfoUIMonsterData()
    {
        if (mMonsterTrainInfoUIComp != null)
        {
            return;
        }

        if (mMonsterTrainInfoUIComp == null)
        {
            BaseUI ui = InstanceService<GuiService>.Instance.GetWidget("MonsterTrainInfoUI_Panel");
            if (ui != null) { mMonsterTrainInfoUIComp = ui.GetComponent<MonsterTrainInfoUIComp>(); }
        }

        if (mMonsterTrainInfoUIComp != null)
        {
            mMonsterTrainInfoUIComp.SetMonsterData(mMonsterData, MenuMainUIComp.PageType.MonsterTrainUIVisible);
        }
    }

    /// <summary>
    /// Opens the info view in teach mode for the first listed pet whose row id equals
    /// PlayerPetService.MainPetId. Null entries are skipped, and nothing opens if no pet matches.
    /// </summary>
    public void OpenTrainInfoUI()
    {
        foreach (MonsterData monsterData in mPetListBox.ItemDataList)
        {
            if (monsterData == null)
            {
                continue;
            }

            if (monsterData.petData.PetRow.id ==  PlayerPetService.MainPetId)
            {
                OpenTrainInfoUI(monsterData, true);
                break;
            }
        } 
    }

    /// <summary>
    /// Only PetLevelNotEnough is handled, by refreshing from the main menu's selected item so the
    /// filter reflects the rejected use; other errors are ignored.
    /// </summary>
    private void OnErrorChange(ErrorType errorType, PetData petData)
    {
        switch(errorType)
        {
            case ErrorType.PetLevelNotEnough: { Refresh(MenuMainUIComp.Instance.SelectedPlayerItemRow); break; }
        }
    }
}
