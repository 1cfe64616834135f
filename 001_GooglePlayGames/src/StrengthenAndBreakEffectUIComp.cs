/*
 * Drives the result panel shown after a pet training step, either a reinforce that adds experience
 * or an exceed that breaks a stat's limit. Show stores the action, pet and stat types, rebuilds
 * the portrait, sacrifice icons and progress bars, then plays an opening animation. From there,
 * animation-finished callbacks chain the steps. For an exceed, break-image and per-stat step
 * animations run, and then the limit bar upgrade. For a reinforce, mExpBarShowingCount is set so
 * OnUpdate animates the bars. Each bar reports back through OnBreakFinished and OnAddExpfinished,
 * and when the count reaches zero the panel plays its closing step.
 */
#region Header

using UnityEngine;
using System.Collections.Generic;

using Cyterix;


#endregion Header

/// <summary>
/// 修行系統更新數據面板(破，錬成)
/// </summary>
public class StrengthenAndBreakEffectUIComp : AdvanceComponent
{
    /// <summary>
    /// BarShowTime.
    /// </summary>
    private const float BarShowTime = 1;

    /// <summary>
    /// 战力面板出现后回调函数类型.
    /// </summary>
    public delegate void OnStrengthenAndBreakEffectUIVisibleChangeFunPtr();

    /// <summary>
    /// 面板显示状态改变回调函数类型.
    /// </summary>
    public delegate void OnUIVisibleChangeFunPtr();

    /// <summary>
    /// mOnVisibleChange.
    /// </summary>
    public OnStrengthenAndBreakEffectUIVisibleChangeFunPtr OnUIShow;

    /// <summary>
    /// mOnHide.
    /// </summary>
    public OnStrengthenAndBreakEffectUIVisibleChangeFunPtr OnUIHide;

    /// <summary>
    /// Ui.
    /// </summary>
    private BaseUI mUi;

    /// <summary>
    /// ReturnBtn.
    /// </summary>
    private Button mReturnBtn;

    /// <summary>
    /// 宠物头像.
    /// </summary>
    private Image mPetImage;

    /// <summary>
    /// 宠物锁定符节点.
    /// </summary>
    private BaseUI mLockImage;
    private BaseUI mAllSacrificePetUi;
    private PetIconComp[] mSacrificePets;
    private Dictionary<int, PetReinforceProgressBarComp> mBarComps;
    private BaseUI mExceedSeccuss;
    private Image mBreakImg;

    private PetTrainAction mCurrentAction;
    private ReinforceType mReinforceType;
    private ReinforceType mExceedType;
    private PetData mPetData;
    private ReinforcePetData mReinforcePetData;
    private Dictionary<int, TotalExpData> mTotalExpDataMap;
    private Vector2 mLockStage1Pos;
    private Vector2 mLockStage2Pos;

    /// <summary>
    /// 显示剩余时间
    /// </summary>
    private float mShowTime;

    /// <summary>
    /// OnUpdate only advances the bars while this is true; setting the count starts the animation
    /// and counting it down stops it.
    /// </summary>
    private bool StartUpdateBar
    {
        get
        {
            return mExpBarShowingCount != 0;
        }
    }

    /// <summary>
    /// 需要做动画的加经验进度条数.
    /// </summary>
    private int mExpBarShowingCount;

    /// <summary>
    /// 显示到第几个过程.
    /// </summary>
    private int mExceedShowStep;

