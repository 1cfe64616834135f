/*
 * A skill that waits on a cutscene. A missing skill row interrupts it, and NONE moves to SING. In
 * the SKILL state it finishes on the first update after OnPlayCutsceneFinish has set
 * mIsPlayCutsceneFinish.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 播放CG的技能
/// </summary>
public class CutsceneSkill : SkillCommand
{
    /// <summary>
    /// Starts false and is only ever set to true here, so a reused command keeps the finished flag.
    /// </summary>
    private bool mIsPlayCutsceneFinish = false;

    public CutsceneSkill()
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

        if (mSkillState == SkillState.SKILL)
        {
            if (mIsPlayCutsceneFinish)
            {
                OnSkillFinish();
                return false;
            }
        }
        return true;
    }
    private void OnPlayCutsceneFinish()
    {
        mIsPlayCutsceneFinish = true;
    }
}
