/*
 * Runs the world map hub screen. It wires its child buttons to actions and keeps the player's
 * level, name, pet image and mail badge current. Feature buttons go into mUIList and are revealed
 * when PlayerDataService.CanOpenFunction allows their CustomValue, both at OnInit and on each
 * level rise. The two limited shop buttons follow TransactionService store events instead. Shop
 * actions set TransactionService.SelectedStoreId before ChangePageToShop switches pages. Ad links
 * from ActiveAdService are dispatched by region type to the same actions. Service subscriptions
 * made in OnConstructor are removed in OnCompDestroy, each only while its service still exists.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;
using System;

public class WorldMapUIComp : CyterixComponent
{
    private BaseUI mUI;
    private Panel mPlayerInfo_Panel;
    private Button mSecondHandItemShop_Button;
    private Button mBlackMarket_Button;
    /// <summary>
    /// Gated feature buttons, whose CustomValue is read as an ActiveFuctionType. Start adventure,
    /// the limited shops and the pet icon are not in this list.
    /// </summary>
    private List<BaseUI> mUIList = new List<BaseUI>();

    private EditText mPlayerLevel_Text;
    private EditText mPlayerName_Text;
    private Image mPetImage;
    private EditText mNewLetterCountText;
    /// <summary>
    /// Badge cap: a count of 99 or more is shown as 99.
    /// </summary>
    const int mLetterMaxCount = 99;
    /// <summary>
    /// Filled by an adv_area ad link with two numbers (area id, then the value AdvActionLink
    /// returns). It stays null until such a link arrives.
    /// </summary>
    private int[] mAdvActionLinkInfo = null;
    private Button mActiveAdsBtn;

    private PetIconComp mIconComp;

	protected override void OnConstructor()
	{
        mUI = GetComponent<BaseUI>();
        mUI.OnVisibleChange = OnVisibleChange;

        mPlayerInfo_Panel = (Panel)mUI.GetChild("PlayerInfo_Panel");
        Button button = (Button)mUI.GetChild("StartAdventure_Button");
        button.OnMouseClick = OnStartAdventureButtonClick;
        // Shown without any gate, unlike the buttons added to mUIList.
        button.IsVisible = true;

        button = (Button)mUI.GetChild("Arena_Button");
        button.OnMouseClick = OnArenaButtonClick;
        mUIList.Add(button);

        button = (Button)mUI.GetChild("TrollValley_Button");
        button.OnMouseClick = OnTrollValleyButtonClick;
        mUIList.Add(button);

        button = (Button)mUI.GetChild("TrialTower_Button");
        button.OnMouseClick = OnTrialTowerButtonClick;
        mUIList.Add(button);

        button = (Button)mUI.GetChild("BlackMagicItemShop_Button");
        button.OnMouseClick = OnBlackMagicItemShopButtonClick;
        mUIList.Add(button);

        button = (Button)mUI.GetChild("SnackShop_Button");
        button.OnMouseClick = OnSnackShopButtonClick;
        mUIList.Add(button);

        button = (Button)mUI.GetChild("Mail_Button");
        button.OnMouseClick = OnMailboxButtonClick;
        mUIList.Add(button);
        // The mail badge text sits inside the mail button; RefreshLetterCount fills it.
        mNewLetterCountText = (EditText)button.GetChild("Count_Text");

        button = (Button)mUI.GetChild("Event_Button");
        button.OnMouseClick = OnEventButtonClick;
        // Kept in its own field so the ad service handlers can enable or disable it.
        mActiveAdsBtn = button;
        mUIList.Add(button);

        mSecondHandItemShop_Button = (Button)mUI.GetChild("SecondHandItemShop_Button");
        // The limited shop buttons are kept out of mUIList; RefreshLimitShopStoreButtons alone
        // sets their visibility.
        mSecondHandItemShop_Button.OnMouseClick = OnSecondHandItemShopButtonClick;

        mBlackMarket_Button = (Button)mUI.GetChild("BlackMarket_Button");
        mBlackMarket_Button.OnMouseClick = OnBlackMarketButtonClick;

        button = (Button)mUI.GetChild("PlayerInfo_Panel/PetIcon_Button");
        button.OnMouseClick = OnShowPlayerInforClick;
        button.IsVisible = true;

        mPlayerLevel_Text = (EditText)mPlayerInfo_Panel.GetChild("PlayerLevel_Text");
        mPlayerName_Text = (EditText)mPlayerInfo_Panel.GetChild("PlayerName_Text");
        mPetImage = (Image)mUI.GetChild("PlayerInfo_Panel/PetIcon_Button/PetIcon_Image");

        InstanceService<PlayerDataService>.Instance.OnChangeMainPetNickName += OnChangeMainPetNickName;
        InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += OnPlayerLevelChange;
        InstanceService<PlayerLetterService>.Instance.OnRefreshNewLetterCount += OnRefreshNewLetterCount;

        InstanceService<TransactionService>.Instance.OnTriggerLimitStore += OnOpenLimitShopStore;
        InstanceService<TransactionService>.Instance.OnCloseShopStore += OnCloseShopStore;

        // Called with the default 0, so both limited shop buttons are set at construction.
        RefreshLimitShopStoreButtons();

        // If ActiveAdService does not exist, no ad links or new-ad notices reach this screen.
        if (!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink += OnActiveAdsActionLink;
            InstanceService<ActiveAdService>.Instance.OnNewestAdsActive += OnNewestAdsActive;
            mActiveAdsBtn.IsEnable = InstanceService<ActiveAdService>.Instance.CanEnableActiveAds;
        }
    }

    protected override void OnInit()
    {
        InitPlayerInfo();

        // This only turns buttons on; a button whose function is still closed keeps its current
        // visibility.
        for (int i = 0; i < mUIList.Count; ++i)
        {
            if (InstanceService<PlayerDataService>.Instance.CanOpenFunction((ActiveFuctionType)mUIList[i].CustomValue))
            {
                mUIList[i].IsVisible = true;
            }
        }

        RefreshLetterCount();
        // The loading UI is closed last, after player info, buttons and badge are filled.
        InstanceService<MenuService>.Instance.CloseLoadingUI();
    }

    protected override void OnCompDestroy()
    {
        // Each service's events are removed only if that service still exists at teardown.
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnChangeMainPetNickName -= OnChangeMainPetNickName;
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }
        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnCloseShopStore -= OnCloseShopStore;
            InstanceService<TransactionService>.Instance.OnTriggerLimitStore -= OnOpenLimitShopStore;
        }
        if(!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink -= OnActiveAdsActionLink;
            InstanceService<ActiveAdService>.Instance.OnNewestAdsActive -= OnNewestAdsActive;
        }
        if(!InstanceService<PlayerLetterService>.IsNull())
        {
            InstanceService<PlayerLetterService>.Instance.OnRefreshNewLetterCount -= OnRefreshNewLetterCount;
        }
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // Each time the map becomes visible, it also asks MenuMainUIComp for the daily reward UI,
        // but only if that instance exists.
        if (isVisible && MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.ShowDailyRewardUI();
            // Re-queried each time the screen appears: enabled only while there is at least one
            // promotion to show. Skipped when ActiveAdService is absent, as in
            // OnConstructor.
            if (!InstanceService<ActiveAdService>.IsNull())
                mActiveAdsBtn.IsEnable = InstanceService<ActiveAdService>.Instance.RefreshAndGetShowingList().Count > 0;
        }
    }

    #region Collect Book
    void OnCollectBookButtonClick(Button button)
    {
        CollectBookAction();
    }

    void CollectBookAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.Other, CyterixDebug.Level.Normal, "WorldMapUIComp => CollectBookAction");
    }
    #endregion

    #region Top Up
    void TopUpAction()
    {

    }
    #endregion

    #region Mailbox
    void OnMailboxButtonClick(Button button)
    {
        MailboxAction();
    }

    void MailboxAction()
    {
        // The mailbox page uses a different exit effect from ChangePageToShop: it reopens the
        // normality and main function UI.
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.PlayerLetterUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI, false, null);
    }
    #endregion

	#region StartAdventure
	void OnStartAdventureButtonClick(Button button)
	{
		StartAdventureAction();
	}

	void StartAdventureAction()
    {
        // Passing null starts an adventure with no callback; the adv_area ad link passes
        // AdvActionLink instead.
        InstanceService<StageService>.Instance.SendStartAdventureRequest(null);
    }
    #endregion

    #region Arena
    void OnArenaButtonClick(Button button)
    {
        ArenaAction();
    }

    void ArenaAction()
    {
        // The loading screen is shown before the scene change starts.
        InstanceService<LoadingService>.Instance.Show(LoadingType.Battle);
        InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Arena));
    }
    #endregion

    #region TrollValley
    void OnTrollValleyButtonClick(Button button)
    {
        TrollValleyAction();
    }

    void TrollValleyAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.Other, CyterixDebug.Level.Normal, "WorldMapUIComp => TrollValleyAction");
    }
    #endregion

    #region TrialTower
    void OnTrialTowerButtonClick(Button button)
    {
        TrialTowerAction();
    }

    void TrialTowerAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.Other, CyterixDebug.Level.Normal, "WorldMapUIComp => TrialTowerAction");
    }
    #endregion    

    #region BlackMagicItemShop
    void OnBlackMagicItemShopButtonClick(Button button)
    {
        BlackMagicItemShopAction();
    }

    void BlackMagicItemShopAction()
    {
        // The store id is set before the page change; every shop action and the store ad link
        // follow this order.
        InstanceService<TransactionService>.Instance.SelectedStoreId = (int)shop_store.ShopStoreType.black_magic_item_store;
        ChangePageToShop();
    }
    #endregion

    #region SnackShop
    void OnSnackShopButtonClick(Button button)
    {
        SnackShopAction();
    }

    void SnackShopAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.Other, CyterixDebug.Level.Normal, "WorldMapUIComp => SnackShopAction");
    }
    #endregion

    #region SecondHandItemShop
    void OnSecondHandItemShopButtonClick(Button button)
    {
        SecondHandItemShopAction();
    }

    void SecondHandItemShopAction()
    {
        InstanceService<TransactionService>.Instance.SelectedStoreId = (int)shop_store.ShopStoreType.SecondHandStore;
        ChangePageToShop();
    }
    #endregion

    #region BlackMarket
    void OnBlackMarketButtonClick(Button button)
    {
        BlackMarketAction();
    }

    void BlackMarketAction()
    {
        InstanceService<TransactionService>.Instance.SelectedStoreId = (int)shop_store.ShopStoreType.BlackMarket;
        ChangePageToShop();
    }
    #endregion

    void ChangePageToShop()
    {
        // All shop entries share this transition: the transaction page fades in and the main
        // function UI is closed.
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.TransactionUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, false, null);
    }

    void OnEventButtonClick(Button button)
    {
        InstanceService<ActiveAdService>.Instance.ShowActiveAds();
    }

    #region Debug Button

    void OnAddExpButtonClick(Button button)
    {
    }

    void OnRemovePetButtonClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.Other, CyterixDebug.Level.Normal, "WorldMapUIComp => OnRemovePetButtonClick");

        int removePetId = 2899;

        InstanceService<PlayerPetService>.Instance.RemovePet(removePetId);
    }

    #endregion 

    #region Player info
    void OnShowPlayerInforClick(Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent(GuiEventType.PlayerInformationVisible_Event, 1, true);
    }

    void InitPlayerInfo()
    {
		mPlayerLevel_Text.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel.ToString();
        mPlayerName_Text.Text = InstanceService<PlayerDataService>.Instance.SelfName;

        UpdatePlayerLevel();
        UpdatePetImage();
    }

    /// <summary>
    /// Public, and also subscribed to the nickname change event. It refreshes the pet image as well
    /// as the name.
    /// </summary>
    public void OnChangeMainPetNickName()
    {
        UpdatePetImage();
        mPlayerName_Text.Text = InstanceService<PlayerDataService>.Instance.SelfName;
    }

    #endregion

    #region Player Evetn

    void OnPlayerLevelChange(int level)
    {
        UpdatePlayerLevel();
    }

    /// <summary>
    /// value is read per type: a store id for store, and a two-number list for adv_area. The other
    /// handled types ignore it.
    /// </summary>
    void OnActiveAdsActionLink(AdRegionalType type, string value)
    {
        switch(type)
        {
            case AdRegionalType.store:
                int storeId = value.ToInt();
                shop_store.ShopStoreType shop_type = (shop_store.ShopStoreType)storeId;

                // A result of 0 lets the store open; any other result shows the store-not-open
                // warning.
                if(InstanceService<TransactionService>.Instance.IsCanOpenStore(shop_type) == 0)
                {
                    InstanceService<GuiService>.Instance.TriggerGuiEvent(GuiEventType.ActiveAdsUIVisible_Event, 2, true);
                    InstanceService<TransactionService>.Instance.SelectedStoreId = value.ToInt();
                    ChangePageToShop();
                }
                else
                {
                    InstanceService<GameMessageBox>.Instance.Show(Singleton<TextService>.Instance.GetText(TextConfig.StoreNotOpen), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                }
                break;
            case AdRegionalType.abyss_boss:
                // Store (when it may open), abyss_boss, arena and trial_tower links fire this GUI
                // event before acting; adv_area does not.
                InstanceService<GuiService>.Instance.TriggerGuiEvent(GuiEventType.ActiveAdsUIVisible_Event, 2, true);
                TrollValleyAction();
                break;
            case AdRegionalType.arena:
                InstanceService<GuiService>.Instance.TriggerGuiEvent(GuiEventType.ActiveAdsUIVisible_Event, 2, true);
                ArenaAction();
                break;
            case AdRegionalType.trial_tower:
                InstanceService<GuiService>.Instance.TriggerGuiEvent(GuiEventType.ActiveAdsUIVisible_Event, 2, true);
                TrialTowerAction();
                break;
            case AdRegionalType.adv_area:
                // For example, a value parsed to [3, 7] is stored for AdvActionLink. A null result
                // or a length other than 2 returns without sending a request.
                mAdvActionLinkInfo = CyterixConvert.ToIntArray(value);
                if(mAdvActionLinkInfo == null || mAdvActionLinkInfo.Length != 2)
                {
                    return;
                }
                InstanceService<StageService>.Instance.SendStartAdventureRequest(AdvActionLink);
                break;
            default:
                break;
        }
    }    
    #endregion

    void OnNewestAdsActive(bool isActive)
    {
        // The button is enabled on every notice; the flag is not read.
        mActiveAdsBtn.IsEnable = true;
    }

    /// <summary>
    /// Callback given to SendStartAdventureRequest. With [3, 7] and area 3 not locked, it sets
    /// SelectedAreaId to 3 and returns 7. If area 3 is locked, it returns -1 and leaves the
    /// selection alone.
    /// </summary>
    int AdvActionLink()
    {
        if (!InstanceService<StageService>.Instance.LockAreaList.Contains(mAdvActionLinkInfo[0]))
        {
            InstanceService<StageService>.Instance.SelectedAreaId = mAdvActionLinkInfo[0];
            return mAdvActionLinkInfo[1];
        }
        return -1;
    }

    void OnGetPlaceMission()
    {
    }

    void UpdatePlayerLevel()
    {
        mPlayerLevel_Text.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel.ToString();

        // The buttons are re-checked only when PlayerLevel is above LastLevel, e.g. 5 against 4.
        // An equal level changes only the text.
        if(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel - InstanceService<PlayerDataService>.Instance.SelfPlayerData.LastLevel > 0)
        {
            // Unlike OnInit, this also enables each button it reveals.
            for(int i = 0; i < mUIList.Count; ++i)
            {
                if(InstanceService<PlayerDataService>.Instance.CanOpenFunction((ActiveFuctionType)mUIList[i].CustomValue))
                {
                    mUIList[i].IsVisible = true;
                    ((Button)mUIList[i]).IsEnable = true;
                }
            }
        }
    }

    void UpdatePetImage()
    {
        PetData petData = InstanceService<PlayerPetService>.Instance.SelfMainPet;
        // With no main pet, the image is left as it was.
        if (petData != null)
        {
            pet.row row = petData.PetRow;
            InstanceService<PetService>.Instance.CreatePetImage(mPetImage, row.model_id, false);
        }
    }

    void OnCloseShopStore(shop_store.ShopStoreType shopStoreType)
    {
        RefreshLimitShopStoreButtons(shopStoreType);
    }

    void OnOpenLimitShopStore(shop_store.ShopStoreType shopStoreType, bool is_refresh_manually, ResourceType resourcetype)
    {
        RefreshLimitShopStoreButtons(shopStoreType);
    }

    /// <summary>
    /// The default 0 means "all": both buttons are refreshed. A specific type refreshes only its
    /// own button, and any other type does nothing.
    /// </summary>
    void RefreshLimitShopStoreButtons(shop_store.ShopStoreType shopStoreType = 0)
    {
        if(shopStoreType == 0 || shopStoreType == shop_store.ShopStoreType.SecondHandStore)
        {
            player_shop_store.row data = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.SecondHandStore);
            // Visible only when the player has a row for this store and its active value is above
            // zero.
            mSecondHandItemShop_Button.IsVisible = data != null && data.active > 0;
        }
        if(shopStoreType == 0 || shopStoreType == shop_store.ShopStoreType.BlackMarket)
        {
            player_shop_store.row data = InstanceService<TransactionService>.Instance.GetPlayerShopStore((int)shop_store.ShopStoreType.BlackMarket);
            mBlackMarket_Button.IsVisible = data != null && data.active > 0;
        } 
    }
    
    void RefreshLetterCount()
    {
        // Without the letter service, the badge is left as it was.
        if (InstanceService<PlayerLetterService>.IsNull())
            return;

        // Hidden at zero letters. For example, 5 letters shows "5", and 120 shows "99".
        mNewLetterCountText.IsVisible = InstanceService<PlayerLetterService>.Instance.TotalLetterCount > 0;
        if (InstanceService<PlayerLetterService>.Instance.TotalLetterCount >= mLetterMaxCount)
        {
            mNewLetterCountText.Text = mLetterMaxCount.ToString();
        }
        else
        {
            mNewLetterCountText.Text = InstanceService<PlayerLetterService>.Instance.TotalLetterCount.ToString();
        }
    }

    /// <summary>
    /// The count argument is not used; RefreshLetterCount reads TotalLetterCount again.
    /// </summary>
    void OnRefreshNewLetterCount(int count)
    {
        RefreshLetterCount();
    }
}
