/*
 * Drives a pet training detail panel. OnConstructor looks up child widgets by path and wires the
 * button handlers. OnInit, and every later show, reads MonsterData from the parent
 * MonsterTrainInfoUIComp and fills the head, stats, equipment slots, six training-food slots and
 * lock state. A food-slot click opens an eat, choose-food or item-detail sub-panel, and the eat
 * callback OnFeedItem records the food, refreshes the slots and staggers stat-increase effects.
 * After an upgrade-star click, the service's OnUpgradePetResponse starts a timed effect sequence,
 * and the end of the base UI animation refreshes the food slots and hides the waiting box.
 */
using System;
using UnityEngine;
using Cyterix;

public class MonsterTrainInfoBasicTrainUIComp : CyterixComponent
{
    /// <summary>
    /// Equipment slot count, used to size mEquipmentButton and to bound the wiring loop. mIconComp
    /// and mEquipItemEffectPanel are sized with a literal 3 and must stay equal to it.
    /// </summary>
    private const int mEquipmentNum = 3;

    private BaseUI mUI;
    private Image mDetailInfoHeadImage;
    private Image mDetailInfoRaceImage;
    private EditText mDetailInfoPetNameEditText;
    private PetStarComp mPetStarComp;
    private EditText mDetailInfoHpEditText;
    private EditText mDetailInfoAtkEditText;
    private EditText mDetailInfoDefEditText;
    private EditText mDetailInfoSpdEditText;
    private EditText mDetailInfoMatkEditText;
    private Image mMaxImage;
    private PetInformationUIComp mPetInformationUIComp;
    private Panel mEquipmentPanel;
    private Panel mHeadPanel;
    private Panel mEatFoodToUpgradeStarEffectPanel;
    private Button[] mEquipmentButton;
    private IconComp[] mIconComp;
    /// <summary>
    /// Six training-food slots indexed 0 to 5. CheckCanUpgradeStar and CheckFeedCount also loop
    /// over a literal 6. Index 5 gets special handling when the food row has no fixed item for it.
    /// </summary>
    private MonsterTrainListItemComp.MonsterTrainCommon[] mTrainFoodButtons = new MonsterTrainListItemComp.MonsterTrainCommon[6];
    /// <summary>
    /// Effect panel for each food slot, played by OnFeedItem on the slot that was just fed.
    /// </summary>
    private Panel[] mTrainFoodItemEffectPanel = new Panel[6];
    /// <summary>
    /// Effect panel for each equipment slot, played by ChangeEquip when the changed slot ends up
    /// holding an item.
    /// </summary>
    private Panel[] mEquipItemEffectPanel = new Panel[3];
    private Button mUpgradeStarButton;
    private Image mUpgradeStarProgressImage;

    /// <summary>
    /// Per-stat upgrade effects, delayed and played by SetMonserBasicElement only for stats that
    /// rose; hidden again when the panel is hidden.
    /// </summary>
    private BaseUI mEffectHP;
    private BaseUI mEffectSPD;
    private BaseUI mEffectATK;
    private BaseUI mEffectMATK;
    private BaseUI mEffectDEF;
    private Button mLockButton;

    /// <summary>
    /// Equipment slot index set by OnEquipmentButtonRelease and read by ChangeEquip, so ChangeEquip
    /// refers to slot 0 until some slot has been released.
    /// </summary>
    private int mCurrentClickedPetEquipPos;

    /// <summary>
    /// Parent component that holds MonsterData and the equip-change, eat, choose-eat and
    /// item-detail sub-panels every handler here goes through.
    /// </summary>
    private MonsterTrainInfoUIComp mMonsterTrainInfoUIComp;

    public int CurrentClickedPetEquipPos
    {
        get
        {
            return mCurrentClickedPetEquipPos;
        }
    }

    public MonsterTrainInfoUIComp MonsterTrainInfoUIComp
    {
        get
        {
            return mMonsterTrainInfoUIComp;
        }
    }

    protected override void OnConstructor()
    {
        BaseUI baseUI = GetComponent<BaseUI>();
        // The visibility hook reloads the pet data on show and clears stat text and effects on
        // hide.
        baseUI.OnVisibleChange = new BaseUI.OnVisibleChangedFunPtr(OnBaseUIVisibleChange);
        mUI = baseUI;
        // Called when the base UI finishes an animation; this ends the upgrade sequence started by
        // OnUpgradePetFinished.
        mUI.OnPlayAnimationFinish = new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayBaseUIAnimationFinished);

