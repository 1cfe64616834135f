/// <summary>
/// Bans Action and UseSkill only for pets not on the Friend side. On immediate execution it sets
/// the pet's IsDef flag.
/// </summary>
public class DefStateBuff : BaseBattleBuff
{
	public DefStateBuff()
	{
	}
	
	public override bool IsBan(BanType banType)
	{
		if ((banType == BanType.Action || banType == BanType.UseSkill)
            && mBattlePetComp.Side != BattleSide.Friend)
            return true;
		return false;
	}

    protected override bool OnImmediatelyExecute(int atkValue)
    {
        mBattlePetComp.IsDef = true;
        return false;
    }
}
