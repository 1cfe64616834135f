/*
 * A melee attack that advances in a single update: it creates the sing effect, then the skill and
 * ammo effects, and restarts the timer. In SKILL it calls AutoAggression and counts every update
 * in mAggressionCounter. It finishes once the timer exceeds the skill time and the caster's
 * animation loops or has finished.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 普通物理近战攻击
/// </summary>
public class MeleeAttack : SkillCommand
{
    public MeleeAttack()
    {
    }

    protected override bool UpdateSkill()
    {
        if (mSkillState == SkillState.NONE)
        {
            CreateFx(FxType.SING);
            mSkillState = SkillState.SING;
        }

        if (mSkillState == SkillState.SING)
        {
            CreateFx(FxType.SKILL);

            CreateFx(FxType.AMMO);

            mSkillState = SkillState.SKILL;
            mTimer = 0;
        }

        if (mSkillState == SkillState.SKILL)
        {
            this.AutoAggression(mSkillData, mSrcSkillComp, mTgrObject);
            mAggressionCounter++;

            // This is a strict comparison, so a timer exactly equal to the skill time runs one
            // more update.
            if (mTimer > mSkillTime)
            {
                if (mSrcSkillComp.IsAnimationLoop() 
                    || mSrcSkillComp.IsAnimationFinish())
                {
                    OnSkillFinish();
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Damage and line drawing do nothing for this command.
    /// </summary>
    public override void OnDamage(skill.row skill, SkillComponent srcHarmComp, GameObject[] damageObjects, GameObject ammo)
    {
    }

    public override void DrawLine(skill.row skill, SkillComponent srcHarmComp, GameObject trgObj)
    {
    }
    public override void DrawLine()
    {
    }
}
