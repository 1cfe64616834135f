/*
 * Lets the player pick sacrifice pets for a target pet, either to reinforce one stat ("reinforce")
 * or to raise that stat's stage limit ("exceed"). A caller passes the target pet, action and
 * reinforce type to SetTrainAction, which sets the title, animations and the filtered, sorted pet
 * list. Clicking a list item toggles it into mSacrificePets (reinforce, up to a cap) or the single
 * mExceedSacrificePet slot (exceed). Each change recomputes cost, exp bar, level/property preview
 * and the start button. Start shows a confirm box, then calls PlayerPetService, whose
 * OnReinforce/OnExceedReinforce events hide this panel and either show the effect panel or raise
 * OnUIHide.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Cyterix;

public class StrengthenAndBreakSelectUIComp : CyterixComponent
{
    /// <summary>
    /// Raised when the Show or Show2 animation of this panel finishes; OnUIHide is raised on
    /// return, on a failed response, and when the effect panel hides.
    /// </summary>
    public OnStrengthenAndBreakSelectUIVisibleChangeFunPtr OnUIShow;
    public OnStrengthenAndBreakSelectUIVisibleChangeFunPtr OnUIHide;

    private BaseUI mUi;

    private EditText mTitleEditText;
    private ListBox mPetListBox;
    private EditText mCostEditText;
    private Button mStartButton;

    private BaseUI mLimitBreakUI;

    private BaseUI mSelectCountUi;
    private EditText mSelectCountEditText;

    private Image mPropertyPanel;
    private EditText mPropertyText;

    private Button mRaceBtn;
    private Button mArtifactBtn;

    private ProgressBar mExpBar;
    private EditText mLvText;
    private EditText mExpText;

    /// <summary>
    /// Selects which selection rules, cost formula and layout apply; set only by SetTrainAction.
    /// </summary>
    private PetTrainAction mCurrentAction;
    private ReinforceType mCurrentReinforceType;

    /// <summary>
    /// Reinforce-mode sacrifices, capped at PlayerPetService.MaxReinforceSacrificeCount by
    /// OnSelectPet.
    /// </summary>
    private CyterixSTL.List<MonsterData> mSacrificePets;
    /// <summary>
    /// Exceed-mode sacrifice; null means none chosen yet.
    /// </summary>
    private MonsterData mExceedSacrificePet;

    //自己要強化的怪
    private MonsterData mCurrentPet;
    /// <summary>
    /// Buffer that GetSacrificePetDataList clears and refills, then returns as the same instance,
    /// so every holder of the reference sees the latest contents.
    /// </summary>
    private CyterixSTL.List<PetData> mSacrificePetDataList;    //被獻祭怪
    /// <summary>
    /// Levels and exps of the target taken in OnStartClick before the request, handed to the effect
    /// panel in ShowEffect.
    /// </summary>
    private ReinforcePetData mReinforcePetData;

    /// <summary>
    /// When true, reinforce-mode filtering, GetReinforceExp and the reinforce request use
    /// ReinforceType.artifact instead of mCurrentReinforceType.
    /// </summary>
    private bool mIsUseArtifactPet;

    private StrengthenAndBreakEffectUIComp mEffectUiComp = null;

    /// <summary>
    /// Looks up the effect panel lazily and caches it only once found, so a missing widget is
    /// searched again on each access. Its OnUIHide is routed to OnEffectUIHide, so closing the
    /// effect panel also raises this panel's OnUIHide.
    /// </summary>
    private StrengthenAndBreakEffectUIComp EffectUiComp
    {
        get
        {
            if (mEffectUiComp == null)
            {
                var widget = InstanceService<GuiService>.Instance.GetWidget("StrengthenAndBreakEffectUI_Panel");
                if (null != widget)
                {
                    mEffectUiComp = widget.GetComponent<StrengthenAndBreakEffectUIComp>();
                    mEffectUiComp.OnUIHide = OnEffectUIHide;
                }
            }

            return mEffectUiComp;
        }
    }

    /// <summary>
    /// Caches child widgets by name. Coin_Image, Select_Image and PropertyPanel are dereferenced
    /// without null checks, so those children must exist. The list's filter is switched on here, so
    /// only items OnListBoxFilter accepts are shown, ordered by EatPetComparer.
    /// </summary>
    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        mUi.OnPlayAnimationFinish = OnPlayAnimationFinish;

        mTitleEditText = mUi.GetChild("Title_Text") as EditText;

        mPetListBox = mUi.GetChild("Pet_ListBox") as ListBox;
        if (null != mPetListBox)
        {
            mPetListBox.Filter = OnListBoxFilter;
            mPetListBox.ActiveFilter = true;
            mPetListBox.SortComparer = new EatPetComparer();
        }

        mCostEditText = mUi.GetChild("Coin_Image").GetComponentInChildren<EditText>();

        // The return button is not kept; only its click handler matters.
        InitButton("Return", OnReturnClick);
        mStartButton = InitButton("Start", OnStartClick);

        mLimitBreakUI = mUi.GetChild("LimitBreakUI");

        mSelectCountUi = mUi.GetChild("Select_Image");
        mSelectCountEditText = mSelectCountUi.GetComponentInChildren<EditText>();

        mPropertyPanel = mUi.GetChild("PropertyPanel") as Image;
        mPropertyText = mPropertyPanel.GetChild("PropertyText") as EditText;

        mRaceBtn = mUi.GetChild("RaceBtn") as Button;
        mArtifactBtn = mUi.GetChild("ArtifactBtn") as Button;

        mExpBar = mUi.GetChild("Exp_ProgressBar") as ProgressBar;
        mLvText = mUi.GetChild("LvText") as EditText;
        mExpText = mUi.GetChild("ExpText") as EditText;

        mSacrificePets = new CyterixSTL.List<MonsterData>();
        mSacrificePetDataList = new CyterixSTL.List<PetData>();
    }

    /// <summary>
    /// Subscriptions made here are removed in OnCompDestroy.
    /// </summary>
    protected override void OnInit()
    {
        mUi.OnVisibleChange = OnUiVisibleChange;

        InstanceService<PlayerPetService>.Instance.OnReinforce += OnReinforcePetResponse;
        InstanceService<PlayerPetService>.Instance.OnExceedReinforce += OnExceedReinforceLimit;

        var petListBoxComp = mPetListBox.GetComponent<PetListBoxComp>();
        if (null != petListBoxComp)
        {
            // Item clicks in the list are forwarded to OnSelectPet.
            petListBoxComp.IsExcludeSpecifyPet = true;
            petListBoxComp.OnSelectPetItemExecute = OnSelectPet;
        }

        // Both buttons share one handler, which tells them apart by reference.
        mRaceBtn.OnMouseClick = OnRaceBtnClick;
        mArtifactBtn.OnMouseClick = OnRaceBtnClick;
    }

    protected override void OnCompDestroy()
    {
        // Unsubscribing is skipped when the service instance is already gone.
        if (false == InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnReinforce -= OnReinforcePetResponse;
            InstanceService<PlayerPetService>.Instance.OnExceedReinforce -= OnExceedReinforceLimit;
        }
    }

    // 切換顯示狀態
    private void OnUiVisibleChange(BaseUI ui, bool isVisible)
    {
        // Clearing on hide makes a reopened panel start with no sacrifices chosen.
        if (false == isVisible)
        {
            ClearSacrificePets();
        }
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        // Show is the reinforce layout state and Show2 the exceed one (see UpdateUi), so either
        // finishing counts as shown.
        if (GuiState.Show == state || GuiState.Show2 == state)
        {
            if (null != OnUIShow)
            {
                OnUIShow();
            }
        }
    }

    // 點選列表裡的寵
    private void OnSelectPet(MonsterData monsterData)
    {
        // Null or locked pets (is_lock > 0) are ignored, with no UI refresh.
        if (null == monsterData || monsterData.petData.PlayerPetRow.is_lock > 0)
        {
            return;
        }

        bool needBreak = false;

        switch (mCurrentAction)
        {
            // Single-slot toggle: empty slot takes the pet; clicking the held pet empties it;
            // clicking another swaps. Example: A held, click B, so A.hasJoined becomes false,
            // B.hasJoined true, both rows redraw, slot holds B.
            case PetTrainAction.exceed:

                if (null == mExceedSacrificePet)
                {
                    monsterData.hasJoined = true;
                    mPetListBox.UpdateItem(monsterData);

                    mExceedSacrificePet = monsterData;

                    needBreak = true;
                }
                else if (mExceedSacrificePet == monsterData)
                {
                    monsterData.hasJoined = false;
                    mPetListBox.UpdateItem(monsterData);

                    mExceedSacrificePet = null;

                    needBreak = true;
                }
                else
                {
                    mExceedSacrificePet.hasJoined = false;
                    monsterData.hasJoined = true;

                    mPetListBox.UpdateItem(mExceedSacrificePet);
                    mPetListBox.UpdateItem(monsterData);

                    mExceedSacrificePet = monsterData;

                    needBreak = true;
                }
                break;

            case PetTrainAction.reinforce:
                // A chosen pet is removed. A new pet is added only while below the cap; once full,
                // needBreak stays false and nothing refreshes.
                if (mSacrificePets.Contains(monsterData))
                {
                    mSacrificePets.Remove(monsterData);

                    monsterData.hasJoined = false;
                    mPetListBox.UpdateItem(monsterData);

                    needBreak = true;
                }
                else if (mSacrificePets.Count < PlayerPetService.MaxReinforceSacrificeCount)
                {
                    mSacrificePets.Add(monsterData);

                    monsterData.hasJoined = true;
                    mPetListBox.UpdateItem(monsterData);

                    needBreak = true;
                }
                break;
        }

        // needBreak is true only when the selection actually changed.
        if (false == needBreak)
        {
            return;
        }

        // UpdateExpBar and UpdateLevelAndPropertyUi each rebuild mSacrificePetDataList from the
        // current selection before using it.
        UpdateExpBar();
        UpdateCostText(GetCost());
        UpdateStartButton();

        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                UpdateSelectCountText();
                UpdateLevelAndPropertyUi();

                break;
            case PetTrainAction.exceed:
                UpdateLevelAndPropertyUi();

                break;
        }
    }

    // 列表過濾
    private bool OnListBoxFilter(object userdata)
    {
        if (null == userdata)
        {
            return false;
        }

        if (false == (userdata is MonsterData) || null == mCurrentPet)
        {
            return false;
        }

        var petData = (userdata as MonsterData).petData;
        var selfPetData = mCurrentPet.petData;
        if (petData.PlayerPetID == selfPetData.PlayerPetID)
        {
            return false;
        }

        switch (mCurrentAction)
        {
            case PetTrainAction.exceed:
                if (petData.Race == selfPetData.Race && petData.PetRow.Grade == selfPetData.PetRow.Grade)
                {
                    return true;
                }
                break;
            case PetTrainAction.reinforce:
                var type = (mIsUseArtifactPet ? ReinforceType.artifact : mCurrentReinforceType);

                var raceRow = InstanceService<PetService>.Instance.GetReinforcePetRaceRowByType(type);
                if (null != raceRow && raceRow.race == petData.Race)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    // 根據按鈕名稱尋找按鈕
    private Button InitButton(string btn_name, Button.OnButtonEventFunPtr call, object user_data = null)
    {
        var button = mUi.GetChild(btn_name) as Button;
        if (null != button)
        {
            button.OnMouseClick = call;
            button.UserData = user_data;
        }

        return button;
    }

    /// <summary>
    /// Resets hasJoined only on the collection of the current action, and does not redraw list
    /// rows; callers refresh the list afterwards (FilterChanged or UpdateAllItem).
    /// </summary>
    private void ClearSacrificePets()
    {
        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                for (var i = 0; i < mSacrificePets.Count; ++i)
                {
                    mSacrificePets[i].hasJoined = false;
                }
                mSacrificePets.Clear();
                break;
            case PetTrainAction.exceed:
                if (null == mExceedSacrificePet)
                {
                    break;
                }

                mExceedSacrificePet.hasJoined = false;
                mExceedSacrificePet = null;
                break;
        }
    }

    /// <summary>
    /// Shows the layout for the current action, then resets cost and start button, and re-filters,
    /// re-sorts and redraws every row. The reinforce path also goes through SetReinforceUi, which
    /// resets the artifact toggle and clears selections; the exceed path clears nothing.
    /// </summary>
    private void UpdateUi()
    {
        var title = string.Empty;

        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                mUi.PlayEffectAnimation(GuiState.Show);
                // Animation state is offset by the reinforce type minus 1, so a type value of 1
                // maps to Show.
                mRaceBtn.PlayEffectAnimation(GuiState.Show + (int)mCurrentReinforceType - 1);
                SetReinforceUi(true);
                SetExceedUi(false);

                title = Singleton<TextService>.Instance.GetText(TextConfig.ReinforceSelectTitle);
                break;
            case PetTrainAction.exceed:
                mUi.PlayEffectAnimation(GuiState.Show2);
                SetReinforceUi(false);
                SetExceedUi(true);

                title = Singleton<TextService>.Instance.GetText(TextConfig.ExceedSelectTitle);
                break;
        }

        mTitleEditText.Text = title;

        UpdateCostText(0);
        UpdateStartButton(true);

        mPetListBox.FilterChanged();
        mPetListBox.Sort();
        mPetListBox.UpdateAllItem();
    }

    /// <summary>
    /// Exceed cost stays 0 until a sacrifice is picked. Reinforce cost comes from the sacrifice
    /// count and type.
    /// </summary>
    private int GetCost()
    {
        var cost = 0;

        switch (mCurrentAction)
        {
            case PetTrainAction.exceed:
                if (null == mExceedSacrificePet)
                {
                    break;
                }

                cost = mCurrentPet.petData.GetExceedReinforceNeedResource(mCurrentReinforceType, GetSacrificePetDataList());
                break;
            case PetTrainAction.reinforce:
                cost = mCurrentPet.petData.GetReinforceNeedResource(mSacrificePets.Count, mCurrentReinforceType);
                break;
        }

        return cost;
    }

    /// <summary>
    /// Sums the exp each sacrifice gives for the active type (artifact when toggled), its race and
    /// grade.
    /// </summary>
    private int GetReinforceExp()
    {
        var exp = 0;

        foreach (var en in mSacrificePets)
        {
            var data = en.petData;

            exp += InstanceService<PetService>.Instance.GetReinforceExp((mIsUseArtifactPet ? ReinforceType.artifact : mCurrentReinforceType), data.Race, data.PetRow.Grade);
        }

        return exp;
    }

    private void UpdateCostText(int cost)
    {
        // "#,0" adds group separators and no decimals, e.g. 12345 becomes "12,345" under a culture
        // using commas.
        mCostEditText.Text = cost.ToString("#,0");
    }

    /// <summary>
    /// Start is enabled only when at least one sacrifice is chosen for the current action. With
    /// changeImage, the button's animation state is Show plus the action's integer value.
    /// </summary>
    private void UpdateStartButton(bool changeImage = false)
    {
        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                mStartButton.IsEnable = mSacrificePets.Count > 0;
                break;
            case PetTrainAction.exceed:
                mStartButton.IsEnable = (null != mExceedSacrificePet);
                break;
            default:
                mStartButton.IsEnable = false;
                break;
        }

        if (true == changeImage)
        {
            mStartButton.PlayEffectAnimation(GuiState.Show + (int)mCurrentAction);
        }
    }

    /// <summary>
    /// Always returns the shared buffer, refilled from the current action's selection.
    /// </summary>
    private CyterixSTL.List<PetData> GetSacrificePetDataList()
    {
        mSacrificePetDataList.Clear();

        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                for (var i = 0; i < mSacrificePets.Count; ++i)
                {
                    mSacrificePetDataList.Add(mSacrificePets[i].petData);
                }
                break;
            case PetTrainAction.exceed:
                if (null != mExceedSacrificePet)
                {
                    mSacrificePetDataList.Add(mExceedSacrificePet.petData);
                }
                break;
        }

        return mSacrificePetDataList;
    }

    // 強化UI
    private void SetReinforceUi(bool isVisible)
    {
        // Passing true switches back to non-artifact mode and clears selections through
        // RefreashUI.
        if (false == isVisible)
        {
            return;
        }

        RefreashUI(false);
    }

    private void UpdateSelectCountText()
    {
        // Shows "count/max" and switches to the Show2 state once count equals the cap.
        mSelectCountEditText.Text = mSacrificePets.Count + "/" + PlayerPetService.MaxReinforceSacrificeCount;

        mSelectCountEditText.PlayEffectAnimation(mSacrificePets.Count == PlayerPetService.MaxReinforceSacrificeCount ? GuiState.Show2 : GuiState.Show);
    }

    /// <summary>
    /// Previews the stat after the sacrifices: CalculateReinforce fills levelOut/expOut, and
    /// levelOut[0] is the predicted level. Old values (stage, stage max level, current level's
    /// value) are compared with new ones, and any changed number is wrapped in a green color tag.
    /// Example: current level 10, predicted 12, unchanged limit, so the text is "Lv
    /// &lt;green&gt;12&lt;/green&gt;/limit".
    /// </summary>
    private void UpdateLevelAndPropertyUi()
    {
        mPropertyPanel.PlayEffectAnimation(GuiState.Show + (int)mCurrentReinforceType - 1);

        int[] levelOut;
        int[] expOut;

        var petData = mCurrentPet.petData;

        petData.CalculateReinforce(out levelOut, out expOut, GetSacrificePetDataList(), mCurrentReinforceType, (mCurrentAction == PetTrainAction.exceed));

        //當前值
        var levelStage = petData.PlayerPetRow.GetReinforceMaxStage(mCurrentReinforceType);
        var oldAtkMaxLevel = InstanceService<PetService>.Instance.GetMaxLevelByStage(mCurrentReinforceType, levelStage);

        var currentTargetLevel = petData.PlayerPetRow.GetReinforceLevel(mCurrentReinforceType);
        var currentLevelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mCurrentReinforceType, currentTargetLevel);
        var oldValue = (null == currentLevelRow ? 0 : currentLevelRow.value);

        //強
        var nextLevelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mCurrentReinforceType, levelOut[0]);

        // With an exceed sacrifice and the total reinforce count below TotalReinforceLimit, the
        // preview shows the next stage, clamped to 1..ReinforceStageLimit; e.g. stage 2 previews
        // as 3.
        if (PetTrainAction.exceed == mCurrentAction && null != mExceedSacrificePet)
        {
            var totalCount = petData.PlayerPetRow.getTotalReinforceCount();
            if (totalCount < PlayerPetService.TotalReinforceLimit)
            {
                levelStage += 1;
                levelStage = Mathf.Clamp(levelStage, 1, PlayerPetService.ReinforceStageLimit);
            }
        }
        mLimitBreakUI.PlayEffectAnimation(GuiState.Show + levelStage - 1);

        var newLimit = InstanceService<PetService>.Instance.GetMaxLevelByStage(mCurrentReinforceType, levelStage);

        var targetLevel = (null == nextLevelRow ? 0 : nextLevelRow.level);

        var newAtkMaxLevel = string.Format((newLimit == oldAtkMaxLevel) ? "{0}" : "<color=\"#8bfa73\">{0}</color>", newLimit);
        var levelTemp = string.Format((targetLevel == currentTargetLevel) ? "{0}" : "<color=\"#8bfa73\">{0}</color>", targetLevel);

        mLvText.Text = string.Format("Lv {0}/{1}", levelTemp, newAtkMaxLevel);

        // With no level row for the predicted level, the result counts as max level.
        var isMaxLevel = (null == nextLevelRow ? true : InstanceService<PetService>.Instance.IsMaxLevel(mCurrentReinforceType, levelStage, nextLevelRow.id));

        //等級
        var newLevelValue = (null == nextLevelRow ? 0 : nextLevelRow.value);

        var oldPropertyValueTxt = string.Format(newLevelValue == oldValue ? "+{0}" : "<color=\"#8bfa73\">+{0}</color>", newLevelValue);

        UpdateChangedValue(oldPropertyValueTxt, isMaxLevel);

        // Exp bar uses Show when the predicted level reaches the new limit, Show+1 otherwise.
        mExpBar.PlayEffectAnimation(GuiState.Show + ((targetLevel == newLimit) ? 0 : 1));
    }

    /// <summary>
    /// Compares against the current text before overwriting it. Unchanged text uses Show+2, a
    /// max-level value Show+1, otherwise Show; unchanged wins over max.
    /// </summary>
    private void UpdateChangedValue(string changed, bool isLimit)
    {
        var isSame = changed.Equals(mPropertyText.Text);
        mPropertyText.Text = changed;

        if (isSame)
        {
            mPropertyText.PlayEffectAnimation(GuiState.Show + 2);
        }
        else if (isLimit)
        {
            mPropertyText.PlayEffectAnimation(GuiState.Show + 1);
        }
        else
        {
            mPropertyText.PlayEffectAnimation(GuiState.Show);
        }
    }

    // 突破上限UI
    private void SetExceedUi(bool isVisible)
    {
        if (false == isVisible)
        {
            return;
        }

        // Sets the current stage animation first; UpdateLevelAndPropertyUi then sets it again,
        // possibly to the previewed stage.
        var targetPet = mCurrentPet.petData;
        var maxAtkStageByLevel = targetPet.PlayerPetRow.GetReinforceMaxStage(mCurrentReinforceType);

        mLimitBreakUI.PlayEffectAnimation(GuiState.Show + maxAtkStageByLevel - 1);

        UpdateExpBar();
        UpdateLevelAndPropertyUi();
    }

    /// <summary>
    /// Fills the bar completely when there is no next level row or the sacrifices raise the level.
    /// Otherwise it shows leftover exp over the next level's need; e.g. expOut[0] = 30 and need_exp
    /// = 120 give 0.25.
    /// </summary>
    private void UpdateExpBar()
    {
        mExpBar.PlayEffectAnimation(GuiState.Show + (int)mCurrentReinforceType - 1);

        var petData = mCurrentPet.petData;
        var currentTargetLevel = petData.PlayerPetRow.GetReinforceLevel(mCurrentReinforceType);

        //強
        var nextLevelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mCurrentReinforceType, currentTargetLevel + 1);

        int[] levelOut;
        int[] expOut;
        petData.CalculateReinforce(out levelOut, out expOut, GetSacrificePetDataList(), mCurrentReinforceType, (mCurrentAction == PetTrainAction.exceed));

        var progress = mExpBar.Percent;
        if (null == nextLevelRow || currentTargetLevel < levelOut[0])
        {
            progress = 1;
        }
        else
        {
            progress = expOut[0] / (float)nextLevelRow.need_exp;
        }

        mExpBar.Percent = progress;

        // Sums over the buffer just refilled by GetSacrificePetDataList, using
        // mCurrentReinforceType. The text stays blank when the total is 0.
        var additiveExp = 0;
        if (0 != mSacrificePetDataList.Count)
        {
            for (int i = 0; i < mSacrificePetDataList.Count; i++)
            {
                var petDat = mSacrificePetDataList[i];
                additiveExp += InstanceService<PetService>.Instance.GetReinforceExp(mCurrentReinforceType, petDat.Race, petDat.PetRow.Grade);
            }
        }
        if(additiveExp > 0)
        {
            mExpText.Text = string.Format("+{0}", NameConvention.GetValueWithThousandsSeparator(additiveExp));
        }
        else
        {
            mExpText.Text = "";
        }
    }

    private void OnReturnClick(Button button)
    {
        // OnUIHide is raised before the panel is hidden.
        if (null != OnUIHide)
        {
            OnUIHide();
        }

        mUi.IsVisible = false;
    }

    private void OnStartClick(Button button)
    {
        // Checks the buffer as left by the last rebuild, before it is refilled below.
        if (null != mSacrificePetDataList && 0 >= mSacrificePetDataList.Count)
        {
            return;
        }

        var targetPet = mCurrentPet.petData;

        mSacrificePetDataList = GetSacrificePetDataList();

        // Levels and exps are captured before the request, so the effect panel can compare them
        // with the result.
        mReinforcePetData = new ReinforcePetData(targetPet.GetReinforceLevels(), targetPet.GetReinforceExps(), mSacrificePetDataList.ToArray());

        int atk_and_matk = 0;

        if (mCurrentAction == PetTrainAction.exceed)
        {
            atk_and_matk = GetCost();
        }
        else if (mSacrificePetDataList[0] != null && mCurrentAction == PetTrainAction.reinforce)
        {
            atk_and_matk = GetCost();
        }
        bool had_train = false;
        // had_train becomes true if any sacrifice has trained, and picks the warning variant of
        // the confirm text.
        for(var i = 0; i < mSacrificePetDataList.Count; ++i)
        {
            had_train = mSacrificePetDataList[i].HasTrained();
            if (had_train)
                break;
        }

        var message = string.Empty;
        var tmp_Text = 0;
        switch (mCurrentAction)
        {
            case PetTrainAction.reinforce:
                tmp_Text = had_train ? TextConfig.ConfirmReinforceHasTrainPet : TextConfig.ConfirmReinforce;
                message = CyterixConvert.StringFormat(Singleton<TextService>.Instance.GetText(tmp_Text), atk_and_matk);

                // The request is sent only when the player confirms. The callback reads
                // mSacrificePetDataList and mIsUseArtifactPet at that moment.
                InstanceService<GameMessageBox>.Instance.Show(message, GameMessageBox.Type.ok_cancel, (object userData) =>
                {
                    InstanceService<PlayerPetService>.Instance.ReinforcePet(targetPet, mSacrificePetDataList, (mIsUseArtifactPet ? ReinforceType.artifact : mCurrentReinforceType));
                });

                break;
            case PetTrainAction.exceed:
                tmp_Text = had_train ? TextConfig.ConfirmExceedHasTrainPet : TextConfig.ConfirmExceed;
                // The exceed message also names the stat, via GetElementText.
                message = CyterixConvert.StringFormat(Singleton<TextService>.Instance.GetText(tmp_Text), atk_and_matk, GetElementText());

                InstanceService<GameMessageBox>.Instance.Show(message, GameMessageBox.Type.ok_cancel, (object userData) =>
                {
                    InstanceService<PlayerPetService>.Instance.ExceedReinforceLimit(targetPet, mCurrentReinforceType, mSacrificePetDataList);
                });

                break;

        }
    }


    /// <summary>
    /// Maps the five named types to localized names; any other type falls back to its enum name.
    /// </summary>
    private string GetElementText()
    {
        int element;

        switch (mCurrentReinforceType)
        {
            case ReinforceType.hp:
                element = TextConfig.ElementName_HP;
                break;
            case ReinforceType.atk:
                element = TextConfig.ElementName_ATK;
                break;
            case ReinforceType.matk:
                element = TextConfig.ElementName_MATK;
                break;
            case ReinforceType.def:
                element = TextConfig.ElementName_DEF;
                break;
            case ReinforceType.spd:
                element = TextConfig.ElementName_SPD;
                break;
            default:
                return mCurrentReinforceType.ToString();
        }

        return Singleton<TextService>.Instance.GetText(element);
    }

    /// <summary>
    /// On error, closes this panel and raises OnUIHide at once. On success, plays the effect and
    /// hides this panel; OnUIHide then comes from the effect panel's hide, or from ShowEffect when
    /// no effect panel exists.
    /// </summary>
    private void OnExceedReinforceLimit(bool isError, PetData petData, ReinforceType exceed_type, ReinforceType reinforce_type)
    {
        if (true == isError)
        {
            mUi.IsVisible = false;

            if (null != OnUIHide)
            {
                OnUIHide();
            }

            return;
        }

        ShowEffect(petData, exceed_type, reinforce_type);

        MenuMainUIComp.Instance.IsNeedCloseNormalityUI(true);
        mUi.IsVisible = false;
    }

    private void OnReinforcePetResponse(bool isError, PetData petData, ReinforceType type)
    {
        if (true == isError)
        {
            mUi.IsVisible = false;

            if (null != OnUIHide)
            {
                OnUIHide();
            }

            return;
        }

        // A plain reinforce passes ReinforceType.all where exceed passes its exceed type.
        ShowEffect(petData, ReinforceType.all, type);

        MenuMainUIComp.Instance.IsNeedCloseNormalityUI(true);
        mUi.IsVisible = false;
    }

    private void ShowEffect(PetData petData, ReinforceType exceed_type, ReinforceType reinforce_type)
    {
        // Fires the GUI event before showing the effect panel, with the action and the snapshot
        // from OnStartClick.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_StrengthenAndBreakEffectUI", 1, true);

        if (null != EffectUiComp)
        {
            EffectUiComp.Show(mCurrentAction, mReinforcePetData, petData, exceed_type, reinforce_type);
        }
        else if (null != OnUIHide)
        {
            OnUIHide();
        }
    }

    // 設置操作類型
    public void SetTrainAction(PetTrainAction action, ReinforceType type, MonsterData monsterData)
    {
        mCurrentPet = monsterData;
        mCurrentAction = action;
        mCurrentReinforceType = type;
        UpdateUi();
    }

    private void OnEffectUIHide()
    {
        if (null != OnUIHide)
        {
            OnUIHide();
        }
    }

    private void OnRaceBtnClick(Button btn)
    {
        // Passing true means the artifact button was clicked.
        RefreashUI(btn == mArtifactBtn);
    }

    // 刷新UI
    private void RefreashUI(bool isArtifact)
    {
        mIsUseArtifactPet = isArtifact;

        mRaceBtn.IsEnable = mIsUseArtifactPet;
        mArtifactBtn.IsEnable = !mIsUseArtifactPet;

        ClearSacrificePets();

        mPetListBox.FilterChanged();

        UpdateCostText(0);
        UpdateSelectCountText();
        UpdateExpBar();
        UpdateLevelAndPropertyUi();
    }

    // 宠物列表排序器
    public class EatPetComparer : IComparer
    {
        // 構造函數
        public EatPetComparer()
        {
        }

        /// <summary>
        /// Sorts ascending by player level, then grade, then PetRow id. Non-MonsterData pairs
        /// compare as equal.
        /// </summary>
        public int Compare(object x, object y)
        {            
            var petDataX = x as MonsterData;
            var petDataY = y as MonsterData;

            if (null != petDataX && null != petDataY)
            {
                var petX = petDataX.petData;
                var petY = petDataY.petData;

                if (petX.PlayerPetRow.level != petY.PlayerPetRow.level)
                {
                    return petX.PlayerPetRow.level.CompareTo(petY.PlayerPetRow.level);
                }

                if (petX.PetRow.Grade != petY.PetRow.Grade)
                {
                    return petX.PetRow.Grade.CompareTo(petY.PetRow.Grade);
                }

                return petX.PetRow.id.CompareTo(petY.PetRow.id);
            }

            return 0;
        }
    }

    /// <summary>
    /// Signature of OnUIShow and OnUIHide.
    /// </summary>
    public delegate void OnStrengthenAndBreakSelectUIVisibleChangeFunPtr();
    public delegate void OnUIVisibleChangeFunPtr();
}