    /// <summary>
    /// 当组件实例化完成时触发.
    /// </summary>
    protected override void OnConstructor()
    {
        // Keyed by the integer value of ReinforceType, like mBarComps.
        mTotalExpDataMap = new Dictionary<int, TotalExpData>();

        mUi = GetComponent<BaseUI>();
        mReturnBtn = mUi.GetChild("Return_Button") as Button;
        if (mReturnBtn != null)
        {
            mReturnBtn.OnMouseClick = OnReturnClick;
        }

        mPetImage = mUi.GetChild("Monstar_Image") as Image;
        mLockImage = mUi.GetChild("Lock_Image");
        // Offsets, read from the lock node's custom properties, that ShowLockImage adds to a bar
        // position for stage 2 and stage 3.
        mLockStage1Pos = mLockImage.GetCustomProperty<Vector2>("Stage_1");
        mLockStage2Pos = mLockImage.GetCustomProperty<Vector2>("Stage_2");

        mExceedSeccuss = mUi.GetChild("ExceedSeccuss");
        mBreakImg = (Image)mUi.GetChild("BreakImage");
        mAllSacrificePetUi = mUi.GetChild("SacrificePets");

        // One icon slot per possible sacrifice; a slot whose child is missing stays null.
        int maxSacrificePetCount = PlayerPetService.MaxReinforceSacrificeCount;
        mSacrificePets = new PetIconComp[maxSacrificePetCount];
        for (int i = 0; i < maxSacrificePetCount; i++)
        {
            BaseUI child = mAllSacrificePetUi.GetChild("SacrificePet_" + i);
            mSacrificePets[i] = child == null ? null : child.GetComponentInChildren<PetIconComp>();
        }

        mBarComps = new Dictionary<int, PetReinforceProgressBarComp>();
        // A bar whose child is missing is still stored as null, which is why every lookup in
        // mBarComps checks for null.
        mBarComps[(int)ReinforceType.hp] = NewProgressBar(ReinforceType.hp);
        mBarComps[(int)ReinforceType.atk] = NewProgressBar(ReinforceType.atk);
        mBarComps[(int)ReinforceType.matk] = NewProgressBar(ReinforceType.matk);
        mBarComps[(int)ReinforceType.def] = NewProgressBar(ReinforceType.def);
        mBarComps[(int)ReinforceType.spd] = NewProgressBar(ReinforceType.spd);

        // Both callbacks are the links of the animation chain that Show starts.
        mUi.OnPlayAnimationFinish = OnUiPlayAnimationFinish;
        mBreakImg.OnPlayAnimationFinish = OnBreakImageAnimationFinish;

    }

    /// <summary>
    /// Called when update.
    /// </summary>
    /// <param name="dt">The delta time.</param>
    protected override void OnUpdate(float dt)
    {
        // Nothing runs between the opening animation and the moment the bar count is set.
        if (!StartUpdateBar)
        {
            return;
        }

        // For "all", the five stat bars animate together; otherwise only the bar for the
        // reinforced stat advances.
        if (mReinforceType == ReinforceType.all)
        {
            UpdateProgressBar(ReinforceType.hp, dt);
            UpdateProgressBar(ReinforceType.atk, dt);
            UpdateProgressBar(ReinforceType.matk, dt);
            UpdateProgressBar(ReinforceType.def, dt);
            UpdateProgressBar(ReinforceType.spd, dt);
        }
        else
        {
            UpdateProgressBar(mReinforceType, dt);
        }
    }

    private PetReinforceProgressBarComp NewProgressBar(ReinforceType type)
    {
        // The child name is the upper-cased enum name plus a suffix, for example hp gives
        // "HP_ProgressBar".
        BaseUI child = mUi.GetChild(type.ToString().ToUpper() + "_ProgressBar");
        if (child == null)
        {
            return null;
        }

        PetReinforceProgressBarComp comp = child.GetComponent<PetReinforceProgressBarComp>();
        if (comp != null)
        {
            comp.Type = type;
            // Each created bar reports back here, which is how mExpBarShowingCount gets restarted
            // and counted down.
            comp.OnBreakFinished += OnBreakFinished;
            comp.OnAddExpFinished += OnAddExpfinished;
        }

        return comp;
    }

    private void ResetUi(ReinforcePetData reinforcePetData)
    {
        // 宠物数据更改
        InstanceService<PetService>.Instance.CreatePetImage(mPetImage, mPetData.PetRow.model_id, true);
       
        // The sacrifice count picks the layout state: 3 sacrifices select the state two after
        // SacrificePetCount_1. This relies on at least one sacrifice, no more than the slot count,
        // and no null slots.
        int sacrificeCount = reinforcePetData.SacrificePets.Length;
        mAllSacrificePetUi.PlayEffectAnimation(GuiState.SacrificePetCount_1 + sacrificeCount - 1);
        for (int i = 0; i < sacrificeCount; i++)
        {
            mSacrificePets[i].SetPetInfo(reinforcePetData.SacrificePets[i].PlayerPetRow, 0);
        }

        foreach (PetReinforceProgressBarComp barComp in mBarComps.Values)
        {
            if (barComp == null)
            {
                continue;
            }

            // Levels and Exps are indexed by the type value minus one, so the stat with value 1
            // reads index 0.
            int level = reinforcePetData.Levels[(int)barComp.Type - 1];
            int exp = reinforcePetData.Exps[(int)barComp.Type - 1];
            int stage = mPetData.PlayerPetRow.GetReinforceMaxStage(barComp.Type);
            bool showExceedEffect = false;
            if (mCurrentAction == PetTrainAction.exceed && barComp.Type == mExceedType)
            {
                showExceedEffect = true;
                // The stat being broken starts one stage lower, so the bar shows the state before
                // the break: stage 3 becomes 2, and stage 1 stays 1.
                stage = Mathf.Max(1, stage - 1);
            }

            bool showProgressNum = mCurrentAction == PetTrainAction.exceed;
            // During an exceed, every bar is told the exceed stat; otherwise every bar is told the
            // reinforced stat.
            barComp.SetupData(mPetData, mCurrentAction, showProgressNum ? mExceedType : mReinforceType, showExceedEffect, level, stage, exp);
        }
    }

