/*
 * Animates a pet reinforce panel from its values before training to its current ones. SetupData
 * seeds the level, max level, exp bar and property text from the old level, stage and exp. The
 * owner then calls UpdateUI every frame: the bar fills, wraps at each level-up and stops at the
 * current exp ratio, while each level-up counts the property value up to its new row.
 * OnAddExpFinished fires once both parts are done, and a separate max-level animation chain ends
 * in OnBreakFinished.
 */
using UnityEngine;
using Cyterix;

public class PetReinforceProgressBarComp : CyterixComponent
{
    public delegate void OnShowingStateFptr();
    public OnShowingStateFptr OnAddExpFinished;
    public OnShowingStateFptr OnBreakFinished;

    private ReinforceType mType;
    private BaseUI mUi;
    private EditText mPropertyValueText;
    private EditText mMaxLevelText;
    private EditText mNowLevelText;
    private ProgressBar mExpBar;

    private PetData mPetData;
    private PetTrainAction mAction;

    private int mPreLevel;
    private int mPreBreakStage;

    /// <summary>
    /// Compares the animated level with the stored level for this type; mPreLevel climbs toward it
    /// during UpdateExpBar.
    /// </summary>
    private bool IsSameLevel { get {return mPreLevel == mPetData.PlayerPetRow.GetReinforceLevel(mType);} }
    private bool IsAddFinish { get { return IsSameLevel && !mIsAddingExp; } }

    private bool mIsAddingExp;
    private bool mIsShowingLevelUp;

    private float mNowPropertyValue;
    /// <summary>
    /// This default is overwritten by the widget's OneLevelShowTime property in OnConstructor.
    /// </summary>
    private float mOneLevelShowTime = 0.5f;

    public ReinforceType Type { get { return mType; } set { mType = value; } }

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        mOneLevelShowTime = mUi.GetCustomProperty<float>("OneLevelShowTime");

        mPropertyValueText = (EditText)mUi.GetChild("PropertyValueText");
        mMaxLevelText = (EditText)mUi.GetChild("LvTitleText/LvMaxText");
        mNowLevelText = (EditText)mUi.GetChild("LvTitleText/LvNowText");
        mExpBar = (ProgressBar)mUi.GetChild("Exp_ProgressBar");

