/*
 * Holds one pet's battle buffs keyed by buff row id and drives their lifecycle. AddBuff first
 * stacks a new buff onto every stored buff with the same buff type, trigger type and value sign.
 * If none matches, it queues the buff, and ImmediatelyAddBuff later creates it by reflection, runs
 * its immediate effect and keeps it only when that effect returns false. Removal requests made
 * while the buffs are being walked are queued and applied by the parameterless RemoveBuff after
 * BuffUpdate or BuffAction finish. The list also tracks the longest-lasting debuff and folds every
 * stored buff's stat modifiers into single values.
 */
using UnityEngine;
using CyterixSTL;
using Cyterix;
using LogType = CyterixDebug.Type;
using System;

public class BattleBuffList
{
    /// <summary>
    /// Called with a buff right after BuffImmediatelyExecute stores it.
    /// </summary>
    public delegate void OnAddBuffFunPtr(BaseBattleBuff battleBuff);
    /// <summary>
    /// Called with each buff after RemoveBuffImmediate takes it out of the dictionary, including
    /// buffs removed through the queue.
    /// </summary>
    public delegate void OnRemoveBuffFunPtr(BaseBattleBuff battleBuff);

    //用于存储需要即時(Immediately)生效的Buff用.
    private struct ImmediatelyBuffData
    {
        //用来产生buff数据的资料
        public buff_group.row buff_group_row;
        public buff.row buff_row;
        public BattlePetComp this_pet_comp;
        public BattlePetComp from;
        public BaseBattleBuff.TriggerType trigger_type;
        public OnAddBuffFunPtr on_add_buff;
        /// <summary>
        /// atk_value goes to the new buff's ImmediatelyExecute; custom_id and buffLevelBonus go to
        /// SetData along with the other fields.
        /// </summary>
        public int atk_value;
        public int custom_id;
        public player_pet.BuffLevelBonus buffLevelBonus;
    }

    /// <summary>
    /// Pending new buffs appended by AddBuff and drained by ImmediatelyAddBuff, which clears it
    /// once every entry has been handled.
    /// </summary>
    private List<ImmediatelyBuffData> mImmediatelyBuffDataList = new List<ImmediatelyBuffData>();
    /// <summary>
    /// Live buffs keyed by buff row id, so one row id maps to at most one buff object; repeats of a
    /// stored id are stacked through AddSameBuff rather than stored twice.
    /// </summary>
    private readonly Dictionary<int, BaseBattleBuff> mBattleBuffList = new Dictionary<int, BaseBattleBuff>();
    /// <summary>
    /// Buffs waiting for removal, filled by RemoveBuff(buff, side, seat) and RemoveExtraFormation
    /// and emptied by the parameterless RemoveBuff.
    /// </summary>
    private readonly List<BaseBattleBuff> mBattleBuffRemoveList = new List<BaseBattleBuff>();
    public OnRemoveBuffFunPtr OnRemoveBuff;
    /// <summary>
    /// The stored debuff with the largest duration_time, or null. It is updated when a debuff is
    /// stored and rescanned when the buff holding it is removed.
    /// </summary>
    private BaseBattleBuff mMostTimeDeBuff;

    public BattleBuffList(OnRemoveBuffFunPtr onRemoveBuff)
    {
        // Stored in a public field, so the callback can also be swapped after construction.
        OnRemoveBuff = onRemoveBuff;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made through it act on this list
    /// directly.
    /// </summary>
    public Dictionary<int, BaseBattleBuff> BuffList { get { return mBattleBuffList; } }

    public BaseBattleBuff MostTimeDeBuff { get { return mMostTimeDeBuff; } }

    /// <summary>
    /// Rebinds every stored buff to the given pet component; entries still queued in
    /// mImmediatelyBuffDataList keep the component they were queued with.
    /// </summary>
    public void SetBattlePetComp(BattlePetComp petComp)
    {
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.Values)
        {
            if (battleBuff == null) continue;
            battleBuff.SetBattlePetComp(petComp);
        }
    }

