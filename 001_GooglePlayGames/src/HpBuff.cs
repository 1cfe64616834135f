/*
 * Two percentage heals. HpBuff adds buff_value percent of max HP, rounded up, each time its update
 * or action hook runs. HpImmediatelyBuff applies the same amount once, passes it to
 * AddHPImmediately and returns true. Example: max HP 1000 and buff_value 5 give 50, and a negative
 * value drains instead.
 */
using UnityEngine;
using Cyterix;

public class HpBuff : BaseBattleBuff
{

    public HpBuff()
        : base()
    {
    }

    protected override bool OnUpdateExecute()
    {
        ActivityValue = Mathf.CeilToInt(mBattlePetComp.MaxHP * mBuffRow.buff_value / 100f);
        mBattlePetComp.Hp += (int)ActivityValue;
        return true;
    }
    protected override bool OnActionExecute()
    {
        ActivityValue = Mathf.CeilToInt(mBattlePetComp.MaxHP * mBuffRow.buff_value / 100f);
        mBattlePetComp.Hp += (int)ActivityValue;
        return true;
    }
}
public class HpImmediatelyBuff : BaseBattleBuff
{

    public HpImmediatelyBuff()
        : base()
    {
    }
    protected override bool OnImmediatelyExecute(int atkValue)
    {
        ActivityValue = Mathf.CeilToInt(mBattlePetComp.MaxHP * mBuffRow.buff_value / 100f);
        mBattlePetComp.Hp += (int)ActivityValue;
        mBattlePetComp.AddHPImmediately((int)ActivityValue);
        return true;
    }
}
