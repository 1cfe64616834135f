/// <summary>
/// Pairs a player item row with how many of its copies are already used.
/// </summary>
public class TameItemData
{
    public player_item.row mPlayerItemRow;
    public int mUsedCount = 0;
}
