/// <summary>
/// Reports only ActiveTime as banned; every other ban type returns false.
/// </summary>
public class ImmovableBuff : BaseBattleBuff
{
	public ImmovableBuff()
	{
	}
	
	public override bool IsBan(BanType banType)
	{
		if (banType == BanType.ActiveTime)
			return true;
		return false;
	}
}
