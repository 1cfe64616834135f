/*
 * Computes the buff-hit value as an integer. It uses the row value plus level bonus, or, for a
 * stack, the strongest allowed entry in this buff's sign direction.
 */
using System;
using Cyterix;

public class BuffHitBuff : BaseBattleBuff
{
	public BuffHitBuff()
	{
	}

	public override int GetBuffHit()
	{
		float buffHitValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				buffHitValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					buffHitValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			// Only entries sharing this sign can move the result away from zero. Example: sign +1
			// with entries 4 and 9 gives 9.
			int biggerHitSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpBuffHit = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpBuffHit * biggerHitSign > buffHitValue * biggerHitSign)
						buffHitValue = tmpBuffHit;
				}
			}
		}
		// The cast truncates toward zero, so 7.9 becomes 7 and -7.9 becomes -7.
		return (int)buffHitValue;
	}
}
