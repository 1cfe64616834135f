/*
 * Runs one pet in a real-time battle. Each frame it fills an action gauge and an energy meter, and
 * when the gauge is full it asks the battle service for a turn. On its turn it picks a skill and
 * targets, computes hit, damage, healing and energy results, and applies incoming hits, buffs and
 * death. OnUpdate and OnPeriodUpdate drive the gauges, OnAction and Attack hand targets to the
 * battle service, and OnFight, OnUseSkill or OnUseCoopSkill compute the results that each target's
 * OnHit applies. Stat queries merge this pet's own BattleBuffList with the buffs of its current
 * BattleSeat.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One instance per pet on the battlefield. SetData must run before any update, because most
/// members read PetData or mBattleSeat without a null check.
/// </summary>
public class BattlePetComp : Cyterix.AdvanceComponent
{
    //当主动技能能放的责任被传递给宠物的时候,该宠物取缔主动技能
    //但是在动作事件发送途中会使用主动技能量为100
    //在这种情况下,该宠物需要重新randerStatus为主动技能
    private bool mReUseSkill;
    #region 初始化数据
    /// <summary>
    /// 能量上限值
    /// </summary>
    private const int mMaxEnergyValue = 100;
    /// <summary>
    /// 可行动值上限值
    /// </summary>
    private int mActiveTime = 100;
    /// <summary>
    /// 计算伤害公式的常量
    /// </summary>
    private FormulaParameters mParas;
    #endregion

    #region 状态控制
    /// <summary>
    /// 所属阵营
    /// </summary>
    private BattleSide mBattleSide;
    /// <summary>
    /// 阵位 前/后
    /// </summary>
    private BattleSeat mBattleSeat;
    /// <summary>
    /// Full value of the action gauge; ActiveTimer shows how far the gauge has filled toward it.
    /// </summary>
    public int ActiveTime
    {
        get
        {
            return mActiveTime;
        }
    }
    public int MaxEnergyValue
    {
        get
        {
            return mMaxEnergyValue;
        }
    }
    public PetData PetData
    {
        get;
        private set;
    }
    public BattleSide Side
    {
        get
        {
            return mBattleSide;
        }
    }
    public BattleSeat CurrentSeat
    {
        get
        {
            return mBattleSeat;
        }
    }
    /// <summary>
    /// Reads through mBattleSeat, so it throws if no seat was assigned in SetData or ChangeSeat.
    /// </summary>
    public int SeatIdx
    {
        get
        {
            return mBattleSeat.SeatIdx;
        }
    }
    public BattleSeat.Type Seat
    {
        get
        {
            return mBattleSeat.Seat;
        }
    }
    /// <summary>
    /// True from the moment Attack hands targets to the battle service until AttackFinish is
    /// called.
    /// </summary>
    public bool IsAttacking
    {
        get;
        private set;
    }

    //HP联动处理
    //收到伤害时标记为true
    //伤害计算结果允许buff追加伤害过重
    private bool mIsBuffOnHit;
    //HP值
    private int mHp;
    /// <summary>
    /// Every change goes through this setter, so HP always stays within 0..MaxHP; healing past the
    /// cap is cut off and lethal damage lands on 0.
    /// </summary>
    public int Hp
    {
        get
        {
            return mHp;
        }
        set
        {
            // Before SetData the write is ignored, so HP stays 0.
            if (PetData == null)
                return;
            // Compared against the unclamped value, so any drop, even one below zero, marks the
            // on-hit buff pass.
            if (value < mHp)
            {
                mIsBuffOnHit = true;
            }
            mHp = value;
            if (value < 0)
            {
                mHp = 0;
            }
            // Reading MaxHP here can recompute the cap and re-enter this setter. The recomputation
            // clears its dirty flag first, so the nested read returns the cached value.
            if (value > MaxHP)
            {
                mHp = MaxHP;
            }
        }
    }
    public delegate void OnMaxHpChangeFunPtr();
    //HPmax会再生HP计算的增幅buff影响
    public OnMaxHpChangeFunPtr OnMaxHpChange;
    public delegate void OnPureBuffTriggerFunPtr(BattlePetComp petComp);
    //纯buff技能支配firebuff,所以等待buff结束
    public OnPureBuffTriggerFunPtr OnPureBuffTrigger;
    //每当纯buff技能的宠物buff收到的宠物count会增加,在buff处理结束时会返还count
    private int mWaitPureBuffTriggerCount;
    public bool IsPureBuffTriggerFinish
    {
        get
        {
            return mWaitPureBuffTriggerCount == 0;
        }
    }
    //HP最大值
    private int mMaxHp;
    //HP最大值是否需要重新计算
    private bool mIsUdateMaxHp = true;
    /// <summary>
    /// Lazily recomputed cap: base HP plus the merged MaxHp buff percentage. A read can change Hp
    /// and raise OnMaxHpChange as side effects.
    /// </summary>
    public int MaxHP
    {
        get
        {
            if (PetData == null)
                return 0;
            if (mIsUdateMaxHp)
            {
                int preMaxHp = mMaxHp;
                // Percentage bonus on base HP, for example base 1000 with a +20 buff total gives
                // 1000 + 200 = 1200.
                mMaxHp = PetData.Hp + (int)(PetData.Hp * GetBuffMaxHP() / 100f);
                mIsUdateMaxHp = false;
                //HP最大值的不用加法计算,用乘法计算,当中间受到影响增加HP时,HP成为中间变化的大值的部分
                if (preMaxHp < mMaxHp)
                {
                    Hp += mMaxHp - preMaxHp;
                }
                //再重置HP进行映射
                Hp = Hp;

                if (OnMaxHpChange != null)
                {
                    OnMaxHpChange();
                }
            }
            return mMaxHp;
        }
    }
    public bool IsDead
    {
        get
        {
            // HP is clamped at 0 by the setter, so dead means exactly 0 in practice.
            return mHp <= 0;
        }
    }
    public delegate void OnSightChangeFunPtr();
    public OnSightChangeFunPtr OnSightChangeHandle;
    private bool mIsSight;
    /// <summary>
    /// Marks this pet as the current sight target. It adds mSightHate to HateValue, and every write
    /// raises OnSightChangeHandle even if the value is unchanged.
    /// </summary>
    public bool IsSight
    {
        get
        {
            return mIsSight;
        }
        set
        {
            mIsSight = value;

            if (OnSightChangeHandle != null)
            {
                OnSightChangeHandle();
            }
        }
    }

    private bool mIsSkill;
    /// <summary>
    /// True while the current or pending turn is an active-skill turn. OnAction sets it;
    /// RestActiveTime, OnUseSkill and CanelUseSkill clear it.
    /// </summary>
    public bool IsSkill
    {
        get
        {
            return mIsSkill;
        }
    }
    // 是否想要使用主动技能
    private bool mIsWantUseSkill = false;
    public bool IsWantUseSkill
    {
        get
        {
            return mIsWantUseSkill;
        }
    }
    #endregion

    #region 行动值
    //计时器
    private float mTimer = 0f;
    //当前行动值值
    private float mActiveTimer = 0f;
    public float ActiveTimer
    {
        get
        {
            return mActiveTimer;
        }
    }
    //当前行动值值最大行动值值
    public void ToFullAP()
    {
        mActiveTimer = mActiveTime;
    }
    public delegate void OnActiveTimerChangeFunPtr(float activeTimer);
    public OnActiveTimerChangeFunPtr OnActiveTimerChange;
    #endregion

    #region 能量值
    public delegate void OnEnergyValueChangeFunPtr();
    //当前能量值
    public OnEnergyValueChangeFunPtr OnEnergyValueChange;
    private float mEnergyValue;
    /// <summary>
    /// The setter clamps at mMaxEnergyValue and calls OnEnergyAction on every write that reaches
    /// the cap. Listeners of OnEnergyValueChange run before the clamp, so they can read a value
    /// above the cap.
    /// </summary>
    public float EnergyValue
    {
        get
        {
            return mEnergyValue;
        }
        set
        {
            // Change detection uses the raw incoming value. Writing 100 when the meter is already
            // 100 skips the change event but still triggers OnEnergyAction.
            bool isChanged = (mEnergyValue != value);
            mEnergyValue = value;
            if (OnEnergyValueChange != null && isChanged)
            {
                OnEnergyValueChange();
            }
            if (mEnergyValue >= mMaxEnergyValue)
            {
                mEnergyValue = mMaxEnergyValue;
                OnEnergyAction();
            }
        }
    }
    /// <summary>
    /// Fraction of a full meter, for example 50 energy gives 0.5; this value feeds the casting UI
    /// when the bar is hidden.
    /// </summary>
    public float EnergyPercent
    {
        get
        {
            return (float)EnergyValue / MaxEnergyValue;
        }
    }
    /// <summary>
    /// Boss status depends only on battle state: a boss period is active, this pet is on the
    /// opponent side, and it sits in seat index 2. IsBuffMiss lowers buff accuracy against a boss.
    /// </summary>
    public bool IsBoss
    {
        get
        {
            if (!Cyterix.InstanceService<BattleService>.IsNull() && Cyterix.InstanceService<BattleService>.Instance.IsBossPeriod && SeatIdx == 2 && Side == BattleSide.Opponent)
            {
                return true;
            }
            return false;
        }
    }
    #endregion

    private int mHateValue = 0;
    /// <summary>
    /// Flat hate bonus added to HateValue only while IsSight is true.
    /// </summary>
    private int mSightHate = 100;
    private bool mIsOnMoving = false;
    /// <summary>
    /// Total hate = base value + merged buff hate + 100 if this pet is the sight target. Example: 0
    /// base, 30 from buffs, in sight gives 130.
    /// </summary>
    public int HateValue
    {
        get
        {
            return mHateValue + GetBuffHate() + (IsSight ? mSightHate : 0);
        }
    }
    /// <summary>
    /// 是否待机
    /// </summary>
    private bool mIsIdle
        = true;
    public bool IsIdle
    {
        get
        {
            return mIsIdle;
        }
        set
        {
            mIsIdle = value;
        }
    }
    /// <summary>
    /// While true, OnUpdate postpones the on-hit buff pass, pending buff additions and pure-buff
    /// notifications, and OnDead waits before reporting death.
    /// </summary>
    public bool IsOnHit
    {
        get;
        set;
    }
    public bool IsOnMoving
    {
        get
        {
            return mIsOnMoving;
        }
        set
        {
            mIsOnMoving = value;
        }
    }
    // 是否防御中
    private bool mIsDef = false;
    public bool IsDef
    {
        get
        {
            return mIsDef;
        }
        set
        {
            mIsDef = value;
        }
    }
    // 是否偷懒中
    public bool IsLazy
    {
        get;
        set;
    }
    /// <summary>
    /// The same table entry GetDamage uses as the physical damage multiplier on a defending target.
    /// </summary>
    public float DefendRate
    {
        get
        {
            return mParas.PhysicalAtkBonus[1];
        }
    }

    private bool mIsSkillCasting = false;
    public bool IsSkillCasting
    {
        get
        {
            return mIsSkillCasting;
        }
    }
    /// <summary>
    /// Progress of the opponent active-skill charge from the timer, or 0 when not charging.
    /// </summary>
    public float SkillCastingRate
    {
        get
        {
            if (mSkillCastingTimer != null && mIsSkillCasting)
            {
                return mSkillCastingTimer.GetPercent();
            }
            else
            {
                return 0;
            }
        }
    }
    // 主动技能计时器
    private CountDownTimer mSkillCastingTimer;
    // 蓄力中被击中的次数
    private int mHitCountOnCasting;
    // 是否已经发送行动请求
    private bool mIsReadyAction;

    protected override void OnConstructor()
    {
        IsIdle = true;
        // The buff list reports removals back through OnRemoveBuffOnList, which keeps the MaxHP
        // flag and buff-state flags in sync.
        mBattleBuffList = new BattleBuffList(OnRemoveBuffOnList);
        mParas = new FormulaParameters();
    }

    /// <summary>
    /// 玩家数据初始化
    /// </summary>
    /// <param name="petData"></param>
    public void SetData(PetData petData, BattleSide side, int seat_idx)
    {
        mBattleSide = side;
        PetData = petData;
        if (side == BattleSide.Friend)
        {
            mBattleSeat = new BattleSeat(2);
        }
        else
        {
            mBattleSeat = Cyterix.InstanceService<BattleService>.Instance.GetBattleSeat(mBattleSide, seat_idx);
        }

        if (mBattleSeat != null)
        {
            mBattleSeat.SetBattlePetComp(this);
        }

        if (PetData != null)
        {
            // HP初始化
            mHp = MaxHP;
            mActiveTime = petData.ActionMax;
            // Written to the field directly, so no energy event or skill trigger fires at setup
            // even if the start value is full.
            mEnergyValue = petData.StartAnger;

            float castingTime = (petData.UltraSkillCastingTime);
            //蓄力结束时执行主动技能
            mSkillCastingTimer = new CountDownTimer();
            // Opponent active skills charge through this timer. When it runs out,
            // OnUltraSkillCastingFinish requests the skill turn.
            mSkillCastingTimer.OnCountDownFinish = OnUltraSkillCastingFinish;
            mSkillCastingTimer.SetTime(castingTime);
        }

    }
    /// <summary>
    /// Per-frame driver. It resumes a deferred skill request, runs buff work that was waiting for
    /// hits to resolve, grows energy during combat periods, and advances the opponent skill charge.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        //这里检查是否收到buff的本人是PetComp.OnHit等待收到
        //HP联动处理
        if (IsIdle && mReUseSkill)
        {
            mReUseSkill = false;
            //重新动作检查
            if (OnReadyUseSkill != null)
            {
                OnReadyUseSkill();
            }
        }

        // 这里检查可以发送纯buff技能的PetComp.OnHit得到调用
        if (!IsOnHit)
        {
            // HP联动处理
            if (mIsBuffOnHit)
            {// 允许buff追加伤害技能的结果计算时,buff处理产生伤害
                mIsBuffOnHit = false;
                BuffOnHit();
            }
            //先及时执行未添加的 Buff
            mBattleBuffList.ImmediatelyAddBuff();

            // Lets each attacker whose buff skill targeted this pet count this target as done; see
            // OnTargetPureBuffTrigger.
            if (OnPureBuffTrigger != null)
            {
                OnPureBuffTrigger(this);
            }
        }

        if (PetData != null && !IsDead)
        {
            #region 是否在战斗
            // Back-row opponents gain no periodic energy and do not auto-cast; every friend, and
            // front-row opponents, do.
            if (!(this.mBattleSide == BattleSide.Opponent && this.mBattleSeat.Seat == BattleSeat.Type.Back))
            {
                if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Battle ||
                    Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Attack)
                {
                    #region 计算能量值

                    mTimer += dt;
                    // Energy arrives in lumps once per interval, not per frame. With a 1-second
                    // interval the gain happens on the first frame after one second and the
                    // counter restarts from 0, not from the leftover.
                    if (mTimer >= Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyEverySec)
                    {
                        AddEnergyType type = (Seat == BattleSeat.Type.Front ? AddEnergyType.update_front : AddEnergyType.update_back);
                        EnergyValue += GetAddEnergyValue(type);
                        mTimer = 0f;
                    }
                    #endregion

                    CheckAutoPlayUseSkill();

                }
            }
            #endregion
        }

        //主动技能蓄力中,战斗时计算蓄力进度
        if (PetData != null && !IsDead && mIsSkillCasting && mBattleSeat.Seat != BattleSeat.Type.Back)
        {
            if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Battle ||
                    Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Attack)
            {
                // 没有蓄力完成时
                if (!mSkillCastingTimer.IsTimeUp())
                {
                    mSkillCastingTimer.Update(dt);

                    if (OnUltraSkillCastingRateChange != null)
                    {
                        // Reports 1 on the frame the timer runs out so the UI shows a full bar.
                        // The timer's own finish callback then requests the skill turn.
                        OnUltraSkillCastingRateChange(mSkillCastingTimer.IsTimeUp() ? 1 : this.SkillCastingRate, true);
                    }
                }
            }
        }

        if (PetData != null)
        {
            Cyterix.DebugConsole.Log(">>>>>>  Pet ID = " + (PetData.PetRow != null ? PetData.PetRow.id : -1) + "  HP = " + Hp + "/" + MaxHP
                + "  Buff Atk = " + GetBuffAtk() + "  Energy = " + EnergyValue
                + "  Per = " + (PetData.PersonalityRow != null ? PetData.PersonalityRow.id : -1)
                + "  Att = " + (PetData.AttitudeRow != null ? PetData.AttitudeRow.id : -1) + "   IsIdle = " + IsIdle);
        }
    }
    /// <summary>
    ///恢复当前行动值值
    /// </summary>
    public void RestActiveTime()
    {
        mIsReadyAction = false;
        mIsWantUseSkill = false;
        mIsSkill = false;
        mActiveTimer = 0;
        if (OnActiveTimerChange != null)
        {
            OnActiveTimerChange(mActiveTimer);
        }
    }
    /// <summary>
    /// 当前行动阶段
    /// </summary>
    public void OnPeriodUpdate(float dt)
    {
        // Buff ticks run even for dead, banned or back-row pets, so buff durations advance
        // regardless of the checks below.
        BuffUpdate(dt);
        if (IsDead)
            return;
        // 无法积累行动值的状态
        if (IsBan(BanType.ActiveTime))
            return;

        if (Seat == BattleSeat.Type.Back)
        {
            return;
        }

        // 已经发送行动请求
        if (mIsReadyAction)
            return;
        if (IsOnMoving)
            return;
        if (IsSkillCasting)
            return;

        // The gauge is compared before it is increased, so a pet that crosses the threshold
        // requests its turn on the following call. mIsReadyAction keeps the request from
        // repeating.
        if (mActiveTimer >= mActiveTime)
        {
            mIsReadyAction = true;
            Cyterix.InstanceService<BattleService>.Instance.PetAction(this);
        }
        else
        {
            // Increase per call = per-second rate times dt. Example: a rate of 14 over dt 0.1 adds
            // 1.4 toward mActiveTime.
            mActiveTimer += GetAddActionValuePerSecond() * dt;
            if (OnActiveTimerChange != null)
            {
                OnActiveTimerChange(mActiveTimer);
            }
        }
    }
    /// <summary>
    /// 取消行动信息
    /// </summary>
    private void CancelAction(bool needCanelSkill = true)
    {
        mIsReadyAction = false;
        var actionPetQueue = Cyterix.InstanceService<BattleService>.Instance.ActionPetQueue;
        int count = actionPetQueue.Count;
        // Walks backward so removals do not shift entries that are still to be visited. Index 0 is
        // never removed, so a turn already at the head of the queue stays.
        for (int i = count - 1; i >= 0; i--)
        {
            BattleService.ActionPet actionPet = actionPetQueue[i];
            if (actionPet.Comp.Equals(this) && i != 0)
            {
                actionPetQueue.Remove(actionPet);
                // Only entries flagged as skill turns cancel the active-skill state, and only when
                // the caller allows it.
                if (actionPet.IsSkill && needCanelSkill)
                {
                    CanelUseSkill();
                }
            }
        }
    }
    /// <summary>
    /// 获取行动值增加速度
    /// </summary>
    /// <returns></returns>
    private int GetAddActionValuePerSecond()
    {
        int SPEED_MIN = 1;
        // Speed = base + base * percent buff / 100 + flat buff, each part truncated to int, then
        // passed through the service's value limit.
        int speed = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(PetData.Speed + (int)(PetData.Speed * GetBuffSpd() / 100f) + (int)GetBuffSpdPoint());
        int SPEED1 = mParas.ApPara[0];
        int SPEED2 = mParas.ApPara[1];
        int addActionValue = (int)((SPEED_MIN + ((float)speed / SPEED1) * SPEED2) * 2);
        return addActionValue;
    }
    /// <summary>
    /// Starts the turn the battle service granted. A normal turn resets the action gauge; then
    /// buffs that react to acting run, and the pet either idles lazily, defends or attacks.
    /// </summary>
    public void OnAction(bool isUseSkill)
    {
        // A normal turn that arrives mid-move is deferred. WaitMoveAndAction calls OnAction(false)
        // again once the move finishes, and IsIdle is false so no other action starts meanwhile.
        if (!isUseSkill && IsOnMoving)
        {
            IsIdle = false;
            CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Release, "BattlePetComp => OnAction : " + name + " Has WaitMoveFinished, Wil Do WaitMoveAndAction");
            this.WaitMoveFinish(WaitMoveAndAction);
            return;
        }

        mIsSkill = isUseSkill;
        if (!mIsSkill)
        {
            mIsReadyAction = false;//前一个动作状态应该已经改变了
            mActiveTimer = 0;
            if (OnActiveTimerChange != null)
            {
                OnActiveTimerChange(mActiveTimer);
            }
        }
        else
        {
            // A skill request that was deferred while busy is re-announced now that its skill turn
            // has arrived.
            if (mReUseSkill)
            {
                mReUseSkill = false;
                if (OnReadyUseSkill != null)
                {
                    OnReadyUseSkill();
                }
            }
        }

        if (IsDead)
            return;

        // Action-triggered buffs such as damage over time can kill the pet, hence the second death
        // check.
        BuffAction();
        if (IsDead)
            return;
        // 无法行动的状态
        if (IsBan(BanType.Action))
            return;


        // Only normal turns can be lost to laziness; skill turns always go through. A lazy pet
        // also drops its defend stance.
        if (!mIsSkill && DecideLazy(PetData))
        {
            if (IsDef)
            {
                CanelDefend();
            }
            Lazy();
            return;
        }
        // 直接战斗的情况下解决偷懒中状态
        if (!mIsSkill)
        {
            IsLazy = false;
        }
        Attack();
    }

    #region 能量值
    /// <summary>
    /// 当能量值满时候的相应处理
    /// </summary>
    private void OnEnergyAction()
    {
        if (mBattleSide == BattleSide.Opponent)
        {
            CheckAutoPlayUseSkill();
        }
        else if (mBattleSeat.Seat == BattleSeat.Type.Front)
        {
            UseSkill();
        }
    }
    #endregion

    public delegate void OnWantUseSkillFunPtr();
    public OnWantUseSkillFunPtr OnWantUseSkill;
    /// <summary>
    /// 请求使用主动技能
    /// 后排时为协作技能,需要所有后排队员能量值满
    /// </summary>
    public void UseSkill()
    {
        if (IsBan(BanType.UseSkill))
            return;
        // Opponents need a full meter and must not already be requesting or already be a coop
        // launcher. Friends skip these checks because their requests come from the player or from
        // OnEnergyAction.
        if (Side != BattleSide.Friend)
        {
            if (mIsWantUseSkill || mEnergyValue < 100 || Cyterix.InstanceService<BattleService>.Instance.CoopSkillLaunchers != null && Cyterix.InstanceService<BattleService>.Instance.CoopSkillLaunchers.Contains(this) || IsBan(BanType.UseSkill))
                return;
        }

        // 后方队员不可以使用主动技能
        if (Seat == BattleSeat.Type.Back)
        {
            if (!CanUseCoopSkill())
                return;
        }
        //自身行动中不进行技能动作
        if (!IsIdle)
        {
            // A busy pet only records the request; OnUpdate or OnAction raises OnReadyUseSkill
            // later.
            mReUseSkill = true;
        }
        else
        {
            if (OnReadyUseSkill != null)
            {
                OnReadyUseSkill();
            }
        }
        // 选择使用主动技能 第一次自写
        if (!mIsWantUseSkill && OnWantUseSkill != null)
        {
            OnWantUseSkill();
        }
        mIsWantUseSkill = true;
        // 协助技能的情况下动作立即中止
        if (Seat == BattleSeat.Type.Back)
        {
            Cyterix.InstanceService<BattleService>.Instance.UseCoopSkill(this);
        }
        else if (Side != BattleSide.Friend) // 敌军主动技能的情况下进行动作开始蓄力
        {
            // Only opponent front-row pets charge first. The turn is requested by
            // OnUltraSkillCastingFinish when the timer ends, while friends' requests need no
            // charge.
            mSkillCastingTimer.Restart();
            mHitCountOnCasting = 0;
            mIsSkillCasting = true;
        }
    }
    /// <summary>
    /// Ends the charge and asks the battle service for a skill turn (second argument true).
    /// </summary>
    private void OnUltraSkillCastingFinish()
    {
        mIsSkillCasting = false;
        Cyterix.InstanceService<BattleService>.Instance.PetAction(this, true);
    }

    private PetSkill mAttackSkill;
    public PetSkill AttackSkill
    {
        get
        {
            return mAttackSkill;
        }
    }

    public delegate void OnAttackFunPtr();
    public OnAttackFunPtr OnAttack;
    public OnAttackFunPtr OnAttackFinish;
    /// <summary>
    /// 选择技能和攻击目标并发起攻击
    /// </summary>
    private void Attack()
    {
        //在确定技能到战斗结束之前启动待机动作
        IsIdle = false;
        BattlePetComp[] enemyPetComps;
        // A ForceAttack delegate overrides both skill choice and targets, bypassing personality,
        // confusion and target search.
        if (ForceAttack != null)
        {
            ForceAttack(out mAttackSkill.skill_row, out enemyPetComps);
        }
        else
        {
            #region 公式(1.解决技能)
            int skillId = PetData.PetRow.magic_skill_id;
            if (mIsSkill)
            {
                // Skill turns use the ultra skill with its level bonus in the front row, and the
                // coop skill with no bonus in the back row.
                skillId = (Seat == BattleSeat.Type.Front ? PetData.PetRow.ultra_skill_id : PetData.PetRow.coop_skill_id);
                mAttackSkill.skill_bonus = (Seat == BattleSeat.Type.Front ? PetData.PlayerPetRow.ultra_skill_level_bonus : null);
            }
            else
            {
                // Normal turns roll the personality table; -1 means this turn is spent defending.
                skillId = GetSkillToUse(PetData);
                if (skillId < 0)
                {
                    Defend();
                    return;
                }
                // Any chosen attack ends a previous defend stance.
                CanelDefend();
            }
            mAttackSkill.skill_row = Cyterix.InstanceService<SkillService>.Instance.GetSkill(skillId);


            if (mAttackSkill.skill_row == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Warning, name + " Attack Can not found skill " + skillId);
                IsIdle = true;
                return;
            }

            // Coop skills pick their own targets and go to the battle service through CoopSkill.
            if (mAttackSkill.skill_row.type == skill.SkillType.coop)
            {
                CoopSkill(mAttackSkill.skill_row);
                return;
            }


            skill.Target targetType = mAttackSkill.skill_row.target;
            skill.Direction direction = mAttackSkill.skill_row.direction;

            // 混乱状态
            if (IsBan(BanType.Confused))
            {
                targetType = skill.Target.all;
                if (mAttackSkill.skill_row.target == skill.Target.self)
                {
                    direction = skill.Direction.front;
                }
                else
                {
                    direction = skill.Direction.owner;
                }
            }

            // 攻击目标排除方法
            enemyPetComps = Cyterix.InstanceService<BattleService>.Instance.GetPetList(this, targetType, direction, mAttackSkill.skill_row.range, !AttackSkill.skill_row.IsReviveSkill);
            if (enemyPetComps == null || enemyPetComps.Length <= 0)
            {
                CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Warning, name + " Attack Can not found Enemy List, attackSkill Id = " + mAttackSkill.skill_row.id);
                IsIdle = true;
                return;
            }

            // Random-range skills narrow the candidate list down to the random picks.
            if (mAttackSkill.skill_row.range == skill.Range.random)
            {
                //随机目标设置
                enemyPetComps = Cyterix.InstanceService<SkillService>.Instance.GetRandomTarget(mAttackSkill.skill_row, enemyPetComps);
            }
            #endregion
        }

        IsAttacking = true;
        Cyterix.InstanceService<BattleService>.Instance.Fight(this, enemyPetComps, mIsSkill);
        if (OnAttack != null)
        {
            OnAttack();
        }
    }
    /// <summary>
    /// Called when the attack animation sequence ends; clears IsAttacking and raises
    /// OnAttackFinish.
    /// </summary>
    public void AttackFinish()
    {
        IsAttacking = false;
        if (OnAttackFinish != null)
        {
            OnAttackFinish();
        }
    }

    /// <summary>
    /// 按性格比例随机选择普通技能(返回-1时为防御)
    /// </summary>
    /// <param name="petData"></param>
    private int GetSkillToUse(PetData petData)
    {
        int sum = petData.PersonalityRow.atk_percent + petData.PersonalityRow.buff_percent + petData.PersonalityRow.magic_percent + petData.PersonalityRow.def_percent;
        // An empty or zero table returns skill id 0 rather than rolling.
        if (sum <= 0)
            return 0;
        int range = CyterixUtils.Random(1, sum);
        range -= petData.PersonalityRow.atk_percent;
        if (range <= 0)
        {
            // The chosen branch also stores the matching skill level bonus in mAttackSkill for the
            // damage formulas.
            mAttackSkill.skill_bonus = PetData.PlayerPetRow.atk_skill_level_bonus;
            return petData.PetRow.atk_skill_id;
        }
        range -= petData.PersonalityRow.magic_percent;

        if (range <= 0)
        {
            mAttackSkill.skill_bonus = PetData.PlayerPetRow.magic_skill_level_bonus;
            return petData.PetRow.magic_skill_id;
        }
        range -= petData.PersonalityRow.buff_percent;

        if (range <= 0)
        {
            mAttackSkill.skill_bonus = PetData.PlayerPetRow.buff_skill_level_bonus;
            return petData.PetRow.buff_skill_id;
        }
        return -1;
    }
    /// <summary>
    /// 怠惰检查
    /// </summary>
    /// <param name="petData"></param>
    private bool DecideLazy(PetData petData)
    {
        if (IsBan(BanType.Lazy))
            return false;
        int random = CyterixUtils.Random(1, mMaxEnergyValue);
        return petData.AttitudeRow.lazy + GetBuffLazy() >= random;
    }
    /// <summary>
    /// 怠惰就执行怠惰动作,怠惰不进行攻击行动行为
    /// </summary>
    private void Lazy()
    {
        IsLazy = true;
        OnLazy();
    }

    public delegate void OnPlayLazyFunPtr(BattlePetComp petComp);
    public OnPlayLazyFunPtr OnPlayLazy;
    public void OnLazy()
    {
        if (OnPlayLazy != null)
        {
            OnPlayLazy(this);
        }
    }

    public delegate void OnPlayDefendFunPtr(bool isLaunch);
    public OnPlayDefendFunPtr OnPlayDefend;
    /// <summary>
    /// 攻击防御时调用动作
    /// </summary>
    private void Defend()
    {
        OnDefend();
    }
    /// <summary>
    /// 取消防御的时候可以取消因为效果不显示的
    /// </summary>
    private void CanelDefend()
    {
        mIsDef = false;
        if (OnPlayDefend != null)
        {
            OnPlayDefend(false);
        }
    }
    /// <summary>
    /// Friend-side pets never enter the defend stance; only opponents set IsDef.
    /// </summary>
    public void OnDefend()
    {
        if (Side == BattleSide.Friend)
            return;
        mIsDef = true;
        if (OnPlayDefend != null)
        {
            OnPlayDefend(true);
        }
    }
    /// <summary>
    /// The defend effect plays only while defending and not under an ActiveTime ban.
    /// </summary>
    public bool CanPlayDefendAndEffect()
    {
        return IsDef && !IsBan(BanType.ActiveTime);
    }

    public delegate void ForceAttackFunPtr(out skill.row skillRow, out BattlePetComp[] enemyList);
    public ForceAttackFunPtr ForceAttack;
    /// <summary>
    /// 描述攻击技能
    /// </summary>
    /// <returns>攻击结果</returns>
    private AtkData GetAtk(BattlePetComp enemyPetComp)
    {
        // A default AtkData leaves isHit false, so a missing skill row counts as a miss.
        if (mAttackSkill.skill_row == null)
        {
            return new AtkData();
        }

        if(mAttackSkill.skill_row.IsRecoverySKill)
        {
            // 恢复技能的情况下反射不需要结果计算敌人没有,因为这是成为确定的
            AtkData recoveryValue = GetRecovery();
            return recoveryValue;
        }
        
        if (mAttackSkill.skill_row.IsBuffSkill || mAttackSkill.skill_row.type == skill.SkillType.buff)
        {
            // 一般buff技能的情况下不需要结果计算
            // 减速,能力提升的类型的到达一定会检查
            // 异常状态检查的纯buff技能,是敌人？我不是,是不是触发buff是否触发
            AtkData atkData = new AtkData();
            atkData.isHit = true;
            return atkData;
        }
        else if (mAttackSkill.skill_row.IsUltraSkill && enemyPetComp.IsImmnuity(ImmnuityType.ultra_skill) 
                || enemyPetComp.IsImmnuity(ImmnuityType.element_magic, mAttackSkill.skill_row.element))
        {
            // 敌人有主动技能免疫buff检查
            // 敌人有免疫buff检查其他主动技能
            // 敌人拥有和自己技能相同种族的免疫利润buff的情况下要检查
            AtkData atkData = new AtkData();
            atkData.isHit = true;
            atkData.isImmunity = true;
            return atkData;
        }
        else if (mAttackSkill.skill_row.IsBuffOrDebuffSkill)
        {
            AtkData atkData = new AtkData();
            atkData.isHit = true;
            return atkData;
        }
        else
        {
            // Damaging skills roll to hit before any damage is computed; a miss returns an empty
            // result.
            if (IsMiss(enemyPetComp))
            {
                return new AtkData();
            }

            if (mAttackSkill.skill_row.atk_type == (int)skill.SkillATKType.normal)
            {
                return GetDamage(enemyPetComp);
            }
            else
            {
                return GetMagicDamage(enemyPetComp);
            }
        }
    } 

    /// <summary>
    /// Healing amount for recovery skills, rounded up, with isHit set. The level term is subtracted
    /// from the skill power here.
    /// </summary>
    private AtkData GetRecovery()
    {
        AtkData recoveryValue;

        recoveryValue = new AtkData();

        #region 恢复量计算
        var MATK2 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(PetData.MAtk + (int)(PetData.MAtk * GetBuffMag() / 100f) + (int)GetBuffMagPoint());
        var REC1 = mAttackSkill.skill_row.atk_base + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.power);
        var LV = PetData.Level;
        // Multiplier 1 + pet cure + buff cure, where GetBuffCure already divided its percentage by
        // 100.
        var FIX = 1 + PetData.Cure + GetBuffCure();
        var CUR2 = mParas.RecoveryPara[1];
        var CUR3 = mParas.RecoveryPara[2];
        var INT = mParas.RecoveryPara[0];
        var DEC1 = mParas.RecoveryRandomPara[0];
        var DEC2 = mParas.RecoveryRandomPara[1];

        // Heal = ceil((1 + MATK/INT) * (power - CUR2 * level / CUR3) * FIX * roll%). The roll is
        // an integer percentage between DEC1 and DEC2.
        recoveryValue.value = (int)Mathf.Ceil((1 + (float)MATK2 / INT) * (REC1 - (float)CUR2 * LV / CUR3) * FIX * (CyterixUtils.Random(DEC1, DEC2) / 100f));
        recoveryValue.isHit = true;

        #endregion

        return recoveryValue;
    }

    /// <summary>
    /// 计算对敌人造成的物理伤害
    /// </summary>
    /// <param name="enemyPetComp">攻击对象</param>
    /// <returns>伤害结果</returns>
    private AtkData GetDamage(BattlePetComp enemyPetComp)
    {
        AtkData atkData;
        atkData = new AtkData();

        // A target immune to critical hits is never crit, and in that case IsCRT is not even
        // rolled.
        atkData.isCRT = !enemyPetComp.IsImmnuity(ImmnuityType.critical_hit) && IsCRT();
        bool isIgnoringDefense = HasAttackJudgment(AttackJudgmentType.IgnoringDefense);
        var ATK1 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(
            PetData.Atk + (int)(PetData.Atk * GetBuffAtk() / 100f) + (int)GetBuffAtkPoint()));
        var DEF1 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(enemyPetComp.PetData.Def + (int)(enemyPetComp.PetData.Def * enemyPetComp.GetBuffDef() / 100f) + (int)enemyPetComp.GetBuffDefPoint());
        // Defending targets multiply the defence divisor by the defend factor unless the attacker
        // ignores defence.
        var DEC = (!isIgnoringDefense && enemyPetComp.IsDef) ? mParas.PhysicalAtkBonus[1] : 1;
        var ATK2 = mAttackSkill.skill_row.atk_base + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.power);
        float CRT1 = 1;
        if (atkData.isCRT)
        {
            // A critical multiplier is the table base plus the pet's own critical damage value;
            // otherwise it is 1.
            CRT1 = mParas.PhysicalAtkBonus[0]
                + PetData.CriticalDamage;
        }
        var LV = PetData.Level;
        var LUV = mParas.PhysicalAtkPara[0];
        var HAV = mParas.PhysicalAtkPara[1];

        atkData.value = Mathf.CeilToInt((ATK1 / (DEF1 * DEC) * (ATK2 + (float)LUV * LV / HAV) * CRT1 * (CyterixUtils.Random(
            mParas.PhysicalAtkRandomPara[0], mParas.PhysicalAtkRandomPara[1]) / 100f)));
        atkData.isHit = true;

        return atkData;
    }
    /// <summary>
    /// 计算对敌人造成的魔法伤害
    /// </summary>
    /// <param name="enemyPetComp">攻击对象</param>
    /// <returns>伤害结果</returns>
    private AtkData GetMagicDamage(BattlePetComp enemyPetComp)
    {
        AtkData atkData;
        atkData = new AtkData();

        // An IgnoringElement judgment forces a neutral relation.
        var ELN1 = HasAttackJudgment(AttackJudgmentType.IgnoringElement) ? 0 : GetElementRelation(mAttackSkill.skill_row.element, enemyPetComp.PetData.Element); //ELEMENTRELATION(ATTACKELEMENT,TAGETELEMENT)
        var MATK2 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(PetData.MAtk + (int)(PetData.MAtk * GetBuffMag() / 100f) + (int)GetBuffMagPoint());
        bool isIgnoringDefense = HasAttackJudgment(AttackJudgmentType.IgnoringDefense);
        var DEF2 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(enemyPetComp.PetData.Def + (int)(enemyPetComp.PetData.Def * enemyPetComp.GetBuffDef() / 100f) + (int)enemyPetComp.GetBuffDefPoint());
        var DEC = (!isIgnoringDefense && enemyPetComp.IsDef) ? mParas.MagicAtkBonus[2] : 1;
        var MAT1 = mAttackSkill.skill_row.atk_base + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.power);
        // Advantaged and disadvantaged relations take their multipliers from the magic table,
        // neutral uses 1. The attacker's element attack minus the target's element defence is then
        // added.
        float ELM = ELN1 == 1 ? mParas.MagicAtkBonus[0] : (ELN1 == -1 ? mParas.MagicAtkBonus[1] : 1f);
        ELM += (PetData.GetElementAtk(mAttackSkill.skill_row.element) - enemyPetComp.PetData.GetElementDef(mAttackSkill.skill_row.element));
        var LEV = PetData.Level;
        var LEA = mParas.MagicAtkPara[0];
        atkData.isCRT = ELN1 == 1;
        var HAV = mParas.MagicAtkPara[1];
        var RND1 = mParas.MagicAtkRandomPara[0];
        var RND2 = mParas.MagicAtkRandomPara[1];

        atkData.value = Mathf.CeilToInt(MATK2 / (DEF2 * DEC) * (MAT1 + (float)LEA * LEV / HAV) * ELM * (CyterixUtils.Random(RND1, RND2) / 100f));
        atkData.isHit = true;

        return atkData;
    }
    /// <summary>
    /// 获取防御倍率
    /// </summary>
    /// <param name="enemyComp"></param>
    /// <returns></returns>
    private float GetDefenseRate(BattlePetComp enemyComp)
    {
        return enemyComp.IsDef ? enemyComp.DefendRate : 1.0f;
    }
    /// <summary>
    /// 获取属性相克关系
    /// </summary>
    /// <param name="element_from">攻击属性</param>
    /// <param name="element_to">接受对象的属性</param>
    /// <returns>属性关系(有利为1,不利为-1,否则为0)</returns>
    private int GetElementRelation(Element element_from, Element element_to)
    {
        // None, or any value below it, and same-element pairs are always neutral.
        if (element_from <= Element.None || element_to <= Element.None || element_from == element_to)
            return 0;
        Element MAX_ELEMENT = Enum.GetValues(typeof(Element)).Cast<Element>().Max();
        Element MIN_ELEMENT = (Element)Enum.ToObject(typeof(Element), 1);

        int err = element_to - element_from;

        if (err == 1 || err == (MIN_ELEMENT - MAX_ELEMENT))
        {
            return 1;
        }
        else if (err == -1 || err == (MAX_ELEMENT - MIN_ELEMENT))
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// 会心一击判定
    /// </summary>
    /// <returns>是否会心一击</returns>
    private bool IsCRT()
    {
        var CRT1 = mAttackSkill.skill_row.crt + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.crt);
        var BOU = mParas.SkillLevelCrtPara[0];
        // Without a level bonus the skill level counts as 1.
        var SAL = mAttackSkill.skill_bonus == null ? 1 : mAttackSkill.skill_bonus.now_affect_level;
        var COR = mParas.SkillLevelCrtPara[1];
        var BCR = PetData.CriticalStrikeChance;
        var COE = mParas.CrtBonus / 100f * BCR;

        var probability = (int)(CRT1 + (float)BOU * SAL / COR + COE);

        var rand = CyterixUtils.Random(1, 255);
        return rand <= probability;
    }

    /// <summary>
    /// 命中判定
    /// </summary>
    /// <returns>true不命中false命中</returns>
    private bool IsMiss(BattlePetComp enemyPetComp)
    {
        if (HasAttackJudgment(AttackJudgmentType.CertainHit))
            return false;

        var HIT1 = mAttackSkill.skill_row.hit + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.hit);
        var BOU = mParas.SkillLevelHitPara[0];
        var SAL = mAttackSkill.skill_bonus == null ? 1 : mAttackSkill.skill_bonus.now_affect_level;
        var COR = mParas.SkillLevelHitPara[1];
        var PPB = mParas.SpdLevelDodgingPara[0];
        var PPC = mParas.SpdLevelDodgingPara[1];
        var BOWA = PetData.AtkHit;
        var COHE = mParas.HitBonus / 100f * BOWA;

        var probability = (int)(HIT1 + (float)BOU * SAL / COR + COHE);

        var rand = CyterixUtils.Random(1, 255);
        return (rand > probability);
    }
    /// <summary>
    /// buff技能的命中判定
    /// </summary>
    /// <param name="attackSkill">确定一个技能</param>
    ///  <param name="attackFrom">确定一个</param>
    /// <returns>true回避false命中</returns>
    private bool IsBuffMiss(skill.row attackSkill, BattlePetComp attackFrom)
    {
        if (attackFrom.IsAbsoluteHit())
        {
            return false;
        }
        if (IsAbsoluteDodge())
        {
            return true;
        }
        var BOU = mParas.BuffHitPara[0];
        var BUI = mParas.BuffHitPara[1];
        var BEL = attackSkill.buff_hit + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.buff_hit);
        // Bosses lower accuracy by 2, and the artifact race raises it by 2.
        if (IsBoss)
        {
            BEL -= 2;
        }
        BEL += (PetData.BuffHit);

        if (PetData.Race == Race.artifact)
        {
            BEL += 2;
        }

        // Target dodge buffs lower the exponent and attacker hit buffs raise it, before the floor
        // of 8 is applied.
        BEL -= GetBuffMiss();
        BEL += attackFrom.GetBuffHit();
        BEL = BEL < 8 ? 8 : BEL;

        var probability = System.Math.Pow(BOU, BEL) / BUI;

        var rand = CyterixUtils.Random(0f, 1f);
        return (rand > probability);
    }
    /// <summary>
    /// 通过buff增加能量值
    /// </summary>
    /// <param name="type">能量增加类型</param>
    public void IncreaseEnergyByBuff(AddEnergyType type)
    {
        EnergyValue += GetAddEnergyValue(type);
    }
    /// <summary>
    /// 攻击后增加能量值
    /// </summary>
    /// <param name="targets">目标</param>
    public void IncreaseEnergy(BattlePetComp[] targets, AtkData[][] atkData)
    {
        EnergyValue += GetAddEnergyValue(AddEnergyType.atk, targets, atkData);
    }

    /// <summary>
    /// 计算攻击时的能量增加值
    /// </summary>
    /// <param name="type">能量增加类型</param>
    /// <param name="targets">目标列表</param>
    /// <param name="atkData">伤害数据</param>
    /// <returns></returns>
    private float GetAddEnergyValue(AddEnergyType type, BattlePetComp[] targets, AtkData[][] atkData)
    {
        int totleCount = atkData.Length;
        AtkData[] tempAtkData;
        int tempDataCount;
        AtkData data;

        float totleAtk = 0;
        float count = 0;
        float maxHp = 0;
        float lv_atk = 0;
        for (int i = 0; i < totleCount; i++)
        {
            tempAtkData = atkData[i];
            tempDataCount = tempAtkData.Length;
            bool isHit = false;
            for (int j = 0; j < tempDataCount; j++)
            {
                data = tempAtkData[j];
                if (data.isHit)
                {
                    totleAtk += data.value;
                    isHit = true;
                }

            }

            if (isHit)
            {
                BattlePetComp targetComp = targets[i];
                lv_atk += targetComp.PetData.Level;
                maxHp += targetComp.MaxHP;
                count++;
            }
        }

        // No target hit means no energy.
        if (count == 0)
            return 0;
        totleAtk /= count;

        lv_atk /= count;
        maxHp /= count;

        // A negative average switches to the flat recover gain.
        if (totleAtk < 0)
        {
            type = AddEnergyType.recover;
        }
        return GetAddEnergyValue(type, totleAtk, PetData.Level, lv_atk, maxHp);
    }
    /// <summary>
    /// 计算被击时的能量增加值
    /// </summary>
    /// <param name="type">能量增加类型</param>
    /// <param name="atkData">伤害数据</param>
    /// <returns></returns>
    private float GetAddEnergyValue(AddEnergyType type, float lv_attacker, AtkData[] atkData)
    {
        int totleCount = atkData.Length;
        AtkData tempAtkData;


        float totleAtk = 0;
        float count = 0;

        for (int i = 0; i < totleCount; i++)
        {
            tempAtkData = atkData[i];
            if (tempAtkData.isHit)
            {
                totleAtk += tempAtkData.value;
                count++;
            }
        }

        totleAtk = count == 0 ? 0 : totleAtk / count;
        if (totleAtk <= 0)
        {
            return 0;
        }
        return GetAddEnergyValue(type, totleAtk, lv_attacker, PetData.Level, MaxHP);
    }
    /// <summary>
    /// 计算能量增加值
    /// </summary>
    /// <param name="type">能量增加类型</param>
    /// <param name="damage">经受损失</param>
    /// <param name="lv_attacker">攻击方等级</param>
    /// <param name="lv_defender">防御方等级</param>
    /// <param name="hp_defender">防御方最大hp</param>
    /// <returns>能量值</returns>
    private float GetAddEnergyValue(AddEnergyType type, float damage = 0, float lv_attacker = 0, float lv_defender = 0, float hp_defender = 0)
    {
        //不能使用主动技能时不积累能量
        if (!PetData.CanUseUltra)
        {
            return 0;
        }

        switch (type)
        {
            case AddEnergyType.on_hit:
            case AddEnergyType.atk:
                {
                    // 战斗时立场
                    if (hp_defender == 0)
                        return 0;
                    float INCREMENT_ENERGY_V = type == AddEnergyType.atk ? Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyV : Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyW;
                    // The level gap, clamped to 1..4, is both the exponent and the divisor.
                    // Example with V = 10, equal levels (LUK 1), 300 damage on 1200 max HP: 10 *
                    // 300 / 1200 = 2.5, truncated to 2.
                    float LUK = Mathf.Max(1f, Mathf.Min(4f, Mathf.Abs(lv_attacker - lv_defender)));
                    float energy = (int)(Mathf.Pow(INCREMENT_ENERGY_V, LUK) * damage / (hp_defender * LUK));
                    return energy;
                }
            case AddEnergyType.update_front:
                {
                    // Periodic gain = (service rate + pet anger) per second times the tick
                    // interval, so the total per second does not depend on the interval.
                    return (Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyValueForFront + PetData.Anger) * Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyEverySec;
                }
            case AddEnergyType.update_back:
                {
                    return (Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyValueForFront + PetData.Anger) * Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyEverySec;
                }
            case AddEnergyType.atk_by_buff:
            case AddEnergyType.hit_by_buff:
                {
                    return Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyByDebuff;
                }
            case AddEnergyType.recover:
                {
                    return Cyterix.InstanceService<BattleService>.Instance.IncreaseEnergyByRecover;
                }

        }
        return 0;
    }
    /// <summary>
    /// 战斗行动
    /// </summary>
    /// <param name="targets">攻击接受人员列表</param>
    private AtkData[][] Fight(BattlePetComp[] targets)
    {
        var attackSkill = mAttackSkill.skill_row;
        // The number of hits per target comes from the skill row, or 1 without one.
        var count = attackSkill == null ? 1 : attackSkill.count;
        //尝试使用技能进行攻击计算伤害时使用的结果
        AtkData[][] atkValues = new AtkData[targets.Length][];

        #region 协作技能计算参数
        float ratePara1 = 0;
        float ratePara2 = 0;

        // Coop skills take a scaling pair from the physical, magic or cure table, chosen by coop
        // type.
        if (mAttackSkill.skill_row.CoopSkillType != CoopSkillType.NotCoopSkill)
        {
            switch (mAttackSkill.skill_row.CoopSkillType)
            {
                case CoopSkillType.Physical:
                    {
                        ratePara1 = mParas.CoopSkillPhysicalPara[0];
                        ratePara2 = mParas.CoopSkillPhysicalPara[1];
                    }
                    break;
                case CoopSkillType.Magic:
                    {
                        ratePara1 = mParas.CoopSkillMagicPara[0];
                        ratePara2 = mParas.CoopSkillMagicPara[1];
                    }
                    break;
                case CoopSkillType.Cure:
                    {
                        ratePara1 = mParas.CoopSkillRecoveryPara[0];
                        ratePara2 = mParas.CoopSkillRecoveryPara[1];
                    }
                    break;
            }
        }
        #endregion
        //致使技能动作中计算造成的伤害,并赋予结果值
        for (int i = 0; i < targets.Length; i++)
        {
            // Buff or debuff skills wait for every target's buff pass. Each target adds one to the
            // counter and this pet subscribes to that target's trigger.
            if (mAttackSkill.skill_row.IsBuffOrDebuffSkill)
            {
                mWaitPureBuffTriggerCount++;
                targets[i].OnPureBuffTrigger += OnTargetPureBuffTrigger;
            }
            atkValues[i] = new AtkData[count];//伤害值
            int totleAtkValue = 0;//总添加伤害值
            for (int j = 0; j < count; j++)
            {
                atkValues[i][j] = GetAtk(targets[i]);//伤害值计算
                if (mAttackSkill.skill_row.CoopSkillType != CoopSkillType.NotCoopSkill)
                {
                    // Coop bonus: value += value * para1 * coop hit count / para2. Example with
                    // para1 1, para2 10 and 2 hits: 100 becomes 120.
                    atkValues[i][j].value += (int)((atkValues[i][j].value * ratePara1 *
                    Cyterix.InstanceService<BattleService>.Instance.CoopSkillHitCount) / ratePara2);
                }
                totleAtkValue += atkValues[i][j].value;//累计伤害值
            }

            #region 技能附属应用吸收过量/吸汁伤害
            // Healing from life-on-hit or life-steal buff rows happens once, when the loop reaches
            // the last target. It uses that target's own damage total, because totleAtkValue
            // restarts for each target.
            buff.row[] rows = mAttackSkill.skill_row.BuffRows; if (rows.Length > 0)
            {
                for (int j = 0, max = rows.Length; j < max; j++)
                {
                    buff.row buffRow = rows[j];
                    if (buffRow == null)
                        continue;
                    if (buffRow.buff_type == buff.Type.LifeOnHit || buffRow.buff_type == buff.Type.LifeStealing)
                    {
                        if (totleAtkValue > 0 && i == targets.Length - 1)
                        {
                            var buffLevelBonus = mAttackSkill.skill_bonus == null ? null : mAttackSkill.skill_bonus.buff_level_bonus == null ? null : mAttackSkill.skill_bonus.buff_level_bonus[j];
                            int bonusValue = buffRow.buff_type == buff.Type.LifeOnHit ? GetLifeOnHit(buffRow, totleAtkValue, buffLevelBonus) : GetLifeStealing(buffRow, totleAtkValue, buffLevelBonus);
                            // All-range skills heal every front-direction ally by the full amount.
                            // Otherwise only this pet heals, and the extra value rides on the last
                            // hit for display.
                            if (mAttackSkill.skill_row.range == skill.Range.all && bonusValue > 0)
                            {
                                BattlePetComp[] friendPetList = Cyterix.InstanceService<BattleService>.Instance.GetPetList(this, skill.Target.self, skill.Direction.front, skill.Range.all);
                                if (friendPetList != null)
                                {
                                    atkValues[i][count - 1].extraValue = new AtkDataExtraValue(targets, friendPetList, bonusValue, buffRow.buff_fx);
                                    for (int k = 0; k < friendPetList.Length; k++)
                                    {
                                        friendPetList[k].Hp += bonusValue;
                                    }
                                }
                            }
                            else if (bonusValue > 0)
                            {
                                atkValues[i][count - 1].extraValue = new AtkDataExtraValue(targets, new BattlePetComp[] { this }, bonusValue, buffRow.buff_fx);
                                Hp += bonusValue;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        return atkValues;
    }

    /// <summary>
    /// Called once per target when that target's buff pass ends; it unsubscribes so each target
    /// counts only once. When the last one reports, the effect component is told the attack action
    /// is complete.
    /// </summary>
    private void OnTargetPureBuffTrigger(BattlePetComp petComp)
    {
        petComp.OnPureBuffTrigger -= OnTargetPureBuffTrigger;
        mWaitPureBuffTriggerCount--;
        if (mWaitPureBuffTriggerCount == 0)
        {
            mBattlePetEffectComp.AttackActionComplect();
        }
    }

    /// <summary>
    /// 每当战斗行动时调用
    /// </summary>
    /// <param name="targets">攻击接受人员列表</param>
    public delegate void OnFightFunPtr(BattlePetComp[] targets, AtkData[][] atkValues);
    public OnFightFunPtr OnFightHandle;
    /// <summary>
    /// Normal-turn entry point: computes the results and passes them to OnFightHandle.
    /// </summary>
    public AtkData[][] OnFight(BattlePetComp[] targets)
    {
        AtkData[][] atkValues = Fight(targets);
        if (OnFightHandle != null)
        {
            OnFightHandle(targets, atkValues);
        }
        return atkValues;
    }

    public delegate void OnUseSkillFunPtr(BattlePetComp[] targets, AtkData[][] atkValues);
    public OnUseSkillFunPtr OnUseSkillHandle;
    /// <summary>
    /// Skill-turn entry point. It also clears the skill flags so the next request can be made, but
    /// energy is left for other code to clear.
    /// </summary>
    public AtkData[][] OnUseSkill(BattlePetComp[] targets)
    {
        AtkData[][] atkValues = Fight(targets);
        mIsSkill = false;
        mIsWantUseSkill = false;
        if (OnUseSkillHandle != null)
        {
            OnUseSkillHandle(targets, atkValues);
        }
        return atkValues;
    }
    /// <summary>
    /// 清空能量值并隐藏主动技能蓄力
    /// </summary>
    public void ClearEnergyAndHideCasting()
    {
        EnergyValue = 0;
        mIsSkillCasting = false;

        if (OnUltraSkillCastingRateChange != null)
        {
            OnUltraSkillCastingRateChange(EnergyPercent, false);
        }
    }

    public delegate void OnUseCoopSkillFunPtr(BattlePetComp[] targets, AtkData[][] atkValues);
    public OnUseCoopSkillFunPtr OnUseCoopSkillHandle;
    /// <summary>
    /// Coop entry point: computes the results, empties the meter of every coop launcher, clears the
    /// launcher list and cancels skill state. The launcher list must be non-null here.
    /// </summary>
    public AtkData[][] OnUseCoopSkill(BattlePetComp[] targets)
    {
        AtkData[][] atkValues = Fight(targets);

        BattlePetComp[] coopSkillLaunchers = Cyterix.InstanceService<BattleService>.Instance.CoopSkillLaunchers;
        for (int i = 0; i < coopSkillLaunchers.Length; i++)
        {
            coopSkillLaunchers[i].EnergyValue = 0;
        }
        Cyterix.InstanceService<BattleService>.Instance.CoopSkillLaunchers = null;
        CanelUseSkill();
        if (OnUseCoopSkillHandle != null)
        {
            OnUseCoopSkillHandle(targets, atkValues);
        }
        return atkValues;
    }
    /// <summary>
    /// 是否有命中的目标
    /// </summary>
    /// <param name="atkValues"></param>
    /// <returns></returns>
    private bool DecideHitTarget(AtkData[][] atkValues)
    {
        for (int i = 0; i < atkValues.Length; i++)
        {
            for (int j = 0; j < atkValues[i].Length; j++)
            {
                if (atkValues[i][j].isHit)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool mIsPlayBuffNonAdd = false;
    public bool IsPlayBuffNonAdd
    {
        get
        {
            return mIsPlayBuffNonAdd;
        }
    }

    public delegate void OnBeforeHitFunPtr(int hp);
    public OnBeforeHitFunPtr OnBeforeHitHandle;
    public delegate void OnHitFunPtr(skill.row attackSkill, AtkData[] atkValues);
    public OnHitFunPtr OnHitHandle;
    /// <summary>
    /// 被击中时结果
    /// </summary>
    /// <param name="from">技能拥有人</param>
    /// <param name="attackSkill">使用的技能</param>
    /// <param name="atkValues">结果计算的结果</param>
    /// <returns>是否添加了buff</returns>
    public bool OnHit(BattlePetComp from, PetSkill attackSkill, AtkData[] atkValues)
    {
        bool isDeadBeforeHit = IsDead;
        if (OnBeforeHitHandle != null)
        {
            OnBeforeHitHandle(Hp);
        }

        int totleAtkValue = 0;
        // Only a pet charging or holding a skill turn can be broken, and only when the battle
        // service enables breaks.
        bool canBreakSkill = Cyterix.InstanceService<BattleService>.Instance.IsSkillBreakEnable && (mIsSkillCasting || mIsSkill);
        for (int i = 0; i < atkValues.Length; i++)
            {
            totleAtkValue += atkValues[i].value;
            //打破成功的技能
            if (canBreakSkill && atkValues[i].value > 0)
            {
                if (attackSkill.skill_row.CoopSkillType == CoopSkillType.NotCoopSkill)  // 非协作攻击
                {
                    // Against a non-coop attack only the final damaging hit can break. Against a
                    // coop attack each damaging hit rolls until one succeeds, and each of those
                    // rolls raises the hit count used by later rolls.
                    if (i == atkValues.Length - 1 && CheckSkillBreak(true))
                    {
                        canBreakSkill = false;
                        atkValues[i].isBreakSkill = true;
                    }
                }
                else
                {
                    if (CheckSkillBreak())
                    {
                        canBreakSkill = false;
                        atkValues[i].isBreakSkill = true;
                    }
                }
            }

        }
        // Damage is applied in one step, so on-hit buff reactions run once per attack even for
        // multi-hit skills.
        Hp -= totleAtkValue;
        // 不是buff技能才会因为攻击获得需要的能量
        if (attackSkill.skill_row.type != skill.SkillType.buff)
        {
            EnergyValue += GetAddEnergyValue(AddEnergyType.on_hit, from.PetData.Level, atkValues);
        }

        CyterixDebug.Log(CyterixDebug.Type.DEFAULT, CyterixDebug.Level.Release, "side = " + mBattleSide + " name = " + name + " id = " + PetData.PetRow.id
          + " hp " + Hp + "  en" + EnergyValue);

        if (OnHitHandle != null)
        {
            OnHitHandle(attackSkill.skill_row, atkValues);
        }
        #region 技能附属Buff
        var buffGroupRow = Cyterix.InstanceService<SkillService>.Instance.GetBuffGroup(attackSkill.skill_row.buff_group_id);
        var rows = attackSkill.skill_row.BuffRows;
        bool hasPureBuff = false;
        bool hasBuffImmunity = IsImmnuity(ImmnuityType.debuff);
        bool isForceCertain = from.HasAttackJudgment(AttackJudgmentType.DebuffCertainHit);
        for (int j = 0; j < rows.Length; j++)
        {
            buff.row buffRow = rows[j];
            if (buffRow == null)
                continue;

            // Certain-hit buff rows and forced debuff hits skip the checks. Otherwise immunity
            // blocks the buff, and the miss roll runs only if the pet is not immune.
            if (buffRow.IsCertainHit || isForceCertain || !(hasBuffImmunity || IsBuffMiss(attackSkill.skill_row, from)))
            {
                player_pet.BuffLevelBonus buffLevelBonus = null;
                if (attackSkill.skill_bonus != null && attackSkill.skill_bonus.buff_level_bonus != null && attackSkill.skill_bonus.buff_level_bonus[j] != null)
                {
                    buffLevelBonus = attackSkill.skill_bonus.buff_level_bonus[j];
                }
                AddBuff(buffGroupRow, buffRow, from, BaseBattleBuff.TriggerType.Skill, totleAtkValue, buffLevelBonus);
                hasPureBuff = true;
            }

        }
        #endregion
        // A buff skill that added nothing shows immune on every hit when the pet is immune.
        // IsPlayBuffNonAdd tells the effects to play the no-add result.
        if (!hasPureBuff && attackSkill.skill_row.IsBuffOrDebuffSkill)   // 没有获得纯buff的buff技能
        {
            if (hasBuffImmunity)
            {
                for (int i = 0; i < atkValues.Length; i++)
                {
                    atkValues[i].isImmunity = true;
                }
            }
            mIsPlayBuffNonAdd = true;
        }
        else
        {
            mIsPlayBuffNonAdd = false;
        }
        // 被添加buff时获得能量
        if (hasPureBuff)
        {
            IncreaseEnergyByBuff(AddEnergyType.hit_by_buff);
        }


        // A pet that was already dead before the hit does not run its death sequence again.
        if (isDeadBeforeHit)
            return hasPureBuff;

        // 被击中前未死亡、被击后死亡的情况下处理死亡
        if (IsDead)
        {
            // Death handling is skipped during BattleEnd and BattleClosing.
            if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType != BattlePeriodType.BattleEnd)
            {
                if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType != BattlePeriodType.BattleClosing)
                {
                    StartCoroutine(OnDead());
                }
            }
        }
        return hasPureBuff;
    }

    /// <summary>
    /// Death sequence: end seat and equipment effects, empty the meter, cancel skills and request a
    /// seat-change lock if needed. It then waits for hit animations before raising OnDeadHandle and
    /// asking the service whether the battle ended.
    /// </summary>
    private IEnumerator OnDead()
    {
        //check 1.secondary skill barrier
        CheckSpecialSkillLaunch(-2);
        //check 2. equipment buff
        CheckEquipmentBuff(-2);
        // Set on the field, so no energy event and no full-meter trigger fires.
        mEnergyValue = 0;
        CanelUseSkill();//发送离开后的技能信息
                        //check 3. seat
        if (Cyterix.InstanceService<BattleService>.Instance.IsNeedWaitChangeSeat(Side))
        {
            Cyterix.InstanceService<BattleService>.Instance.PeriodLockWaitForAutoChangeSeat = true;
        }

        // Yields once per frame until the current hit finishes, so death follows the hit reaction.
        while (IsOnHit)
        {
            yield return false;
        }

        if (OnDeadHandle != null)
        {
            OnDeadHandle();
        }

        Cyterix.InstanceService<BattleService>.Instance.CheckBattleIsFinish(mBattleSide);
    }

    /// <summary>
    /// Same end-of-life steps without waiting, emptying energy or cancelling skills.
    /// </summary>
    private void OnDeadImmediate()
    {
        //check 1.secondary skill barrier
        CheckSpecialSkillLaunch(-2);
        //check 2. equipment buff
        CheckEquipmentBuff(-2);
        if (OnDeadHandle != null)
        {
            OnDeadHandle();
        }

        Cyterix.InstanceService<BattleService>.Instance.CheckBattleIsFinish(mBattleSide);
    }
    public delegate void OnDeadFunPtr();
    /// <summary>
    /// 当这个宠物死亡时执行
    /// </summary>
    public OnDeadFunPtr OnDeadHandle;


    public delegate void OnReviveFunPtr();
    public OnReviveFunPtr OnReviveHandle;

    public delegate void OnStartChangeSeatFunPtr();
    public OnStartChangeSeatFunPtr OnStartChangeSeat;
    public void StartChangeSeat()
    {
        if (OnStartChangeSeat != null)
        {
            OnStartChangeSeat();
        }
    }
    public delegate void OnChangeSeatFunPtr(bool isFrom, int preSeatIdx);
    public OnChangeSeatFunPtr OnChangeSeat;
    /// <summary>
    /// 交换阵位
    /// </summary>
    public void ChangeSeat(bool isFrom, int seatIdx)
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Release, "BattlePetComp => ChangeSeat : " + name + " seatIdx = " + seatIdx + " preSeatIdx = " + SeatIdx);
        int preSeatIdx = SeatIdx;

        if (BattleSeat.GetType(seatIdx) == BattleSeat.Type.Back)
        {
            mBattlePetEffectComp.IsAtking = false;
        }

        if (BattleSeat.GetType(preSeatIdx) == BattleSeat.Type.Front && BattleSeat.GetType(seatIdx) == BattleSeat.Type.Back)
        {
            // Integer half of mActiveTime. Example with 100: a gauge at 70 drops to 20, and one at
            // 30 drops to 0 because of the clamp.
            mActiveTimer -= (mActiveTime / 2);
            if (mActiveTimer < 0)
                mActiveTimer = 0;
            CancelAction();
            CanelDefend();
            IsLazy = false;
            if (mIsSkillCasting)
            {
                CanelUseSkill();
            }
        }
        // Capture preSeatIdx before this line: after it, SeatIdx reports the new seat, and the
        // buff checks need the old one.
        mBattleSeat = Cyterix.InstanceService<BattleService>.Instance.GetBattleSeat(mBattleSide, seatIdx);
        mBattleSeat.SetBattlePetComp(this);
        //1.二次特殊技能
        CheckSpecialSkillLaunch(preSeatIdx);
        //2.装备buff
        CheckEquipmentBuff(preSeatIdx);
        //阵位变化后重新计算maxhp
        mIsUdateMaxHp = true;

        if (OnChangeSeat != null)
        {
            OnChangeSeat(isFrom, preSeatIdx);
        }
    }
    public bool IsCanDropSeat
    {
        get
        {
            return Hp > 0;
        }
    }

    #region 2次特殊技能,持续的直接buff的

    /// <summary>
    /// Swaps the passive special skill tied to the pet's row. preSeatIdx -1 launches the current
    /// row's skill as the opening, -2 (death) only stops the current row's skill, and a real index
    /// stops the old row's skill and launches the new one.
    /// </summary>
    public void CheckSpecialSkillLaunch(int preSeatIdx)
    {
        // Same row means a real previous seat in the same row, or a pet whose front and back
        // special skills are identical. In that case all-range buffs are left in place.
        bool isSameRowSeat = preSeatIdx >= 0 && (Seat == BattleSeat.GetType(preSeatIdx) || (PetData != null && PetData.PetRow.front_special_skill_id == PetData.PetRow.back_special_skill_id));
        int skillId = 0;
        int preSkillId = 0;

        if (PetData == null)
        {
            return;
        }
        else if (Seat == BattleSeat.Type.Front)
        {
            if (IsDead)
            {
                preSeatIdx = SeatIdx;
                skillId = PetData.PetRow.front_special_skill_id;
            }
            else
            {
                // skillId is the skill to stop and preSkillId the one to launch. Example: a move
                // from back to front stops the back special at the old seat and launches the front
                // special.
                skillId = isSameRowSeat ? PetData.PetRow.front_special_skill_id : PetData.PetRow.back_special_skill_id;
                preSkillId = PetData.PetRow.front_special_skill_id;
            }
        }
        else if (Seat == BattleSeat.Type.Back)
        {
            if (IsDead)
            {
                preSeatIdx = SeatIdx;
                skillId = PetData.PetRow.back_special_skill_id;
            }
            else
            {
                skillId = isSameRowSeat ? PetData.PetRow.back_special_skill_id : PetData.PetRow.front_special_skill_id;
                preSkillId = PetData.PetRow.back_special_skill_id;
            }
        }

        if (preSeatIdx >= 0 && skillId > 0)
        {
            StopSpecialSkillBuff(preSeatIdx, skillId, isSameRowSeat);
        }
        if (preSkillId > 0)
        {
            LaunchSpecialSkillBuff(preSkillId, isSameRowSeat, preSeatIdx == -1);
        }
    }

    /// <summary>
    /// Adds a special skill's buff group either to the pet alone (self, front direction, one
    /// target) or to every seat the battle service returns for its target rule. The service is told
    /// only when the row actually changed.
    /// </summary>
    private void LaunchSpecialSkillBuff(int skill_id, bool isSameRowSeat, bool isOpening)
    {
        var skillRow = Cyterix.InstanceService<SkillService>.Instance.GetSkill(skill_id);
        if (skillRow == null)
            return;
        // 全体的的情况下会覆盖该buff技能等再次触发
        if (isSameRowSeat && skillRow.range == skill.Range.all)
            return;

        CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Release, mBattleSide
            + " SeatIdx: " + SeatIdx + " pet_id: " + PetData.PetRow.id + " LaunchSpecialSkillBuff skill_id:" + skill_id);
        var buffGroup = Cyterix.InstanceService<SkillService>.Instance.GetBuffGroup(skillRow.buff_group_id);
        if (buffGroup == null)
            return;
        int[] buffIds = buffGroup.BuffIds;
        int buffLen = buffIds.Length;
        // 只对自己生效的情况
        if (skillRow.target == skill.Target.self && skillRow.direction == skill.Direction.front && skillRow.range == skill.Range.one)
        {
            for (int i = 0; i < buffLen; i++)
            {
                buff.row row = Cyterix.InstanceService<SkillService>.Instance.GetBuff(buffIds[i]);
                AddBuff(buffGroup, row, this, BaseBattleBuff.TriggerType.SpecialSkill, 0, null);
            }
        }
        else
        {
            BattleSeat[] seats = Cyterix.InstanceService<BattleService>.Instance.GetSeatList(Side, skillRow.target, skillRow.direction, skillRow.range, mBattleSeat.SeatIdx);
            if (seats != null)
            {
                for (int i = 0; i < seats.Length; i++)
                {
                    for (int j = 0; j < buffLen; j++)
                    {
                        buff.row row = Cyterix.InstanceService<SkillService>.Instance.GetBuff(buffIds[j]);
                        seats[i].AddBuff(buffGroup, row, BaseBattleBuff.TriggerType.SpecialSkill, this, -1);
                    }
                    // Each seat applies its queued buffs at once, so stats change on the same
                    // frame.
                    seats[i].BattleBuffList.ImmediatelyAddBuff();
                }
            }
        }
        // 相同行会分开注册和触发技能
        if (!isSameRowSeat)
        {
            Cyterix.InstanceService<BattleService>.Instance.OnLaunchSpecialSkillBuffByPetComp(skillRow.id, this, isOpening);
        }
    }

    /// <summary>
    /// Removes a special skill's buffs the same way they were added, using the previous seat index
    /// to find the affected seats.
    /// </summary>
    private void StopSpecialSkillBuff(int preSeatIdx, int skill_id, bool isSameRowSeat)
    {
        var skillRow = Cyterix.InstanceService<SkillService>.Instance.GetSkill(skill_id);
        if (skillRow == null)
            return;
        // 全体的的情况下会覆盖该buff技能等再次触发
        if (isSameRowSeat && skillRow.range == skill.Range.all)
            return;

        CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Release, mBattleSide
            + " SeatIdx: " + SeatIdx + " pet_id: " + PetData.PetRow.id + " StopSpecialSkillBuff skill_id:" + skill_id);
        var buffGroup = Cyterix.InstanceService<SkillService>.Instance.GetBuffGroup(skillRow.buff_group_id);
        int[] buffIds = buffGroup.BuffIds;
        int buffLen = buffIds.Length;

        // 只对自己生效的情况
        if (skillRow.target == skill.Target.self && skillRow.direction == skill.Direction.front && skillRow.range == skill.Range.one)
        {
            for (int i = 0; i < buffLen; i++)
            {
                buff.row row = Cyterix.InstanceService<SkillService>.Instance.GetBuff(buffIds[i]);
                RemoveBuffImmediate(row, BaseBattleBuff.TriggerType.SpecialSkill, -1);
            }
        }
        else
        {
            //传递信息
            BattleSeat[] seats = Cyterix.InstanceService<BattleService>.Instance.GetSeatList(Side, skillRow.target, skillRow.direction, skillRow.range, preSeatIdx);
            if (seats != null)
            {
                for (int i = 0; i < seats.Length; i++)
                {
                    for (int j = 0; j < buffLen; j++)
                    {
                        buff.row row = Cyterix.InstanceService<SkillService>.Instance.GetBuff(buffIds[j]);
                        seats[i].RemoveBuffImmediate(row, BaseBattleBuff.TriggerType.SpecialSkill, PetData.PlayerPetID);
                    }
                }
            }
        }
        // 相同行会分开注册和触发技能
        if (!isSameRowSeat)
        {
            Cyterix.InstanceService<BattleService>.Instance.OnStopSpecialSkillBuffByPetComp(skillRow.id, this);
        }
    }

    #endregion

    #region 2次装备触发
    // 从后排到前排时添加装备buff,从前排到后排或死亡时去除
    public void CheckEquipmentBuff(int preSeatIdx)
    {
        if (preSeatIdx < 0)
        {
            ChangeEquipmentBuff(false);
        }
        else if (BattleSeat.GetType(preSeatIdx) == BattleSeat.Type.Back)
        {
            if (Seat == BattleSeat.Type.Front)
            {
                ChangeEquipmentBuff(true);
            }
        }
        else if (Seat == BattleSeat.Type.Back)
        {
            ChangeEquipmentBuff(false);
        }
    }

    /// <summary>
    /// Adds or removes every equipment buff row of this pet on every front seat of its side, keyed
    /// by its player pet id, and applies each change at once.
    /// </summary>
    private void ChangeEquipmentBuff(bool isAdd)
    {
        buff.row[] buffRows = null;
        if(PetData != null)
        {
            buffRows = PetData.GetEquipBuffs();
        }

        if(buffRows == null || buffRows.Length == 0)
        {
            return;
        }

        BattleSeat.Type seatType = BattleSeat.Type.Front; // 把所有人算进去裁
        BattleSeat[] seats = Cyterix.InstanceService<BattleService>.Instance.GetBattleSeat(Side, seatType);
        for (int i = 0; i < seats.Length; i++)
        {
            for (int j = 0; j < buffRows.Length; j++)
            {
                if (isAdd)
                {
                    seats[i].AddBuff(null, buffRows[j], BaseBattleBuff.TriggerType.Equipment,this, PetData.PlayerPetID);
                }
                else
                {
                    seats[i].RemoveBuffImmediate(buffRows[j], BaseBattleBuff.TriggerType.Equipment, PetData.PlayerPetID);
                }
                seats[i].BattleBuffList.ImmediatelyAddBuff();
            }
        }
    }
    #endregion
    #region buffmanager

    /// <summary>
    /// 当前身上的buff列表
    /// </summary>
    public CyterixSTL.Dictionary<int, BaseBattleBuff> BuffList
    {
        get
        {
            return mBattleBuffList.BuffList;
        }
    }
    /// <summary>
    /// 获得持续时间最长的debuff
    /// </summary>
    public BaseBattleBuff MostTimeDeBuff
    {
        get
        {
            return mBattleBuffList.MostTimeDeBuff;
        }
    }
    /// <summary>
    /// Ticks seat buffs before the pet's own buffs.
    /// </summary>
    private void BuffUpdate(float dt)
    {
        if (mBattleSeat != null)
        {
            mBattleSeat.BuffUpdate(dt);
        }
        mBattleBuffList.BuffUpdate(dt);
    }

    /// <summary>
    /// 反应buff技能(在指定了用于技能的情况下如果触发导致之前提高)
    /// </summary>
    private void BuffAction()
    {
        if (mBattleSeat != null)
        {
            mBattleSeat.BuffAction();
        }
        mBattleBuffList.BuffAction();
    }
    /// <summary>
    /// 反应buff技能(指定通过攻击反应技能)
    /// </summary>
    private void BuffOnHit()
    {
        mBattleBuffList.OnHit();
    }

    #region debuff技能结果的所有对象指定时通知系统
    private bool mIsHasDebuffState = false;
    public bool IsHasDebuffState
    {
        get
        {
            return mIsHasDebuffState;
        }
    }
    private bool mIsHasBuffState = false;
    public bool IsHasBuffState
    {
        get
        {
            return mIsHasBuffState;
        }
    }

    public delegate void OnHasDebuffStateChangeFunPtr(bool haveDeBuff);
    public OnHasDebuffStateChangeFunPtr OnHasDebuffStateChange;

    public delegate void OnHasBuffStateChangeFunPtr(bool haveBuff);
    public OnHasBuffStateChangeFunPtr OnHasBuffStateChange;

    #endregion
    public delegate void OnAddBuffFunPtr(BaseBattleBuff battleBuff);
    public OnAddBuffFunPtr OnAddBuff;
    private BattleBuffList mBattleBuffList;

    /// <summary>
    /// 添加buff
    /// </summary>
    /// <param name="buffRow"></param>
    /// <param name="from">指定buff技能触发人和范围(自身传递buff时null)</param>
    public void AddBuff(buff_group.row buff_group_row, buff.row buffRow, BattlePetComp from, BaseBattleBuff.TriggerType triggerType, int atkValue, player_pet.BuffLevelBonus buffLevelBonus = null)
    {
        // Source id is the attacker's player pet id, or 0 when there is no attacker or it has no
        // data.
        int player_pet_id = from != null ? from.PetData != null ? from.PetData.PlayerPetID : 0 : 0;
        mBattleBuffList.AddBuff(buff_group_row, buffRow, this, from, triggerType, (BaseBattleBuff battleBuff) =>
        {
            if (GameUIEvent.OnAddBuff != null)
            {
                GameUIEvent.OnAddBuff(SeatIdx, battleBuff);
            }
            if (OnAddBuff != null)
            {
                OnAddBuff(battleBuff);
            }
            // Only MaxHp buffs mark the cap dirty on add; any removal marks it dirty in
            // OnRemoveBuffOnList.
            if (battleBuff.BuffRow.buff_type == buff.Type.MaxHp)
            {
                mIsUdateMaxHp = true;
            }
           
            // The buff and debuff state events fire only on the change from none to some; further
            // buffs of the same kind add no event.
            if (!mIsHasDebuffState && battleBuff.BuffRow.IsDeBuff)
            {
                mIsHasDebuffState = true;
                if (OnHasDebuffStateChange != null)
                {
                    OnHasDebuffStateChange(true);
                }
            }
            if (!mIsHasBuffState && !battleBuff.BuffRow.IsDeBuff)
            {
                mIsHasBuffState = true;
                if (OnHasBuffStateChange != null)
                {
                    OnHasBuffStateChange(true);
                }
            }
        }, atkValue, player_pet_id, buffLevelBonus);
    }



    public delegate void OnRemoveBuffFunPtr(BaseBattleBuff battleBuff);
    /// <summary>
    /// buff去除结束
    /// </summary>
    public OnRemoveBuffFunPtr OnRemoveBuff;
    /// <summary>
    /// Called by the buff list after each removal. It clears the state flags and fires false only
    /// when no buff or debuff of that kind remains on the pet's own list; seat buffs are not
    /// checked.
    /// </summary>
    private void OnRemoveBuffOnList(BaseBattleBuff battleBuff)
    {
        mIsUdateMaxHp = true;
        
        if (OnRemoveBuff != null)
        {
            OnRemoveBuff(battleBuff);
        }

        if (mIsHasDebuffState)
        {
            if (!mBattleBuffList.HasDebuff())
            {
                mIsHasDebuffState = false;
                if (OnHasDebuffStateChange != null)
                {
                    OnHasDebuffStateChange(false);
                }
            }
        }
        if (mIsHasBuffState)
        {
            if (!mBattleBuffList.HasBuff())
            {
                mIsHasBuffState = false;
                if (OnHasBuffStateChange != null)
                {
                    OnHasBuffStateChange(false);
                }
            }
        }
    }
    /// <summary>
    /// 比赛的buff技能一般去除
    /// 本人的去除buff技能通过这个方法支持
    /// </summary>
    /// <param name="battleBuff"></param>
    public void RemoveBuff(BaseBattleBuff battleBuff)
    {
        mBattleBuffList.RemoveBuff(battleBuff, mBattleSide, Seat);
    }
    /// <summary>
    /// 选择buff的指定技能去除
    /// </summary>
    public void RemoveBuffImmediate(buff.row buff_row, BaseBattleBuff.TriggerType triggerType, int source_id)
    {
        mBattleBuffList.RemoveBuffImmediate(buff_row, triggerType, source_id);
    }
    public void RemoveExtraFormation()
    {
        mBattleBuffList.RemoveExtraFormation();
    }
    public delegate void OnBuffExecuteFunPtr(BaseBattleBuff battleBuff);

    public OnBuffExecuteFunPtr OnBuffExecuteHandle;
    /// <summary>
    /// Raises OnBuffExecuteHandle and then starts the death sequence if a buff tick killed the pet,
    /// outside the closing phases.
    /// </summary>
    public void OnBuffExecute(BaseBattleBuff battleBuff)
    {
        if (OnBuffExecuteHandle != null)
        {
            OnBuffExecuteHandle(battleBuff);
        }
        // buff执行后死亡的情况下处理死亡(战斗结束阶段除外)
        if (IsDead)
        {
            if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType != BattlePeriodType.BattleEnd)
            {
                if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType != BattlePeriodType.BattleClosing)
                {
                    StartCoroutine(OnDead());
                }
            }
        }
    }

    /// <summary>
    /// 禁止状态判定
    /// </summary>
    /// <param name="banType">禁止类型</param>
    public bool IsBan(BanType banType)
    {
        // A ban or immunity from either the pet's own buffs or its seat's buffs counts.
        return mBattleBuffList.IsBan(banType) || (mBattleSeat != null && mBattleSeat.BattleBuffList.IsBan(banType));
    }
    public bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
    {
        return mBattleBuffList.IsImmnuity(immnuityType, element) || (mBattleSeat != null && mBattleSeat.BattleBuffList.IsImmnuity(immnuityType, element));
    }
    public bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
    {
        return mBattleBuffList.HasAttackJudgment(attackJudgmentType) || (mBattleSeat != null && mBattleSeat.BattleBuffList.HasAttackJudgment(attackJudgmentType));
    }

    // 已与自身buff合并计算过的阵位buff
    private CyterixSTL.List<BaseBattleBuff> mProcessedBattleBuffInSeatList = new CyterixSTL.List<BaseBattleBuff>();
    /// <summary>
    /// 获取该buff后的HP最大值buff(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public float GetBuffMaxHP()
    {
        float totleValue = 0;
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.BuffList.Values)
        {
            int sign = System.Math.Sign(battleBuff.BuffRow.buff_value);
            bool isAdd = false;
            foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
            {
                if (battleBuff.BuffTriggerType == seatBuff.BuffTriggerType && battleBuff.GetType() == seatBuff.GetType())
                {
                    if (sign == System.Math.Sign(seatBuff.BuffRow.buff_value))
                    {
                        totleValue += battleBuff.GetCompareMaxHp(seatBuff);
                        mProcessedBattleBuffInSeatList.Add(seatBuff);
                        isAdd = true;
                        break;
                    }
                }
            }
            if (!isAdd)
            {
                totleValue += battleBuff.GetMaxHp();
            }

        }

        foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
        {
            if (!mProcessedBattleBuffInSeatList.Contains(seatBuff))
            {
                totleValue += seatBuff.GetMaxHp();
            }
        }
        mProcessedBattleBuffInSeatList.Clear();

        return totleValue;
    }
    #region 攻击      
    /// <summary>
    /// 获取该buff后的值覆盖攻击(一般指buff影响)
    /// </summary>
    public float GetBuffAtk()
    {
        float totleValue = 0;
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.BuffList.Values)
        {
            int sign = System.Math.Sign(battleBuff.BuffRow.buff_value);
            bool isAdd = false;
            foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
            {
                if (battleBuff.BuffTriggerType == seatBuff.BuffTriggerType && battleBuff.GetType() == seatBuff.GetType())
                {
                    if (sign == System.Math.Sign(seatBuff.BuffRow.buff_value))
                    {
                        totleValue += battleBuff.GetCompareAtk(seatBuff);
                        mProcessedBattleBuffInSeatList.Add(seatBuff);
                        isAdd = true;
                        break;
                    }
                }
            }
            if (!isAdd)
            {
                totleValue += battleBuff.GetAtk();
            }

        }

        foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
        {
            if (!mProcessedBattleBuffInSeatList.Contains(seatBuff))
            {
                totleValue += seatBuff.GetAtk();
            }
        }
        mProcessedBattleBuffInSeatList.Clear();
        return totleValue;
    }
    /// <summary>
    /// 获取该buff后的攻击指数加法指数
    /// (一点的情况下buff + 助力buff计算)
    /// </summary>
    /// <returns></returns>
    public float GetBuffAtkPoint()
    {
        float totleValue = 0;
        totleValue += mBattleBuffList.GetBuffAtkPoint();
        totleValue += mBattleSeat != null ? mBattleSeat.BattleBuffList.GetBuffAtkPoint() : 0;
        return totleValue;
    }
    #endregion

    #region 防卫
    /// <summary>
    /// 获取该buff后的值覆盖这个与防卫(一般指buff影响)
    /// </summary>
    public float GetBuffDef()
    {
        float totleValue = 0;
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.BuffList.Values)
        {
            int sign = System.Math.Sign(battleBuff.BuffRow.buff_value);
            bool isAdd = false;
            foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
            {
                if (battleBuff.BuffTriggerType == seatBuff.BuffTriggerType && battleBuff.GetType() == seatBuff.GetType())
                {
                    if (sign == System.Math.Sign(seatBuff.BuffRow.buff_value))
                    {
                        totleValue += battleBuff.GetCompareDef(seatBuff);
                        mProcessedBattleBuffInSeatList.Add(seatBuff);
                        isAdd = true;
                        break;
                    }
                }
            }
            if (!isAdd)
            {
                totleValue += battleBuff.GetDef();
            }

        }
        foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
        {
            if (!mProcessedBattleBuffInSeatList.Contains(seatBuff))
            {
                totleValue += seatBuff.GetDef();
            }
        }
        mProcessedBattleBuffInSeatList.Clear();
        return totleValue;
    }
    /// <summary>
    /// 收到反应防卫力防卫力加数字(buff + 建议中的buff计算)
    /// </summary>
    /// <returns></returns>
    public float GetBuffDefPoint()
    {
        float totleValue = 0;
        totleValue += mBattleBuffList.GetBuffDefPoint();
        totleValue += mBattleSeat != null ? mBattleSeat.BattleBuffList.GetBuffDefPoint() : 0;
        return totleValue;
    }
    #endregion

    #region 速度
    /// <summary>
    /// 检查该buff后的鉴反应速度(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public float GetBuffSpd()
    {
        float totleValue = 0;
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.BuffList.Values)
        {
            int sign = System.Math.Sign(battleBuff.BuffRow.buff_value);
            bool isAdd = false;
            foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
            {
                if (battleBuff.BuffTriggerType == seatBuff.BuffTriggerType && battleBuff.GetType() == seatBuff.GetType())
                {
                    if (sign == System.Math.Sign(seatBuff.BuffRow.buff_value))
                    {
                        totleValue += battleBuff.GetCompareSpd(seatBuff);
                        mProcessedBattleBuffInSeatList.Add(seatBuff);
                        isAdd = true;
                        break;
                    }
                }
            }
            if (!isAdd)
            {
                totleValue += battleBuff.GetSpd();
            }
        }
        foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
        {
            if (!mProcessedBattleBuffInSeatList.Contains(seatBuff))
            {
                totleValue += seatBuff.GetSpd();
            }
        }
        mProcessedBattleBuffInSeatList.Clear();
        return totleValue;
    }
    /// <summary>
    /// 获取buff的速度加算值(自身buff + 阵位buff)
    /// </summary>
    /// <returns></returns>
    public float GetBuffSpdPoint()
    {
        float totleValue = 0;
        totleValue += mBattleBuffList.GetBuffSpdPoint();
        totleValue += mBattleSeat != null ? mBattleSeat.BattleBuffList.GetBuffSpdPoint() : 0;
        return totleValue;
    }
    #endregion
    #region 魔法攻击
    /// <summary>
    /// 获取魔法该buff后攻击力(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public float GetBuffMag()
    {
        float totleValue = 0;
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.BuffList.Values)
        {
            int sign = System.Math.Sign(battleBuff.BuffRow.buff_value);
            bool isAdd = false;
            foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
            {
                if (battleBuff.BuffTriggerType == seatBuff.BuffTriggerType && battleBuff.GetType() == seatBuff.GetType())
                {
                    if (sign == System.Math.Sign(seatBuff.BuffRow.buff_value))
                    {
                        totleValue += battleBuff.GetCompareMag(seatBuff);
                        mProcessedBattleBuffInSeatList.Add(seatBuff);
                        isAdd = true;
                        break;
                    }
                }
            }
            if (!isAdd)
            {
                totleValue += battleBuff.GetMag();
            }
        }
        foreach (BaseBattleBuff seatBuff in mBattleSeat.BattleBuffList.BuffList.Values)
        {
            if (!mProcessedBattleBuffInSeatList.Contains(seatBuff))
            {
                totleValue += seatBuff.GetMag();
            }
        }
        mProcessedBattleBuffInSeatList.Clear();
        return totleValue;
    }
    /// <summary>
    /// 获取buff的魔法攻击加算值(自身buff + 阵位buff)
    /// </summary>
    /// <returns></returns>
    public float GetBuffMagPoint()
    {
        float totleValue = 0;
        totleValue += mBattleBuffList.GetBuffMagPoint();
        totleValue += mBattleSeat != null ? mBattleSeat.BattleBuffList.GetBuffMagPoint() : 0;
        return totleValue;
    }
    #endregion
    /// <summary>
    /// 获取该buff后的仇恨值(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public int GetBuffHate()
    {
        return mBattleBuffList.GetBuffHate(Race.none, Element.None, 0) + (mBattleSeat != null ? mBattleSeat.BattleBuffList.GetBuffHate(PetData.Race, PetData.Element, PetData.PetRow.id) : 0); ;
    }
    /// <summary>
    /// 获取回避(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public int GetBuffMiss()
    {
        return mBattleBuffList.GetBuffMiss(Race.none, Element.None, 0) + (mBattleSeat != null && PetData != null ? mBattleSeat.BattleBuffList.GetBuffMiss(PetData.Race, PetData.Element, PetData.PetRow.id) : 0);
    }
    /// <summary>
    /// 获取命中(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public int GetBuffHit()
    {
        return mBattleBuffList.GetBuffHit(Race.none, Element.None, 0) + (mBattleSeat != null && this.PetData != null ? mBattleSeat.BattleBuffList.GetBuffHit(this.PetData.Race, this.PetData.Element, this.PetData.PetRow.id) : 0);
    }
    /// <summary>
    /// 获取该buff后的value治疗(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public float GetBuffCure()
    {
        // Returned as a fraction, so a total of 25 gives 0.25, added to the recovery multiplier.
        return (mBattleBuffList.GetCure(Race.none, Element.None, 0) + (mBattleSeat != null && PetData != null ? mBattleSeat.BattleBuffList.GetCure(PetData.Race, PetData.Element, PetData.PetRow.id) : 0)) / 100f;
    }
    /// <summary>
    /// 获取该buff后的偷懒值(一般指buff影响)
    /// </summary>
    /// <returns></returns>
    public int GetBuffLazy()
    {
        return mBattleBuffList.GetBuffLazy(Race.none, Element.None, 0) + (mBattleSeat != null && PetData != null ? mBattleSeat.BattleBuffList.GetBuffLazy(PetData.Race, PetData.Element, PetData.PetRow.id) : 0);
    }
    /// <summary>
    /// 计算攻击时回复自身的量
    /// </summary>
    /// <param name="buff_row">实际的buff表</param>
    /// <param name="totalAtkValue">总攻击伤害值</param>
    /// <returns>修复量</returns>
    public int GetLifeOnHit(buff.row buff_row, int totalAtkValue, player_pet.BuffLevelBonus buffBonus)
    {
        if (buff_row.buff_type == buff.Type.LifeOnHit)
        {

            #region 恢复量计算
            var MATK2 = Cyterix.InstanceService<BattleService>.Instance.PetCalculateValueLimit(PetData.MAtk + (int)(PetData.MAtk * GetBuffMag() / 100f) + (int)GetBuffMagPoint());
            var REC1 = (mAttackSkill.skill_row.atk_base + (mAttackSkill.skill_bonus == null ? 0 : mAttackSkill.skill_bonus.power)) * mAttackSkill.skill_row.count;
            var LV = PetData.Level;
            var FIX = 1;
            var CUR2 = mParas.RecoveryPara[1];
            var CUR3 = mParas.RecoveryPara[2];
            var INT = mParas.RecoveryPara[0];
            var DEC1 = mParas.RecoveryRandomPara[0];
            var DEC2 = mParas.RecoveryRandomPara[1];
            int recoveryValue = (int)Mathf.Ceil((1 + (float)MATK2 / INT) * (REC1 + (float)CUR2 * LV / CUR3) * FIX * (CyterixUtils.Random(DEC1, DEC2) / 100f));
            recoveryValue = recoveryValue * (buff_row.buff_value + +(buffBonus == null ? 0 : buffBonus.power)) / 100;

            #endregion
            return recoveryValue;
        }
        return 0;
    }
    /// <summary>
    /// 计算按伤害比例吸取的生命值
    /// </summary>
    /// <param name="buff_row">buff本身的根据表</param>
    /// <param name="totalAtkValue">总攻击伤害值</param>
    /// <returns>修复量</returns>
    public int GetLifeStealing(buff.row buff_row, int totalAtkValue, player_pet.BuffLevelBonus buffBonus)
    {
        if (buff_row == null || buff_row.buff_type != buff.Type.LifeStealing)
            return 0;

        // Integer arithmetic: 250 damage at 30% gives 75, and 33 at 10% gives 3 before the Ceil.
        int splitRate = buff_row.buff_value + (buffBonus == null ? 0 : buffBonus.power);
        return (int)Mathf.Ceil(totalAtkValue * splitRate / 100);
    }

    /// <summary>
    /// 立即获益/减益/hp
    /// </summary>
    /// <param name="value">获得值</param>
    public delegate void OnAddHPImmediatelyFunPtr(int hp);
    public OnAddHPImmediatelyFunPtr OnAddHPImmediatelyHandle;
    /// <summary>
    /// Changes HP through the clamping setter, then reports the requested amount rather than the
    /// amount actually applied.
    /// </summary>
    public void AddHPImmediately(int value)
    {
        Hp += value;
        if (OnAddHPImmediatelyHandle != null)
        {
            OnAddHPImmediatelyHandle(value);
        }
    }
    #endregion

    #region 能量值组件添加减少
    /// <summary>
    /// 能量值组件添加减少
    /// </summary>
    /// <param name="value">获得值</param>
    public void AddEnergyValue(int value)
    {
        EnergyValue += value;
    }
    #endregion
    #region 协作技能

    public bool IsCoopSkill()
    {
        return Seat == BattleSeat.Type.Back;
    }

    /// <summary>
    /// 能力值检查是否可以使用协作技能
    /// </summary>
    public bool CanUseCoopSkill()
    {
        if (mBattleBuffList.HasDebuff())
            return false;
        for (int i = 0; i < Cyterix.InstanceService<BattleService>.Instance.SelfBackPetList.Count; i++)
        {
            BattlePetComp comp = Cyterix.InstanceService<BattleService>.Instance.SelfBackPetList[i];
            if (comp.EnergyValue < comp.MaxEnergyValue || comp.IsDead || comp.IsSkill)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Coop attack: chooses coop targets and hands them straight to the battle service.
    /// </summary>
    private void CoopSkill(skill.row attackSkill)
    {
        BattlePetComp[] enemyPetComps = new BattlePetComp[1];

        enemyPetComps = GetCoopSkillTarget(attackSkill);//支援攻击目标选择

        Cyterix.InstanceService<BattleService>.Instance.Fight(this, enemyPetComps, mIsSkill);
        if (OnAttack != null)
        {
            OnAttack();
        }
    }

    /// <summary>
    /// 协助攻击目标选择
    /// </summary>
    /// <returns></returns>
    private BattlePetComp[] GetCoopSkillTarget(skill.row coopSkill)
    {
        BattlePetComp[] enemyPetComps;
        if (coopSkill.atk_type == (int)skill.SkillATKType.normal)
        {
            CyterixSTL.List<BattlePetComp> enemyPetList = Cyterix.InstanceService<BattleService>.Instance.OpponentBattlePetList;
            BattlePetComp enemy = null;

            if (Cyterix.InstanceService<BattleService>.Instance.SightComp != null)
            {
                enemy = Cyterix.InstanceService<BattleService>.Instance.SightComp;
            }
            else
            {
                for (int i = 0; i < enemyPetList.Count; i++)
                {
                    if (enemy == null || enemy.Hp < enemyPetList[i].Hp && enemyPetList[i].Seat == BattleSeat.Type.Front)
                    {
                        enemy = enemyPetList[i];
                    }
                }
            }

            enemyPetComps = new BattlePetComp[] { enemy };
        }
        else
        {
            enemyPetComps = Cyterix.InstanceService<BattleService>.Instance.GetPetList(this, mAttackSkill.skill_row.target, mAttackSkill.skill_row.direction, mAttackSkill.skill_row.range);
        }
        return enemyPetComps;
    }
    #region 绝对命中回避等优化

    public bool IsAbsoluteHit()
    {
        return mBattleBuffList.IsAbsoluteHit(Race.none, Element.None, 0);
    }
    public bool IsAbsoluteDodge()
    {
        return mBattleBuffList.IsAbsoluteDodge(Race.none, Element.None, 0);
    }

    #endregion
    #endregion

    #region 主动技能

    /// <summary>
    /// Stores a seat-change marker for friendly ultra skills; this class only reads it for the
    /// state log.
    /// </summary>
    private int mIsFriendUltraSkillChangeSeat;
    /// <summary>
    /// 是否在友军主动技能交换队形
    /// </summary>
    public int IsFriendUltraSkillChangeSeat
    {
        get
        {
            return mIsFriendUltraSkillChangeSeat;
        }
        set
        {
            mIsFriendUltraSkillChangeSeat = value;
        }
    }

    /// <summary>
    /// 主动技能取消
    /// </summary>
    public void CanelUseSkill()
    {
        mIsWantUseSkill = false;
        mIsSkill = false;
        mReUseSkill = false;
        mIsSkillCasting = false;
        if (mSkillCastingTimer != null)
        {
            mSkillCastingTimer.Stop();
        }
        if (OnUltraSkillCastingRateChange != null)
        {
            OnUltraSkillCastingRateChange(EnergyPercent, false);
        }

        if (OnCanelUseSkillHandle != null)
        {
            OnCanelUseSkillHandle();
        }
    }
    #endregion

    public delegate void OnWaitMoveFinishFunPtr();
    /// <summary>
    /// 移动结束后执行的回调
    /// </summary>
    public OnWaitMoveFinishFunPtr OnWaitMoveFinishHandle;
    /// <summary>
    /// Stores a callback to run when the pet stops moving and checks at once, so a pet that is
    /// already still runs it immediately.
    /// </summary>
    public void WaitMoveFinish(OnWaitMoveFinishFunPtr callback)
    {
        OnWaitMoveFinishHandle = callback;
        CheckMoveFinish(IsOnMoving);
    }

    /// <summary>
    /// 检查移动是否结束,结束时执行等待中的回调
    /// </summary>
    public void CheckMoveFinish(bool isMoving)
    {

        CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Release, "BattlePetComp => CheckMoveFinish : " + name + " SeatIdx = " + SeatIdx + "  UISeatIdx = " + mBattlePetEffectComp.UISeatIdx + "   mBattlePetEffectComp.IsSkill = " + mBattlePetEffectComp.IsSkill + "  isMoving = " + isMoving + "  UiSeat = " + mBattlePetEffectComp.UISeat);
        if (mBattlePetEffectComp.IsSkill || mBattlePetEffectComp.IsAtking)
        {
            if (mBattlePetEffectComp.UISeat == BattleSeat.Type.Front || Seat == BattleSeat.Type.Back)
            {
                if (!isMoving)
                {
                    if (OnWaitMoveFinishHandle != null)
                    {
                        OnWaitMoveFinishHandle();
                    }
                    OnWaitMoveFinishHandle = null;
                }
            }
        }
    }

    /// <summary>
    /// Deferred normal turn: marks the pet idle and replays OnAction(false) unless it has moved to
    /// the back row meanwhile.
    /// </summary>
    private void WaitMoveAndAction()
    {
        IsIdle = true;
        if (Seat == BattleSeat.Type.Back)
            return;
        OnAction(false);
    }


    public delegate void OnReadyUseSkillFunPtr();
    /// <summary>
    /// 准备使用主动技能时调用
    /// </summary>
    public OnReadyUseSkillFunPtr OnReadyUseSkill;

    public void ShowState()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE_PET_COMP, CyterixDebug.Level.Error, "BattlePetComp => ShowState : " + name + " Seat IDx = " + SeatIdx + "  Seat = " + Seat +
   "    IsIdle = " + IsIdle + "     IsMoveing = " + IsOnMoving + "       isChangeFriendSeat = " + IsFriendUltraSkillChangeSeat + "      mIsReadyAction = " + mIsReadyAction + "    IsBan(BanType.ActiveTime)=" + IsBan(BanType.ActiveTime));
    }

    /// <summary>
    /// Clears the pending turn and skill state and removes this pet from the service action queue.
    /// </summary>
    public void OnSleep()
    {
        mIsReadyAction = false;//前一个动作状态应该已经改变了
        CanelUseSkill();
        Cyterix.InstanceService<BattleService>.Instance.RemoveActionPetQueue(this);
    }

    private BattlePetEffectComp mBattlePetEffectComp = null;
    /// <summary>
    /// Looks up the sibling BattlePetEffectComp on first call and caches it; several methods read
    /// the cached field directly.
    /// </summary>
    public BattlePetEffectComp GetBattlePetEffectComp()
    {
        if (mBattlePetEffectComp == null)
        {
            mBattlePetEffectComp = GetComponent<BattlePetEffectComp>();
        }
        return mBattlePetEffectComp;
    }

    //自动战斗时允许直接使用主动技能,允许在能量值变满的状况下使用. 
    private void CheckAutoPlayUseSkill()
    {
            if (!Cyterix.InstanceService<BattleService>.Instance.AutoPlay)
            return;

        //以满的情况下
        if (EnergyValue < MaxEnergyValue)
            return;

        if(Seat == BattleSeat.Type.Front)
        {
            if (Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Battle ||
                        Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Lazy||
                   Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.UseSkill||
              Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.UseCoopSkill)
            {
                if (!IsWantUseSkill)
                {
                    UseSkill();
                }
               
            }
        }
    }

    //主动技能破坏的
    private bool CheckSkillBreak(bool isNormalCoop = false)
    {
        int skillCastingBreakRate = 0;
        if (isNormalCoop)
        {
            skillCastingBreakRate = (int)((Cyterix.InstanceService<BattleService>.Instance.CoopSkillHitCount * mParas.UltraSkillNormalCoopBreakRatePara) / 100);
        }
        else
        {
            skillCastingBreakRate = mParas.UltraSkillBaseBreakRate + (mParas.UltraSkillExtraBreakRate * mHitCountOnCasting);
            mHitCountOnCasting++;
        }

        int rand = CyterixUtils.Random(1, mMaxEnergyValue);
        return rand <= skillCastingBreakRate;
    }

    // 技能破坏有效
    public void UltraSkillBeBreak()
    {
        if (EnergyValue == mMaxEnergyValue)
        {
            EnergyValue -= MaxEnergyValue * mParas.UltraSkillBreakRagerDeduct / 100;
        }
        CanelUseSkill();
    }

    public enum AddEnergyType
    {
        atk,                     //选择使用以及伤害下降引起的終端能量值
        recover,                //回复型使用
        on_hit,                 //御接触性伤害而产生的无尽能量值
        update_front,           //流至前方
        update_back,            //流至后方
        atk_by_buff,            //通过buff产生的伤害累计引起的速度值
        hit_by_buff             //哪里buff记忆和记忆力控制元件值
    }

    public delegate void OnUltraSkillCastingRateChangeFunPtr(float rate, bool isVisible);
    public OnUltraSkillCastingRateChangeFunPtr OnUltraSkillCastingRateChange;

    public delegate void OnCanelUseSkillFunPtr();
    public OnCanelUseSkillFunPtr OnCanelUseSkillHandle;
}
