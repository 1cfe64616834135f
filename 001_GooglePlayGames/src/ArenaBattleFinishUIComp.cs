/*
 * Runs the arena result screen as a chain of states. First the win or lose entry animation plays,
 * then the point change counts up, then the new total animates, then the arena coin counts up, and
 * finally the close button appears. OnInit starts the entry animation, loads the victory or smoke
 * effect and stops the background music. Each state is entered by a callback: the panel's
 * animation finish, the shared AddValueToTarget counter, or the new-point text's animation finish.
 * OnUpdate advances the counter only in the two counting states. Closing re-enables music looping
 * and loads the arena scene.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 戰鬥副本結束。結算頁面 (競技場專用)
/// </summary>
public class ArenaBattleFinishUIComp : AdvanceComponent
{
    public enum UIState
    {
        CupEffect,
        AddPointEffect,
        NewPointEffect,
        AddArenaCoinEffect,
        Finish
    }

    /// <summary>
    /// Moves a float linearly from a start value toward a target over a duration, with a minimum
    /// rate, and calls OnFinish once when it passes the target.
    /// </summary>
    private class AddValueToTarget
    {
        public delegate void OnFinishFunPtr();

        public OnFinishFunPtr OnFinish;

        private float mTargetValue;
        private float mCurrentValue;
        private bool mIsStart;
        private float mAddValuePerSecond;
        /// <summary>
        /// Minimum absolute rate per second; slower rates are raised to this value with their sign
        /// kept.
        /// </summary>
        private float mAddValuePerSecondLimit = 1;

        public float CurrentValue
        {
            get
            {
                return mCurrentValue;
            }
        }

        public float AddValuePerSecondLimit
        {
            get
            {
                return mAddValuePerSecondLimit;
            }
            set
            {
                mAddValuePerSecondLimit = value;
            }
        }

        /// <summary>
        /// 設定數值
        /// </summary>
        /// <param name="value">起始數值</param>
        /// <param name="target">目標數值</param>
        /// <param name="time">秒</param>
        /// <param name="isAutoStart">是否自動開始</param>
        /// <param name="isStartDecide">是否在此步驟就判別end (update時不判斷)</param>
        public void SetData(float value, float target, float time = 1, bool isAutoStart = true, bool isStartDecide = false)
        {
            // A zero duration jumps straight to the target and calls OnFinish synchronously. This
            // is why callers must set OnFinish before calling SetData.
            if (time == 0)
            {
                mCurrentValue = target;
                if (OnFinish != null)
                {
                    OnFinish();
                }
            }
            else
            {
                mCurrentValue = value;
                // Finishing is tested against absolute values, so a negative target ends once the
                // value's magnitude passes it. Example: target -12 at rate -20 reaches -14 after
                // 0.7 s and is clamped to -12.
                mTargetValue = Mathf.Abs(target);
                // Example: 0 to 15 over 2 s gives 7.5 per second; with a limit of 20 this becomes
                // 20, so the counter finishes after about 0.75 s instead of 2 s.
                mAddValuePerSecond = (target - value) / time;

                if (Mathf.Abs(mAddValuePerSecond) <= mAddValuePerSecondLimit)
                {
                    Debug.LogWarning("ArenaBattleFinishUIComp SetData : Change too slow, need check value or reset small limit,  value = " + value + "  target = " + target + "  time = " + time + "  small limit = " + mAddValuePerSecondLimit);
                    // A rate of exactly 0, as when the target equals the start, becomes the
                    // negative limit. With target 0, the first Update with dt > 0 then passes the
                    // target and clamps back to 0, so the counter finishes on that frame.
                    mAddValuePerSecond = mAddValuePerSecond > 0 ? mAddValuePerSecondLimit : -mAddValuePerSecondLimit;// limit
                }

                if (isStartDecide)
                {
                    // IsFinish(0) adds nothing, so this only checks whether the start value
                    // already lies beyond the target's magnitude.
                    if (IsFinish(0) == true)
                    {
                        if (isStartDecide)
                        {
                            if (OnFinish != null)
                            {
                                OnFinish();
                            }
                        }
                    }
                }

                mIsStart = false;

                if (isAutoStart)
                {
                    mIsStart = true;
                }
            }
        }


        /// <summary>
        /// Does nothing until started; calls OnFinish at most once per SetData and then stops.
        /// </summary>
        public void Update(float dt)
        {
            if (mIsStart == true && IsFinish(dt) == true)
            {
                if (OnFinish != null)
                {
                    OnFinish();
                }

                mIsStart = false;
            }
        }

        private bool IsFinish(float dt)
        {
            mCurrentValue += dt * mAddValuePerSecond;

            // The strict comparison means that landing exactly on the target does not finish; the
            // value has to pass it before it is clamped back.
            if (Mathf.Abs(mCurrentValue) > mTargetValue)
            {
                mCurrentValue = Mathf.Sign(mCurrentValue) * mTargetValue;
                return true;
            }

            return false;
        }
    }


    private BaseUI mUI;

    private TeamMemberComp mTeamMemberComp;

    private EditText mAddPoint;
    private EditText mNewPoint;
    private EditText mArenaCoin;

    private Button mCloseButton;

    private UIState mCurrentUIState;
    /// <summary>
    /// A single counter is shared by the point step and the coin step; ChangeState reassigns its
    /// OnFinish and data before each use.
    /// </summary>
    private AddValueToTarget mAddValueToTarget = new AddValueToTarget();

    /// <summary>
    /// "+" on a win and empty on a loss. A negative point change already prints its own minus, e.g.
    /// -12 shows "-12".
    /// </summary>
    private string mSign = string.Empty;


    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mTeamMemberComp = GetComponent<TeamMemberComp>();

        mAddPoint = (EditText)mUI.GetChild("ArenaPoint_Image/AddPoint_Text");
        mNewPoint = (EditText)mUI.GetChild("ArenaPoint_Image/NewPoint_Text");
        mArenaCoin = (EditText)mUI.GetChild("ArenaCoin_Image/Coin_Text");

        mCloseButton = (Button)mUI.GetChild("Close_Button");
        mCloseButton.OnMouseClick = OnCloseButtonClick;
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;
    }

    protected override void OnInit()
    {
        if (mTeamMemberComp != null)
        {
            mTeamMemberComp.RefreshData(InstanceService<ArenaService>.Instance.BattleTeamId);
        }

        mNewPoint.Text = InstanceService<ArenaService>.Instance.NewPoint.ToString();

        // The entry animation is offset 1 for a win and 0 for a loss; its finish hook, set in
        // OnConstructor, starts AddPointEffect.
        mUI.PlayEffectAnimation(InstanceService<ArenaService>.Instance.IsWin ? GuiState.AdvSceneGuiStateUpdate + 1 : GuiState.AdvSceneGuiStateUpdate + 0);

        mSign = InstanceService<ArenaService>.Instance.IsWin ? "+" : string.Empty;

        if (InstanceService<ArenaService>.Instance.IsWin)
        {
            AssetBundleType battleAssetBundleType = CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.Battle);

            Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleAssetBundleType, ResourceGroupService.ResourceGroup.Gui, "p_e_victory01", (res, group, file) =>
            {
                GameObject fxPrefab = InstanceService<FxService>.Instance.CreateFx("p_e_victory01", "p_e_victory01", this.transform);
                FxComponent fx = fxPrefab.GetComponent<FxComponent>();
                // The effect is scaled to the parent UI's x scale so it matches the panel's size.
                fx.Scale(mUI.ParentScale.x);
                fx.SetRenderQueue(2501);

                InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_018", false);
            }, null);

        }
        else
        {
            AssetBundleType battleAssetBundleType = CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.Battle);
            Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleAssetBundleType, ResourceGroupService.ResourceGroup.Gui, "p_e_smoke_0", (res, group, file) =>
            {
                GameObject fxPrefab = InstanceService<FxService>.Instance.CreateFx("p_e_smoke_0", "p_e_smoke_0", this.transform);
                FxComponent fx = fxPrefab.GetComponent<FxComponent>();
                fx.Scale(mUI.ParentScale.x);
                fx.SetRenderQueue(4502);
            }, null);
        }

        // Music is stopped and looping turned off here; AddPointEffect starts the win or lose
        // track, and the close button turns looping back on.
        InstanceService<GameAudioService>.Instance.StopBackGroundMusic();
        InstanceService<GameAudioService>.Instance.SetBackGroundMusicLoop(false);
    }

    protected override void OnUpdate(float dt)
    {
        // Other states, including the initial CupEffect, do no per-frame work.
        switch (mCurrentUIState)
        {
            case UIState.AddPointEffect:
                mAddValueToTarget.Update(dt);
                // The cast truncates toward zero, so 7.9 shows as 7; the text always ends on the
                // clamped target value.
                mAddPoint.Text = mSign + (int)mAddValueToTarget.CurrentValue;
                break;

            case UIState.AddArenaCoinEffect:
                mAddValueToTarget.Update(dt);
                mArenaCoin.Text = mSign + (int)mAddValueToTarget.CurrentValue;
                break;
        }

    }

    private void OnCloseButtonClick(Button button)
    {
        InstanceService<GameAudioService>.Instance.SetBackGroundMusicLoop(true);
        ChangeScene();
    }

    private void ChangeScene()
    {
        // The message-box layout is set and the loading screen shown before the scene change
        // starts.
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Arena);
        InstanceService<LoadingService>.Instance.Show(LoadingType.Screen);
        InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Arena));
    }

    private void ChangeState(UIState state)
    {
        mCurrentUIState = state;

        switch (mCurrentUIState)
        {
            case UIState.AddPointEffect:
                // The limit of 20 stays set for the later coin step, because that step does not
                // reset it.
                mAddValueToTarget.AddValuePerSecondLimit = 20;
                // OnFinish is assigned before SetData because a zero CustomValue finishes at once.
                // In that case the next state is entered inside this call, before the text is made
                // visible.
                mAddValueToTarget.OnFinish = OnAddPointFinish;
                // The point change is counted from 0 to NewPoint minus OldPoint. CustomValue is
                // divided by 1000 and used as seconds, e.g. 1500 gives 1.5 s.
                mAddValueToTarget.SetData(0, InstanceService<ArenaService>.Instance.NewPoint - InstanceService<ArenaService>.Instance.OldPoint, mAddPoint.CustomValue / 1000f);
                mAddPoint.IsVisible = true;

                InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(InstanceService<ArenaService>.Instance.IsWin ? AudioMusicType.ArenaBattleEndWin : AudioMusicType.ArenaBattleEndLose, 0f);
                InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_006", true);
                break;

            case UIState.NewPointEffect:
                // Stops the looping count sound that AddPointEffect started.
                InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_006");
                // The finish hook is attached only now, so the new-point text's earlier animations
                // do not advance the chain.
                mNewPoint.OnPlayAnimationFinish = OnNewPointPlayAnimationFinish;
                mNewPoint.IsVisible = true;
                InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_011", false);
                break;

            case UIState.AddArenaCoinEffect:
                mAddValueToTarget.OnFinish = OnAddArenaCoinFinish;
                // The coin is counted from 0 to the awarded ArenaCoin, with its duration taken
                // from the coin text's CustomValue in the same way as the point step.
                mAddValueToTarget.SetData(0, InstanceService<ArenaService>.Instance.ArenaCoin, mArenaCoin.CustomValue / 1000f);
                mArenaCoin.IsVisible = true;
                InstanceService<GameAudioService>.Instance.PlayEffectAudio("ui_act_010", true);
                break;

            case UIState.Finish:
                // Stops the looping coin sound; only now is closing possible.
                InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_010");
                mCloseButton.IsVisible = true;
                break;
        }
    }

    /// <summary>
    /// 1 : 入場特效結束
    /// </summary>
    /// <param name="state"></param>
    private void OnPlayAnimationFinish(GuiState state)
    {
        ChangeState(UIState.AddPointEffect);
    }

    private void OnAddPointFinish()
    {
        ChangeState(UIState.NewPointEffect);
    }

    /// <summary>
    /// 2 : 加積分數值動畫完成
    /// </summary>
    /// <param name="state"></param>
    private void OnNewPointPlayAnimationFinish(GuiState state)
    {
        ChangeState(UIState.AddArenaCoinEffect);
    }

    private void OnAddArenaCoinFinish()
    {
        ChangeState(UIState.Finish);
    }
}
