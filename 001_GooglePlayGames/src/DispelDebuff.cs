/*
 * One-shot immediate effect that removes every skill-triggered debuff from the pet and returns
 * true.
 */
using CyterixSTL;

public class DispelDebuff : Dispel
{
    private List<int> mBuffIds;

    public DispelDebuff()
    {
    }

    protected override bool OnImmediatelyExecute(int atkValue)
    {
        RemoveBuff(RemoveType.debuff);
        return true;
    }
}
