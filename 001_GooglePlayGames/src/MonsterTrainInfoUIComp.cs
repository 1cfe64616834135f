/*
 * Drives the monster training screen, with three tabs for basic training, skill upgrade and
 * enchant, plus a back button that returns to the page it was opened from. Leaving the basic or
 * skill tab first asks the pet data to save. When a save reports pending work, the switch or close
 * is held in mChangePageType and mIsClickClose. It is then finished by CloseUI once the item or
 * pet service raises a completion event or a listed error. SetMonsterData must be called before
 * any tab or back click, because those paths read mMonsterData.
 */
using UnityEngine;
using Cyterix;

public class MonsterTrainInfoUIComp : Cyterix.CyterixComponent
{
    /// <summary>
    /// Each value is also used as the title text id by SetTitleText, so the basic tab shows text
    /// 906.
    /// </summary>
    public enum MonsterTrainPageType
    {
        basic_train = 906,
        skill = 907,
        enchant = 908,
    }
    private Cyterix.BaseUI mUI;
    //Top_Panel
    private EditText mTitleText;
    //Bottom_Panel
    private Cyterix.Button mBasicTrainButton;
    private Cyterix.Button mSkillUpgradeButton;
    private Cyterix.Button mEnchantButton;

    /// <summary>
    /// The tab currently on screen. It changes only after the outgoing tab's save reports nothing
    /// pending, or later in CloseUI.
    /// </summary>
    private MonsterTrainPageType mType = MonsterTrainPageType.basic_train;

    private MonsterData mMonsterData;
    public MonsterData MonsterData { get { return mMonsterData; } }

    private EatItemUIComp mEatItemUIComp;
    /// <summary>
    /// Looks up the widget by name on first use and caches its component. If the widget is not
    /// found, it returns null and tries the lookup again on the next access.
    /// </summary>
    public EatItemUIComp EatItemUIComp
    {
        get
        {
            if (mEatItemUIComp == null)
            {
                BaseUI widget = Cyterix.InstanceService<GuiService>.Instance.GetWidget("EatItem_Panel");
                if (widget != null)
                {
                    mEatItemUIComp = widget.GetComponent<EatItemUIComp>();
                }
            }
            return mEatItemUIComp;
        }
    }


    private ChooseEatItemUIComp mChooseEatItemUIComp;
    public ChooseEatItemUIComp ChooseEatItemUIComp
    {
        get 
        {
            if (mChooseEatItemUIComp == null)
            {
                BaseUI widget = Cyterix.InstanceService<GuiService>.Instance.GetWidget("ChooseEatItem_Panel"); 
                if (widget != null)
                {
                    mChooseEatItemUIComp = widget.GetComponent<ChooseEatItemUIComp>();
                }
            }
            return mChooseEatItemUIComp;
        }
    }

    private ItemDetailInfoUIComp mItemDetailInfoUIComp;
    public ItemDetailInfoUIComp ItemDetailInfoUIComp
    {
        get
        {
            if (mItemDetailInfoUIComp == null)
            {
                BaseUI widget = Cyterix.InstanceService<GuiService>.Instance.GetWidget("ItemDetailInfoFromBaseInfo_Panel");
                if (widget != null)
                {
                    mItemDetailInfoUIComp = widget.GetComponent<ItemDetailInfoUIComp>();
                }
            }
            return mItemDetailInfoUIComp;
        }
    }

    private ChangeMonsterEquipUIComp mChangeMonsterEquipUIComp;
    public ChangeMonsterEquipUIComp ChangeMonsterEquipUIComp
    {
        get
        {
            if (mChangeMonsterEquipUIComp == null)
            {
                BaseUI widget = Cyterix.InstanceService<GuiService>.Instance.GetWidget("ChangeMonsterEquipUI_Panel");
                if (widget != null)
                {
                    mChangeMonsterEquipUIComp = widget.GetComponent<ChangeMonsterEquipUIComp>();
                }
            }
            return mChangeMonsterEquipUIComp;
        }
    }

    /// <summary>
    /// The page that the back button returns to, supplied by SetMonsterData.
    /// </summary>
    private MenuMainUIComp.PageType mPrevPageType = MenuMainUIComp.PageType.MonsterTrainUIVisible;
    /// <summary>
    /// Set when a back click had to wait for a save. The next CloseUI then returns to mPrevPageType
    /// instead of showing a tab.
    /// </summary>
    private bool mIsClickClose = false;
    /// <summary>
    /// The tab requested most recently, applied by CloseUI when a deferred switch completes.
    /// </summary>
    private MonsterTrainPageType mChangePageType = MonsterTrainPageType.basic_train;

