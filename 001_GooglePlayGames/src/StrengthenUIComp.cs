/*
 * Shows the reinforcement screen for the pet selected in the monster-train info panel: a header
 * with portrait, race, element, name and stars, five stat values, a list box of stat rows, and a
 * reset button whose look follows the total reinforce count. OnConstructor caches the child
 * widgets and the train info component, and OnInit and each later show re-read the pet from that
 * component and redraw. PlayerPetService reinforce, exceed and reset events redraw parts of the
 * screen after a successful result and are ignored on error. TrainAction hands work to a shared
 * select panel, whose show and hide callbacks hide and then reshow this screen as a back step.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

class StrengthenUIComp : CyterixComponent
{
    #region property
    private BaseUI mUi;
    /// <summary>
    /// Returns the pet read from the train info panel in OnInit and on each show; UpdatePetInfo and
    /// UpdatePropertyValue read the pet through this.
    /// </summary>
    public PetData PetData
    {
        get { return mPetData; }
    }
    #endregion
    #region ui property
    private Image mDetailInfoHeadImage;
    private Image mDetailInfoRaceImage;
    private EditText mDetailInfoPetNameEditText;
    private PetStarComp mPetStarComp;
    #endregion

    #region EditText obj
    private EditText mHpText;
    private EditText mAtkText;
    private EditText mMatkText;
    private EditText mDefText;
    private EditText mSpdText;
    #endregion

    private ListBox mStrengthenListBox;
    private PetData mPetData;
    private Dictionary<int, ProgressBar> mProgressBars = new Dictionary<int, ProgressBar>();
    /// <summary>
    /// Read by SetExceedReinforceLimitAndBreakResetOpen, which skips null entries.
    /// </summary>
    private Dictionary<int, Button> mExceedButtons = new Dictionary<int, Button>();

    #region "break" object

    private BaseUI mLimitBreakUI;

    private Button mBreakResetBtn;

    #endregion

    #region component

    private MonsterTrainInfoUIComp mMonsterTrainInfoUIComp;
    private StrengthenAndBreakSelectUIComp mSelectUiComp;
    /// <summary>
    /// Resolved lazily from the GUI service on first use; if the widget is not found it stays null
    /// and the lookup runs again on the next access. The show and hide hooks are set once, when the
    /// component is first found.
    /// </summary>
    private StrengthenAndBreakSelectUIComp SelectUiComp
    {
        get
        {
            if (mSelectUiComp == null)
            {
                BaseUI ui = InstanceService<GuiService>.Instance.GetWidget("StrengthenAndBreakSelectUI_Panel");
                if (ui != null)
                {
                    mSelectUiComp = ui.GetComponent<StrengthenAndBreakSelectUIComp>();
                    //为返回操作添加事件
                    mSelectUiComp.OnUIShow = OnSelectUIShow;
                    mSelectUiComp.OnUIHide = OnSelectUIHide;
                }
            }
            return mSelectUiComp;
        }
    }
    #endregion
    #region override
    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();

        mStrengthenListBox = (ListBox)mUi.GetChild("Strengthen_Listbox");

        Panel headImagePanel = (Panel)mUi.GetChild("HeadImagePanel");
        mDetailInfoHeadImage = (Image)headImagePanel.GetChild("MonsterHead");
        mDetailInfoRaceImage = (Image)headImagePanel.GetChild("PetRace_Image");
        mDetailInfoPetNameEditText = (EditText)headImagePanel.GetChild("PetName_Text");
        mPetStarComp = headImagePanel.GetChild("PetStar").GetComponent<PetStarComp>();
         
        BaseUI strengthenInfoPanel = mUi.GetChild("StrengthenInfoPanel");
        mHpText = (EditText)strengthenInfoPanel.GetChild("HpText");
        mAtkText = (EditText)strengthenInfoPanel.GetChild("AtkText");
        mMatkText = (EditText)strengthenInfoPanel.GetChild("MatkText");
        mDefText = (EditText)strengthenInfoPanel.GetChild("DefText");
        mSpdText = (EditText)strengthenInfoPanel.GetChild("SpdText");

        #region "break" button
        mBreakResetBtn = (Button)mUi.GetChild("ResetBtn");
        mBreakResetBtn.OnMouseClick = OnBreakResetClick;
        #endregion

        // Taken once here; every later read of the selected pet goes through this component's
        // MonsterData, so the MonsterTrainInfoUI_Panel widget has to be found when this component
        // is constructed.
        mMonsterTrainInfoUIComp = InstanceService<GuiService>.Instance.GetWidget("MonsterTrainInfoUI_Panel").GetComponent<MonsterTrainInfoUIComp>();

        mUi.OnVisibleChange = OnUiVisibleChange;
    }

    protected override void OnInit()
    {
        // OnCompDestroy removes these subscriptions.
        InstanceService<PlayerPetService>.Instance.OnReinforce += OnReinforcePetResponse;
        InstanceService<PlayerPetService>.Instance.OnExceedReinforce += OnExceedReinforceLimit;
        InstanceService<PlayerPetService>.Instance.OnResetReinforcePet += OnResetReinforce;

        mPetData = mMonsterTrainInfoUIComp.MonsterData.petData;

        // Adds five items carrying the ints 1 to 5 as their data.
        for (int i = 1; i < 6; ++i)
        {
            mStrengthenListBox.AddItem(i);
        }

        UpdatePetInfo();
        // The total reinforce count chooses the reset button's animation state and whether it is
        // enabled; see UpdateLimitBreakUI.
        UpdateLimitBreakUI(mPetData.PlayerPetRow.getTotalReinforceCount());

        // 教学
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            // During a tutorial the list cannot be dragged; TrainAction turns dragging back on
            // when a row action runs.
            mStrengthenListBox.IsCanDragControl = false;
        }
    }

    protected override void OnCompDestroy()
    {
        // With the pet service already gone there is nothing to unsubscribe from, so the rest is
        // skipped.
        if (InstanceService<PlayerPetService>.IsNull()) return;
        InstanceService<PlayerPetService>.Instance.OnReinforce -= OnReinforcePetResponse;
        InstanceService<PlayerPetService>.Instance.OnExceedReinforce -= OnExceedReinforceLimit;
        InstanceService<PlayerPetService>.Instance.OnResetReinforcePet -= OnResetReinforce;
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }
    }

    private void OnUiVisibleChange(BaseUI ui, bool isVisible)
    {
        // Hiding needs no work; only becoming visible triggers a refresh.
        if (!isVisible) return;

        // The selected pet may have changed while hidden, so it is read again; when it is null the
        // header and reset button keep their old content, but the list is still refreshed.
        mPetData = mMonsterTrainInfoUIComp.MonsterData.petData;
        if (mPetData != null)
        {
            UpdatePetInfo();
        }
        mStrengthenListBox.UpdateAllItem();

        if (mPetData != null)
        {
            UpdateLimitBreakUI(mPetData.PlayerPetRow.getTotalReinforceCount());
        }
    }
    #endregion

    #region private method

    /// <summary>
    /// 更新怪物的详细信息
    /// </summary>
    private void UpdatePetInfo()
    {
        InstanceService<PetService>.Instance.CreatePetImage(mDetailInfoHeadImage, PetData.PetRow.model_id, true);
        // Race values start at 1: race 1 plays GuiState.race_1 and race 3 plays the state two
        // after it.
        mDetailInfoRaceImage.PlayEffectAnimation((GuiState)((int)GuiState.race_1 + ((int)PetData.PetRow.race - 1)));
        // Element values start at 0 as offsets from element_metal, so element 0 plays
        // element_metal and element 2 the state two after it; this plays on the same image right
        // after the race state.
        mDetailInfoRaceImage.PlayEffectAnimation((GuiState)((int)GuiState.element_metal + (int)PetData.PetRow.element));
        mDetailInfoPetNameEditText.Text = Singleton<TextService>.Instance.GetText(PetData.PetRow.text);
        // The star size follows the race image's scale.
        mPetStarComp.SetStar(PetData.StarLevel, mDetailInfoRaceImage.RatioScale);

        UpdatePropertyValue(mHpText, ReinforceType.hp);
        UpdatePropertyValue(mAtkText, ReinforceType.atk);
        UpdatePropertyValue(mMatkText, ReinforceType.matk);
        UpdatePropertyValue(mDefText, ReinforceType.def);
        UpdatePropertyValue(mSpdText, ReinforceType.spd);
    }

    private void UpdatePropertyValue(EditText text, ReinforceType type)
    {
        // Gets one stat's current level, looks up its reinforce_level row and shows that row's
        // value formatted for the stat type; a missing row shows as 0.
        int level = PetData.PlayerPetRow.GetReinforceLevel(type);

        reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(type, level);
        int rowValue = levelRow == null ? 0 : levelRow.value;
        text.Text = NameConvention.GetReinforceValueString(type, rowValue);
    }

    public void TrainAction(ReinforceType type, PetTrainAction action)
    {
        // Fires the select panel's GUI event, then passes the panel the action, the stat and the
        // train panel's current MonsterData.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_StrengthenAndBreakSelectUI", 1, true);
        if (SelectUiComp != null)
        {
            SelectUiComp.SetTrainAction(action, type, mMonsterTrainInfoUIComp.MonsterData);
        }

        // Only reinforce actions notify OnReinforceItemClick, with the stat type as an int.
        if (action == PetTrainAction.reinforce && GameUIEvent.OnReinforceItemClick != null)
        {
            GameUIEvent.OnReinforceItemClick((int)type);
        }

        // Restores the dragging that the tutorial check in OnInit turned off.
        if (!mStrengthenListBox.IsCanDragControl)
        {
            mStrengthenListBox.IsCanDragControl = true;
        }
    }

    private void OnBreakResetClick(Button button)
    {
        // The pet is read at click time and captured by the OK callback, so the reset goes to the
        // pet shown when the dialog opened.
        PetData petData = mMonsterTrainInfoUIComp.MonsterData.petData;

        // The confirmation text is formatted with the pet's reset cost; the cancel path passes no
        // callback.
        string messageContent = CyterixConvert.StringFormat(Singleton<TextService>.Instance.GetText(TextConfig.ConfirmResetExceed),
            petData.GetResetReinforceNeedResource());
        InstanceService<GameMessageBox>.Instance.Show(
            messageContent,
            GameMessageBox.Type.ok_cancel,
            delegate(object userData)
            {
                InstanceService<PlayerPetService>.Instance.ResetReinforce(petData);
            },
            null);
    }

    /// <summary>
    /// 更新突破情况
    /// </summary>
    private void UpdateLimitBreakUI(int stage)
    {
        // The stage is an offset from GuiState.stage_0: a count of 0 plays stage_0 and disables
        // the button, and a count of 2 plays the state two after stage_0 and enables it.
        mBreakResetBtn.PlayEffectAnimation(GuiState.stage_0 + stage);
        mBreakResetBtn.IsEnable = stage > 0;
    }

    private void OnResetReinforce(bool isError, PetData petData)
    {
        if (isError)
        {
            return;
        }

        // This handler redraws only the break stage; the header stats and list rows are left as
        // they are.
        int currentReinforceCount = petData.PlayerPetRow.getTotalReinforceCount();
        UpdateLimitBreakUI(currentReinforceCount);
    }

    private void OnExceedReinforceLimit(bool isError, PetData petData, ReinforceType exceed_type, ReinforceType reinforce_type)
    {
        if (isError)
        {
            return;
        }

        // An exceed result refreshes the list rows and the break stage, using the pet carried by
        // the event.
        int currentReinforceCount = petData.PlayerPetRow.getTotalReinforceCount();
        mStrengthenListBox.UpdateAllItem();
        UpdateLimitBreakUI(currentReinforceCount);
    }

    #endregion

    private void OnReinforcePetResponse(bool isError, PetData petData, ReinforceType type)
    {
        if (isError)
        {
            return;
        }

        // A reinforce success changes stats, so the header, list rows and break stage are all
        // redrawn; the stage is read from mPetData, the pet this panel shows, not from the event
        // argument.
        UpdatePetInfo();
        mStrengthenListBox.UpdateAllItem(); 
        UpdateLimitBreakUI(mPetData.PlayerPetRow.getTotalReinforceCount());
    }

    private void SetExceedReinforceLimitAndBreakResetOpen()
    {
        // One unlock check drives both the reset button and every exceed button.
        bool open = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.exceed_reset_reinforce);
        //突坡和重置都要判断
        mBreakResetBtn.IsEnable = open;
        foreach (Button exceedButton in mExceedButtons.Values)
        {
            if (exceedButton == null) continue;
            exceedButton.IsEnable = open;
        }
    }

    private void OnPlayerLevelChange(int level)
    {
        SetExceedReinforceLimitAndBreakResetOpen();
    }

    #region strengthen and break callback

    /// <summary>
    /// Set as the select panel's show and hide callbacks in SelectUiComp, so this screen hides
    /// while that panel shows and returns when it hides.
    /// </summary>
    private void OnSelectUIShow()
    {
        mUi.IsVisible = false;
    }

    private void OnSelectUIHide()
    {
        //此处也应该显示出宠物详细的ui， 为返回操作服务
        mUi.IsVisible = true;
    }
    #endregion
}