    /// <summary>
    /// Applies queued removals one by one through RemoveBuffImmediate, which fires OnRemoveBuff and
    /// rescans for the longest debuff whenever the removed buff held that slot.
    /// </summary>
    void RemoveBuff()
    {
        if (mBattleBuffRemoveList.Count > 0)
        {
            for (int i = 0; i < mBattleBuffRemoveList.Count; ++i)
            {
                BaseBattleBuff battleBuff = mBattleBuffRemoveList[i];

                RemoveBuffImmediate(battleBuff);
            }

            mBattleBuffRemoveList.Clear();

            // RemoveBuff(buff, side, seat) can null mMostTimeDeBuff without a rescan, so a fresh
            // pick is made from what remains. Example: with debuffs lasting 3 and 5 left, the loop
            // takes 3 first and then 5, because 3 < 5.
            if (null == mMostTimeDeBuff)
            {
                foreach (BaseBattleBuff battleBuff in mBattleBuffList.Values)
                {
                    if (null == battleBuff || battleBuff.BuffRow.IsDeBuff == false) continue;

                    // The comparison is strict, so on equal durations the first debuff found keeps
                    // the slot.
                    bool m = null == mMostTimeDeBuff || mMostTimeDeBuff.BuffRow.duration_time < battleBuff.BuffRow.duration_time;
                    mMostTimeDeBuff = m ? battleBuff : mMostTimeDeBuff;
                }
            }
        }
    }

    /// <summary>
    /// Advances each buff by dt, then applies the removals queued during that pass, so no buff
    /// leaves the dictionary while it is being walked.
    /// </summary>
    public void BuffUpdate(float dt)
    {
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.Values)
        {
            if (battleBuff == null) continue;
            battleBuff.Update(dt);
        }

