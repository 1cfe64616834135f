/*
 * Computes the magic change of a magic buff and chooses between two such buffs. GetMag gives the
 * row value plus level bonus, or for a stack the strongest allowed entry in this buff's sign
 * direction. GetCompareMag keeps the stronger of two same-sign values.
 */
using System;
using Cyterix;

public class MAtkBuff : BaseBattleBuff
{
	public MAtkBuff()
	{
	}

	public override float GetCompareMag(BaseBattleBuff other)
	{
		float curMag = GetMag();
		float otherMag = other.GetMag();
		int curMagSign = Math.Sign(mBuffRow.buff_value);
		// Opposite signs never replace each other, so the own value is returned.
		if (curMagSign != Math.Sign(other.BuffRow.buff_value))
			return curMag;

		if (curMag * curMagSign > otherMag * curMagSign)
			return curMag;
		return otherMag;
	}
	
	public override float GetMag()
	{
		float magValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				magValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					magValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			// Example: sign -1 with allowed entries -4 and -9 returns -9.
			int curMagSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpMag = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpMag * curMagSign > magValue * curMagSign)
						magValue = tmpMag;
				}
			}
		}
		
		return magValue;
	}
}