        mUi.OnPlayAnimationFinish = OnPlayAnimationFinish;
        mMaxLevelText.OnPlayAnimationFinish = OnMaxLevelPlayAnimationFinish;
    }

    private void SetText(EditText textUI, int value, string format = "{0}")
    {
        textUI.Text = string.Format(format, value);
    }

    /// <summary>
    /// Reads the Type property rather than the type argument, so Type must be set before this call.
    /// A null pet or an action of none logs a warning and leaves all state unchanged.
    /// </summary>
    public void SetupData(PetData petData, PetTrainAction action, ReinforceType type, bool breakThis, int preLevel, int preBreakStage, int preExp)
    {
        if (petData == null || action == PetTrainAction.none)
        {
            CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Warning, "PetReinforceProgressBarComp : SetData => Setting Error, petData = " + petData + "  action  =" + action);
            return;
        }

        mPetData = petData;
        mAction = action;
        mPreLevel = preLevel;
        mPreBreakStage = preBreakStage;

        mIsAddingExp = true;
        // Picks an animation state offset from PetBreakState by the type's value minus one.
        mUi.PlayEffectAnimation(GuiState.PetBreakState + (int)mType - 1);

        mNowPropertyValue = 0;
        reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mType, preLevel);
        if (levelRow != null)
        {
            mNowPropertyValue = levelRow.value;
        }

        SetText(mPropertyValueText, (int)mNowPropertyValue, "+{0}");

        float percent;
        levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mType, preLevel + 1);
        if (levelRow != null)
        {
            // The starting fill is the old exp over the next level's need; for example 30 of 120
            // gives 0.25. With no row for the next level the bar starts full.
            percent = preExp / (float)levelRow.need_exp;
        }
        else
        {
            percent = 1.0f;
        }

        // At the highest level allowed by the pet's current max stage, the bar is shown full with
        // the end animation.
        if (mPreLevel == InstanceService<PetService>.Instance.GetMaxLevelByStage(mType, mPetData.PlayerPetRow.GetReinforceMaxStage(mType)))
        {
            mExpBar.PlayEffectAnimation(GuiState.ReinforceEndState);
            percent = 1.0f;
        }
        else
        {
            mExpBar.PlayEffectAnimation(GuiState.ReinforceNormalState);
        }
        mExpBar.Percent = percent;

        SetText(mNowLevelText, preLevel);
        // The max level shows the old stage's cap, so ShowMaxLevelUpgrade can animate to the new
        // one.
        SetText(mMaxLevelText, InstanceService<PetService>.Instance.GetMaxLevelByStage(mType, mPreBreakStage));
        InstanceService<GameAudioService>.Instance.StopBackGroundMusic();
    }

    public void ShowMaxLevelUpgrade()
    {
        mMaxLevelText.PlayEffectAnimation(GuiState.PetBreakState);
    }

    /// <summary>
    /// Call once per frame after SetupData. The bar stops advancing once the levels match and the
    /// exp ratio is reached, and the property keeps counting only while a level-up is being shown.
    /// </summary>
    public void UpdateUI(float dt)
    {
        if (!IsAddFinish)
        {
            UpdateExpBar(dt);
        }
        if (mIsShowingLevelUp)
        {
            UpdateProperty(dt);
        }
    }
    
    public void PlayExpEffect()
    {
        InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.Exp, false);
    }

    #region Private

    private void UpdateExpBar(float dt)
    {
        float percent = mExpBar.Percent;
        // The step is clamped to 0.1–0.9 of a bar. With dt 0.016 and a show time of 0.5, the raw
        // step of 0.032 becomes 0.1, so one level takes between two and about ten updates whatever
        // the frame time.
        float addPer = dt / mOneLevelShowTime;
        addPer = Mathf.Clamp(addPer, 0.1f, 0.9f);
        percent += addPer;

        // Overflow past a full bar carries into the next level, so 0.95 plus 0.1 becomes 0.05
        // there; no wrap happens once the animated level has caught up.
        if (percent > 1.0f && !IsSameLevel)
        {
            // Level Up.
            percent -= 1.0f;
            ++mPreLevel;
            UpdateLevel(mType, mPreLevel);
        }

        if (IsSameLevel)
        {
            int nowExp = mPetData.PlayerPetRow.GetReinforceExp(mType);
            reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mType, mPreLevel + 1);

            if (levelRow != null)
            {
                // On the final level the fill stops at the stored exp ratio, for example 60 of 200
                // stops at 0.3, and adding ends.
                float nowPercent = nowExp / (float)levelRow.need_exp;
                if (percent >= nowPercent)
                {
                    percent = nowPercent;
                    mIsAddingExp = false;
                }

                if (mPreLevel == InstanceService<PetService>.Instance.GetMaxLevelByStage(mType, mPetData.PlayerPetRow.GetReinforceMaxStage(mType)))
                {
                    percent = 1.0f;
                    mExpBar.PlayEffectAnimation(GuiState.ReinforceEndState);
                }
            }
            else
            {
                percent = 1.0f;
                mIsAddingExp = false;
            }
        }
        mExpBar.Percent = percent;

        // Runs once, at the moment adding stops, since UpdateUI no longer calls this method once
        // IsAddFinish holds.
        if (!mIsAddingExp)
        {
            AddExpFinish();
        }
    }

    /// <summary>
    /// A missing row for the new level leaves the level text and the property counter unchanged.
    /// </summary>
    private void UpdateLevel(ReinforceType type, int level)
    {
        reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(type, level);
        if (levelRow != null)
        {
            mIsShowingLevelUp = true;
            SetText(mNowLevelText, level);
            mUi.PlayEffectAnimation(GuiState.ReinforceEndState);
        }
    }

    private void UpdateProperty(float dt)
    {
        reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mType, mPreLevel);
        if (levelRow != null)
        {
            float endValue = levelRow.value;
            float addValue = (endValue - mNowPropertyValue) * (dt / mOneLevelShowTime);
            // Each step adds at least 1, since a step of 0.4 becomes 1 through the clamp; larger
            // steps are truncated to whole numbers when added.
            addValue = Mathf.Clamp(addValue, 1.0f, addValue);

            if (mNowPropertyValue + addValue >= endValue)
            {
                mNowPropertyValue = (int)endValue;
                mIsShowingLevelUp = false;
                
                // If the bar finished first, OnAddExpFinished is raised from here instead of from
                // AddExpFinish.
                if (IsAddFinish)
                {
                    InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_006");
                    if (OnAddExpFinished != null)
                    {
                        OnAddExpFinished();
                    }
                }
            }
            else
            {
                mNowPropertyValue += (int)addValue;
            }

            SetText(mPropertyValueText, (int)mNowPropertyValue, "+{0}");
        }
    }

    private void AddExpFinish()
    {
        // Fires only when no property count-up is still running; otherwise UpdateProperty raises
        // the event when the count-up ends.
        if (IsAddFinish && !mIsShowingLevelUp)
        {
            InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_006");
            if (OnAddExpFinished != null)
            {
                OnAddExpFinished();
            }
        }
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
       
    }

    /// <summary>
    /// Second half of the chain started by ShowMaxLevelUpgrade. After the break animation, the text
    /// switches to the cap of the pet's current max stage and the finish animation plays; the end
    /// of that animation raises OnBreakFinished.
    /// </summary>
    private void OnMaxLevelPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.PetBreakState)
        {
            int stage = mPetData.PlayerPetRow.GetReinforceMaxStage(mType);
            SetText(mMaxLevelText, InstanceService<PetService>.Instance.GetMaxLevelByStage(mType, stage));
            mMaxLevelText.PlayEffectAnimation(GuiState.PetFinishBreakState);
        }
        else if (state == GuiState.PetFinishBreakState)
        {
            if (OnBreakFinished != null)
            {
                OnBreakFinished();
            }
        }
    }

    #endregion
}
