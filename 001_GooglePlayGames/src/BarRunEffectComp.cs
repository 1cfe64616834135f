/*
 * Animates an experience bar from a starting level and exp toward a target amount of added exp,
 * one frame at a time. SetExp seeds the state, starts a looping exp sound and turns the run on.
 * OnUpdate steps the exp, asks PetData.GetLevel for the resulting level and exp, rebases the
 * counters on each level-up and fires OnLevelUp, then redraws the bar. AddExp extends the target
 * of a running bar. FinishBarRunEffect stops the run and the sound, then fires OnPlayFinish.
 * Because the per-second rate is the added amount divided by mSpeed, a run lasts about one second
 * of updates.
 */
using UnityEngine;
using Mono.Xml;
using CyterixSTL;
using Cyterix;

/// <summary>
/// </summary>
public class BarRunEffectComp : AdvanceComponent
{
    #region field
    public delegate void OnLevelUpFunPtr(UIPlayFinishComp comp);
    public delegate void OnPlayFinishFunPtr(UIPlayFinishComp comp);

    /// <summary>
    /// Called with mUIPlayFinishComp on each update that raises the level.
    /// </summary>
    public OnLevelUpFunPtr OnLevelUp;
    public OnPlayFinishFunPtr OnPlayFinish;

    BaseUI mUI;

    ProgressBar mExp_ProgressBar;
    EditText mCurrentExp_EditText;
    EditText mMaxExp_EditText;
    EditText mLv_EditText;

    /// <summary>
    /// The step multiplies by mSpeed while SetExp and AddExp divide the rate by it, so at these
    /// rates it cancels out.
    /// </summary>
    float mSpeed = 1f;
    int mPerSecondExp;
    /// <summary>
    /// Exp within the current level, as shown on the bar.
    /// </summary>
    int mCurrentExp;
    /// <summary>
    /// Target added exp, measured from mStartExp of the current level.
    /// </summary>
    int mFinalExp;
    int mMaxExp;
    int mCurrentLevel;
    int mStartExp;
    /// <summary>
    /// Exp added so far in this run, on the same base as mFinalExp.
    /// </summary>
    int mCurrentAddExp;
    bool mIsRun;

    UIPlayFinishComp mUIPlayFinishComp;
    #endregion field

