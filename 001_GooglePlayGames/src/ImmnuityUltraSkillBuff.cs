/// <summary>
/// Buff that answers true only when asked about ultra skill immunity.
/// </summary>
public class ImmnuityUltraSkillBuff : BaseBattleBuff
{
	public override bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
	{
		if (immnuityType == ImmnuityType.ultra_skill)
		{
			return true;
		}
		return false;
	}
}
