/*
 * Computes the buff-miss value as an integer. It uses the row value plus level bonus, or, for a
 * stack, the strongest allowed entry in this buff's sign direction.
 */
using System;
using Cyterix;

public class BuffMissBuff : BaseBattleBuff
{
	public BuffMissBuff()
	{
	}

	public override int GetBuffMiss()
	{
		float buffMissValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				buffMissValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					buffMissValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			// Only entries sharing this sign can move the result away from zero. Example: sign -1
			// with entries -2 and -6 gives -6.
			int biggerHitSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpBuffMiss = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpBuffMiss * biggerHitSign > buffMissValue * biggerHitSign)
						buffMissValue = tmpBuffMiss;
				}
			}
		}
		// The cast truncates any fractional part toward zero.
		return (int)buffMissValue;
	}
}
