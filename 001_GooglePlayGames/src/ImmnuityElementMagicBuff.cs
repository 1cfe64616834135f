/// <summary>
/// Buff that grants element magic immunity only when the element's integer value equals the row's
/// buff_value.
/// </summary>
public class ImmnuityElementMagicBuff : BaseBattleBuff
{
	public override bool IsImmnuity(ImmnuityType immnuityType, Element element = Element.None)
	{
		if (immnuityType == ImmnuityType.element_magic && (int)element == mBuffRow.buff_value)
		{
			return true;
		}
		return false;
	}
}
