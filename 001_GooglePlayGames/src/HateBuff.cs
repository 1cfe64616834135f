/// <summary>
/// Returns the row value as hate, without reading stacks or level bonus.
/// </summary>
public class HateBuff : BaseBattleBuff
{
	public HateBuff()
	{
	}

    public override int GetHate()
    {
        return mBuffRow.buff_value;
    }
}
