/// <summary>
/// OnImmediatelyExecute returns true without reading atkValue or changing any state.
/// </summary>
public class LifeOnHitBuff : BaseBattleBuff
{
	protected override bool OnImmediatelyExecute (int atkValue)
	{
		return true;
	}
}