    private void ResetTotalExpDataMap()
    {
        mTotalExpDataMap.Clear();

        if (mReinforceType == ReinforceType.all)
        {
            SetTotalExpDataMap(ReinforceType.hp);
            SetTotalExpDataMap(ReinforceType.atk);
            SetTotalExpDataMap(ReinforceType.matk);
            SetTotalExpDataMap(ReinforceType.def);
            SetTotalExpDataMap(ReinforceType.spd);
        }
        else
        {
            SetTotalExpDataMap(mReinforceType);
            // When an exceed targets a stat other than the reinforced one, that stat's totals are
            // added as well.
            if (mCurrentAction == PetTrainAction.exceed && mReinforceType != mExceedType)
            {
                SetTotalExpDataMap(mExceedType);
            }
        }
    }

    private void SetTotalExpDataMap(ReinforceType type)
    {
        int level = mPetData.PlayerPetRow.GetReinforceLevel(type);
        int exp = mPetData.PlayerPetRow.GetReinforceExp(type);
        int stage = mPetData.PlayerPetRow.GetReinforceMaxStage(type);

        // Cumulative experience: the total needed to reach the current level plus the experience
        // inside it, for example 300 + 40 gives 340.
        int totalExpAtLevel = InstanceService<PetService>.Instance.GetTotalExpAtLevel(type, level) + exp;

        mTotalExpDataMap[(int)type] = new TotalExpData(stage, InstanceService<PetService>.Instance.GetTotalExpByStage(type), totalExpAtLevel);
    }

    private void UpdateProgressBar(ReinforceType type, float dt)
    {
        PetReinforceProgressBarComp barComp;
        if (!mBarComps.TryGetValue((int)type, out barComp))
        {
            return;
        }

        if (barComp != null)
        {
            // Called on every frame while the bar count is nonzero, so the bar's effect and UI are
            // both driven from this component's update.
            barComp.PlayExpEffect();
            barComp.UpdateUI(dt);
        }
    }

    private void UpdateLimitBar()
    {
        PetReinforceProgressBarComp barComp;
        if (!mBarComps.TryGetValue((int)mExceedType, out barComp))
        {
            return;
        }

        if (barComp != null)
        {
            // Runs only after the break image finishes step 5 or 6, completing an exceed.
            barComp.ShowMaxLevelUpgrade();
        }
    }

    /// <summary>
    /// 显示锁符
    /// </summary>
    private void ShowLockImage(Vector2 barPos, int stage)
    {
        Vector2 OffSetPos = Vector2.zero;
        // Stage 2 uses the Stage_1 offset and stage 3 the Stage_2 offset; any other stage puts the
        // lock exactly at the bar position.
        if (stage == 2)
        {
            OffSetPos = mLockStage1Pos;
        }
        else if (stage == 3)
        {
            OffSetPos = mLockStage2Pos;
        }

        mLockImage.Pos = barPos + OffSetPos;
        mLockImage.IsVisible = true;
    }

