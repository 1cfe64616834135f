/*
 * Base for dispel effects. RemoveBuff first gathers the pet's skill-triggered buffs of the chosen
 * kind (all, non-debuffs only or debuffs only) into mWillRemoveBuffs, then asks the pet to remove
 * each one by its row and the Skill trigger, so the buff list is not changed while it is being
 * walked.
 */
using CyterixSTL;

public class Dispel : BaseBattleBuff
{
    protected enum RemoveType
    {
        all,
        buff,
        debuff
    }

    private readonly List<BaseBattleBuff> mWillRemoveBuffs = new List<BaseBattleBuff>();

    public Dispel()
    {
    }

    protected void RemoveBuff(RemoveType removeType)
    {
        mWillRemoveBuffs.Clear();

        foreach (BaseBattleBuff battleBuff in mBattlePetComp.BuffList.Values)
        {
            if (battleBuff == null) continue;

            // Buffs from equipment, extra formation or any other trigger are never dispelled.
            if (battleBuff.BuffTriggerType != BaseBattleBuff.TriggerType.Skill)
            {
                continue;
            }
            if (removeType == RemoveType.buff && battleBuff.BuffRow.IsDeBuff)
            {
                continue;
            }
            if (removeType == RemoveType.debuff && !battleBuff.BuffRow.IsDeBuff)
            {
                continue;
            }
            mWillRemoveBuffs.Add(battleBuff);
        }

        foreach (BaseBattleBuff w in mWillRemoveBuffs)
        {
            mBattlePetComp.RemoveBuffImmediate(w.BuffRow, BaseBattleBuff.TriggerType.Skill, -1);
        }
    }
}
