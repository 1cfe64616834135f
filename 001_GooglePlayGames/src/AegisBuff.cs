/*
 * Heals the pet by buff_value percent of max HP, rounded up, whenever the update hook runs while
 * HP is at or below half.
 */
using UnityEngine;
using Cyterix;

public class AegisBuff : BaseBattleBuff
{

    public AegisBuff() :
        base()
    {
    }

    protected override bool OnUpdateExecute()
    {
        if (mBattlePetComp.Hp <= mBattlePetComp.MaxHP * 0.5f)
        {
            ActivityValue = Mathf.CeilToInt(mBattlePetComp.MaxHP * mBuffRow.buff_value / 100f);
            mBattlePetComp.Hp += (int)ActivityValue;
            return true;
        }
        return false;
    }
}
