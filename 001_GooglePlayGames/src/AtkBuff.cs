/*
 * Computes the attack change of an attack buff and chooses between two such buffs. GetAtk gives
 * the row value plus level bonus, or for a stack the strongest allowed entry in this buff's sign
 * direction. GetCompareAtk keeps the stronger of two same-sign values.
 */
using System;
using Cyterix;

public class AtkBuff : BaseBattleBuff
{
	public AtkBuff()
	{
	}

	public override float GetCompareAtk(BaseBattleBuff other)
	{
		float curAtk = GetAtk();
		float otherAtk = other.GetAtk();
		int curAtkSign = Math.Sign(mBuffRow.buff_value);
		// Opposite signs never replace each other, so the own value is returned.
		if (curAtkSign != Math.Sign(other.BuffRow.buff_value))
			return curAtk;

		if (curAtk * curAtkSign > otherAtk * curAtkSign)
			return curAtk;
		return otherAtk;
	}
	
	public override float GetAtk()
	{
		float atkValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				atkValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					atkValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			// Example: sign -1 with allowed entries -3 and -7 returns -7.
			int curAtkSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpAtk = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpAtk * curAtkSign > atkValue * curAtkSign)
						atkValue = tmpAtk;
				}
			}
		}
		
		return atkValue;
	}
}
