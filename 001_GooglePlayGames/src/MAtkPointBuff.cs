/*
 * Adds up magic points. A single buff gives its row value plus level bonus, while a stack sums
 * every allowed entry instead of keeping the largest.
 */
using Cyterix;

public class MAtkPointBuff : BaseBattleBuff
{
	public MAtkPointBuff()
	{
	}
	
	public override float GetMagPoint()
	{
		float magValue = 0f;
		if (mStackList == null)
		{
			// The single case checks mBuffExclusice, while the stack case checks each entry's own
			// exclusive rule.
			if (mBuffExclusice == null ||
				mBuffExclusice.CheckAllow(mBuffRow, mBattlePetComp))
			{
				magValue += mBuffRow.buff_value + (mBattleBuffCustomInfo.level_bonus == null ? 0 : mBattleBuffCustomInfo.level_bonus.power);
			}
		}
		else
		{
			// Example: allowed entries 7 and 3, with a level bonus of 1 on the first, give 11.
			for (int i = 0; i < mStackList.Count; i++)
			{
				var buffCustomInfo = mStackList[i];
				buff.row buffRow = InstanceService<SkillService>.Instance.GetBuff(buffCustomInfo.buff_id);
				// Entries whose buff id has no row are left out of the sum.
				if (buffRow == null)
					continue;
				if (buffCustomInfo.exclusive == null ||
					buffCustomInfo.exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					magValue += buffRow.buff_value;
					magValue += (buffCustomInfo.level_bonus == null ? 0 : buffCustomInfo.level_bonus.power);
				}
			}
		}
		return magValue;
	}
}
