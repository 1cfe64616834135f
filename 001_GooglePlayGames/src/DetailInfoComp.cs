/*
 * Shows a pet detail panel with a head image, race and element badges, stars, stats, equipment
 * slots, a skill list and a story tab. ShowDetailInformationPanel is the entry point:
 * SetDetailInfoWindow fills everything, builds five SkillPower entries and opens the skill tab.
 * The train and lock buttons appear only for pets owned by the logged-in account. Tabs open
 * through TriggerOpenUI, which swaps GUI events and keeps only the active tab button disabled.
 * Lock toggles are queued in PlayerPetService and handed over by ChangePlayerPetLock when the
 * close button hides the panel.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// One row of the skill list; each list item receives a copy as its data, and OnIntorSkillExecute
/// reads it back.
/// </summary>
internal struct SkillPower
{
    public skill.row SkillRow;
    public int SkillBouns;
    /// <summary>
    /// Displayed power is the table's base attack plus the pet's level bonus, so atk_base 120 with
    /// a bonus of 15 gives 135.
    /// </summary>
    public int Power { get { return SkillRow.atk_base + SkillBouns; } }
    public int Count { get { return SkillRow.count; } }
    public DragItemState DragState;
}

public class DetailInfoComp : AdvanceComponent
{
    public delegate void OnReturnFunPtr();

    private const float HIDE_TIP_BUFFER = 103;

    private BaseUI mUI;
    private BaseUI mDetailInformationPanel;
    private Image mDetailInfoHeadImage;
    private EditText mDetailInfoPetNameEditText;
    private Image mDetailInfoRaceImage;
    private EditText mDetailInfoPetStoryEditText;
    private Button[] mEquipmentButton;
    private int mEquipmentNum = 3;
    private Button mDetailInfoCloseButton;
    private Button mCurrentPetInfoTagButton;
    private Button mBaseInfoButton;
    private BaseUI mPetInfoUI;

    private ListBox mPetInfoListBox;

    private bool mIsDragDetailPetInfo;
    private bool mIsSkillButtonMouseDown;
    private IItem[] mEquipmentItems;
    private bool mIsEquipButtonMouseDown;

    private TipUIComp mTipUIcomp;

    private IconComp[] mIconComp;

    /// <summary>
    /// Fixed slots: 0 attack, 1 magic, 2 buff, 3 ultra and 4 coop, filled by SetDetailInfoWindow.
    /// </summary>
    private SkillPower[] mSkillPowers = new SkillPower[5];

    private PetStarComp mPetStarComp;

    /// <summary>
    /// Name of the GUI event for the open tab; it stays empty until the first tab opens.
    /// </summary>
    private string mStrEvent = string.Empty;

    private SkillTipUIComp mSkillTipUIComp;
    private string mPetStory;
    private float mHideTipBuffer;

    private PetInformationUIComp mPetInformationUIComp;
    private MonsterData mMonsterData;
    private Button mTrainButton;

    public OnReturnFunPtr OnReturn;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // This is the same BaseUI as mUI, and the code below uses both names.
        mDetailInformationPanel = GetComponent<BaseUI>();
        mDetailInformationPanel.OnVisibleChange = OnVisibleChange;
        mPetInfoUI = mDetailInformationPanel.GetChild("Information_Panel");
        var detailInfoPanel = (Panel)mPetInfoUI.GetChild("MonsterHead_Panel");
        mDetailInfoHeadImage = (Image)detailInfoPanel.GetChild("MonsterHead_Image");
        mDetailInfoRaceImage = (Image)detailInfoPanel.GetChild("PetRace_Image");
        mDetailInfoPetNameEditText = (EditText)detailInfoPanel.GetChild("PetNameBoard/PetName_Text");
        mPetStarComp = detailInfoPanel.GetChild("PetStar").GetComponent<PetStarComp>();
        mPetInformationUIComp = (mPetInfoUI.GetChild("Data_Panel")).GetComponent<PetInformationUIComp>();

        mPetInfoListBox = (ListBox)mUI.GetChild("PetInfo_ListBox");
        mPetInfoListBox.OnItemExecute = OnIntorSkillExecute;
        mSkillTipUIComp = mDetailInformationPanel.GetChild("SkillInfo_Tip").GetComponent<SkillTipUIComp>();

        mEquipmentButton = new Button[mEquipmentNum];
        mEquipmentButton[0] = (Button)mPetInfoUI.GetChild("Equipment1_Button");
        mEquipmentButton[1] = (Button)mPetInfoUI.GetChild("Equipment2_Button");
        mEquipmentButton[2] = (Button)mPetInfoUI.GetChild("Equipment3_Button");

        mIconComp = new IconComp[mEquipmentNum];

        // Button i, icon i and mEquipmentItems[i] share an index, which is how the press handler
        // finds the item for a button.
        for (var i = 0; i < mEquipmentNum; i++)
        {
            mEquipmentButton[i].OnMousePress = OnEquipmentButtonPress;
            mEquipmentButton[i].OnMouseRelease = OnEquipmentButtonRelease;
            mEquipmentButton[i].OnMouseExit = OnEquipmentButtonExit;
            mIconComp[i] = mEquipmentButton[i].GetChild("EquipmentItem_Icon").GetComponent<IconComp>();
        }
        var tipSkillInfo = mDetailInformationPanel.GetChild("TipInfo_ProtoTip");
        // The equipment tip component is looked up only if that child exists.
        if (tipSkillInfo != null)
        {
            mTipUIcomp = tipSkillInfo.GetComponent<TipUIComp>();
        }
        mDetailInfoCloseButton = (Button)mDetailInformationPanel.GetChild("BottomBg_Image/Close_Button");
        mDetailInfoCloseButton.OnMouseClick = OnCloseButtonClick;

        var Story_Btn = (Button)mDetailInformationPanel.GetChild("BottomBg_Image/Story_Btn");
        Story_Btn.OnMouseClick = OnStoryButtonClick;

        mBaseInfoButton = (Button)mDetailInformationPanel.GetChild("BottomBg_Image/Skill_Btn");
        mBaseInfoButton.OnMouseClick = OnSkillButtonClick;

        mTrainButton = (Button)mDetailInformationPanel.GetChild("BottomBg_Image/Train_Btn");
        mTrainButton.OnMouseClick = OnTrainButtonClick;
        mLockButton = (Button)mPetInfoUI.GetChild("Data_Panel/AdditionalFunctionBg/Lock_Btn");
        mLockButton.OnMouseClick = OnLockButtonClick;
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible) { }
    }

    private void OnCloseButtonClick(Button btn)
    {
        mDetailInformationPanel.IsVisible = false;
        // The pending lock list is checked before ChangePlayerPetLock is called. The team
        // selector's monster list is refreshed only when some lock changed and the selector widget
        // is found.
        if (InstanceService<PlayerPetService>.Instance.PetChangedLockList.Count > 0)
        {
            var teamSelector = InstanceService<GuiService>.Instance.GetWidget("TeamSelector_Panel");
            var teamSelectorUiComp = teamSelector != null ? teamSelector.GetComponent<TeamSelectorUIComp>() : null;
            if (teamSelectorUiComp != null)
            {
                teamSelectorUiComp.UpdateSelectedMonsterInMonsterList();
            }
        }

        InstanceService<PlayerPetService>.Instance.ChangePlayerPetLock();
        if (OnReturn != null)
        {
            OnReturn();
        }
    }

    private void OnSkillButtonClick(Button btn)
    {
        SetSkillInfo(btn);
    }

    private void OnStoryButtonClick(Button btn)
    {
        TriggerOpenUI("Event_PetStoryUI", btn);
        // The story text control is found on first use and then cached; the text itself comes from
        // mPetStory, which SetDetailInfoWindow sets.
        if (mDetailInfoPetStoryEditText == null)
        {
            mDetailInfoPetStoryEditText = (EditText)mUI.GetChild("PetStoryBgUp_Image/StoryContent_Text");
        }
        mDetailInfoPetStoryEditText.Text = mPetStory;
    }

    private void OnEquipmentButtonPress(Button btn)
    {
        // The flag ignores further press events until a release or exit clears it, so the tip is
        // set once per press.
        if (!mIsEquipButtonMouseDown)
        {
            mIsEquipButtonMouseDown = true;

            for (var i = 0; i < mEquipmentNum; i++)
            {
                if (btn == mEquipmentButton[i])
                {
                    // The tip position is the button's offset from the panel, not a screen
                    // position.
                    var dif = btn.RealPos - mUI.RealPos;

                    mTipUIcomp.SetTip(dif, mEquipmentItems[i]);
                    break;
                }
            }
        }
    }

    private void OnEquipmentButtonRelease(Button btn)
    {
        mIsEquipButtonMouseDown = false;
        mTipUIcomp.IsVisible = false;
    }

    private void OnEquipmentButtonExit(Button btn)
    {
        mIsEquipButtonMouseDown = false;
        mTipUIcomp.IsVisible = false;
    }

    private void OnIntorSkillExecute(ListItem listItem, object userData)
    {
        // userData is the boxed SkillPower that SetSkillInfo added. A press shows the tip, a
        // release hides it, and other drag states do nothing.
        var skillData = (SkillPower)userData;
        if (skillData.DragState == DragItemState.press)
        {
            var button = listItem.GetComponent<Button>();
            var posTip = Vector2.zero;
            if (button != null)
            {
                posTip = button.RealPos - mUI.RealPos;
            }
            // Skill types outside the switch fall back to the attack tip.
            var type = PetData.PetSkillType.atk_skill;
            switch (skillData.SkillRow.type)
            {
                case skill.SkillType.normal:
                    type = PetData.PetSkillType.atk_skill;
                    break;
                case skill.SkillType.magic:
                    type = PetData.PetSkillType.magic_skill;
                    break;
                case skill.SkillType.buff:
                    type = PetData.PetSkillType.buff_skill;
                    break;
                case skill.SkillType.ultra:
                    type = PetData.PetSkillType.ultra_skill;
                    break;
                case skill.SkillType.coop:
                    type = PetData.PetSkillType.coop_skill;
                    break;
            }
            mSkillTipUIComp.SetTip(posTip, type);
        }
        else if (skillData.DragState == DragItemState.release)
        {
            mSkillTipUIComp.IsVisible = false;
        }
    }

    //训练
    public void OnTrainButtonClick(Button button)
    {
        // Does nothing if the team selector widget is not found.
        var teamSelector = InstanceService<GuiService>.Instance.GetWidget("TeamSelector_Panel");
        var teamSelectorUiComp = teamSelector != null ? teamSelector.GetComponent<TeamSelectorUIComp>() : null;
        if (teamSelectorUiComp != null)
        {
            teamSelectorUiComp.OpenTrainUI(mMonsterData);
        }

    }

    private void OnLockButtonClick(Button button)
    {
        // Any positive is_lock becomes 0 and anything else becomes 1. The change is only queued
        // here and is handed over when the panel closes.
        mMonsterData.petData.PlayerPetRow.is_lock = mMonsterData.petData.PlayerPetRow.is_lock > 0 ? 0 : 1;
        InstanceService<PlayerPetService>.Instance.AddChangePetLock(mMonsterData.petData.PlayerPetID);
        // ML marks a locked pet and XS an unlocked one; ShowDetailInformationPanel uses the same
        // mapping.
        button.PlayEffectAnimation(mMonsterData.petData.PlayerPetRow.is_lock > 0 ? GuiState.ML : GuiState.XS);
    }

    public void ShowDetailInformationPanel(MonsterData monsterData, int player_level)
    {
        if (monsterData == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.all, CyterixDebug.Level.error, "DetailInfoComp => ShowDetailInformationPanel : monsterData is Null!!!!");
        }
        // SetDetailInfoWindow runs before mMonsterData is replaced and reads only its argument.
        mSkillTipUIComp.PetSkillData = monsterData.petData;
        SetDetailInfoWindow(monsterData, player_level);

        mDetailInformationPanel.PlayEffectAnimation(GuiState.Default);

        mMonsterData = monsterData;

        // Train and lock are offered only when the pet's account_id matches the SmartFox account
        // id.
        mTrainButton.IsVisible = mMonsterData.petData.PlayerPetRow.account_id == InstanceService<SmartFoxService>.Instance.AccountId;
        mLockButton.IsVisible = mMonsterData.petData.PlayerPetRow.account_id == InstanceService<SmartFoxService>.Instance.AccountId;
        if(mLockButton.IsVisible)
            mLockButton.PlayEffectAnimation(mMonsterData.petData.PlayerPetRow.is_lock > 0 ? GuiState.ML : GuiState.XS);
    }
    private Button mLockButton;
    public void SetVisible(bool isVisible)
    {
        mDetailInformationPanel.IsVisible = isVisible;
    }

    private void SetDetailInfoWindow(MonsterData monsterData, int player_level)
    {
        InstanceService<PetService>.Instance.CreatePetImage(mDetailInfoHeadImage,
            monsterData.petData.PetId, true);
        // Race values start at 1 and map to consecutive states from DevilWizard_Big, so race 3
        // plays DevilWizard_Big + 2. Element values start at 0 and map from
        // PetElementBg_Thunder_Big. Both animations are played on the same image, one after the
        // other.
        mDetailInfoRaceImage.PlayEffectAnimation(GuiState.DevilWizard_Big + (int)monsterData.petData.PetRow.race - 1);
        mDetailInfoRaceImage.PlayEffectAnimation(GuiState.PetElementBg_Thunder_Big + (int)monsterData.petData.PetRow.element);
        mDetailInfoPetNameEditText.Text = Singleton<TextService>.Instance.GetText(monsterData.petData.PetRow.text);
        mPetStarComp.SetStar(monsterData.petData.StarLevel,mDetailInfoRaceImage.RatioScale);
        mPetInformationUIComp.ShowInfotData(monsterData.petData, player_level);
        // Skill levels are refreshed before they are copied into the list entries below.
        monsterData.petData.UpdatePetSkillLevel();
        var skillTable = InstanceService<TableService>.Instance.GetTable(typeof(skill));
        var skillRow = (skill.row)skillTable.Find(monsterData.petData.PetRow.atk_skill_id);
        mSkillPowers[0].SkillRow = skillRow;
        mSkillPowers[0].SkillRow.level = monsterData.petData.PlayerPetRow.atk_skill_level;
        mSkillPowers[0].SkillBouns = monsterData.petData.PlayerPetRow.atk_skill_level_bonus.power;
        skillRow = (skill.row)skillTable.Find(monsterData.petData.PetRow.magic_skill_id);
        mSkillPowers[1].SkillRow = skillRow;
        mSkillPowers[1].SkillBouns = monsterData.petData.PlayerPetRow.magic_skill_level_bonus.power;
        mSkillPowers[1].SkillRow.level = monsterData.petData.PlayerPetRow.magic_skill_level;
        skillRow = (skill.row)skillTable.Find(monsterData.petData.PetRow.buff_skill_id);
        mSkillPowers[2].SkillRow = skillRow;
        // Buff and coop entries get no bonus, so their Power is the base value alone; the coop
        // level is set to 0.
        mSkillPowers[2].SkillBouns = 0;
        mSkillPowers[2].SkillRow.level = monsterData.petData.PlayerPetRow.buff_skill_level;
        skillRow = (skill.row)skillTable.Find(monsterData.petData.PetRow.ultra_skill_id);
        mSkillPowers[3].SkillRow = skillRow;
        mSkillPowers[3].SkillBouns = monsterData.petData.PlayerPetRow.ultra_skill_level_bonus.power;
        mSkillPowers[3].SkillRow.level = monsterData.petData.PlayerPetRow.ultra_skill_level;
        skillRow = (skill.row)skillTable.Find(monsterData.petData.PetRow.coop_skill_id);
        mSkillPowers[4].SkillRow = skillRow;
        mSkillPowers[4].SkillBouns = 0;
        mSkillPowers[4].SkillRow.level = 0;
        // Opening the skill tab here makes it the first view each time the panel is filled.
        SetSkillInfo(mBaseInfoButton);
        SetEquipment(monsterData);

        mPetStory = Singleton<TextService>.Instance.GetText(monsterData.petData.PetRow.story_text);
    }

    private void SetEquipment(MonsterData monsterData)
    {
        var equips = monsterData.petData.PlayerPetRow.GetEquips(monsterData.petData.Ascription);
        // The item array is created on the first call with that call's length and then reused.
        // equips must not hold more than mEquipmentNum entries, because the buttons and icons
        // share its index.
        if (mEquipmentItems == null)
        {
            mEquipmentItems = new IItem[equips.Length];
        }
        for (var i = 0; i < equips.Length; i++)
        {
            if (equips[i] == null)
            {
                mEquipmentButton[i].PlayEffectAnimation(GuiState.Default);
            }
            else
            {
                mIconComp[i].SetItemIcon(equips[i]);
                mEquipmentButton[i].PlayEffectAnimation(GuiState.UnitBg_Equip_Icon);
            }
            mEquipmentItems[i] = equips[i];
        }

        // Equip counts of one to three pick a layout state; any other count leaves the current
        // layout in place.
        switch (monsterData.petData.PetRow.max_equip_count)
        {
            case 1:
                mPetInfoUI.PlayEffectAnimation(GuiState.Default);
                break;
            case 2:
                mPetInfoUI.PlayEffectAnimation(GuiState.PlayerInfo_EquipField2);
                break;
            case 3:
                mPetInfoUI.PlayEffectAnimation(GuiState.PlayerInfo_EquipField3);
                break;
        }
    }

    private void TriggerOpenUI(string strEvent, Button btn)
    {
        // The previous tab's event is fired with 2 before the new one is fired with 1.
        if (!string.IsNullOrEmpty(mStrEvent) && mStrEvent != string.Empty)
        {
            mUI.TriggerGuiEvent(mStrEvent, 2, true);
        }
        mStrEvent = strEvent;
        mUI.TriggerGuiEvent(mStrEvent, 1, true);
        if (mCurrentPetInfoTagButton != null)
        {
            // Re-enables the previous tab button and disables the new one, so the open tab cannot
            // be clicked again.
            mCurrentPetInfoTagButton.IsEnable = true;
        }
        mCurrentPetInfoTagButton = btn;
        mCurrentPetInfoTagButton.IsEnable = false;

        mHideTipBuffer = HIDE_TIP_BUFFER;
    }

    private void SetSkillInfo(Button btn)
    {
        TriggerOpenUI("Event_PetBaseInfoUI", btn);

        // The list is cleared first, so afterwards it holds exactly the five current entries.
        mPetInfoListBox.CleanItem();

        mPetInfoListBox.AddItems(mSkillPowers);
    }
}
