/*
 * Buff with two cases. When source and holder are the same pet, it adds attack divided by
 * buff_value, rounded up, to Hp. Otherwise it re-applies this buff to the source with that skill's
 * matching level bonus, and the source then takes the first path.
 */
using UnityEngine;

public class SacrificeAttackBuff : BaseBattleBuff
{

	protected override bool OnImmediatelyExecute (int atkValue)
	{
		if (mFromBattlePetComp == mBattlePetComp)
		{
			// With atkValue 100 and buff_value 3 this gives 34.
			int val = Mathf.CeilToInt (atkValue / (float)mBuffRow.buff_value);
			ActivityValue = val;
			mBattlePetComp.Hp += val;  
		}
		else
		{
			// Keeps the last position where this buff's id appears in the group.
			int which = -1;
			for (int i = 0; i < mBuffGroupRow.BuffIds.Length; i++)
			{
				if (mBuffGroupRow.BuffIds [i] == mBuffRow.id)
				{
					which = i;
				}
			}
			mFromBattlePetComp.AddBuff(mBuffGroupRow, mBuffRow, 
				mFromBattlePetComp, 
				BaseBattleBuff.TriggerType.Skill,
				atkValue, 
				mFromBattlePetComp.AttackSkill.skill_bonus.buff_level_bonus != null ? 
				mFromBattlePetComp.AttackSkill.skill_bonus.buff_level_bonus [which] : null);
		}
		return true;
	}

	protected override bool IsAlwaysUpdate()
	{
		return true;
	}
}