    #region method
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mExp_ProgressBar = (ProgressBar)mUI.GetChild("ExpBarRun_Panel/Exp_ProgressBar");
        mCurrentExp_EditText = (EditText)mUI.GetChild("ExpBarRun_Panel/CurrentExpText");
        mMaxExp_EditText = (EditText)mUI.GetChild("ExpBarRun_Panel/MaxExpText");
        mLv_EditText = (EditText)mUI.GetChild("ExpBarRun_Panel/LV");
    }

    protected override void OnInit()
    {
        mUIPlayFinishComp = mUI.GetComponent<UIPlayFinishComp>();
    }

    protected override void OnCompDestroy()
    {

    }

    protected override void OnUpdate(float dt)
    {
        if (mIsRun)
        {
            // Example: addExp 300 gives a rate of 300; a frame with dt 0.02 steps (int)(0.02 * 300
            // * 1) = 6.
            int plusValue = (int)(dt * mPerSecondExp * mSpeed);
            // The step is clamped to what remains. A step truncated to 0 becomes 1, so very short
            // frames still move the bar.
            if (mFinalExp - mCurrentAddExp < plusValue)
            {
                plusValue = mFinalExp - mCurrentAddExp;
            }
            else if (plusValue <= 0)
            {
                plusValue = 1;
            }

            int afterLevel;
            int afterExp;
            PetData.GetLevel(mCurrentLevel, mCurrentExp, out afterLevel, out afterExp, plusValue);
            mCurrentAddExp += plusValue;

            if(mCurrentLevel < afterLevel)
            {
                mCurrentLevel = afterLevel;
                // On level-up the exp that filled the old level is taken off both the target and
                // the running total, keeping them measured from the new level's start. Example:
                // start 80, max 100, target 50: 20 is used, leaving a target of 30 from the new level's start.
                mFinalExp -= mMaxExp - mStartExp;
                mCurrentAddExp -= mMaxExp - mStartExp;
                // This keeps mStartExp + mCurrentAddExp equal to the shown exp. In the example
                // above, a step of 30 gives afterExp 10 and mCurrentAddExp 10, so mStartExp
                // becomes 0.
                mStartExp = afterExp - mCurrentAddExp;

                if (OnLevelUp != null)
                {
                    OnLevelUp(mUIPlayFinishComp);
                }

                // The new level's need_exp is loaded only after the rebasing above, which needs
                // the old maximum.
                ResetMaxExp();
            }

            // If the step changed neither level nor exp, the run ends at once.
            if (mCurrentExp == afterExp && mCurrentLevel == afterLevel)
            {
                FinishBarRunEffect();
            }
            else
            {
                mCurrentExp = afterExp;
                SetExpBar(mCurrentExp);

                // The run ends once the added total reaches the target.
                if (mFinalExp <= mCurrentAddExp)
                {
                    FinishBarRunEffect();
                }
            }
        }
    }

    /// <summary>
    /// 用來設定EXP、Level，並開始run
    /// </summary>
    /// <param name="level"></param>
    /// <param name="exp"></param>
    /// <param name="addExp"></param>
    public void SetExp(int level, int exp, int addExp)
    {
        // A level or addExp of 0 only logs a warning: no run starts, no sound plays and no
        // callbacks fire.
        if(level == 0 || addExp == 0)
        {
            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "BarRunEffectComp => SetExp : value error level = " + level + " addExp = " + addExp);
            return;
        }

        mFinalExp = addExp;
        mCurrentAddExp = 0;
        mStartExp = exp;
        mCurrentExp = exp;
        mCurrentLevel = level;
        pet_level.row petLevel = InstanceService<PetService>.Instance.GetPetLevelTableRow(level);
        mMaxExp = petLevel.need_exp;
        mPerSecondExp = (int)(mFinalExp / mSpeed);

        SetExpBar(exp);

        // The sound loops until FinishBarRunEffect stops it.
        InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.Exp, true);
        mIsRun = true;
    }

    /// <summary>
    /// 外部用來增加Exp
    /// </summary>
    /// <param name="exp"></param>
    public void AddExp(int exp)
    {
        // The new target is what remains plus the extra exp, counted from the current exp.
        // Example: target 100, start 20, current 50 leaves 70; adding 40 gives 110 from a base of
        // 50. mIsRun is not set, so this only extends a run SetExp has started.
        mFinalExp = mFinalExp - (mCurrentExp - mStartExp) + exp;
        mCurrentAddExp = 0;
        mStartExp = mCurrentExp;
        mPerSecondExp = (int)(mFinalExp / mSpeed);
    }

    private void SetExpBar(int exp)
    {
        mCurrentExp_EditText.Text = exp.ToString();
        mMaxExp_EditText.Text = "/  " + mMaxExp.ToString();

        // The label reads "Max" at or above the pet max level.
        if (mCurrentLevel >= InstanceService<PetService>.Instance.GetPetMaxLevel())
        {
            mLv_EditText.Text = "Max";
        }
        else
        {
            mLv_EditText.Text = mCurrentLevel.ToString();
        }

        // A zero maximum leaves the progress bar unchanged instead of dividing by zero.
        if (mMaxExp > 0)
        {
            mExp_ProgressBar.Percent = exp / (float)mMaxExp;
        }
    }

    private void ResetMaxExp()
    {
        pet_level.row petLevel = InstanceService<PetService>.Instance.GetPetLevelTableRow(mCurrentLevel);
        mMaxExp = petLevel.need_exp;
    }

    /// <summary>
    /// 結束Run這個Effect
    /// </summary>
    private void FinishBarRunEffect()
    {
        mIsRun = false;
        InstanceService<GameAudioService>.Instance.StopEffectAudio(AudioEffectType.Exp);
        if (OnPlayFinish != null)
        {
            OnPlayFinish(mUIPlayFinishComp);
        }
    }
    #endregion method

    #region getter,setter
    public bool IsRun { get { return mIsRun; } }
    #endregion getter,setter
}
