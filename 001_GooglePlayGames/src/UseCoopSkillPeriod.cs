/*
 * Plays a cooperative skill as a callback chain after an optional one-second delay: a pass-start
 * effect with the launchers, a ready effect, a UI phase that ends on a timer, the reset_all_state
 * cutscene, then applying the skill and returning to Battle. SetCoopSkillData must be called
 * first; it stores the caster, targets and launchers and looks up the caster's coop skill. Targets
 * are checked at start and again after the delay, and the skill is cancelled when none qualify.
 */
using UnityEngine;
using Cyterix;

public class UseCoopSkillPeriod : BaseBattlePeriod
{
    private BattlePetComp[] mTargetPetComps;
    private BattlePetComp[] mLaunchers;
    private BattlePetComp mCameraTarget;
    private float mDelayTimer;
    /// <summary>
    /// Seconds to wait when the battle service asks for an ultra-skill delay.
    /// </summary>
    private float mDelayTime = 1;
    private AtkData[][] mAtkValues;
    private skill.row mCoopSkill;

    public UseCoopSkillPeriod()
    {
    }
    public void SetCoopSkillData(BattlePetComp from, BattlePetComp[] targets, BattlePetComp[] launchers)
    {
        mFromPetComp = from;
        mTargetPetComps = targets;
        mLaunchers = launchers;
        mCoopSkill = InstanceService<SkillService>.Instance.GetSkill(from.PetData.PetRow.coop_skill_id);
    }

    protected override void OnStart()
    {

        // Pet grids stay locked until the UI timer ends or the post-delay target check fails.
        if (mFromPetComp.IsSkill == true && CheckAllowTarget() == true)
        {
            if (InstanceService<BattleService>.IsNull() == false && InstanceService<BattleService>.Instance.IsNeedDelayUltraSkill == true)
                mDelayTimer = mDelayTime;
            else
                mDelayTimer = 0;
            BattleMainUIComp.Instance.LockPetGrids();          
        }
        else
        {
            CanelCoopSkill();
        }
    }
    protected override void OnExit()
    {

    }
    /// <summary>
    /// Counts down while non-negative and fires once when it drops below zero; a zero timer fires
    /// on the first update, and a one-second timer at 0.02 per update fires after about fifty.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (mDelayTimer >= 0)
        {
            mDelayTimer -= dt;
            if (mDelayTimer < 0)
                PlayCoopSkillPrepare();
        }
    }

    private void PlayCoopSkillPrepare()
    {
        // Targets may have died during the delay, so they are checked again.
        if( CheckAllowTarget() == false )
        {
            BattleMainUIComp.Instance.UnLockPetGrids();
            CanelCoopSkill();
            return;
        }
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.CoopSkillPassStart, mFromPetComp, mLaunchers, OnPlayCoopSkillPrepareFinish);
        // atk_type 0 aims the camera at the first target; any other value aims it at the caster.
        mCameraTarget = mCoopSkill.atk_type == 0 ? mTargetPetComps[0] : mFromPetComp;
        InstanceService<BattleEffectService>.Instance.CoopSkillPrepareTarget(mCameraTarget, mCoopSkill);
    }
    private void OnPlayCoopSkillPrepareFinish()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.CoopSkillPassReady, mFromPetComp, null, OnPlayCoopSkillReadyFinish);
    }
    private void OnPlayCoopSkillReadyFinish()
    {
        BattleMainUIComp.Instance.StartCoopSkill(mCoopSkill, mCameraTarget, OnCoopSkillTimesUp);
    }
    private void OnCoopSkillPassFinish()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.CoopSkillPassTimeUpBlock, mFromPetComp, mTargetPetComps);
        // Binds each self seat 1 to 6 to its Player slot in reset_all_state.
        for (int i = 1; i<= 6; i++)
            InstanceService<CutsceneService>.Instance.ChangeConnectObject("reset_all_state", "Player_" + i, InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, i).name);
        InstanceService<CutsceneService>.Instance.PlayCutscene("reset_all_state", null, OnPlayResetStateCutsceneComplete);
    }

    private void OnCoopSkillTimesUp()
    {
        BattleMainUIComp.Instance.UnLockPetGrids();
        // MagicPowerUpSkill shows an extra ShowFinish effect before the pass-finish step; other
        // types go straight to it.
        if (mCoopSkill.CoopSkillType == CoopSkillType.MagicPowerUpSkill)
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.CoopSkillPassShowFinish, mFromPetComp, mTargetPetComps, OnCoopSkillPassFinish);
        else
            OnCoopSkillPassFinish();
    }
    private void OnPlayResetStateCutsceneComplete()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.CoopSkillPassEnd, mFromPetComp, mTargetPetComps);
        // Attack results are computed only after the cutscene and passed to AfterFight and the
        // camera reset.
        mAtkValues = mFromPetComp.OnUseCoopSkill(mTargetPetComps);
        InstanceService<BattleService>.Instance.AfterFight(mFromPetComp, mTargetPetComps, mAtkValues);
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        if (mCoopSkill.CoopSkillType == CoopSkillType.MagicPowerUpSkill)
            InstanceService<BattleEffectService>.Instance.CoopSkillResetTarget(mFromPetComp, mTargetPetComps, OnCoopSkillLookResetFinish, mAtkValues);
        else
            InstanceService<BattleEffectService>.Instance.CoopSkillResetTarget(mFromPetComp, mTargetPetComps, OnCoopSkillLookResetFinish, mAtkValues);
    }
    private void OnCoopSkillLookResetFinish()
    {
        InstanceService<BattleService>.Instance.StopCoopSkillEffect();
    }
    /// <summary>
    /// True when any target is a living opponent or on the self side regardless of HP; &amp;&amp;
    /// binds tighter than ||. Null or empty arrays give false.
    /// </summary>
    private bool CheckAllowTarget()
    {
        if (mTargetPetComps == null)
            return false;
        for (int i = 0; i < mTargetPetComps.Length; i++)
        {
            if (mTargetPetComps[i].Side == BattleSide.Opponent && mTargetPetComps[i].Hp > 0
                || mTargetPetComps[i].Side == BattleSide.Self)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns to Battle immediately instead of waiting for the normal period change.
    /// </summary>
    private void CanelCoopSkill()
    {
        mFromPetComp.IsIdle = true;
        InstanceService<BattleService>.Instance.StopCoopSkillEffect();
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        InstanceService<BattleService>.Instance.ChangePeriodImmediate();
    }
}
