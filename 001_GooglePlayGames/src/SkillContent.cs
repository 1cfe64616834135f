using UnityEngine;
using Cyterix;

/// <summary>
/// Tracks the last use of one skill.
/// </summary>
public class SkillContent : SkillCommand
{
    /// <summary>
    /// 上次使用时间
    /// </summary>
    private float mLastUseTime = float.MinValue;
    /// <summary>
    /// 技能数据
    /// </summary>
    private skill.row mSkill;

    public SkillContent()
    {
    }

    /// <summary>
    /// 上次使用时间
    /// </summary>
    public float LastUseTime
    {
        get { return mLastUseTime; }
    }
    /// <summary>
    /// 具体技能内容
    /// </summary>
    public skill.row Skill
    {
        get { return mSkill; }
        set { mSkill = value; }
    }

    public void Use()
    {
        // The time is stamped from CyterixTime, not from Unity's Time.
        mLastUseTime = CyterixTime.time;
    }
    public void Reset()
    {
        mLastUseTime = float.MinValue;
    }
}