    protected override void OnConstructor()
    {
        mUI = GetComponent<Cyterix.BaseUI>();
        mTitleText = (EditText)mUI.GetChild("Top_Panel/Title_Background_Image/Title_Text");
        Cyterix.Button backBtn = (Cyterix.Button)mUI.GetChild("Bottom_Panel/Back_Btn");
        backBtn.OnMouseClick = OnBackBtnClick;
        mBasicTrainButton = (Cyterix.Button)mUI.GetChild("Bottom_Panel/BasicTrain_Btn");
        mSkillUpgradeButton = (Cyterix.Button)mUI.GetChild("Bottom_Panel/SkillUpgrade_Btn");
        mEnchantButton = (Cyterix.Button)mUI.GetChild("Bottom_Panel/Enhance_Btn");
        // Button states are set here and again on every player level change, so tabs unlock
        // without reopening the screen.
        SetSkillUpgradeAndEnchantOpenState();
        mBasicTrainButton.OnMouseClick += new Button.OnButtonEventFunPtr(OnButtonClick);
        mSkillUpgradeButton.OnMouseClick += new Button.OnButtonEventFunPtr(OnButtonClick);
        mEnchantButton.OnMouseClick += new Button.OnButtonEventFunPtr(OnButtonClick);
        // This handler is attached at construction, while the service handlers are attached in
        // OnInit. OnCompDestroy detaches all four.
        Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += OnPlayerLevelChange;
    }

    protected override void OnInit()
    {
        Cyterix.InstanceService<PlayerItemService>.Instance.OnUseItemFinished += OnCloseUI;
        Cyterix.InstanceService<PlayerPetService>.Instance.OnPetSkillUp += OnPetSkillUp;
        Cyterix.InstanceService<PlayerPetService>.Instance.OnErrorChange += OnErrorCloseUI;
    }

    protected override void OnCompDestroy()
    {
        // Each service is checked before detaching, because services may already be torn down when
        // this component is destroyed.
        if(!Cyterix.InstanceService<PlayerItemService>.IsNull())
        {
            Cyterix.InstanceService<PlayerItemService>.Instance.OnUseItemFinished -= OnCloseUI;
        }
        if(!Cyterix.InstanceService<PlayerDataService>.IsNull())
        {
            Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }
        if(!Cyterix.InstanceService<PlayerPetService>.IsNull())
        {
            Cyterix.InstanceService<PlayerPetService>.Instance.OnPetSkillUp -= OnPetSkillUp;
            Cyterix.InstanceService<PlayerPetService>.Instance.OnErrorChange -= OnErrorCloseUI;
        }
    }

