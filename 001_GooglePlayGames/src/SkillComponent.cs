/*
 * Runs one skill at a time per GameObject. Use interrupts any unfinished current skill, looks up
 * or creates a cached SkillContent for the skill id, and starts it. OnUpdate advances the current
 * skill each frame, raises the finish or interrupt event when its update returns false, and clears
 * it on a later frame. Buff skills run on a separate command that OnUpdate does not advance.
 * Animation calls go to delegates assigned from outside, and return false or 0 when unset.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

/// <summary>
/// 技能管理系统
/// </summary>
[AddComponentMenu("Character/SkillComponent")]
public class SkillComponent : AdvanceComponent
{
    // delegate
    public delegate bool BoolFunPtr();
    public delegate float GetAnimationLengthFunPtr(string animName);
    public delegate void PlayAnimationFunPtr(string animName, float speed, WrapMode mode, float blendLenth);
    public delegate void StopAnimationFunPtr(string animName);
    public delegate void OnSkillFinishFunPtr(skill.row skill);
    public delegate void OnSkillInterrupPtr(skill.row skill);
    SkillCommand mCurrentSkill;
    SkillCommand mCurrentBuffSkill;
   
    public event OnSkillFinishFunPtr OnSkillFinish;
    public event OnSkillInterrupPtr OnSkillInterrupt;

    /// <summary>
    /// Caches one SkillContent per skill id, so repeated use of a skill reuses the same instance
    /// until OnBattleClosing resets it.
    /// </summary>
    readonly Dictionary<int, SkillContent> mSkillContentDic = new Dictionary<int, SkillContent>();  

    string mExtraSkillName = string.Empty;

    // delegate
    public PlayAnimationFunPtr PlayAnimationFun;
    public StopAnimationFunPtr StopAnimationFun;
    public BoolFunPtr IsAnimationLoopFun;
    public BoolFunPtr IsAnimationFinishFun;
    public GetAnimationLengthFunPtr GetAnimationLengthFun;

    string[] mFxNameList;

    protected override void OnInit()
    {
        var skillComponents = gameObject.GetComponents<SkillComponent>();
        // Only logs when more than one SkillComponent is on the object; nothing is removed.
        if (skillComponents.Length > 1)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, name + " SkillComponent count is over than 1");
        }
    }

    protected override void OnCompDestroy()
    {
    }

    void OnBattleClosing()
    {
        // Resets every cached content but keeps the entries in the dictionary.
        foreach(var skillContent in mSkillContentDic.Values)
        {
            skillContent.Reset();
        }
    }
    protected override void OnUpdate(float dt)
    {
        if (null != mCurrentSkill)
        {
            // A skill that finished or was interrupted is dropped here, one update after its event
            // fired.
            if (mCurrentSkill.IsFinish || mCurrentSkill.IsInterrupted)
            {
                mCurrentSkill = null;
            }
            else if (!mCurrentSkill.OnUpdate(dt))
            {
                // When OnUpdate returns false but the skill is neither finished nor interrupted,
                // no event fires and the skill is updated again next frame.
                if (mCurrentSkill.IsFinish && null != OnSkillFinish)
                {
                    OnSkillFinish(mCurrentSkill.SkillInfo);
                }
                else if (mCurrentSkill.IsInterrupted && null != OnSkillInterrupt)
                {
                    OnSkillInterrupt(mCurrentSkill.SkillInfo);
                }
            }
        }
    }

    public SkillContent Use(skill.row skillData, GameObject tgrObject)
    {
        // The interrupt event gets the old skill's info before OnInterrupt runs; this happens even
        // if skillData then turns out to be null.
        if (null != mCurrentSkill && !mCurrentSkill.IsFinish)
        {
            if (null != OnSkillInterrupt)
            {
                OnSkillInterrupt(mCurrentSkill.SkillInfo);
            }
            mCurrentSkill.OnInterrupt();
        }

        if(skillData == null)
        {
            // The interrupted skill stays in mCurrentSkill until the next OnUpdate clears it.
            return null;
        }
        SkillContent skillContent;
        if(!mSkillContentDic.TryGetValue(skillData.id, out skillContent))
        {
            skillContent = new SkillContent();
            skillContent.Skill = skillData;
            mSkillContentDic.Add(skillData.id, skillContent);
        }
        skillContent.Use();

        // SkillContent is assignable to SkillCommand, so the cached content itself becomes the
        // running command.
        mCurrentSkill = skillContent;
        mCurrentSkill.OnSkillStart(skillData, this, tgrObject);
        return skillContent;
    }

    public void Use(int skillId)
    {
    }
     /// <summary>
     /// Runs a buff skill on a lazily created command that is reused across calls and always
     /// targets this component's own object.
     /// </summary>
     void Use(skill.row skillData)
    {
        if (null == skillData)
        {
            return;
        }
        //创建并初始化SkillCommand
        if(null == mCurrentBuffSkill)
        {
            mCurrentBuffSkill = new SkillCommand();
        }
        //执行
        mCurrentBuffSkill.OnSkillStart(skillData, this, gameObject);
    }
    /// <summary>
    /// Unity calls this in the editor when the object is selected, to draw the current skill's
    /// lines.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (null != mCurrentSkill)
        {
            mCurrentSkill.DrawLine();
        }
    }

    public bool IsUsingSkill
    {
        get
        {
            return null != mCurrentSkill;
        }
    }

    /// <summary>
    /// Returns -1 when no skill is set; a finished skill still reports its id until OnUpdate clears
    /// it.
    /// </summary>
    public int ExertSkill
    {
        get
        {
            if (null != mCurrentSkill)
            {
                return mCurrentSkill.SkillInfo.id;
            }
            else
            {
                return -1;
            }
        }
    }

    // delegate method
    public void PlayAnimation(string animName, float speed, WrapMode mode, float blendLenth)
    {
        if(null != PlayAnimationFun)
        {
            PlayAnimationFun(animName, speed, mode, blendLenth);
        }
    }
    public void StopAnimation(string animName)
    {
        if (null != StopAnimationFun)
        {
            StopAnimationFun(animName);
        }
    }
    public bool IsAnimationLoop()
    {
        if(null != IsAnimationLoopFun)
        {
            return IsAnimationLoopFun();
        }
        return false;
    }
    public bool IsAnimationFinish()
    {
        if(null != IsAnimationFinishFun)
        {
            return IsAnimationFinishFun();
        }
        return false;
    }
    public float GetAnimationLength(string animName)
    {
        if(null != GetAnimationLengthFun)
        {
            return GetAnimationLengthFun(animName);
        }
        return 0f;
    }

    public string ExtraSkillName
    {
        get
        {
            return mExtraSkillName;
        }
        set
        {
            mExtraSkillName = value;
        }
    }

    public string[] FxNameList
    {
        get
        {
            return mFxNameList;
        }
        set
        {
            mFxNameList = value;
        }
    }
}
