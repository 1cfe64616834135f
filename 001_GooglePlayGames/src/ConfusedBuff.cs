/// <summary>
/// Reports only Confused and UseSkill as banned; every other ban type returns false.
/// </summary>
public class ConfusedBuff : BaseBattleBuff
{
	public ConfusedBuff()
	{
	}

	public override bool IsBan(BanType banType)
	{
		if (banType == BanType.Confused || banType == BanType.UseSkill)
			return true;
		return false;
	}
}
