/*
 * Battle buff that yields a max HP bonus. GetMaxHp either adds a single buff's value to its level
 * bonus, or picks the strongest allowed stack. GetCompareMaxHp chooses between two such buffs.
 */
using System;
using UnityEngine;
using Cyterix;

public class MaxHpBuff : BaseBattleBuff
{
	public override float GetCompareMaxHp(BaseBattleBuff other)
	{
		float self = GetMaxHp ();
		float target = other.GetMaxHp ();
		int mulSign = Math.Sign (mBuffRow.buff_value);
		// Opposite signs keep this buff. With the same sign, the larger value in that sign's
		// direction wins: -20 against -30 gives -30.
		if (mulSign != Math.Sign (other.BuffRow.buff_value) || self * mulSign > target * mulSign)
			return self;
		return target;
	}

	public override float GetMaxHp()
	{
		float maxHp = 0;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null || mBattleBuffCustomInfo.exclusive.CheckAllow (mBuffRow, mBattlePetComp))
			{
				maxHp += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
				{
					maxHp += mBattleBuffCustomInfo.level_bonus.power;
				}
			}
		}
		else
		{
			int mulSign = Math.Sign (mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				BaseBuffExclusive exclusive = mStackList [i].exclusive;
				buff.row row = InstanceService<SkillService>.Instance.GetBuff (mStackList [i].buff_id);
				if (exclusive == null || exclusive.CheckAllow (row, mBattlePetComp))
				{
					int power = row.buff_value + (mStackList [i].level_bonus == null ? 0 : mStackList [i].level_bonus.power);
					// Because maxHp starts at 0, a stack counts only when it goes past 0 in the
					// direction of this buff's own sign.
					if (power * mulSign > maxHp * mulSign)
						maxHp = power;
				}
			}
		}
		return maxHp;
	}	
}