        RemoveBuff();
    }

    /// <summary>
    /// Runs each buff's action hook, then applies queued removals in the same way as BuffUpdate.
    /// </summary>
    public void BuffAction()
    {
        foreach (BaseBattleBuff battleBuff in mBattleBuffList.Values)
        {
            if (battleBuff == null) continue;
            battleBuff.OnAction();
        }

        RemoveBuff();
    }

    //buff_group_row 先使用客户端建立的暫时buff_group资料,若为null则使用方法AddBuff中生成的buff资料.
    //custom_id = 如果这个值有被指定,必须是non negtive
    public void AddBuff(buff_group.row buff_group_row, buff.row buffRow, BattlePetComp thisPetComp, BattlePetComp from, BaseBattleBuff.TriggerType triggerType, OnAddBuffFunPtr onAddBuff, int atkValue, int custom_id, player_pet.BuffLevelBonus buffBonus)
    {
        //默认为找不到同名的buff
        bool notFindSameBuff = true;
        // Math.Sign gives -1, 0 or 1, so buffs of one type but opposite sign stay apart: +10 and
        // +20 stack, while +10 and -10 do not.
        int buffValueSymbol = System.Math.Sign(buffRow.buff_value);

        //寻找相同类型的buff并且叠加
        //2015/12/11, 新增比对数值是负数
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            //类型相符 且 增益状态相同
            if (bb.BuffRow.buff_type == buffRow.buff_type
                && bb.BuffTriggerType == triggerType
                && buffValueSymbol == System.Math.Sign(bb.BuffRow.buff_value))
            {
                // More than one stored buff can match, and each of them receives the stack;
                // nothing is queued in that case.
                notFindSameBuff = false;

                //找到相同类型的buff就直接叠加
                bb.AddSameBuff(buffRow, from, buffBonus);
            }
        }

        //buff叠加失败,根据 ImmediatelyExecute()的return决定buff是否加入mBattleBuffList中或是加入移除超过备数指标的行列中
        if (notFindSameBuff)
        {
            // With no match, creation waits until the next ImmediatelyAddBuff call.
            ImmediatelyBuffData data = new ImmediatelyBuffData();
            data.buff_group_row = buff_group_row;
            data.buff_row = buffRow;
            data.this_pet_comp = thisPetComp;
            data.from = from;
            data.trigger_type = triggerType;
            data.on_add_buff = onAddBuff;
            data.atk_value = atkValue;
            data.custom_id = custom_id;
            data.buffLevelBonus = buffBonus;
            mImmediatelyBuffDataList.Add(data);
        }
    }

    /// <summary>
    /// Drains the queue that AddBuff builds. An entry whose row id is already stored is stacked
    /// onto that buff, for example when an earlier entry in the same pass was stored; any other
    /// entry becomes a new buff whose immediate effect runs.
    /// </summary>
    public void ImmediatelyAddBuff()
    {
        for (int i = 0; i < mImmediatelyBuffDataList.Count; ++i)
        {
            ImmediatelyBuffData data = mImmediatelyBuffDataList[i];

            //在ImmediatelyExecute的buff要先叠加起来才执行, 防止验证错误(因为在ImmediatelyExecute有做验证)
            BaseBattleBuff battleBuff;
            // This lookup matches by row id only, while AddBuff matches by buff type, trigger type
            // and value sign.
            if (mBattleBuffList.TryGetValue(data.buff_row.id, out battleBuff))
            {
                if (null != battleBuff.BuffGroupRow
                    && null != data.buff_group_row
                    && battleBuff.BuffGroupRow.id != data.buff_group_row.id)
                {
                    // A different group id on the existing buff is only logged; the stack is still
                    // applied.
                    CyterixDebug.Log(LogType.UNITY, CyterixDebug.Level.MESSAGE, "BattleBuffList => ImmediatelyAddBuff : before buff group id = " + battleBuff.BuffGroupRow.id + " after buff group id? " + data.buff_group_row.id);
                }

                battleBuff.AddSameBuff(data.buff_row, data.from, data.buffLevelBonus);
            }
            else
            {
                battleBuff = CreateBattleBuff
                (
                    data.buff_row,
                    data.this_pet_comp,
                    data.from,
                    data.trigger_type,
                    data.buff_group_row,
                    data.custom_id,
                    data.buffLevelBonus
                );
                // CreateBattleBuff returns null for a null row, an empty description or an unknown
                // class, and such entries are dropped without notice.
                if (battleBuff != null)
                {
                    BuffImmediatelyExecute(data.this_pet_comp, battleBuff, data.atk_value, data.on_add_buff);
                }
            }
        }

        // Count is read on every loop pass, so entries that callbacks add during the loop are
        // handled before this clear.
        mImmediatelyBuffDataList.Clear();
    }

    /// <summary>
    /// Runs the buff's immediate effect. A false result means the buff persists: it is stored under
    /// its row id unless that id is present, considered for the longest-debuff slot and reported
    /// through onAddBuff. A true result drops the buff without storing or reporting it.
    /// </summary>
    void BuffImmediatelyExecute(BattlePetComp from, BaseBattleBuff battleBuff, int atkValue, OnAddBuffFunPtr onAddBuff)
    {
        if (false == battleBuff.ImmediatelyExecute(atkValue))
        {
            bool contain = mBattleBuffList.ContainsKey(battleBuff.BuffRow.id);
            if (false == contain)
                mBattleBuffList.Add(battleBuff.BuffRow.id, battleBuff, -1);

            if (battleBuff.BuffRow.IsDeBuff)
            {
                // Example: if the tracked debuff lasts 4 and the new one lasts 6, the new one
                // takes the slot; if the new one lasts 4 or less, the slot stays.
                if (null == mMostTimeDeBuff)
                    mMostTimeDeBuff = battleBuff;
                else if (mMostTimeDeBuff.BuffRow.duration_time < battleBuff.BuffRow.duration_time)
                    mMostTimeDeBuff = battleBuff;
            }

            if (onAddBuff != null)
                onAddBuff(battleBuff);
        }
    }

    /// <summary>
    /// Builds a buff whose class is named by the description of buff_type, using its parameterless
    /// constructor, then passes it all of its data through SetData. Returns null when the row is
    /// null, the description is empty or no type has that name.
    /// </summary>
    private BaseBattleBuff CreateBattleBuff(buff.row buff_row, BattlePetComp thisPetComp, BattlePetComp from, BaseBattleBuff.TriggerType triggerType, buff_group.row buff_group_row, int custom_id, player_pet.BuffLevelBonus buffLevelBonus)
    {
        if (null == buff_row)
        {
            return null;
        }

        string battleBuffName = CyterixConvert.GetDescription(buff_row.buff_type);
        if (battleBuffName == string.Empty) return null;

        // An unqualified name passed to Type.GetType is searched only in the calling assembly and
        // the core library, so the buff class must be found there.
        Type type = Type.GetType(battleBuffName);
        if (null == type)
        {
            CyterixDebug.Log(LogType.GAME, CyterixDebug.Level.DEBUG, "Can not found BaseBattleBuff class by " + battleBuffName);
            return null;
        }

        // The explicit cast throws if the named type does not derive from BaseBattleBuff.
        BaseBattleBuff battleBuff = (BaseBattleBuff)Activator.CreateInstance(type);
        battleBuff.SetData(thisPetComp, buff_row, from, triggerType, buff_group_row, custom_id, buffLevelBonus);
        return battleBuff;
    }

    /// <summary>
    /// 加入装备BUFF到BUFF列表中
    /// </summary>
    /// <param name="buff_id"></param>
    /// <param name="thisPetComp"></param>
    private void AddEquipmentBattleBuff(int buff_id, BattlePetComp thisPetComp, BattlePetComp fromComp, int custom_id)
    {
        // Stores an Equipment-triggered buff straight under buff_id, without stacking, without
        // running an immediate effect, without the longest-debuff check and without group data or
        // a level bonus.
        buff.row buffRow = InstanceService<SkillService>.Instance.GetBuff(buff_id);

        //BaseBattleBuff 将在此method 后面被找寻和执行 叠加的动作, 若是创建的buff不是 BaseBattleBuff 或是有问题,就直接 return, 不做动作.
        BaseBattleBuff battleBuff = CreateBattleBuff(buffRow, thisPetComp, fromComp, BaseBattleBuff.TriggerType.Equipment, null, custom_id, null);
        if (null == battleBuff) return;

        mBattleBuffList.Add(buff_id, battleBuff, -1);
    }

    /// <summary>
    /// 刪除BUFF
    /// </summary>
    /// <param name="battleBuff"></param>
    /// <param name="side"></param>
    public void RemoveBuff(BaseBattleBuff battleBuff, BattleSide side, BattleSeat.Type seatType)
    {
        // Queues a removal unless the pet sits on the Self side in a Back seat and a tracked
        // longest debuff is not ready to be destroyed; in that case the request is ignored. When
        // the removed buff holds the longest-debuff slot, the slot is only cleared here and
        // refilled by the rescan in the parameterless RemoveBuff.
        bool skipRemove = true;

        if (BattleSide.Self == side && seatType == BattleSeat.Type.Back)
        {
            if (null != mMostTimeDeBuff && false == mMostTimeDeBuff.IsReadyToDestory)
                skipRemove = false;
        }

        if (skipRemove)
        {
            if (mMostTimeDeBuff == battleBuff)
            {
                mMostTimeDeBuff = null;
            }
            mBattleBuffRemoveList.Add(battleBuff);
        }
    }

    /// <summary>
    /// Looks for a stored buff with the same trigger type, buff type and value sign, and asks it to
    /// drop one stack for this row id and source; the first buff whose RemoveOneStackBuff returns
    /// true is then taken out through RemoveBuffImmediate. If no buff agrees, nothing changes.
    /// </summary>
    public void RemoveBuffImmediate(buff.row buffRow, BaseBattleBuff.TriggerType triggerType, int source_id)
    {
        BaseBattleBuff battleBuff = null;
        buff.Type buffType = buffRow.buff_type;
        int buffValueSymbol = System.Math.Sign(buffRow.buff_value);

        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
            {
                continue;
            }

            // Because the checks short-circuit, RemoveOneStackBuff is called only on buffs that
            // pass the three cheaper checks.
            if (bb.BuffTriggerType == triggerType
                && buffType == bb.BuffRow.buff_type
                && buffValueSymbol == System.Math.Sign(bb.BuffRow.buff_value)
                && bb.RemoveOneStackBuff(buffRow.id, source_id))
            {
                battleBuff = bb;
                // Stopping at the first hit means at most one buff is removed, and the dictionary
                // is left unchanged until the walk is over.
                break;
            }
        }

        if (null != battleBuff)
        {
            RemoveBuffImmediate(battleBuff);
        }
    }

    /// <summary>
    /// Removes at once, bypassing both the queue and the Self/Back guard. If this buff held the
    /// longest-debuff slot, the remaining debuffs are rescanned; with 2 and 7 left, the debuff
    /// lasting 7 takes the slot.
    /// </summary>
    public void RemoveBuffImmediate(BaseBattleBuff battleBuff)
    {
        mBattleBuffList.Remove(battleBuff.BuffRow.id);
        if (mMostTimeDeBuff == battleBuff)
        {
            mMostTimeDeBuff = null;
            foreach (BaseBattleBuff bb in mBattleBuffList.Values)
            {
                if (null == bb || bb.BuffRow.IsDeBuff == false) continue;

                if (null == mMostTimeDeBuff || mMostTimeDeBuff.BuffRow.duration_time < bb.BuffRow.duration_time)
                    mMostTimeDeBuff = bb;
            }
        }
        if (OnRemoveBuff != null)
            OnRemoveBuff(battleBuff);
    }

    /// <summary>
    /// Queues every ExtraFormation-triggered buff and applies the removals straight away, so those
    /// buffs are gone when this returns.
    /// </summary>
    public void RemoveExtraFormation()
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null) continue;

            if (BaseBattleBuff.TriggerType.ExtraFormation != bb.BuffTriggerType) continue;

            mBattleBuffRemoveList.Add(bb);
        }

        RemoveBuff();
    }

    /// <summary>
    /// True as soon as any stored buff reports the ban; false for an empty list.
    /// </summary>
    public bool IsBan(BanType banType)
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            if (bb.IsBan(banType))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same any-match scan for immunity; element defaults to Element.None.
    /// </summary>
    public bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            if (bb.IsImmnuity(immnuityType, element))
                return true;
        }

        return false;
    }

    /// <summary>
    /// 由 BattleHandler 呼叫来找此精灵是否有免疫攻击阶段判定类型的buff,
    /// 有免疫的话攻击阶段判定的效果就会不起作用,例如, 免疫吸血效果的话精灵就不会吸血了, 但落入阶段的吸血效果就不会受到此免疫的影响.
    /// </summary>
    /// <param name="attackJudgmentType">攻击阶段判定类型</param>
    /// <returns></returns>
    public bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            if (bb.HasAttackJudgment(attackJudgmentType))
                return true;
        }

        return false;
    }


    /// <summary>
    /// The stat getters add up every buff's contribution, so values of 10 and -4 give 6, and an
    /// empty list gives 0.
    /// </summary>
    public float GetBuffAtk()
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetAtk();
        }
        return result;
    }
    public float GetBuffAtkPoint()
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetAtkPoint();
        }
        return result;
    }

    public float GetBuffDef(Race race = Race.none, Element element = Element.None, int petId = 0, bool isEquipmentBuff = false)
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetDef();
        }
        return result;
    }
    public float GetBuffDefPoint()
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetDefPoint();
        }
        return result;
    }

    public float GetBuffSpd(Race race = Race.none, Element element = Element.None, int petId = 0, bool isEquipmentBuff = false)
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetSpd();
        }
        return result;
    }
    public float GetBuffSpdPoint()
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetSpdPoint();
        }
        return result;
    }

    public float GetBuffMag(Race race = Race.none, Element element = Element.None, int petId = 0, bool isEquipmentBuff = false)
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetMag();
        }
        return result;
    }
    public float GetBuffMagPoint()
    {
        float result = 0f;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetMagPoint();
        }
        return result;
    }

    public int GetBuffHate(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        int result = 0;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            result += bb.GetHate();
        }
        return result;
    }

    /// <summary>
    /// Only the strongest value of each sign counts: minus holds the largest positive value and
    /// plus the most negative one, and their sum is returned. Example: misses of 5, 12, -3 and -8
    /// give 12 + (-8) = 4; zeros are ignored.
    /// </summary>
    public int GetBuffMiss(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        int minus = 0;
        int plus = 0;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
            {
                continue;
            }

            int miss = bb.GetBuffMiss();
            if (miss > 0 && miss > minus)
                minus = miss;
            else if (miss < 0 && miss < plus)
                plus = miss;
        }

        return minus + plus;
    }

    /// <summary>
    /// Uses the same strongest-per-sign rule as GetBuffMiss; hits of 7, 3 and -2 give 7 + (-2) = 5.
    /// </summary>
    public int GetBuffHit(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        int minus = 0;
        int plus = 0;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
            {
                continue;
            }

            int hit = bb.GetBuffHit();
            if (hit > 0 && hit > minus)
                minus = hit;
            else if (hit < 0 && hit < plus)
                plus = hit;
        }

        return minus + plus;
    }

    /// <summary>
    /// Cure follows the strongest-per-sign rule as well; a single value of -6 gives -6.
    /// </summary>
    public int GetCure(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        int minus = 0;
        int plus = 0;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
            {
                continue;
            }

            int cure = bb.GetCure();
            if (cure > 0 && cure > minus)
                minus = cure;
            else if (cure < 0 && cure < plus)
                plus = cure;
        }

        return minus + plus;
    }

    /// <summary>
    /// Lazy follows the same rule; an empty list gives 0.
    /// </summary>
    public int GetBuffLazy(Race race = Race.none, Element element = Element.None, int pet_id = 0)
    {
        int minus = 0;
        int plus = 0;
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
            {
                continue;
            }

            int lazy = bb.GetLazy();
            if (lazy > 0 && lazy > minus)
                minus = lazy;
            else if (lazy < 0 && lazy < plus)
                plus = lazy;
        }

        return minus + plus;
    }

    public bool IsAbsoluteHit(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        return false;
    }

    public bool IsAbsoluteDodge(Race race = Race.none, Element element = Element.None, int petId = 0)
    {
        return false;
    }

    /// <summary>
    /// Notifies each stored non-null buff that the pet was hit.
    /// </summary>
    public void OnHit()
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            bb.OnHit();
        }
    }

    /// <summary>
    /// True when any stored buff's row is a debuff.
    /// </summary>
    public bool HasDebuff()
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            if (bb.BuffRow.IsDeBuff)
                return true;
        }

        return false;
    }

    /// <summary>
    /// True when any stored buff's row is not a debuff; both this check and HasDebuff give false
    /// for an empty list.
    /// </summary>
    public bool HasBuff()
    {
        foreach (BaseBattleBuff bb in mBattleBuffList.Values)
        {
            if (bb == null)
                continue;

            if (bb.BuffRow.IsDeBuff == false)
                return true;
        }

        return false;
    }
}
