/// <summary>
/// Reports only Lazy as banned; every other ban type returns false.
/// </summary>
public class NoLazyBuff : BaseBattleBuff
{
	public NoLazyBuff()
	{
	}
	
	public override bool IsBan(BanType banType)
	{
		if (banType == BanType.Lazy)
			return true;
		return false;
	}
}
