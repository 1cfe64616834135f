/*
 * Runs a timed tapping minigame. StartCoopSkill loads tuning values for the skill type, resets
 * counters and timers, and launches the first wave of energy balls. OnUpdate counts down the
 * action timer, spawns a new wave each time the create timer runs out, and moves every working
 * ball. A ball flies from a random off-screen point through a random central point and returns to
 * the free pool when tapped (after its hit animation) or once it leaves the screen. Each tap
 * raises the hit count, copies it to BattleService and may advance an appraisal stage; when time
 * runs out, the finished ON animation calls the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cyterix;

public class CoopSkillMagicUIComp : AdvanceComponent
{
    public delegate void OnCoopSkillTimeUpFunPtr();
    /// <summary>
    /// Set by StartCoopSkill and invoked only when the panel's ON animation (started by
    /// EndCoopSkill) finishes.
    /// </summary>
    public OnCoopSkillTimeUpFunPtr OnCoopSkillTimeUpHandle;

    BaseUI mUI;
    Image mAppraisalImg;
    Panel mEnergyShaped;
    EditText mTimeText;
    EditText mHitNumText;

    /// <summary>
    /// Counts every ball ever created; used only to give each loaded layout a distinct name.
    /// </summary>
    int mCreateCount;
    int mCreatePerNum;
    /// <summary>
    /// mActionTime is the whole round and mCreateTime the interval between waves; in each, mTime
    /// holds the configured length and mTimer the time remaining.
    /// </summary>
    CountDownTimer mActionTime = new CountDownTimer();
    CountDownTimer mCreateTime = new CountDownTimer();
    /// <summary>
    /// Balls are pooled, never destroyed here: GetEnergyBall moves them from free to working, and
    /// OnRecoverEnergyBall moves them back.
    /// </summary>
    CyterixSTL.List<EnergyBall> mFreeEnergyBall;
    CyterixSTL.List<EnergyBall> mWorkEnergyBall;

    int mHitCount;
    /// <summary>
    /// The setter also writes the on-screen hit number, so assign HitCount rather than mHitCount to
    /// keep the display in step.
    /// </summary>
    int HitCount
    {
        get { return mHitCount; }
        set {
            mHitCount = value;
            mHitNumText.Text = mHitCount.ToString();
        }
    }

    /// <summary>
    /// Hit thresholds parsed from config; mStageIndex is the next threshold still to be reached.
    /// </summary>
    int[] mStages;
    int mStageIndex;
    float mMoveSpeed;

    /// <summary>
    /// Margins outside the 640x1136 layout: balls start up to 160 units out, and the 10-unit
    /// difference lets the far edges reach slightly past the right and bottom sides.
    /// </summary>
    float mOutSideFar = 160.0f;
    float mOutSideNear = 150.0f;
    float[] mStartX;
    float[] mStartY;
    float[] mThroughX;
    float[] mThroughY;
    skill.row mSkill;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;

        mAppraisalImg = (Image)mUI.GetChild("AppraisalImg");
        mEnergyShaped = (Panel)mUI.GetChild("EnergyShaped_Panel");
        mEnergyShaped.OnPlayAnimationFinish = OnEnergyShapedPlayAnimationFinish;
        mTimeText = (EditText)mUI.GetChild("TimeText");
        mHitNumText = (EditText)mUI.GetChild("HitNumText");

        mFreeEnergyBall = new CyterixSTL.List<EnergyBall>();
        mWorkEnergyBall = new CyterixSTL.List<EnergyBall>();

        // Worked values: X range is -160 to 650 and Y range is -160 to 1146.
        mStartX = new float[]{0 - mOutSideFar, 640 + (mOutSideFar - mOutSideNear)};
        mStartY = new float[]{0 - mOutSideFar, 1136 + (mOutSideFar - mOutSideNear)};
        
        // A 100x100 box centred on (320, 568), the middle of the 640x1136 layout, which every ball
        // path crosses.
        mThroughX = new float[] { 270, 370 };
        mThroughY = new float[] { 518, 618 };
    }

    protected override void OnInit()
    {
        // Prewarms the pool using the Magic values; StartCoopSkill reloads the values for the
        // actual skill type later.
        SetupParma(CoopSkillType.Magic);

        float time_second = 1;
        // Pool size = ((Screen.width + Screen.height) / speed + 1) * create interval * balls per
        // wave, truncated. For example, (1776 / 444 + 1) * 0.5 * 3 = 7.5 gives 7 balls.
        float move_time = UnityEngine.Screen.width + UnityEngine.Screen.height;
        move_time = move_time / mMoveSpeed + time_second;
        move_time *= mCreateTime.mTime * mCreatePerNum;
        for (int i = 0; i < (int)move_time; i++)
        {
            EnergyBall ball = CreateFreeEnergyBall();
            mFreeEnergyBall.Add(ball);
        }
    }

    protected override void OnCompDestroy()
    {

    }

    protected override void OnUpdate(float dt)
    {
        // The incoming dt is replaced by CyterixTime.getUnityDt(); the balls read their step from
        // the same source.
        dt = CyterixTime.getUnityDt();

        if (!mActionTime.IsTimeUp())
        {
            // Comparing whole seconds before and after the step updates the text and its pulse
            // only when the shown number changes. For example, 3.02 to 2.98 turns the display from
            // 3 to 2.
            int old_time = (int)mActionTime.mTimer;

            mActionTime.mTimer -= dt;
            if(old_time != (int)mActionTime.mTimer)
            {
                mTimeText.Text = string.Format("{0}", mActionTime.mTimer < 0 ? 0 : (int)mActionTime.mTimer);
                mTimeText.PlayEffectAnimation(GuiState.ON);
            }

            if (!mCreateTime.IsTimeUp())
            {
                mCreateTime.mTimer -= dt;
                // No wave is spawned in the last half second of the round.
                if ( mCreateTime.IsTimeUp() && mActionTime.mTimer > 0.5f)
                {
                    GetEnergyBall();
                }
            }

            // After the round ends this whole block stops running, so no more waves appear, but
            // balls already working keep moving through the loop below.
            if (mActionTime.IsTimeUp())
            {
                EndCoopSkill();
            }
            else if(mCreateTime.IsTimeUp())
            {
                // Adds the leftover to the interval instead of resetting it, so frame overshoot is
                // carried forward. With mTime 1.0 and a timer that ended at -0.03, the next wave
                // is 0.97 away.
                mCreateTime.mTimer = mCreateTime.mTime + mCreateTime.mTimer;
            }
        }

        // A ball's OnUpdate can fire OnRecoverEnergyBall, which removes that ball from this list
        // while the loop is running.
        for (int i = 0; i < mWorkEnergyBall.Count; ++i)
        {
            mWorkEnergyBall[i].OnUpdate(dt);
        }
    }

    /// <summary>
    /// Only the ON state signals time up; the OFF animation played by CloseCoopSkill does not call
    /// the callback.
    /// </summary>
    void OnPlayAnimationFinish(GuiState state)
    {
        if(state == GuiState.ON)
        {
            if(OnCoopSkillTimeUpHandle != null)
            {
                OnCoopSkillTimeUpHandle();
            }
        }
    }

    public void CloseCoopSkill()
    {
        mUI.PlayEffectAnimation(GuiState.OFF);
    }

    /// <summary>
    /// Reloads config for this skill's type and restarts both timers. The first wave is spawned at
    /// once rather than after one create interval.
    /// </summary>
    public void StartCoopSkill(skill.row skillRow, OnCoopSkillTimeUpFunPtr callback)
    {
        mSkill = skillRow;
        SetupParma(mSkill.CoopSkillType);
        
        OnCoopSkillTimeUpHandle = callback;
        mUI.IsVisible = true;
        mEnergyShaped.IsVisible = true;
        HitCount = 0;
        mStageIndex = 0;
        mAppraisalImg.IsVisible = false;
        mActionTime.mTimer = mActionTime.mTime;
        mCreateTime.mTimer = mCreateTime.mTime;
        GetEnergyBall();
        mTimeText.Text = string.Format("{0}", (int)mActionTime.mTimer);
    }

    /// <summary>
    /// Reuses the first free ball when there is one, otherwise creates a new one. Every ball gets
    /// the current speed and a fresh random path from an off-screen start through the central box.
    /// </summary>
    void GetEnergyBall()
    {
        for(int i = 0; i < mCreatePerNum; ++i)
        {
            EnergyBall ball;
            if (mFreeEnergyBall.Count > 0)
            {
                ball = mFreeEnergyBall[0];
                mFreeEnergyBall.Remove(ball);
            }
            else
            {
                ball = CreateFreeEnergyBall();
            }

            mWorkEnergyBall.Add(ball);
            ball.SetSpeed(mMoveSpeed);
            Vector2 start = GetRandomPos(true);
            Vector2 through = GetRandomPos(false);
            ball.SetPath(start, through, mSkill.CoopSkillType);
        }
    }

    /// <summary>
    /// Loads the ball layout as a child of this panel. Its button press is handled both here
    /// (counting a hit) and inside EnergyBall (stopping the ball and playing its hit animation), so
    /// one press does both.
    /// </summary>
    EnergyBall CreateFreeEnergyBall()
    {
        Panel ui = (Panel)InstanceService<LayoutService>.Instance.LoadLayout("CoopSkillMagicEnergyBall", mUI);
        ui.name = "EnergyBall" + (++mCreateCount);
        Button btn = (Button)ui.GetChild("EnergyBall_Btn");
        btn.OnMousePress += OnEnergyBallPress;
        EnergyBall obj = new EnergyBall(ui, mMoveSpeed);
        obj.OnCoopSkillHitFinishHandle += OnRecoverEnergyBall;
        obj.OnCoopSkillMoveOutsideFinishHandle += OnRecoverEnergyBall;
        return obj;
    }

    /// <summary>
    /// For a start point, a coin flip decides which axis is drawn first over its full range. If
    /// that value already lies off-screen (x &lt;= -150 or x &gt;= 640), the other axis also uses
    /// its full range. Otherwise, such as x = 300, the other coordinate comes from
    /// CyterixUtils.Random over the whole array instead of its range.
    /// </summary>
    Vector2 GetRandomPos(bool isStart)
    {
        Vector2 ret = Vector2.zero;
        if (isStart)
        {
            if (CyterixUtils.Random(1, 100) <= 50)
            {
                ret.x = CyterixUtils.Random(mStartX[0], mStartX[1]);
                if (ret.x <= -mOutSideNear || ret.x >= 640)
                {
                    ret.y = CyterixUtils.Random(mStartY[0], mStartY[1]);
                }
                else
                {
                    ret.y = (float)CyterixUtils.Random(mStartY);
                }
            }
            else
            {
                ret.y = CyterixUtils.Random(mStartY[0], mStartY[1]);
                if (ret.y <= -mOutSideNear || ret.y >= 1136)
                {
                    ret.x = CyterixUtils.Random(mStartX[0], mStartX[1]);
                }
                else
                {
                    ret.x = (float)CyterixUtils.Random(mStartX);
                }
            }
        }
        else
        {
            // Through points are drawn from the central 270-370 by 518-618 box.
            ret.x = CyterixUtils.Random(mThroughX[0], mThroughX[1]);
            ret.y = CyterixUtils.Random(mThroughY[0], mThroughY[1]);
        }

        return ret;
    }

    void OnEnergyBallPress(Button btn)
    {
        AddHit();
    }

    /// <summary>
    /// Stage n plays the GuiState that lies n steps after ON on both images, so stage 0 plays ON,
    /// stage 1 plays ON+1, and so on.
    /// </summary>
    void OnAppraisalStageLevelUp()
    {
        mAppraisalImg.PlayEffectAnimation((GuiState)((int)GuiState.ON + mStageIndex));
        mEnergyShaped.PlayEffectAnimation((GuiState)((int)GuiState.ON + mStageIndex));
        mStageIndex++;
    }

    void EndCoopSkill()
    {
        mUI.PlayEffectAnimation(GuiState.ON);
    }

    /// <summary>
    /// Reached from both of the ball's callbacks: after its hit animation finishes, or after it
    /// leaves the screen.
    /// </summary>
    void OnRecoverEnergyBall(EnergyBall ball)
    {
        mWorkEnergyBall.Remove(ball);
        mFreeEnergyBall.Add(ball);
    }

    void AddHit()
    {
        HitCount = HitCount + 1;
        InstanceService<BattleService>.Instance.CoopSkillHitCount = HitCount;
        // Advances at most one stage per hit, and only while the round is running and thresholds
        // remain. With stages {10,20,30}, hits 10, 20 and 30 play stages 0, 1 and 2; later hits
        // change nothing.
        if (mStageIndex < mStages.Length && HitCount >= mStages[mStageIndex] && !mActionTime.IsTimeUp())
        {
            OnAppraisalStageLevelUp();
        }
    }

    void SetupParma(CoopSkillType skillType)
    {
        // Without MiscellaneousService every value keeps its previous setting, which is zero on
        // the first call.
        if (Singleton<MiscellaneousService>.Instance != null)
        {

            // Cure reads the Heal keys; every other skill type reads the Magic keys.
            if (skillType == CoopSkillType.Cure)
            {
                mActionTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillHealActionTime);
                mCreateTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillHealCreateTime);
                mCreatePerNum = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.CoopSkillHealCreateNum);
                mMoveSpeed = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillHealMoveSpeed);
                // The stage value is a comma-separated string such as "10,20,30", turned into ints
                // by ToIntArray(',').
                mStages = Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.CoopSkillHealStage).ToIntArray(',');
            }
            else
            {
                mActionTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillMagicActionTime);
                mCreateTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillMagicCreateTime);
                mCreatePerNum = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.CoopSkillMagicCreateNum);
                mMoveSpeed = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillMagicMoveSpeed);
                mStages = Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.CoopSkillMagicStage).ToIntArray(',');
            }
        }
    }

    void OnEnergyShapedPlayAnimationFinish(GuiState state)
    {
        // Chains the shape's animations: OPEN is followed by DIALOG, ON by OUT and OFF by CLOSE;
        // any other state ends the chain.
        switch (state)
        {
            case GuiState.OPEN:
                mEnergyShaped.PlayEffectAnimation(GuiState.DIALOG);
                break;
            case GuiState.ON:
                mEnergyShaped.PlayEffectAnimation(GuiState.OUT);
                break;
            case GuiState.OFF:
                mEnergyShaped.PlayEffectAnimation(GuiState.CLOSE);
                break;
        }
    }

    /// <summary>
    /// One pooled ball. It moves along a straight line from its start point through its through
    /// point and onward, then reports back through one of its two callbacks when tapped or once it
    /// has left the screen.
    /// </summary>
    public class EnergyBall
    {
        public delegate void OnCoopSkillRecoverFunPtr(EnergyBall ball);
        public OnCoopSkillRecoverFunPtr OnCoopSkillHitFinishHandle;
        public OnCoopSkillRecoverFunPtr OnCoopSkillMoveOutsideFinishHandle;

        Panel mUI;
        Button mEnergyBallBtn;
        Panel mEffectBall;
        Image mTypeImg;
        float mSpeed;
        float mRandomSpeedRate;
        Vector2 mFromPos = Vector2.zero;
        Vector2 mThroughPos = Vector2.zero;
        Vector2 mDirect = Vector2.zero;
        float mDistanceFromToThrough;
        float mDistancePerDt;
        float mDistanceCount;
        bool mIsPassThrough;

        bool mStopMove = false;

        public EnergyBall(Panel ui, float speed)
        {
            mUI = ui;
            mEnergyBallBtn = (Button)mUI.GetChild("EnergyBall_Btn");
            mEnergyBallBtn.OnMousePress += OnMousePress;
            mEnergyBallBtn.OnPlayAnimationFinish += OnAnimPlayFinish;
            mSpeed = speed;
            // Assignment replaces any existing visibility handler on the button.
            mEnergyBallBtn.OnVisibleChange = OnVisibleChange;
            mTypeImg = (Image)mEnergyBallBtn.GetChild("m_lightball_type");
            mEffectBall = (Panel)mUI.GetChild("EffectBall");
        }

        public void OnUpdate(float dt)
        {
            dt = CyterixTime.getUnityDt();
            if (!mStopMove)
            {
                // Step = unit direction * dt * speed * per-ball rate. For example, with speed 400,
                // rate 1.2 and dt 0.016, the ball moves 7.68 units.
                mEnergyBallBtn.Pos = mEnergyBallBtn.Pos + mDirect * dt * mSpeed * mRandomSpeedRate;
                // Bounds are checked only after the through point is passed. Start points lie
                // off-screen, so checking earlier would recycle every ball on its first frame.
                if (mIsPassThrough)
                {
                    // Uses the button size on the low edges so the ball must be fully out of view
                    // before it is hidden.
                    if (mEnergyBallBtn.Pos.x < -mEnergyBallBtn.Size.x
                        || mEnergyBallBtn.Pos.x > 640
                        || mEnergyBallBtn.Pos.y < -mEnergyBallBtn.Size.y
                        || mEnergyBallBtn.Pos.y > 1136)
                    {
                        mEnergyBallBtn.IsVisible = false;
                        if (OnCoopSkillMoveOutsideFinishHandle != null)
                        {
                            OnCoopSkillMoveOutsideFinishHandle(this);
                        }
                    }
                }
                else
                {
                    // mDistancePerDt is the length of a normalized vector, so this adds the same
                    // distance the position just moved.
                    mDistanceCount += mDistancePerDt * dt * mSpeed * mRandomSpeedRate;
                    if (mDistanceCount >= mDistanceFromToThrough)
                    {
                        mIsPassThrough = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stopping the ball and disabling the button prevents a second press; the effect is placed
        /// where the ball was hit.
        /// </summary>
        void OnMousePress(Button btn)
        {
            mStopMove = true;
            mEnergyBallBtn.IsEnable = false;
            mEffectBall.Pos = mEnergyBallBtn.Pos; 
            mEffectBall.PlayEffectAnimation(GuiState.ON);
            mEnergyBallBtn.PlayEffectAnimation(GuiState.ON);
        }

        /// <summary>
        /// When the hit animation (ON) finishes, the ball is hidden and returned to the pool
        /// through the hit callback.
        /// </summary>
        void OnAnimPlayFinish(GuiState state)
        {
            if (state == GuiState.OPEN)
            {
                mEnergyBallBtn.PlayEffectAnimation(GuiState.DIALOG);
            }
            else if (state == GuiState.ON)
            {
                mEnergyBallBtn.IsVisible = false;
                if (OnCoopSkillHitFinishHandle != null)
                {
                    OnCoopSkillHitFinishHandle(this);
                }
            }
        }

        /// <summary>
        /// Any hide, including the ones at the edge of the screen and at the end of a hit, also
        /// disables the button.
        /// </summary>
        void OnVisibleChange(BaseUI ui , bool isVisible)
        {
            if (!isVisible)
            {
                RecoverEnergyBall();
            }
        }

        void RecoverEnergyBall()
        {
            mEnergyBallBtn.IsEnable = false;
            mEnergyBallBtn.IsVisible = false;
        }


        /// <summary>
        /// Prepares the ball for reuse. It draws a speed rate from 1.0 to 1.5, shows the skill-type
        /// image, resets the distance tracking and re-enables and shows the button at the start
        /// point. For example, from (-160, 300) through (320, 568) the ball must travel about 549.7
        /// units before edge checks begin.
        /// </summary>
        public void SetPath(Vector2 startPos, Vector2 throughPos, CoopSkillType skillType)
        {
            mRandomSpeedRate = CyterixUtils.Random(1f, 1.5f);
            // The image state is ON offset by the skill type's enum value.
            mTypeImg.PlayEffectAnimation((GuiState)((int)GuiState.ON + (int)skillType));
            mFromPos = startPos;
            mThroughPos = throughPos;
            mDirect = mThroughPos - mFromPos;
            mDirect = mDirect.normalized;
            mDistancePerDt = Vector2.Distance(Vector2.zero, mDirect);

            mDistanceFromToThrough = Vector2.Distance(mFromPos, mThroughPos);
            mIsPassThrough = false;
            mDistanceCount = 0;
            mEnergyBallBtn.IsEnable = true;
            mEnergyBallBtn.Pos = mFromPos;
            mEnergyBallBtn.IsVisible = true;

            mStopMove = false;
        }

        public void Disable()
        {
            mEnergyBallBtn.IsEnable = false;
        }

        public void SetSpeed(float speed)
        {
            mSpeed = speed;
        }

    }

}
