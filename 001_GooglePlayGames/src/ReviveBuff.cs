/// <summary>
/// Heals by buff_value percent of max HP, so 50 on a max of 1200 adds 600, and calls OnReviveHandle
/// first if the pet was dead.
/// </summary>
public class ReviveBuff : BaseBattleBuff
{
	protected override bool OnImmediatelyExecute(int atkValue)
	{
		bool isDead = mBattlePetComp.IsDead;
		int addValue = (int)(mBattlePetComp.MaxHP * mBuffRow.buff_value * 0.01f);

		if (isDead && mBattlePetComp.OnReviveHandle != null)
		{
			mBattlePetComp.OnReviveHandle ();
		}
		mBattlePetComp.AddHPImmediately(addValue);
		return true;
	}
}