    private void OnReturnClick(Button button)
    {
        // Hides the panel before notifying listeners, then restores the training music and stops
        // the looping sound.
        mUi.IsVisible = false;
        if (OnUIHide != null)
        {
            OnUIHide();
        }

        MenuMainUIComp.Instance.IsNeedCloseNormalityUI(false);

        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TrainPet, 0);
        InstanceService<AudioService>.Instance.Stop("ui_act_080");
    }

    private void OnUiPlayAnimationFinish(GuiState guiState)
    {
        switch (guiState)
        {
            case GuiState.Exceed_Open:
            case GuiState.Reinforce_Open:
                // Both opening animations continue into the same idle and bar-enter states.
                mUi.PlayEffectAnimation(GuiState.Exceed_Idle);
                mUi.PlayEffectAnimation(GuiState.bar_hexagon_enter);
                break;
            case GuiState.Exceed_Idle:
                if (mCurrentAction == PetTrainAction.exceed)
                {
                    // Selects the break image by the stat's maximum stage after the break: stage 2
                    // gives ExceedStep_2, and stage 3 gives the state after it.
                    mBreakImg.PlayEffectAnimation(GuiState.TrainGui_ExceedStep_2 + mPetData.PlayerPetRow.GetReinforceMaxStage(mExceedType) - 1 - 1);
                    // Offsets from ExceedStep_7 by the type value minus one, so the five stats map
                    // onto steps 7 to 11, the states handled below.
                    mUi.PlayEffectAnimation(GuiState.TrainGui_ExceedStep_7 + (int)mExceedType - 1);
                }
                else
                {
                    if (mReinforceType == ReinforceType.all)
                    {
                        // Five bars animate for "all" and one otherwise; each bar's
                        // OnAddExpFinished takes one off this count.
                        mExpBarShowingCount = 5;
                    }
                    else
                    {
                        mExpBarShowingCount = 1;
                    }
                }
                break;
            case GuiState.TrainGui_ExceedStep_7:
            case GuiState.TrainGui_ExceedStep_8:
            case GuiState.TrainGui_ExceedStep_9:
            case GuiState.TrainGui_ExceedStep_10:
            case GuiState.TrainGui_ExceedStep_11:
                // Same stage offset as above but from step 5, so stage 2 gives step 5 and stage 3
                // gives step 6, the two states OnBreakImageAnimationFinish reacts to.
                mBreakImg.PlayEffectAnimation(GuiState.TrainGui_ExceedStep_5 + mPetData.PlayerPetRow.GetReinforceMaxStage(mExceedType) - 1 - 1);
                mUi.PlayEffectAnimation(GuiState.break_NumberShow);
                break;
        }
    }

    private void OnBreakImageAnimationFinish(GuiState guiState)
    {
        switch (guiState)
        {
            case GuiState.TrainGui_ExceedStep_5:
            case GuiState.TrainGui_ExceedStep_6:
                UpdateLimitBar();
                break;
        }
    }

    /// <summary>
    /// 启动更新.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="reinforcePetData">The reinforce pet data.</param>
    /// <param name="petData">The pet data.</param>
    /// <param name="exceed_type">正在突破的对象</param>
    public void Show(PetTrainAction action, ReinforcePetData reinforcePetData, PetData petData, ReinforceType exceed_type, ReinforceType reinforce_type)
    {
        // State is stored before ResetUi because ResetUi reads mPetData, mCurrentAction and
        // mExceedType.
        mCurrentAction = action;
        mPetData = petData;
        mExceedType = exceed_type;
        mReinforceType = reinforce_type;
        mReinforcePetData = reinforcePetData;

        ResetUi(reinforcePetData);

        // An action other than exceed or reinforce sets up the UI but starts no animation, so the
        // chain never begins.
        switch (action)
        {
            case PetTrainAction.exceed:
                // 播放突破动画
                mUi.PlayEffectAnimation(GuiState.Exceed_Open);
                break;
            case PetTrainAction.reinforce:
                // 播放完成动画.
                mUi.PlayEffectAnimation(GuiState.Reinforce_Open);
                break;
        }
    }

    private void OnBreakFinished()
    {
        // A finished break restarts the bar animation with the same count rule used after the idle
        // animation.
        if (mReinforceType == ReinforceType.all)
        {
            mExpBarShowingCount = 5;
        }
        else
        {
            mExpBarShowingCount = 1;
        }
    }

    private void OnAddExpfinished()
    {
        // When the last running bar finishes, the count reaches zero, OnUpdate stops, and the
        // panel plays step 5.
        mExpBarShowingCount--;

        if (!StartUpdateBar)
        {
            mUi.PlayEffectAnimation(GuiState.TrainGui_ExceedStep_5);
        }
    }

    /// <summary>
    /// 经验数据.
    /// </summary>
    private struct TotalExpData
    {
        /// <summary>
        /// Fields are readonly and set only through the constructor, so each entry is a fixed
        /// snapshot taken by SetTotalExpDataMap.
        /// </summary>
        public readonly int Stage;

        /// <summary>
        /// 总经验(羽毛).
        /// </summary>
        public readonly int[] TotalExpByStage;

        /// <summary>
        /// 达到当前等级总经验值.
        /// </summary>
        public readonly int TotalExpAtLevel;

        public TotalExpData(int stage, int[] totalExpByStage, int totalExpAtLevel)
        {
            Stage = stage;
            TotalExpByStage = totalExpByStage;
            TotalExpAtLevel = totalExpAtLevel;
        }
    }
}

/// <summary>
/// Carries the per-stat values passed to Show; Levels and Exps are indexed by ReinforceType value
/// minus one.
/// </summary>
public struct ReinforcePetData
{
    public int[] Levels;
    public int[] Exps;
    /// <summary>
    /// Its length decides how many sacrifice icons are filled and which layout state is played.
    /// </summary>
    public PetData[] SacrificePets;

    public ReinforcePetData(int[] levels, int[] exps, PetData[] sacrificePets)
    {
        Levels = levels;
        Exps = exps;
        SacrificePets = sacrificePets;
    }
}
