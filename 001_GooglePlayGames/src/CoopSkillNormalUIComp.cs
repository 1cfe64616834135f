/*
 * A timed tapping mini-game against a target pet. StartCoopSkill shows the UI, clears the hit
 * count and stage, and starts the action countdown. OnUpdate then ticks it each frame and fires
 * automatic hits on a second timer. Every tap or automatic hit goes through AddHit, which counts
 * it, plays the pet's hurt effect, shows a pooled hit effect and checks the next stage threshold;
 * each stage reached spawns surprise heads. When the countdown ends, EndCoopSkill disables input,
 * hides the UI, stores the hit count in BattleService and calls the callback. Effects and heads
 * are removed from their free lists when shown and returned when their animation finishes.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class CoopSkillNormalUIComp : AdvanceComponent
{

    /// <summary>
    /// Called once the action countdown ends, after the final hit count has been written to
    /// BattleService.
    /// </summary>
    public delegate void OnCoopSkillTimeUpFunPtr();
    public OnCoopSkillTimeUpFunPtr OnCoopSkillTimeUpHandle;

    private BattlePetComp mTargetPet;
    private BattlePetEffectComp mTargetPetEffect;
    
    private BaseUI mUI;
    private Button mClickBtn;
    private Image mAppraisalImg;
    private EditText mTimeText;
    private EditText mHitNumText;

    private int mHitCount;
    /// <summary>
    /// Length of the tapping round; mTime comes from config and mTimer counts down while the round
    /// runs.
    /// </summary>
    private CountDownTimer mActionTime = new CountDownTimer();
    /// <summary>
    /// Period between automatic hits, which run alongside player taps while the round lasts.
    /// </summary>
    private CountDownTimer mAutoClickTime = new CountDownTimer();
    /// <summary>
    /// Idle hit effects ready to reuse; an effect leaves the list while it plays and is added back
    /// by OnHitEffectPlayAnimFinish.
    /// </summary>
    private List<HitEffect> mFreeHitEffect;
    private List<HurtHead> mFreeHutrHead;

    /// <summary>
    /// Ascending hit-count thresholds parsed from a comma-separated config value, and the index of
    /// the next one to reach.
    /// </summary>
    private int[] mStages;
    private int mStageIndex;




    public class HitEffect
    {
        public delegate void OnCoopSkillHitFinishFunPtr(HitEffect hitEffect);
        public OnCoopSkillHitFinishFunPtr OnCoopSkillHitFinishHandle;

        private Panel mUI;

        /// <summary>
        /// Takes over the panel's animation-finish callback, so the owner hears about the finish
        /// through OnCoopSkillHitFinishHandle and can put this effect back in its pool.
        /// </summary>
        public HitEffect( Panel ui )
        {
            mUI = ui;
            mUI.OnPlayAnimationFinish = OnPlayAnimFinish;
        }

        /// <summary>
        /// Moves the panel back by half its size, so a 100x80 panel shown at (200,300) gets Pos
        /// (150,260).
        /// </summary>
        public void Show( Vector2 pos )
        {
            pos.x -= mUI.Size.x / 2;
            pos.y -= mUI.Size.y / 2;
            mUI.Pos = pos;
            mUI.IsVisible = true;
        }

        private void OnPlayAnimFinish( GuiState state )
        {
            if ( OnCoopSkillHitFinishHandle != null )
            {
                OnCoopSkillHitFinishHandle(this);
            }
        }
    };

    public class HurtHead
    {
        public delegate void OnHureHeadShowFinishFunPtr( HurtHead hurtHead );
        public OnHureHeadShowFinishFunPtr OnHurtHeadShowFinishHandle;

        private Panel mUI;
        /// <summary>
        /// Spawn bounds, kept as w/x for the x range and y/z for the y range; subtracting the panel
        /// size keeps the whole panel inside the upper limits.
        /// </summary>
        private Vector4 mCanCreateRange = Vector4.zero;

        public HurtHead( Panel ui )
        {
            mUI = ui;
            mUI.OnPlayAnimationFinish = OnPlayAnimFinish;
            mCanCreateRange.w = 60;
            mCanCreateRange.x = 578 - mUI.Size.x;
            mCanCreateRange.y = 315;
            mCanCreateRange.z = 618 - mUI.Size.y;
        }

        /// <summary>
        /// Picks a random position inside mCanCreateRange. With a 100-wide panel, x falls between
        /// 60 and 478.
        /// </summary>
        public void Show()
        {
            var pos = Vector2.zero;
            pos.x = CyterixUtils.Random( mCanCreateRange.w, mCanCreateRange.x );
            pos.y = CyterixUtils.Random( mCanCreateRange.y, mCanCreateRange.z );
            mUI.Pos = pos;

            // Hides the panel and then shows it again, so a panel that is still visible also goes
            // through a hide-then-show change.
            mUI.IsVisible = false;
            mUI.IsVisible = true;
        }

        private void OnPlayAnimFinish(GuiState state )
        {
            if ( OnHurtHeadShowFinishHandle != null )
            {
                OnHurtHeadShowFinishHandle(this);
            }
        }
    };


#region 属性
    /// <summary>
    /// Setting the count also rewrites the on-screen hit number, so resetting it to 0 clears the
    /// display.
    /// </summary>
    int HitCount
    {
        get
        {
            return mHitCount;
        }
        set
        {
            mHitCount = value;
            mHitNumText.Text = mHitCount.ToString();
        }
    }
#endregion


#region 继承
    protected override void OnInit()
    {
        if (Singleton<MiscellaneousService>.Instance != null)
        {
            // Both timer lengths and the stage list are read only when MiscellaneousService
            // exists; otherwise they keep their defaults and mStages stays unset.
            mActionTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillNormalActionTime);
            mAutoClickTime.mTime = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillNormalAutoClickTime);
        }
        if (Singleton<MiscellaneousService>.Instance != null)
        {
            mStages = CyterixConvert.ToIntArray(Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.CoopSkillNormalStage), ',');
        }
    }

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mClickBtn = (Button)mUI.GetChild("ClickBtn");
        mClickBtn.OnMousePress = OnClickBtnPress;
        // The button stays disabled until StartCoopSkill, so presses before a round starts are
        // ignored.
        mClickBtn.IsEnable = false;

        mAppraisalImg = (Image)mUI.GetChild("AppraisalImg");
        mTimeText = (EditText)mUI.GetChild("TimeText");
        mHitNumText = (EditText)mUI.GetChild("HitNumText");

        mFreeHitEffect = new List<HitEffect>();
        mFreeHutrHead = new List<HurtHead>();

        Panel ui;
        // Builds five hit effects and five heads up front; if more are needed at once, AddHit and
        // ShowHurtHead create extras.
        for (int i = 0; i < 5; ++i)
        {
            ui = (Panel)LayoutService.Instance.LoadLayout("CoopSkillNormalHit", mUI, string.Empty, GuiLayer.Front);
            HitEffect hit = new HitEffect(ui);
            hit.OnCoopSkillHitFinishHandle += OnHitEffectPlayAnimFinish;
            mFreeHitEffect.Add(hit);
        }
        for (int i = 0; i < 5; ++i)
        {
            ui = (Panel)LayoutService.Instance.LoadLayout("ExpressionUI_Surprise", mUI, string.Empty, GuiLayer.Front);
            HurtHead hutr = new HurtHead(ui);
            hutr.OnHurtHeadShowFinishHandle += OnHurtHeadShowFinish;
            mFreeHutrHead.Add(hutr);
        }
    }

    protected override void OnCompDestroy()
    {
    }

    protected override void OnUpdate(float dt)
    {
        // The dt parameter is replaced with the value from CyterixTime.getUnityDt(false).
        dt = CyterixTime.getUnityDt(false);
        if (!mActionTime.IsTimeUp())
        {
            // Whole seconds are compared before and after the decrement. For example, 3.02 minus
            // 0.05 gives 2.97, (int) drops from 3 to 2, and the text shows 2 and flashes.
            int sec = (int)mActionTime.mTimer;
            mActionTime.mTimer -= dt;
            if (sec != (int)mActionTime.mTimer)
            {
                mTimeText.Text = string.Format("{0}", mActionTime.mTimer < 0 ? 0 : (int)mActionTime.mTimer );
                mTimeText.PlayEffectAnimation(GuiState.DisabledFlash);
            }
            // The auto hit runs before the time-up check, so the last frame can still add one hit
            // before the count is stored.
            if (!mAutoClickTime.IsTimeUp())
            {
                mAutoClickTime.mTimer -= dt;
                if (mAutoClickTime.IsTimeUp())
                {
                    var pos = Vector2.zero;
                    pos.x = CyterixUtils.Random(0, 440);
                    pos.y = CyterixUtils.Random(0, 936);
                    AddHit(pos);
                }
            }
            if (mActionTime.IsTimeUp())
            {
                EndCoopSkill();
            }
            else if (mAutoClickTime.IsTimeUp())
            {
                // Adding the period to the leftover timer keeps the cadence steady. With a period
                // of 0.5 and a leftover of -0.02, the next auto hit is 0.48 away.
                mAutoClickTime.mTimer = mAutoClickTime.mTime + mAutoClickTime.mTimer;
            }
        }
    }
    #endregion


    public void StartCoopSkill(BattlePetComp target, OnCoopSkillTimeUpFunPtr callback)
    {
        OnCoopSkillTimeUpHandle = callback;

        mTargetPet = target;
        mTargetPetEffect = mTargetPet.GetBattlePetEffectComp();

        mUI.IsVisible = true;
        HitCount = 0;
        mStageIndex = 0;
        // Only the action timer is reset here; the auto-click timer keeps whatever value it had.
        mActionTime.mTimer = mActionTime.mTime;
        mTimeText.Text = string.Format("{0}", (int)mActionTime.mTimer );
        mClickBtn.IsEnable = true;
    }

    private void OnClickBtnPress( Button btn )
    {
        var pos = Vector2.zero;
        // Mobile uses the first touch point; other platforms use the mouse position.
        if (Application.isMobilePlatform)
        {
            pos = InputService.Instance.GetTouchPosition(0);
        }
        else
        {
            pos = InputService.Instance.MousePosition;
        }
        AddHit(pos);
    }

    /// <summary>
    /// Relies on StartCoopSkill having set mTargetPetEffect and on OnInit having set mStages.
    /// </summary>
    private void AddHit( Vector2 pos )
    {
        HitCount++;

        mTargetPetEffect.PlayHurt();
        // 飞字
        if (mFreeHitEffect.Count > 0)
        {
            HitEffect hit = mFreeHitEffect[0];
            mFreeHitEffect.RemoveAt(0);
            hit.Show( pos );
        }
        else
        {
            // When the pool is empty, a new effect is built and shown. It is not added to the list
            // now, but its finish handler adds it, so the pool grows.
            Panel ui = (Panel)LayoutService.Instance.LoadLayout("CoopSkillNormalHit", mUI, string.Empty, GuiLayer.Front);
            HitEffect hit = new HitEffect(ui);
            hit.OnCoopSkillHitFinishHandle += OnHitEffectPlayAnimFinish;
            hit.Show( pos );
        }

        // 判断
        if ( mStageIndex < mStages.Length && HitCount >= mStages[mStageIndex] )
        {
            OnAppraisalStageLevelUp();
        }
        
    }

    private void ShowHurtHead()
    {
        HurtHead head = null;
        if (mFreeHutrHead.Count > 0)
        {
            head = mFreeHutrHead[0];
            mFreeHutrHead.RemoveAt(0);
        }
        else
        {
            Panel ui = (Panel)LayoutService.Instance.LoadLayout("ExpressionUI_Surprise", mUI, string.Empty, GuiLayer.Front);
            head = new HurtHead(ui);
            head.OnHurtHeadShowFinishHandle += OnHurtHeadShowFinish;
        }
        head.Show();
    }


    private void OnAppraisalStageLevelUp()
    {
        // The animation state is DisabledFlash offset by the index of the stage just reached. The
        // index is then incremented, and that many heads are shown: one at the first stage, two at
        // the second.
        mAppraisalImg.PlayEffectAnimation(GuiState.DisabledFlash + mStageIndex);
        mStageIndex++;
        for (int i = 0; i < mStageIndex; ++i )
        {
            ShowHurtHead();
        }
    }

    private void EndCoopSkill()
    {
        mClickBtn.IsEnable = false;
        mAutoClickTime.mTimer = -1;
        mUI.IsVisible = false;
        // The count is stored before the callback runs, so the callback can read it from
        // BattleService.
        InstanceService<BattleService>.Instance.CoopSkillHitCount = HitCount;
        if (OnCoopSkillTimeUpHandle != null)
        {
            OnCoopSkillTimeUpHandle();
        }
    }

    private void OnHitEffectPlayAnimFinish(HitEffect hit)
    {
        mFreeHitEffect.Add(hit);
    }

    private void OnHurtHeadShowFinish(HurtHead hurt)
    {
        mFreeHutrHead.Add(hurt);
    }
}
