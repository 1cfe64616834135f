/*
 * Applies one buff value to attack, defense, speed and magic alike. The four Get methods compute
 * the same number in the same way, and each GetCompare method chooses between this buff and
 * another buff for that stat. Without a stack list, the buff's own row value plus its level bonus
 * counts when the exclusive rule allows it. With a stack list, the strongest allowed entry in the
 * direction of this buff's sign wins. All of them read the inherited row, custom info, stack list
 * and pet.
 */
using System;
using Cyterix;

public class AllPropertyBuff : BaseBattleBuff
{
	public AllPropertyBuff()
	{
	}
	
	/// <summary>
	/// Keeps the value that is stronger in this buff's direction, but only when both rows share a
	/// sign. A buff and a debuff never replace each other, so in that case this buff's own value is
	/// returned. Example: own 10 and other 15 gives 15; own -10 and other -15 gives -15; own 10 and
	/// other -5 gives 10. On a tie the other value is returned.
	/// </summary>
	public override float GetCompareAtk(BaseBattleBuff other)
	{
		float curAtk = GetAtk();
		float otherAtk = other.GetAtk();
		int curAtkSign = Math.Sign(mBuffRow.buff_value);
		if (curAtkSign != Math.Sign(other.BuffRow.buff_value))
			return curAtk;

		if (curAtk * curAtkSign > otherAtk * curAtkSign)
			return curAtk;
		return otherAtk;
	}
	
	/// <summary>
	/// Without a stack, the result is zero when the exclusive rule rejects this pet.
	/// </summary>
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
			// Starting from zero and comparing after multiplying by this sign keeps only entries
			// of the same sign, and picks the one furthest from zero. Example: sign +1 with
			// allowed entries 5, 12 and 8 gives 12. Sign -1 with entries -5 and -12 gives -12. A
			// zero row value leaves the result at zero.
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

	/// <summary>
	/// Same sign rule and tie handling as GetCompareAtk, applied to defense.
	/// </summary>
	public override float GetCompareDef(BaseBattleBuff other)
	{
		float curDef = GetDef();
		float otherDef = other.GetDef();
		int curDefSign = Math.Sign(mBuffRow.buff_value);
		if (curDefSign != Math.Sign(other.BuffRow.buff_value))
			return curDef;

		if (curDef * curDefSign > otherDef * curDefSign)
			return curDef;
		return otherDef;
	}
	
	/// <summary>
	/// Computed with the same steps as GetAtk, so for one buff both return the same number.
	/// </summary>
	public override float GetDef()
	{
		float defValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
				mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				defValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					defValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			int curDefSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpDef = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpDef * curDefSign > defValue * curDefSign)
						defValue = tmpDef;
				}
			}
		}
		
		return defValue;
	}
	
	/// <summary>
	/// Same sign rule as GetCompareAtk, applied to speed.
	/// </summary>
	public override float GetCompareSpd(BaseBattleBuff other)
	{
		float curSpd = GetSpd();
		float otherSpd = other.GetSpd();
		int curSpdSign = Math.Sign(mBuffRow.buff_value);
		if (curSpdSign != Math.Sign(other.BuffRow.buff_value))
			return curSpd;

		if (curSpd * curSpdSign > otherSpd * curSpdSign)
			return curSpd;
		return otherSpd;
	}
	
	/// <summary>
	/// Same steps as GetAtk; an entry of opposite sign can never replace the zero start.
	/// </summary>
	public override float GetSpd()
	{
		float spdValue = 0f;
		if (mStackList == null)
		{
			if (mBattleBuffCustomInfo.exclusive == null ||
			    mBattleBuffCustomInfo.exclusive.CheckAllow(mBuffRow, mBattlePetComp))
			{
				spdValue += mBuffRow.buff_value;
				if (mBattleBuffCustomInfo.level_bonus != null)
					spdValue += mBattleBuffCustomInfo.level_bonus.power;
			}
		}
		else
		{
			int curSpdSign = Math.Sign(mBuffRow.buff_value);
			for (int i = 0; i < mStackList.Count; i++)
			{
				var exclusive = mStackList[i].exclusive;
				var buffRow = InstanceService<SkillService>.Instance.GetBuff(mStackList[i].buff_id);
				if (exclusive == null || exclusive.CheckAllow(buffRow, mBattlePetComp))
				{
					var tmpSpd = buffRow.buff_value + (mStackList[i].level_bonus == null ? 0 : mStackList[i].level_bonus.power);
					if (tmpSpd * curSpdSign > spdValue * curSpdSign)
						spdValue = tmpSpd;
				}
			}
		}
		
		return spdValue;
	}

	/// <summary>
	/// Same sign rule as GetCompareAtk, applied to magic.
	/// </summary>
	public override float GetCompareMag(BaseBattleBuff other)
	{
		float curMag = GetMag();
		float otherMag = other.GetMag();
		int curMagSign = Math.Sign(mBuffRow.buff_value);
		if (curMagSign != Math.Sign(other.BuffRow.buff_value))
			return curMag;

		if (curMag * curMagSign > otherMag * curMagSign)
			return curMag;
		return otherMag;
	}
	
	/// <summary>
	/// Same steps as GetAtk, including the per-entry exclusive check against this buff's pet.
	/// </summary>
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
