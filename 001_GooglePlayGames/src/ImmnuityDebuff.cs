/// <summary>
/// Buff that answers true only for debuff immunity, whatever the element.
/// </summary>
public class ImmnuityDebuff : BaseBattleBuff
{
	public override bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
	{
		if (immnuityType == ImmnuityType.debuff)
		{
			return true;
		}
		return false;
	}
}
