/// <summary>
/// Bans ActiveTime and UseSkill, calls the pet's OnSleep when executed, and removes itself on the
/// first hit. The flag stops later hits from requesting removal again.
/// </summary>
public class SleepingBuff : BaseBattleBuff
{
	private bool mIsRemoved = false;

	public SleepingBuff()
	{
	}

	public override bool IsBan(BanType banType)
	{
		if (banType == BanType.ActiveTime || banType == BanType.UseSkill)
			return true;
		return false;
	}

	protected override bool OnImmediatelyExecute(int atkValue)
	{
		mBattlePetComp.OnSleep();
		return false;
	}
	
	public override void OnHit()
	{
		if (mIsRemoved)
			return;
		mIsRemoved = true;
		mBattlePetComp.RemoveBuff(this);
	}
}
