//BaseBuffExclusive 累加Buff用的
public class BaseBuffExclusive
{
	/// <summary>
	/// The base check returns false, so a buff carrying this base type as its exclusive never
	/// applies; each subclass compares one pet attribute with buff_row.exclusive_value.
	/// </summary>
	public virtual bool CheckAllow(buff.row buff_row, BattlePetComp petComp)
	{
		return false;
	}
}

public class ElementBuffExclusive : BaseBuffExclusive
{
	public override bool CheckAllow(buff.row buff_row, BattlePetComp petComp)
	{
		// A null pet or null pet data fails the check; otherwise the element enum's integer value
		// must equal exclusive_value.
		return petComp != null && petComp.PetData != null && (int)petComp.PetData.Element == buff_row.exclusive_value;
	}
}

public class PetBuffExclusive : BaseBuffExclusive
{
	public override bool CheckAllow(buff.row buff_row, BattlePetComp petComp)
	{
		// Matches the pet's table row id rather than an enum value.
		return petComp != null && petComp.PetData != null && petComp.PetData.PetRow.id == buff_row.exclusive_value;
	}
}

public class RaceBuffExclusive : BaseBuffExclusive
{
	public override bool CheckAllow(buff.row buff_row, BattlePetComp petComp)
	{
		// Same rule as the element check, applied to the race enum's integer value.
		return petComp != null && petComp.PetData != null && (int)petComp.PetData.Race == buff_row.exclusive_value;
	}
}
