/// <summary>
/// Buff that answers true only for critical hit immunity and false for every other type.
/// </summary>
public class ImmnuityCriticalHitBuff : BaseBattleBuff
{
	public override bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
	{
		if (immnuityType == ImmnuityType.critical_hit)
		{
			return true;
		}
		return false;
	}
}