        Panel headPanel = baseUI.GetChild("HeadImagePanel") as Panel;
        mHeadPanel = headPanel;
        mDetailInfoHeadImage = headPanel.GetChild("MonsterHead") as Image;
        mDetailInfoRaceImage = headPanel.GetChild("PetRace_Image") as Image;
        mDetailInfoPetNameEditText = headPanel.GetChild("PetName_Text") as EditText;
        // Star display, set here on load and again by PlayChangeStarEffect after an upgrade.
        mPetStarComp = headPanel.GetChild("PetStar").GetComponent<PetStarComp>();

        mEatFoodToUpgradeStarEffectPanel = headPanel.GetChild("EatFoodEffectPanel") as Panel;

        BaseUI upgradeStarEffectPanel = headPanel.GetChild("UpgradeEffect_Panel");
        mEffectHP = upgradeStarEffectPanel.GetChild("hp");
        mEffectSPD = upgradeStarEffectPanel.GetChild("spd");
        mEffectATK = upgradeStarEffectPanel.GetChild("atk");
        mEffectMATK = upgradeStarEffectPanel.GetChild("matk");
        mEffectDEF = upgradeStarEffectPanel.GetChild("def");

        mPetInformationUIComp = baseUI.GetChild("Data_Panel").GetComponent<PetInformationUIComp>();

        mDetailInfoHpEditText = baseUI.GetChild("Data_Panel/DataContent_Panel/Hp_Value_EditText") as EditText;
        mDetailInfoAtkEditText = baseUI.GetChild("Data_Panel/DataContent_Panel/AtkValue_Text") as EditText;
        mDetailInfoDefEditText = baseUI.GetChild("Data_Panel/DataContent_Panel/DefValue_Text") as EditText;
        mDetailInfoSpdEditText = baseUI.GetChild("Data_Panel/DataContent_Panel/SpdValue_Text") as EditText;
        mDetailInfoMatkEditText = baseUI.GetChild("Data_Panel/DataContent_Panel/MatkValue_Text") as EditText;

        mEquipmentPanel = baseUI.GetChild("Equip_Panel") as Panel;
        mEquipmentButton = new Button[mEquipmentNum];
        mEquipmentButton[0] = mEquipmentPanel.GetChild("Equipment1_Button") as Button;
        mEquipmentButton[1] = mEquipmentPanel.GetChild("Equipment2_Button") as Button;
        mEquipmentButton[2] = mEquipmentPanel.GetChild("Equipment3_Button") as Button;
        // Sized with a literal 3; the loop below fills all mEquipmentNum entries, so the two must
        // match.
        mIconComp = new IconComp[3];
        for (int i = 0; i < mEquipmentNum; ++i)
        {
            mEquipmentButton[i].OnMouseRelease = new Button.OnButtonEventFunPtr(OnEquipmentButtonRelease);
            mIconComp[i] = mEquipmentButton[i].GetChild("EquipmentItem_Icon").GetComponent<IconComp>();
            mEquipItemEffectPanel[i] = mEquipmentButton[i].GetChild("effect_panel") as Panel;
        }

        // The parent is searched only if not already set; every data access in this class goes
        // through it.
        if (mMonsterTrainInfoUIComp == null)
            mMonsterTrainInfoUIComp = baseUI.GetComponentInParent<MonsterTrainInfoUIComp>();

        for (int i = 0; i < mTrainFoodButtons.Length; ++i)
        {
            // Food buttons are named CustomButton_1 to CustomButton_6, so slot i maps to the name
            // with suffix i + 1.
            BaseUI foodBaseUI = baseUI.GetChild("MonsterFeedBg/CustomButton_" + (i + 1));
            mTrainFoodButtons[i] = new MonsterTrainListItemComp.MonsterTrainCommon(foodBaseUI);
            mTrainFoodButtons[i].Button.OnMouseClick = new Button.OnButtonEventFunPtr(OnEatFoodButtonClick);
            mTrainFoodItemEffectPanel[i] = mTrainFoodButtons[i].Button.GetChild("effect_panel") as Panel;
        }

        mUpgradeStarButton = baseUI.GetChild("MonsterFeedBg/Upstar_Btn") as Button;
        mUpgradeStarButton.OnMouseClick = new Button.OnButtonEventFunPtr(OnUpgradeStarClick);
        mUpgradeStarProgressImage = mUI.GetChild("Progress_Image") as Image;
        mMaxImage = mUI.GetChild("MaxImage") as Image;

