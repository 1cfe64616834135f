/*
 * Base for battle buffs attached to a pet: it holds the buff's table row, its owner and its
 * source, and counts how long the buff lasts. Update(dt) ticks periodic effects and the expiry
 * timer, and OnAction counts actions. Each removes the buff through the owner once its limit is
 * reached, and which limit applies depends on the owner's side and seat. Seat changes arrive
 * through the OnChangeSeat event, subscribed in SetData or SetBattlePetComp, and reset the
 * counters. A repeat of the same buff goes through AddSameBuff, which either refreshes the row or
 * records a stack entry that RemoveOneStackBuff later takes off.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseBattleBuff
{
    /// <summary>
    /// Where the buff came from; in AddSameBuff, Skill replaces the existing buff's row in place,
    /// while every other type may stack instead.
    /// </summary>
    public enum TriggerType : int
    {
        Skill,
        ExtraFormation,
        SpecialSkill,
        Equipment,
        ArenaOpponent,
        ArenaWin,
        Cover
    }
    protected buff.row mBuffRow = null;
    protected buff_group.row mBuffGroupRow = null;
    protected BattlePetComp mBattlePetComp = null;
    protected BuffCustomInfo mBattleBuffCustomInfo;
    protected BattlePetComp mFromBattlePetComp = null;
    /// <summary>
    /// Base destroy and duration times copied from the row without level bonus; GetDestoryTime
    /// picks one of them for the current seat and adds the bonus.
    /// </summary>
    private float mDestoryTime = 0;
    private float mDurationTime = 0;
    /// <summary>
    /// Seconds elapsed toward the current time limit; reset on re-application and when the seat
    /// type changes.
    /// </summary>
    private float mDestoryTimer = 0;
    /// <summary>
    /// Null until the first stack; once created, its first entry is a copy of the buff's own info,
    /// so that entry also counts in RemoveOneStackBuff.
    /// </summary>
    protected CyterixSTL.List<BuffCustomInfo> mStackList;
    protected BaseBuffExclusive mBuffExclusice = null;
    /// <summary>
    /// Action-count limit from the row, and the actions counted so far by OnAction.
    /// </summary>
    private int mDurationCount = 0;
    private int mDurationCounter = 0;
    /// <summary>
    /// Seconds since the last periodic trigger in Update; reset whenever the owner moves to the
    /// back seat.
    /// </summary>
    private float mTriggerTimer = 0;
    private TriggerType mTriggerType = TriggerType.Skill;
    public buff.row BuffRow
    {
        get { return mBuffRow; }
    }
    public buff_group.row BuffGroupRow
    {
        set { mBuffGroupRow = value; }
        get { return mBuffGroupRow; }
    }
    public float DestoryTime
    {
        get
        {
            return GetDestoryTime();
        }
    }
    /// <summary>
    /// Remaining seconds of the current time limit; when no time limit applies, DestoryTime is 0
    /// and this is zero or negative.
    /// </summary>
    public float DestoryCountdownTime
    {
        get { return DestoryTime - mDestoryTimer; }
    }
    /// <summary>
    /// A time limit that applies in the current seat takes precedence over the action count, and
    /// with neither the buff never reports ready. Because this uses &gt;=, a count of 3 reports
    /// ready after the third counted action, while OnAction removes the buff only on the fourth.
    /// </summary>
    public bool IsReadyToDestory
    {
        get
        {
            float destoryTime = GetDestoryTime();
            if (destoryTime > 0)
            {
                return mDestoryTimer >= destoryTime;
            }
            int durationCount = GetDurationCount();
            if (durationCount > 0)
            {
                return mDurationCounter >= durationCount;
            }
            return false;
        }
    }
    public TriggerType BuffTriggerType
    {
        get { return mTriggerType; }
    }
    /// <summary>
    /// Per-application record: id is the source pet's PlayerPetID or 0, and buff_id is the row id.
    /// As a struct it is copied by value into the stack list, so later edits to the buff's own info
    /// do not reach stored entries.
    /// </summary>
    public struct BuffCustomInfo
    {
        public int id;
        public int buff_id;
        public player_pet.BuffLevelBonus level_bonus;
        public BaseBuffExclusive exclusive;
    }
    /// <summary>
    /// Must run before Update or OnAction, which do nothing while the owner or row is null.
    /// Subscribes to the owner's seat changes; SetBattlePetComp and the finalizer remove the same
    /// handler.
    /// </summary>
    public void SetData(BattlePetComp battlePetComp, buff.row buff_row, BattlePetComp from, TriggerType triggerType, buff_group.row buff_group_row, int custom_id, player_pet.BuffLevelBonus buffLevelBonus)
    {
        mBuffGroupRow = buff_group_row;
        mBuffRow = buff_row;
        mBattlePetComp = battlePetComp;
        if (mBattlePetComp != null)
        {
            mBattlePetComp.OnChangeSeat += OnChangeSeat;
        }
        mTriggerType = triggerType;
        if (mBuffRow != null)
        {
            mDurationTime = mBuffRow.duration_time;
            mDestoryTime = mBuffRow.destory_time;
            mDurationCount = mBuffRow.duration_count;
        }
        mFromBattlePetComp = from;
        mBattleBuffCustomInfo = new BuffCustomInfo();
        mBattleBuffCustomInfo.buff_id = buff_row.id;
        mBattleBuffCustomInfo.level_bonus = buffLevelBonus;
        mBuffExclusice = Cyterix.InstanceService<BattleService>.Instance.GetBuffExclusive(buff_row.exclusive_type);
        mBattleBuffCustomInfo.buff_id = buff_row.id;
        mBattleBuffCustomInfo.id = (mFromBattlePetComp == null || mFromBattlePetComp.PetData == null) ? 0 : mFromBattlePetComp.PetData.PlayerPetID;
        mBattleBuffCustomInfo.exclusive = mBuffExclusice;
    }

    /// <summary>
    /// Moves the seat-change subscription from the old owner to the new one, so the handler fires
    /// only for the pet that currently holds the buff.
    /// </summary>
    public void SetBattlePetComp(BattlePetComp battlePetComp)
    {
        if (mBattlePetComp != null)
        {
            mBattlePetComp.OnChangeSeat -= OnChangeSeat;
        }
        mBattlePetComp = battlePetComp;
        if (mBattlePetComp != null)
        {
            mBattlePetComp.OnChangeSeat += OnChangeSeat;
        }
    }

    /// <summary>
    /// Does nothing before a row is set. A Skill-triggered buff takes the new row, times, source
    /// and bonus in place. Any other trigger type records a stack entry when the row allows
    /// stacking, or when the row is a max-value-only type and the new row id is positive, since
    /// &amp;&amp; binds tighter than ||. Unless the method returns early, the elapsed time and
    /// action count restart even when no stack is added.
    /// </summary>
    public void AddSameBuff(buff.row buff_row, BattlePetComp from, player_pet.BuffLevelBonus buffLevelBonus)
    {
        if (mBuffRow==null)
        {
            return;
        }
        if (mTriggerType == TriggerType.Skill)
        {
            mBuffRow = buff_row;
            if (mBuffRow != null)
            {
                mDurationTime = mBuffRow.duration_time;
                mDestoryTime = mBuffRow.destory_time;
                mDurationCount = mBuffRow.duration_count;
                mFromBattlePetComp = from;
                mBattleBuffCustomInfo.buff_id = mBuffRow.id;
                mBattleBuffCustomInfo.level_bonus = buffLevelBonus;
                mBuffExclusice = Cyterix.InstanceService<BattleService>.Instance.GetBuffExclusive(mBuffRow.exclusive_type);
                mBattleBuffCustomInfo.buff_id = mBuffRow.id;
                // As in SetData, zero stands for a source with no pet or no pet data.
                mBattleBuffCustomInfo.id = (mFromBattlePetComp == null || mFromBattlePetComp.PetData == null) ? 0 : mFromBattlePetComp.PetData.PlayerPetID;
            }
        }
        else if (mBuffRow.IsCanStackType(mTriggerType)|| mBuffRow.IsOnlyMaxValueType()&& buff_row.id>0)
        {
            // First stack: the list is seeded with a copy of the current info, so the original
            // application is tracked alongside the new one.
            if (mStackList == null)
            {
                mStackList = new CyterixSTL.List<BuffCustomInfo>();
                mStackList.Add(mBattleBuffCustomInfo);
            }
            var custom = new BuffCustomInfo();
            // Zero stands for a source with no pet or no pet data.
            custom.id = (from == null || from.PetData == null) ? 0 : from.PetData.PlayerPetID;
            custom.buff_id = buff_row.id;
            custom.exclusive = Cyterix.InstanceService<BattleService>.Instance.GetBuffExclusive(buff_row.exclusive_type);
            custom.level_bonus = buffLevelBonus;
            mStackList.Add(custom);
        }
        mDestoryTimer = 0;
        mDurationCounter = 0;
    }

    ~BaseBattleBuff()
    {
        if (mBattlePetComp != null)
        {
            mBattlePetComp.OnChangeSeat -= OnChangeSeat;
        }
    }

    /// <summary>
    /// Both counters restart only when the seat type actually changes, for example front to back;
    /// the trigger timer restarts whenever the new seat is the back seat.
    /// </summary>
    private void OnChangeSeat(bool isfrom, int preSeatIdx)
    {
        if (mBattlePetComp ==null|| mBuffRow==null)
        {
            CyterixDebug.Log(CyterixDebug.Type.BUFF, CyterixDebug.Level.T, "BaseBattleBuff:  " + GetType() + " mBattlePetComp == null " + (mBattlePetComp == null) + " mBuffRow == null " + (mBuffRow == null), null, true, false);
            return;
        }
        if (BattleSeat.GetType(preSeatIdx) != mBattlePetComp.Seat)
        {
            mDestoryTimer = 0;
            mDurationCounter = 0;
        }
        if (mBattlePetComp.Seat == BattleSeat.Type.Back)
        {
            mTriggerTimer = 0;
        }
    }

    public void Update(float dt)
    {
        if (
            mBattlePetComp ==null||
            mBuffRow==null
            )
        {
            return;
        }
        // Time passed on to the expiry timer; it is shortened below by any overshoot of the
        // trigger threshold.
        float argvDt = dt;
        if (mBuffRow.TriggerType == buff.ActionType.update)
        {
            // Periodic effects tick for self-side pets only in the front seat, unless
            // IsAlwaysUpdate is overridden, and for opponent pets in any seat.
            if (IsAlwaysUpdate() || (mBattlePetComp.Side == BattleSide.Self && mBattlePetComp.Seat == BattleSeat.Type.Front) || (mBattlePetComp.Side == BattleSide.Opponent))
            {
                mTriggerTimer += dt;
                // The threshold is trigger_time plus the level bonus. With 2 + 0.5, a timer at 2.4
                // and a dt of 0.3 reach 2.7; the 0.2 overshoot leaves argvDt at 0.1 for the expiry
                // timer, and the trigger timer restarts at 0 rather than carrying the remainder.
                if (mTriggerTimer >= mBuffRow.trigger_time + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.trigger_time))
                {
                    argvDt -= mTriggerTimer - (mBuffRow.trigger_time + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.trigger_time));
                    mTriggerTimer = 0;
                    UpdateExecute();
                }
            }
        }
        // Only buffs with a base destroy or duration time expire by time; GetDestoryTime returns 0
        // in seats where neither applies, which pauses the timer there.
        if (mDestoryTime > 0 || mDurationTime > 0)
        {
            float destoryTime = GetDestoryTime();
            if (destoryTime > 0)
            {
                mDestoryTimer += argvDt;
                if (mDestoryTimer >= destoryTime)
                {
                    // The buff removes itself through its owner, and the log line below still runs
                    // after removal.
                    mBattlePetComp.RemoveBuff(this);
                }
            }
        }
        Cyterix.DebugConsole.Log(mBattlePetComp.PetData.PetRow.id + " " + mBuffRow.id + " " + DestoryTime.ToString() + " " + mDestoryTimer.ToString() + " " + mTriggerTimer.ToString());
    }
    /// <summary>
    /// Picks the time limit for the owner's current side and seat, plus level bonus: destory_time
    /// applies in the back seat and duration_time in the front seat. For self-side pets a positive
    /// destory_time rules out duration_time, so such a buff has no time limit while in front; for
    /// opponents each is checked on its own. Returns 0 for no limit, including when there is no
    /// owner.
    /// </summary>
    private float GetDestoryTime()
    {
        if (mBattlePetComp== null)
        {
            return 0;
        }
        if (mBattlePetComp.Side == BattleSide.Self)
        {
            if (mDestoryTime > 0)
            {
                if (mBattlePetComp.Seat == BattleSeat.Type.Back)
                {
                    return mDestoryTime + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.destory_time);
                }
            }
            else if (mDurationTime > 0 && mBattlePetComp.Seat == BattleSeat.Type.Front)
            {
                return mDurationTime + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.duration_time);
            }
        }
        else
        {
            if (mDestoryTime > 0 &&  mBattlePetComp.Seat == BattleSeat.Type.Back)
            {
                return mDestoryTime + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.destory_time);
            }
            if (mDurationTime > 0 && mBattlePetComp.Seat == BattleSeat.Type.Front)
            {
                return mDurationTime + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.duration_time);
            }
        }
        return 0;
    }
    public void OnAction()
    {
        if (
            mBattlePetComp == null||
            mBuffRow==null
            )
        {
            CyterixDebug.Log(CyterixDebug.Type.BUFF, CyterixDebug.Level.T, "BaseBattleBuff:  " + GetType() + " mBattlePetComp == null " + (mBattlePetComp == null) + " mBuffRow == null " + (mBuffRow == null), null, true, false);
            return;
        }
        if (mBuffRow.TriggerType == buff.ActionType.action)
        {
            // Action effects run for self-side pets only in the front seat, and for opponent pets
            // in any seat.
            if ((mBattlePetComp.Side == BattleSide.Self && mBattlePetComp.Seat == BattleSeat.Type.Front) || (mBattlePetComp.Side == BattleSide.Opponent))
            {
                ActionExecute();
            }
        }
        // Counting starts only from a positive base count in the row; the level bonus alone cannot
        // enable it.
        if (mDurationCount > 0)
        {
            int durationCount = GetDurationCount();
            if (durationCount > 0)
            {
                ++mDurationCounter;
                // Strictly greater: with a count of 3, the buff is removed on the fourth counted
                // action.
                if (mDurationCounter > durationCount)
                {
                    mDurationCounter = 0;
                    mBattlePetComp.RemoveBuff(this);
                }
            }
        }
    }
    /// <summary>
    /// Action-count limit with level bonus. Self-side buffs that have a destroy time return 0, so
    /// they never expire by count; with no owner, the raw row count is returned without bonus.
    /// </summary>
    public int GetDurationCount()
    {
        if (mBattlePetComp ==null)
        {
            return mDurationCount;
        }
        if (mBattlePetComp.Side == BattleSide.Self && mDestoryTime > 0)
        {
            return 0;
        }
        return mDurationCount + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.duration_count);
    }
    /// <summary>
    /// The subclass hook decides whether anything happened, and only then is the owner told through
    /// OnBuffExecute; ActionExecute and ImmediatelyExecute follow the same pattern.
    /// </summary>
    private void UpdateExecute()
    {
        if (OnUpdateExecute())
        {
            mBattlePetComp.OnBuffExecute(this);
        }
    }

    private void ActionExecute()
    {
        if (OnActionExecute())
        {
            mBattlePetComp.OnBuffExecute(this);
        }
    }

    /// <summary>
    /// Runs the immediate hook with the given attack value regardless of trigger type, side or
    /// seat, and returns whether it fired; when it fires, an owner must be set.
    /// </summary>
    public bool ImmediatelyExecute(int atkValue)
    {
        bool ret = false;
        ret = OnImmediatelyExecute(atkValue);
        if (ret)
        {
            mBattlePetComp.OnBuffExecute(this);
        }
        return ret;
    }

    /// <summary>
    /// Hooks for subclasses; the defaults report that nothing executed, so the owner is not
    /// notified.
    /// </summary>
    protected virtual bool OnUpdateExecute()
    {
        return false;
    }

    protected virtual bool OnActionExecute()
    {
        return false;
    }

    protected virtual bool OnImmediatelyExecute(int atkValue)
    {
        return false;
    }

    /// <summary>
    /// Overriding this to return true lets periodic effects tick for self-side pets in the back
    /// seat as well.
    /// </summary>
    protected virtual bool IsAlwaysUpdate()
    {
        return false;
    }
    public virtual void OnHit()
    {
    }

    public float ActivityValue { get; protected set; }

    /// <summary>
    /// Queried once per ban type; BanSkillBuff returns true for UseSkill.
    /// </summary>
    public virtual bool IsBan(BanType banType)
    {
        return false;
    }

    public virtual bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
    {
        return false;
    }

    public virtual bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
    {
        return false;
    }

    /// <summary>
    /// Stat getters return 0 here; subclasses override the ones they change, and the Compare
    /// variants also receive another buff.
    /// </summary>
    public virtual float GetMaxHp()
    {
        return 0;
    }

    public virtual float GetCompareMaxHp(BaseBattleBuff other)
    {
        return 0;
    }

    public virtual float GetAtk()
    {
        return 0;
    }

    public virtual float GetCompareAtk(BaseBattleBuff other)
    {
        return 0;
    }

    public virtual float GetAtkPoint()
    {
        return 0;
    }

    public virtual float GetDef()
    {
        return 0;
    }

    public virtual float GetCompareDef(BaseBattleBuff other)
    {
        return 0;
    }

    public virtual float GetDefPoint()
    {
        return 0;
    }

    public virtual float GetCompareSpd(BaseBattleBuff other)
    {
        return 0;
    }

    public virtual float GetSpd()
    {
        return 0;
    }

    public virtual float GetSpdPoint()
    {
        return 0;
    }

    public virtual float GetCompareMag(BaseBattleBuff other)
    {
        return 0;
    }

    public virtual float GetMag()
    {
        return 0;
    }

    public virtual float GetMagPoint()
    {
        return 0;
    }

    public virtual int GetHate()
    {
        return 0;
    }

    public virtual int GetBuffMiss()
    {
        return 0;
    }

    public virtual int GetBuffHit()
    {
        return 0;
    }

    public virtual int GetCure()
    {
        return 0;
    }

    public virtual int GetLazy()
    {
        return 0;
    }

    /// <summary>
    /// Removes the first stack entry that matches both buff id and source id, and a miss removes
    /// nothing. Returns true when no stack entries remain, and also when the buff never stacked.
    /// </summary>
    public bool RemoveOneStackBuff(int buff_id, int source_id)
    {
        if (mStackList == null)
        {
            return true;
        }
        int buff_index = -1;
        for (int i = 0; i < mStackList.Count; ++i)
        {
            if (mStackList[i].buff_id == buff_id)
            {
                if (mStackList[i].id == source_id)
                {
                    buff_index = i;
                    break;
                }
            }
        }
        if (buff_index >= 0)
        {
            mStackList.RemoveAt(buff_index);
        }
        return mStackList.Count == 0;
    }
}
