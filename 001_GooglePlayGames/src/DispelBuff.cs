/// <summary>
/// One-shot immediate effect that strips the pet's skill-triggered non-debuff buffs.
/// </summary>
public class DispelBuff : Dispel
{
    public DispelBuff()
    {
    }

    protected override bool OnImmediatelyExecute(int atkValue)
    {
        RemoveBuff(RemoveType.buff);
        return true;
    }
}
