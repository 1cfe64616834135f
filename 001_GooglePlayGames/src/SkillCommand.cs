/*
 * Base for skill commands driven by a per-frame OnUpdate. OnSkillStart stores the skill row,
 * caster component and target and resets the state to NONE. Each OnUpdate then advances mTimer by
 * dt scaled by the skill speed and calls the overridable UpdateSkill, which returns false once the
 * skill ends. Subclasses move the state through SING and SKILL and end with OnSkillFinish or
 * OnInterrupt, which destroy the effect objects. After FINISH or INTERRUPTED, OnUpdate returns
 * false without calling UpdateSkill.
 */
using UnityEngine;
using Cyterix;
public class SkillCommand
{
    /// <summary>
    /// Subclasses advance from NONE to SING to SKILL, and INTERRUPTED and FINISH both end the
    /// command.
    /// </summary>
    protected enum SkillState
    {
        NONE,
        SING,
        SKILL,
        INTERRUPTED,
        FINISH,
    }
    protected enum FxType
    {
        SING,
        SKILL,
        AMMO,
        BUFF,
    }

    protected SkillState mSkillState;

    /// <summary>
    /// 技能计时器
    /// </summary>
    protected float mTimer;
    protected skill.row mSkillData;
    protected SkillComponent mSrcSkillComp;
    protected GameObject mTgrObject;
    protected float mSkillTime;
    protected int mAggressionCounter;
    /// <summary>
    /// 播放动作的样式
    /// </summary>
    private WrapMode mWrapMode;
    /// <summary>
    /// 技能效果，包含伤害、Buff等，此标记为生效后的判断
    /// </summary>
    protected bool mIsFired;

    /// <summary>
    /// 蓄力特效
    /// </summary>
    private GameObject mSingFxObject;
    /// <summary>
    /// 技能放置特效
    /// </summary>
    private GameObject mSkillFxObject;

    /// <summary>
    /// Stays -1 until OnSkillStart sets it to the target's layer, or to 0 without a target.
    /// </summary>
    protected int mAttackLayer = -1;
    /// <summary>
    /// Set by PlayAnimation and used by OnSkillFinish to stop that animation; empty means no
    /// animation was played.
    /// </summary>
    private string mSkillAniName = string.Empty;

    public bool IsFinish
    {
        get { return mSkillState == SkillState.FINISH; }
    }
    public bool IsInterrupted
    {
        get { return mSkillState == SkillState.INTERRUPTED; }
    }
    public skill.row SkillInfo
    {
        get { return mSkillData; }
    }
    public SkillCommand()
    {
    }

    public virtual void OnSkillStart(skill.row skillData, SkillComponent srcHarmObject, GameObject tgrObject)
    {
        mAttackLayer = tgrObject != null ? tgrObject.layer : 0;
        mSkillData = skillData;
        mSrcSkillComp = srcHarmObject;
        mTgrObject = tgrObject;

        mTimer = 0;
        // Because mSkillTime is reset to 0, the base UpdateSkill finishes on the first update
        // unless something sets it after this call.
        mSkillTime = 0;
        mWrapMode = WrapMode.Default;
        mIsFired = false;

        mSkillState = SkillState.NONE;
        mAggressionCounter = 0;
    }
    /// <summary>
    /// Unlike OnSkillFinish, this leaves the skill animation running.
    /// </summary>
    public void OnInterrupt()
    {
        mTimer = 0;


        if (mSingFxObject != null)
        {
            FxService.GetInstance().DestroyFx(mSingFxObject);
        }

        if (mSkillFxObject != null)
        {
            FxService.GetInstance().DestroyFx(mSkillFxObject);
        }
        mSkillState = SkillState.INTERRUPTED;
    }
    protected void OnSkillFinish()
    {
        mTimer = 0;
        if (mSingFxObject != null)
        {
            FxService.GetInstance().DestroyFx(mSingFxObject);
        }
        if (mSkillFxObject != null)
        {
            FxService.GetInstance().DestroyFx(mSkillFxObject);
        }
        if (mSkillAniName != string.Empty)
        {
            SkillCommand.StopAnimation(mSrcSkillComp, mSkillAniName);
        }
        mSkillState = SkillState.FINISH;
    }
    public bool OnUpdate(float dt)
    {
        // A command that has ended doesn't advance the timer or run UpdateSkill again.
        if (IsInterrupted || IsFinish)
        {
            return false;
        }
        // Without SkillService the speed stays 1. At speed 2, a dt of 0.02 adds 0.04 to mTimer.
        // With the service, mSkillData must already be set by OnSkillStart.
        float speed = 1.0f;
        if (!SkillService.IsNull())
        {
            speed = SkillService.Instance.GetSkillSpeed(mSkillData.id);
        }

        mTimer += dt * speed;
        return UpdateSkill();
    }
    /// <summary>
    /// 更新技能
    /// </summary>
    /// <returns></returns>
    protected virtual bool UpdateSkill()
    {
        // A plain command has no stages of its own: it finishes once the skill time has passed.
        if (mTimer >= mSkillTime)
        {
            OnSkillFinish();
            return false;
        }
        return true;
    }


    protected void AutoAggression(skill.row skill, SkillComponent srcHarmComp, GameObject trgObj)
    {
        if (srcHarmComp == null || trgObj == null)
        {
            return;
        }
    }
    public virtual void DrawLine(skill.row skill, SkillComponent srcHarmComp, GameObject trgObj)
    {
    }

    /// <summary>
    /// 对所有受到影响的目标进行伤害计算
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="srcHarmComp"></param>
    /// <param name="demageObjects"></param>
    /// <param name="ammo"></param>
    public virtual void OnDamage(skill.row skill, SkillComponent srcHarmComp, GameObject[] demageObjects, GameObject ammo)
    {
    }
    protected void PlayAnimation(SkillComponent srcHarmComp, string animName,  float blendLenth)
    {
        PlayAnimation(srcHarmComp, animName, mWrapMode, blendLenth);
    }
    protected void PlayAnimation(SkillComponent srcHarmComp, string animName,WrapMode mode, float blendLenth)
    {
        if (animName != string.Empty)
        {
            mSkillAniName = animName;
            // Passes -1 when SkillService is absent or its speed is exactly 1.0, and the service
            // speed otherwise.
            float speed = -1;
            if (!SkillService.IsNull())
            {
                speed = SkillService.Instance.GetSkillSpeed(mSkillData.id);
                if (speed == 1.0f)
                {
                    speed = -1;
                }
            }

            srcHarmComp.PlayAnimation(animName, speed, mode, blendLenth);
        }
        else
        {
            CyterixDebug.Log(
            CyterixDebug.Type.OTHER,
            CyterixDebug.Level.ERROR,
            srcHarmComp.name + " PlayAnimation with no name");
        }
    }

    /// <summary>
    /// Exceptions from stopping are logged here, so OnSkillFinish still goes on to set FINISH.
    /// </summary>
    private static void StopAnimation(SkillComponent srcHarmComp, string animName)
    {
        if (animName != string.Empty)
        {
            try
            {

                srcHarmComp.StopAnimation(animName);
            }
            catch (System.Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.ERROR, CyterixDebug.Level.ERROR,
                    string.Format("{0}", e.Message));
            }
        }
    }
    public virtual void DrawLine()
    {
    }
    protected GameObject CreateFx(FxType fxType)
    {
        if (mSkillData == null)
        {
            return null;
        }

        GameObject fxObject = null;
        return fxObject;
    }
}