    private void OnBackBtnClick(Button btn)
    {
        // Both save calls run unconditionally. When both convert to 0, nothing is pending and the
        // screen leaves at once. Otherwise, leaving waits for CloseUI.
        int index = 0;
        index += CyterixConvert.ToInt(Cyterix.InstanceService<PlayerPetService>.Instance.SaveAddSkillLevel(this.MonsterData.petData));
        index += CyterixConvert.ToInt(mMonsterData.petData.SaveTrain());
 
        if (index == 0)
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(mPrevPageType, MenuMainUIComp.MainUIEffectState.FadeIn,
                MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, false, null, 2, 1);
        }
        else
        {
            mIsClickClose = true;
        }
    }

    private void OnButtonClick(Button Button)
    {
        // Stays 0 when the clicked tab is already current, so no tab-click event fires. The values
        // 1, 2 and 3 map to basic, skill and enchant. The event fires even if ChangeShowUI
        // deferred the switch.
        int resourceType = 0; 
        if(Button == mBasicTrainButton && mType != MonsterTrainPageType.basic_train)
        {
            ChangeShowUI(MonsterTrainPageType.basic_train);
                 resourceType = 1;
        }
        else if (Button == mSkillUpgradeButton && mType != MonsterTrainPageType.skill)
        {
            ChangeShowUI(MonsterTrainPageType.skill);
	     	    resourceType = 2;
        }
        else if (Button == mEnchantButton && mType != MonsterTrainPageType.enchant)
        {
            ChangeShowUI(MonsterTrainPageType.enchant);
	     	    resourceType = 3;
        }
        if (GameUIEvent.OnTrainTabClick != null && resourceType > 0) {
			 GameUIEvent.OnTrainTabClick (resourceType);
        }
    }

    private void ChangeShowUI(MonsterTrainPageType type)
    {
        bool isChanged = false;
        // Only leaving the basic or skill tab triggers a save. Leaving enchant, or reselecting the
        // current tab, leaves isChanged false.
        if (mType != type && mType == MonsterTrainPageType.basic_train)
        {
            isChanged = mMonsterData.petData.SaveTrain();
        }
        else if (mType != type && mType == MonsterTrainPageType.skill)
        {
            isChanged = Cyterix.InstanceService<PlayerPetService>.Instance.SaveAddSkillLevel(this.MonsterData.petData);
        }

        // Recorded before the check so that a deferred switch can be completed later by CloseUI.
        mChangePageType = type;
        // A true save result means work is still pending, so the screen stays as it is until a
        // service event calls CloseUI. With the same tab, ShowUI still runs again without hiding
        // anything first.
        if (!isChanged)
        {
            if (mType != type)
            {
                HideShowUI();
            }
            mType = type;
            ShowUI();
        }
    }

    private void HideShowUI()
    {
        
        // A pending back click takes priority: the screen navigates to the previous page and
        // clears the flag instead of hiding the current tab.
        if (mIsClickClose)
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(mPrevPageType, MenuMainUIComp.MainUIEffectState.FadeIn,
                MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, false, null, 2, 1);
            mIsClickClose = false;
        }
        else
        {
            switch (mType)
            {
                case MonsterTrainPageType.basic_train:
                    // Argument 2 pairs with the 1 passed in ShowUI for the same event name. The
                    // tab button returns to its normal look.
                    Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoBasicTrainUI", 2, true);
                    mBasicTrainButton.PlayEffectAnimation(GuiState.Normal);
                    break;
                case MonsterTrainPageType.skill:
                    Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoSkillUpgradeUI", 2, true);
                    mSkillUpgradeButton.PlayEffectAnimation(GuiState.Normal);
                    break;
                case MonsterTrainPageType.enchant:
                    Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoStrengthenUI", 2, true);
                    mEnchantButton.PlayEffectAnimation(GuiState.Normal);
                    break;
            }
        }
    }

    private void ShowUI()
    {
        // The title is taken from mType, so mType must be updated before this call.
        SetTitleText();
        switch (mType)
        {
            case MonsterTrainPageType.basic_train:
                Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TrainPet, 0f);
                Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoBasicTrainUI", 1, true);
                mBasicTrainButton.PlayEffectAnimation(GuiState.Press);
                mUI.PlayEffectAnimation(GuiState.Press);
                break;
            case MonsterTrainPageType.skill:
                Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TrainPet, 0f);
                Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoSkillUpgradeUI", 1, true);
                mSkillUpgradeButton.PlayEffectAnimation(GuiState.Press);
                mUI.PlayEffectAnimation(GuiState.Press);
                break;
            case MonsterTrainPageType.enchant:
                Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoStrengthenUI", 1, true);
                Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TrainPet, 0f);
                mEnchantButton.PlayEffectAnimation(GuiState.Press);
                // Unlike the other two tabs, enchant leaves the root panel in its normal state
                // rather than pressed.
                mUI.PlayEffectAnimation(GuiState.Normal);
                break;
        }
    }

    private void SetTitleText()
    {
        mTitleText.TextId = (int) mType;
    }

    public void SetMonsterData(MonsterData monsterData, MenuMainUIComp.PageType prevPageType)
    {
        mMonsterData = monsterData;
        // Skill levels are refreshed before the basic tab is shown, so the first ShowUI reflects
        // them.
        mMonsterData.petData.UpdatePetSkillLevel();
        // This may save and defer if another tab was open. mType is set to basic_train on the next
        // line either way.
        ChangeShowUI(MonsterTrainPageType.basic_train);
        mType = MonsterTrainPageType.basic_train;
        mPrevPageType = prevPageType;
    }

    private void SetSkillUpgradeAndEnchantOpenState()
    {
        // Both buttons are enabled or disabled from the player's unlocked functions.
        mSkillUpgradeButton.IsEnable = Cyterix.InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.skillupgrade);
        mEnchantButton.IsEnable = Cyterix.InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.reinforce);
    }

    private void CloseUI()
    {
        // Any open message box is hidden first. The rest either completes a deferred tab switch
        // or, after a deferred back click, runs HideShowUI, which then navigates back.
        Cyterix.InstanceService<GameMessageBox>.Instance.Hide();
        if (!mIsClickClose)
        {
            // Hides the old tab only when the pending target differs. When they match, ShowUI
            // simply refreshes the current tab.
            if (mType != mChangePageType)
            {
                HideShowUI();
            }
            mType = mChangePageType;
            ShowUI();
        }
        else
        {
            HideShowUI();
        }
    }

    private void OnCloseUI(PetData petData)
    {
        // Runs on every item-use completion raised by the service, whatever pet is passed.
        CloseUI();
    }

    private void OnPetSkillUp(int pet_id)
    {
        CloseUI();
    }

    /// <summary>
    /// Only these error codes finish a pending switch or close. Any other error leaves the screen
    /// waiting for a later event.
    /// </summary>
    private void OnErrorCloseUI(ErrorType errorType, PetData petData)
    {
        switch (errorType)
        {
            case ErrorType.ReachPetReinforceExceedMaxCount:
            case ErrorType.ReachPetReinforceExceedMaxStage:
            case ErrorType.NoPetReinforceExceedBefore:
            case ErrorType.ReinforceReachMaxLevel:
            case ErrorType.CanNotUseMemberOfTeam:
            case ErrorType.CanNotUseMainPet:
            case ErrorType.PlayerPetDoesNotExist:
                CloseUI();
                break;
        }
    }

    /// <summary>
    /// The new level is ignored; the unlock state is read again from the player data service.
    /// </summary>
    private void OnPlayerLevelChange(int level)
    {
        SetSkillUpgradeAndEnchantOpenState();
    }
}
