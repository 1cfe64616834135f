/*
 * Sorts game_world_data rows in descending order by group_id, then by id, for the server list box.
 */
using System.Collections;

public class GameWorldDataComparer : IComparer
{
    #region IComparer Members

    public int Compare(object x, object y)
    {
        game_world_data.row item1 = x as game_world_data.row;
        game_world_data.row item2 = y as game_world_data.row;
        if (item1 == null || item2 == null)
        {
            return 0;
        }
        // Comparing item2 to item1 reverses the order, so rows of group 3 come before rows of
        // group 1.
        int result = item2.group_id.CompareTo(item1.group_id);
        if (result == 0)
        {
            result = item2.id.CompareTo(item1.id);
        }
        return result;
    }
    #endregion
}
