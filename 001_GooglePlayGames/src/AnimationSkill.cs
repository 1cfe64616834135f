/*
 * A skill that plays out over mSkillTime. A missing skill row logs an error and interrupts it.
 * Otherwise a single update takes it from NONE through SING to SKILL, creates the skill effect and
 * restarts the timer, because the state checks are separate ifs. It finishes once the timer
 * reaches the skill time and the caster's animation loops or has finished.
 */
using UnityEngine;
using Cyterix;

public class AnimationSkill : SkillCommand
{
    public AnimationSkill()
    {
    }

    protected override bool UpdateSkill()
    {
        if (mSkillData == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.OTHER, CyterixDebug.Level.ERROR, "have no skill data");
            OnInterrupt();
            return false;
        }

        if (mSkillState == SkillState.NONE)
        {
            mSkillState = SkillState.SING;
        }

        if (mSkillState == SkillState.SING)
        {
            CreateFx(FxType.SKILL);
            mSkillState = SkillState.SKILL;
            mTimer = 0;
        }

        if (mSkillState == SkillState.SKILL)
        {
            if (mTimer >= mSkillTime)
            {
                if (mSrcSkillComp.IsAnimationLoop() || mSrcSkillComp.IsAnimationFinish())
                {
                    OnSkillFinish();
                    return false;
                }
            }
        }
        return true;
    }
}