        mLockButton = mUI.GetChild("Data_Panel/AdditionalFunctionBg/Lock_Btn") as Button;
        mLockButton.OnMouseClick = new Button.OnButtonEventFunPtr(OnLockButtonClick);
    }

    /// <summary>
    /// Fills the UI once, then subscribes to upgrade responses. OnCompDestroy removes the
    /// subscription.
    /// </summary>
    protected override void OnInit()
    {
        SetMonsterInfo();
        InstanceService<PlayerItemService>.Instance.OnUpgradePetResponse += OnUpgradePetFinished;
    }

    protected override void OnCompDestroy()
    {
        // Unsubscribes only while the service still exists, so teardown order does not matter.
        if (!InstanceService<PlayerItemService>.IsNull())
        {
            InstanceService<PlayerItemService>.Instance.OnUpgradePetResponse -= OnUpgradePetFinished;
        }
    }

    /// <summary>
    /// On show, rebuilds everything from MonsterData. On hide, hides the five upgrade effects and
    /// blanks the stat texts, which SetBasicElementTextAndPlayAnim later reads back as the previous
    /// value.
    /// </summary>
    public void OnBaseUIVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            SetMonsterInfo();
        }
        else
        {
            mEffectHP.IsVisible = false;
            mEffectATK.IsVisible = false;
            mEffectDEF.IsVisible = false;
            mEffectSPD.IsVisible = false;
            mEffectMATK.IsVisible = false;

            mDetailInfoHpEditText.Text = string.Empty;
            mDetailInfoAtkEditText.Text = string.Empty;
            mDetailInfoDefEditText.Text = string.Empty;
            mDetailInfoSpdEditText.Text = string.Empty;
            mDetailInfoMatkEditText.Text = string.Empty;

            // Runs on every hide. OnLockButtonClick has already passed toggled pet ids to
            // AddChangePetLock while the panel was open.
            InstanceService<PlayerPetService>.Instance.ChangePlayerPetLock();
        }
    }

    /// <summary>
    /// Public refresh of the whole panel from the parent's current MonsterData: head image, race
    /// and element, name, stars, stats, equipment, food slots and lock.
    /// </summary>
    public void SetMonsterInfo()
    {
        MonsterData monsterData = this.mMonsterTrainInfoUIComp.MonsterData;

        InstanceService<PetService>.Instance.CreatePetImage(mDetailInfoHeadImage, monsterData.petData.PetRow.model_id, true);
        // Race maps to STATE_00 + race - 1, so race 1 shows STATE_00 and race 3 shows STATE_02.
        mDetailInfoRaceImage.PlayEffectAnimation(GuiState.STATE_00 + (int)(monsterData.petData.PetRow.race) - 1);
        // Element is offset from STATE_06 on the same image, so element 0 shows STATE_06 and
        // element 2 shows STATE_08.
        mDetailInfoRaceImage.PlayEffectAnimation(GuiState.STATE_06 + (int)(monsterData.petData.PetRow.element));
        mDetailInfoPetNameEditText.Text = Singleton<TextService>.Instance.GetText(monsterData.petData.PetRow.text);
        mPetStarComp.SetStar(monsterData.petData.PlayerPetRow.star_level, 1f);

        SetMonsterData(monsterData);
        SetEquipmentImage(monsterData);
        SetTrainFoodData(monsterData);

        // The lock state selects the button look: is_lock 0 gives STATE_00 and 1 gives STATE_01.
        mLockButton.PlayEffectAnimation(GuiState.STATE_00 + monsterData.petData.PlayerPetRow.is_lock);
    }

    /// <summary>
    /// Toggles the lock locally and updates the button at once; PlayerPetService receives the pet
    /// id now and is told to apply the change when the panel hides.
    /// </summary>
    private void OnLockButtonClick(Button button)
    {
        MonsterData monsterData = this.mMonsterTrainInfoUIComp.MonsterData;
        // Any positive is_lock becomes 0 and anything else becomes 1, so 2 turns into 0 and 0
        // turns into 1.
        monsterData.petData.PlayerPetRow.is_lock = monsterData.petData.PlayerPetRow.is_lock > 0 ? 0 : 1;
        InstanceService<PlayerPetService>.Instance.AddChangePetLock(monsterData.petData.PlayerPetID);
        button.PlayEffectAnimation(GuiState.STATE_00 + monsterData.petData.PlayerPetRow.is_lock);
    }

    /// <summary>
    /// Delegates the stat display to PetInformationUIComp, passing the player's own level as well;
    /// ChangeEquip also calls it after an equipment change.
    /// </summary>
    private void SetMonsterData(MonsterData monsterData)
    {
        mPetInformationUIComp.ShowInfotData(monsterData.petData, InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);
    }

    /// <summary>
    /// Called after a feed. Writes each stat, including train-food bonuses, and staggers the
    /// effects of only the stats that rose. Example: if hp and def rose but atk did not, the hp
    /// effect starts after delay 0, the def effect after 0.1, and the progress image after 0.2.
    /// </summary>
    private void SetMonserBasicElement()
    {
        PetElement petBasicElementDataWithTrainFoods = this.mMonsterTrainInfoUIComp.MonsterData.petData.GetBasicPetElementDataWithTrainFoods();
        // Counts the stats that rose so far; each rise pushes the next effect back by one step.
        int count = 0;
        if (SetBasicElementTextAndPlayAnim(mDetailInfoHpEditText, petBasicElementDataWithTrainFoods.hp,
            delegate
            {
                mEffectHP.PlayEffectAnimation(GuiState.STATE_00);
            }
            , GetDelayTime(count)))
        {
            count++;
        }
        if (SetBasicElementTextAndPlayAnim(mDetailInfoAtkEditText, petBasicElementDataWithTrainFoods.atk,
            delegate
            {
                mEffectATK.PlayEffectAnimation(GuiState.STATE_00);
            }, GetDelayTime(count)))
        {
            count++;
        }
        if (SetBasicElementTextAndPlayAnim(mDetailInfoDefEditText, petBasicElementDataWithTrainFoods.def,
            delegate
            {
                mEffectDEF.PlayEffectAnimation(GuiState.STATE_00);
            }, GetDelayTime(count)))
        {
            count++;
        }
        if (SetBasicElementTextAndPlayAnim(mDetailInfoSpdEditText, petBasicElementDataWithTrainFoods.spd,
            delegate
            {
                mEffectSPD.PlayEffectAnimation(GuiState.STATE_00);
            }, GetDelayTime(count)))
        {
            count++;
        }
        if (SetBasicElementTextAndPlayAnim(mDetailInfoMatkEditText, petBasicElementDataWithTrainFoods.matk,
            delegate
            {
                mEffectMATK.PlayEffectAnimation(GuiState.STATE_00);
            }, GetDelayTime(count)))
        {
            count++;
        }

        DelayMethod(delegate
        {
            // The progress image goes to STATE_10 plus the number of fed slots, so 3 fed slots
            // give STATE_13. This is unlike SetTrainFoodData, which uses STATE_00 as the base.
            mUpgradeStarProgressImage.PlayEffectAnimation(GuiState.STATE_10 + CheckFeedCount());
        }, GetDelayTime(count));
    }

    /// <summary>
    /// Delay step of 0.1 per index, in DelayMethod's units: 0 gives 0 and 3 gives 0.3.
    /// </summary>
    private float GetDelayTime(int i)
    {
        return i * 0.1f;
    }

    /// <summary>
    /// Treats the text already shown as the previous value. It animates only when that value is
    /// positive and lower than the new one, always writes the new value, and returns whether it
    /// animated. Example: text "120" with value 135 animates and returns true; "135" with 135, or a
    /// text read as 0 or less, does neither.
    /// </summary>
    private bool SetBasicElementTextAndPlayAnim(EditText editText, int value, CyterixComponent.OnTaskTickFunPtr call, float delay)
    {
        bool ret = false;
        int textNum = CyterixConvert.ToInt(editText.Text);
        if (textNum < value && textNum > 0)
        {
            editText.PlayEffectAnimation(GuiState.STATE_00);
            // Only the stat-specific effect is delayed; the text animation above starts
            // immediately.
            DelayMethod(call, delay);
            ret = true;
        }

        editText.Text = value.ToString();
        return ret;
    }

    /// <summary>
    /// Finds which equipment slot was released, stores its index for ChangeEquip and opens the
    /// equip-change UI.
    /// </summary>
    private void OnEquipmentButtonRelease(Button button)
    {
        for (int i = 0; i < mEquipmentButton.Length; ++i)
        {
            if (mEquipmentButton[i] == button)
            {
                mCurrentClickedPetEquipPos = i;
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ChangeMonsterEquipUI", 1, true);
                if (MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp != null)
                {
                    // Adds the show and hide handlers on every release; OnChangeMonsterEquipHide
                    // removes them again.
                    MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp.OnChangeMonsterEquipShow += this.OnChangeMonsterEquipShow;
                    MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp.OnChangeMonsterEquipHide += this.OnChangeMonsterEquipHide;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes every equip slot the pet row reports. Empty slots show STATE_00, and filled slots
    /// get an icon and STATE_01. The row's equip count must not exceed the three buttons.
    /// </summary>
    private void SetEquipmentImage(MonsterData monsterData)
    {
        for (int i = 0; i < monsterData.petData.PlayerPetRow.GetEquips(PetAscription.self).Length; ++i)
        {
            item_equip.row equipRow = this.mMonsterTrainInfoUIComp.MonsterData.petData.GetEquip(i);
            if (equipRow == null)
            {
                mEquipmentButton[i].PlayEffectAnimation(GuiState.STATE_00);
            }
            else
            {
                IItem equipItem = equipRow;
                mIconComp[i].SetItemIcon(equipItem);
                mEquipmentButton[i].PlayEffectAnimation(GuiState.STATE_01);
            }
        }

        // max_equip_count 1 to 3 selects panel layout STATE_00 to STATE_02; any other value leaves
        // the panel's current state as it is.
        switch (monsterData.petData.PetRow.max_equip_count)
        {
            case 1:
                mEquipmentPanel.PlayEffectAnimation(GuiState.STATE_00);
                break;
            case 2:
                mEquipmentPanel.PlayEffectAnimation(GuiState.STATE_01);
                break;
            case 3:
                mEquipmentPanel.PlayEffectAnimation(GuiState.STATE_02);
                break;
        }
    }

    /// <summary>
    /// Refreshes only the slot stored by the last OnEquipmentButtonRelease, plays that slot's
    /// effect when it now holds an item, then reloads the stats.
    /// </summary>
    public void ChangeEquip()
    {
        item_equip.row equipRow = this.mMonsterTrainInfoUIComp.MonsterData.petData.GetEquip(CurrentClickedPetEquipPos);
        if (equipRow == null)
        {
            mEquipmentButton[CurrentClickedPetEquipPos].PlayEffectAnimation(GuiState.STATE_00);
        }
        else
        {
            IItem equipItem = equipRow;
            mIconComp[CurrentClickedPetEquipPos].SetItemIcon(equipItem);
            mEquipmentButton[CurrentClickedPetEquipPos].PlayEffectAnimation(GuiState.STATE_01);
            mEquipItemEffectPanel[CurrentClickedPetEquipPos].PlayEffectAnimation(GuiState.STATE_00);
        }

        this.SetMonsterData(this.mMonsterTrainInfoUIComp.MonsterData);
    }


    /// <summary>
    /// While the equip-change UI shows, this panel's GUI event is set to 2;
    /// OnChangeMonsterEquipHide sets it back to 1.
    /// </summary>
    private void OnChangeMonsterEquipShow()
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoUI", 2, true);
    }

    /// <summary>
    /// Removes the handlers added in OnEquipmentButtonRelease, so repeated opens do not pile up
    /// subscriptions.
    /// </summary>
    private void OnChangeMonsterEquipHide()
    {
        if (MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp != null)
        {
            MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp.OnChangeMonsterEquipShow -= this.OnChangeMonsterEquipShow;
            MonsterTrainInfoUIComp.ChangeMonsterEquipUIComp.OnChangeMonsterEquipHide -= this.OnChangeMonsterEquipHide;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoUI", 1, true);
    }

    /// <summary>
    /// Fills the six food slots from the pet's food row. eatingFoodIdx is the slot just fed by
    /// OnFeedItem; it is skipped so the feed animation set there is not overwritten. With the
    /// default -1, every slot is filled and the progress image is set.
    /// </summary>
    private void SetTrainFoodData(MonsterData monsterData, int eatingFoodIdx = -1)
    {
        pet_train_food.row foodRow = InstanceService<PetService>.Instance.GetPetTrainFoodRow(monsterData.petData);
        int feededNum = 0;
        bool canFeed = true;
        canFeed = InstanceService<PlayerPetService>.Instance.IsCanFeedFood(monsterData.petData.StarLevel, monsterData.petData.Level);
        // A null food row means there is nothing left to train for this pet: the max marker shows
        // and the slots keep whatever they last displayed.
        if (foodRow != null)
        {
            mMaxImage.IsVisible = false;
            for (int i = 0; i < mTrainFoodButtons.Length; ++i)
            {
                if (i == eatingFoodIdx)
                    continue;

                item_train.row trainRow = foodRow.GetTrainFoodData(i);
                if (trainRow != null)
                {
                    // A fixed slot shows its food's icon. "Have" means the player owns a count
                    // above 0, and "fed" is checked against that owned row, so a food the player
                    // has no row for counts as neither.
                    IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, trainRow.id);

                    player_item.row nowItemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(item.Type, item.ID);

                    bool haveFood = false;
                    bool isAlreadyFed = false;
                    if (nowItemRow != null)
                    {
                        isAlreadyFed = monsterData.petData.IsAlreadyFeed(nowItemRow, i);
                        haveFood = nowItemRow.count > 0;
                    }

                    mTrainFoodButtons[i].SetEatFoodItem(item.Icon, haveFood, isAlreadyFed, canFeed, trainRow.rarity);

                    if (isAlreadyFed)
                        feededNum++;
                }
                else if (i == 5)
                {
                    // Counts as fed only if the pet reports it fed and a positive item id is
                    // stored; a fed slot with id 0 falls to the else branch, which then leaves it
                    // unchanged.
                    if (monsterData.petData.IsAlreadyFeed(i, ItemType.train) && monsterData.petData.PlayerPetRow.TrainItemIds[i] > 0)
                    {
                        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, monsterData.petData.PlayerPetRow.TrainItemIds[i]);
                        mTrainFoodButtons[i].SetEatFoodItem(item.Icon, false, true, canFeed, item.Rarity);
                        feededNum++;
                    }
                    else
                    {
                        bool haveFood = false;
                        // Stops at the first candidate food the player owns a positive count of;
                        // otherwise haveFood keeps the last candidate's result.
                        for (int j = 0; j < foodRow.FoodIds.Length; ++j)
                        {
                            IItem foodItem = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, foodRow.FoodIds[j]);
                            player_item.row itemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(foodItem.Type, foodItem.ID);
                            if (itemRow != null)
                            {
                                haveFood = itemRow.GetCount() > 0;

                                if (haveFood)
                                {
                                    break;
                                }
                            }
                        }

                        if (!monsterData.petData.IsAlreadyFeed(i, ItemType.train))
                            mTrainFoodButtons[i].SetEatFoodItem("i_qmark.png", haveFood, false, canFeed, Rare.E);
                    }
                }
            }
        }
        else
        {
            mMaxImage.IsVisible = true;
        }

        // Only a full refresh sets the progress image, at STATE_00 plus fed slots, so 4 fed slots
        // give STATE_04. After a feed, SetMonserBasicElement sets it instead.
        if (eatingFoodIdx < 0)
            mUpgradeStarProgressImage.PlayEffectAnimation(GuiState.STATE_00 + feededNum);
        // Runs on both paths, including a null food row.
        CheckCanUpgradeStar();
    }

    /// <summary>
    /// Maps the clicked button to its slot. The eat dialog opens for an owned, unfed fixed food;
    /// the choose dialog opens for slot 5 when any candidate is owned and unfed; otherwise a fixed
    /// slot falls back to the item detail view.
    /// </summary>
    private void OnEatFoodButtonClick(Button button)
    {
        int foodIdx = -1;
        for (int i = 0; i < this.mTrainFoodButtons.Length; ++i)
        {
            if (button == this.mTrainFoodButtons[i].Button)
            {
                foodIdx = i;
                break;
            }
        }

        if (foodIdx >= 0)
        {
            PetData petdata = this.mMonsterTrainInfoUIComp.MonsterData.petData;

            bool canFeed = InstanceService<PlayerPetService>.Instance.IsCanFeedFood(petdata.StarLevel, petdata.Level);

            // Blocked by the pet's star level and level: shows the limit level in a message and
            // does nothing else.
            if (!canFeed)
            {
                string levelLimitStr = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.FeedFoodLevelLimmit), InstanceService<PlayerPetService>.Instance.GetFeedLimmitLevel(petdata.StarLevel));
                InstanceService<GameMessageBox>.Instance.Show(levelLimitStr, GameMessageBox.Type.ok);

                return;
            }

            pet_train_food.row foodRow = InstanceService<PetService>.Instance.GetPetTrainFoodRow(petdata);
            if (foodRow != null)
            {
                item_train.row itemRow = foodRow.GetTrainFoodData(foodIdx);
                if (itemRow != null)
                {
                    IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, itemRow.id);

                    player_item.row nowItemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(item.Type, item.ID);

                    bool isEat = false;

                    // canFeed is always true here because of the early return above; the remaining
                    // tests require an owned count above 0 and the slot not yet fed.
                    if (canFeed && nowItemRow != null && nowItemRow.count > 0 && !petdata.IsAlreadyFeed(nowItemRow, foodIdx))
                    {
                        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_EatItemUI", 1, true);
                        if (this.mMonsterTrainInfoUIComp.EatItemUIComp != null)
                        {
                            this.mMonsterTrainInfoUIComp.EatItemUIComp.Refresh(nowItemRow, foodIdx);
                            this.mMonsterTrainInfoUIComp.EatItemUIComp.OnUseItem = new EatItemUIComp.OnUseItemFunptr(this.OnFeedItem);
                            // isEat is set only when the eat sub-panel exists; otherwise the click
                            // falls through to the detail view even though the event was
                            // triggered.
                            isEat = true;
                        }
                        if (GameUIEvent.OnTrainFoodItemClick != null)
                        {
                            // External listeners receive the slot number counted from 1, so slot 0
                            // is reported as 1.
                            GameUIEvent.OnTrainFoodItemClick.Invoke(foodIdx + 1);
                        }
                    }

                    if (!isEat)
                    {
                        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ItemDetailInfoUI", 1, true);
                        if (this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp != null)
                        {
                            this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp.OnItemDetailInfoHide += this.OnItemDetailInfoHide;
                            this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp.OnItemDetailInfoShow += this.OnItemDetailInfoShow;
                            // Shows the owned count, or 0 when the player has no row for the item.
                            this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp.Refresh(item, nowItemRow == null ? 0 : nowItemRow.GetCount());
                        }
                    }
                }
                else if (foodIdx == 5 && foodRow.FoodIds != null && foodRow.FoodIds.Length > 0 && canFeed)
                {
                    bool isEat = false;
                    for (int i = 0; i < foodRow.FoodIds.Length; ++i)
                    {
                        player_item.row nowItemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(ItemType.train, foodRow.FoodIds[i]);
                        if (nowItemRow != null && nowItemRow.GetCount() > 0 && !petdata.IsAlreadyFeed(nowItemRow, foodIdx))
                        {
                            isEat = true;
                            break;
                        }
                    }

                    if (isEat)
                    {
                        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ChooseEatItemUI", 1, true);
                        if (this.mMonsterTrainInfoUIComp.ChooseEatItemUIComp != null)
                        {
                            this.mMonsterTrainInfoUIComp.ChooseEatItemUIComp.Refresh(foodRow.FoodIds, foodIdx);
                            this.mMonsterTrainInfoUIComp.ChooseEatItemUIComp.OnUseItem = new ChooseEatItemUIComp.OnUseItemFunptr(this.OnFeedItem);
                        }
                        if (GameUIEvent.OnTrainFoodItemClick != null)
                        {
                            GameUIEvent.OnTrainFoodItemClick.Invoke(foodIdx + 1);
                        }
                    }
                }
            }
            
        }
    }


    /// <summary>
    /// While the item detail view shows, this panel's GUI event is set to 2; OnItemDetailInfoHide
    /// sets it back to 1.
    /// </summary>
    private void OnItemDetailInfoShow()
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoUI", 2, true);
    }

    /// <summary>
    /// Removes the handlers added on every detail-view open in OnEatFoodButtonClick.
    /// </summary>
    private void OnItemDetailInfoHide()
    {
        if (this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp != null)
        {
            this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp.OnItemDetailInfoHide -= this.OnItemDetailInfoHide;
            this.mMonsterTrainInfoUIComp.ItemDetailInfoUIComp.OnItemDetailInfoShow -= this.OnItemDetailInfoShow;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MonsterTrainInfoUI", 1, true);
    }

    /// <summary>
    /// Callback from the eat and choose dialogs. It records the food on the pet data first, so the
    /// refresh and stat reads below see the new state.
    /// </summary>
    private void OnFeedItem(player_item.row player_item_row, int idx)
    {
        mMonsterTrainInfoUIComp.MonsterData.petData.TrainItem(player_item_row, idx);

        mTrainFoodButtons[idx].SetChangeTextureName(player_item_row.Item.Icon, 0);
        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, player_item_row.item_id);
        // Rarity selects the slot animation: S gives STATE_06, A gives STATE_05 and any other
        // rarity STATE_04.
        GuiState state = GuiState.STATE_04 +
            ((item.Rarity == Rare.S) ? 2 : ((item.Rarity == Rare.A) ? 1 : 0));
        mTrainFoodButtons[idx].PlayEffectAnimation(state);
        mTrainFoodItemEffectPanel[idx].PlayEffectAnimation(GuiState.STATE_00);

        // Passes idx so the slot animated above is left alone while the other slots are refreshed.
        SetTrainFoodData(mMonsterTrainInfoUIComp.MonsterData, idx);

        // Runs after TrainItem, so the stat values read include the new food and any rise is
        // animated.
        this.SetMonserBasicElement();

        if (GameUIEvent.OnTrainFoodConfirm != null)
        {
            GameUIEvent.OnTrainFoodConfirm();
        }
    }

    /// <summary>
    /// Guarded by CanUpgradeStar; the visual result is handled by OnUpgradePetFinished when the
    /// service raises OnUpgradePetResponse.
    /// </summary>
    private void OnUpgradeStarClick(Button button)
    {
        if (this.MonsterTrainInfoUIComp.MonsterData.petData.CanUpgradeStar())
        {
            this.MonsterTrainInfoUIComp.MonsterData.petData.UpgradeStar();
        }
    }

    /// <summary>
    /// The button is enabled only when CanUpgradeStar is true and all six slots report fed; a
    /// single unfed slot disables it.
    /// </summary>
    private void CheckCanUpgradeStar()
    {
        bool canUpGrade = mMonsterTrainInfoUIComp.MonsterData.petData.CanUpgradeStar();
        if (canUpGrade)
        {
            PetData petData = mMonsterTrainInfoUIComp.MonsterData.petData;

            for (int i = 0; i < 6; ++i)
            {
                if (!petData.IsAlreadyFeed(i, ItemType.train))
                {
                    canUpGrade = false;
                    break;
                }
            }
        }

        mUpgradeStarButton.IsEnable = canUpGrade;
    }

    /// <summary>
    /// Returns the number of fed slots among 0 to 5, so the result is between 0 and 6.
    /// </summary>
    private int CheckFeedCount()
    {
        int num = 0;

        PetData petData = mMonsterTrainInfoUIComp.MonsterData.petData;

        for (int i = 0; i < 6; ++i)
        {
            if (petData.IsAlreadyFeed(i, ItemType.train))
                num++;
        }

        return num;
    }

    /// <summary>
    /// Starts the upgrade sequence: waiting box and stopped music now, the eat-food effect after
    /// 0.7 and the star change after 3. OnPlayBaseUIAnimationFinished hides the box and restarts
    /// the music.
    /// </summary>
    private void OnUpgradePetFinished(PetData petdata)
    {
        InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 10);
        InstanceService<GameAudioService>.Instance.StopBackGroundMusic();

        mUI.TriggerGuiEvent("Monster_Train_Upgrade_Effect_Event", 1, true);
        mUI.PlayEffectAnimation(GuiState.STATE_00);

        DelayMethod(PlayUpgradeStarEatFoodEffect, 0.7f);
        DelayMethod(PlayChangeStarEffect, 3);
    }

    /// <summary>
    /// When the STATE_00 animation started in OnUpgradePetFinished ends, the menu music resumes and
    /// the slot upgrade icons reset. After any animation, the food slots are rebuilt and the
    /// waiting box is hidden.
    /// </summary>
    private void OnPlayBaseUIAnimationFinished(GuiState state)
    {
        if (state == GuiState.STATE_00)
        {
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0f);

            for (int i = 0; i < mTrainFoodButtons.Length; ++i)
            {
                mTrainFoodButtons[i].ResetUpstarIcon();
            }
        }
        SetTrainFoodData(MonsterTrainInfoUIComp.MonsterData);
        InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
    }

    private void PlayUpgradeStarEatFoodEffect()
    {
        this.mEatFoodToUpgradeStarEffectPanel.PlayEffectAnimation(GuiState.STATE_00);
    }

    /// <summary>
    /// Reads the star level only when the delay fires, so it shows whatever PetData holds at that
    /// moment.
    /// </summary>
    private void PlayChangeStarEffect()
    {
        mPetStarComp.SetStar(mMonsterTrainInfoUIComp.MonsterData.petData.StarLevel, 1f);
        mHeadPanel.PlayEffectAnimation(GuiState.STATE_00);
    }
}
