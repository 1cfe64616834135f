/*
 * Computes the cure value as an integer. It uses the row value plus level bonus, or, for a stack,
 * the strongest allowed entry in this buff's sign direction.
 */
using System;
using Cyterix;

public class CureBuff : BaseBattleBuff
{
	public CureBuff()
	{
	}
	
	public override int GetCure()
	{
		float cureValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				cureValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					cureValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			// Only entries sharing this sign can replace the zero start. Example: sign +1 with
			// entries 3 and 8 gives 8.
			int biggerHitSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpCure = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpCure * biggerHitSign > cureValue * biggerHitSign)
						cureValue = tmpCure;
				}
			}
		}
		// The cast truncates any fractional part toward zero.
		return (int)cureValue;
	}
}
