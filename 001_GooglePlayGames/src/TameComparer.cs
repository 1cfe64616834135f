/*
 * Orders tame rows by higher tame probability first, then by higher item id. If either row is not
 * item_tame, the pair compares as -1.
 */
using System.Collections.Generic;

    public class TameComparer : IComparer<player_item.row>
    {
        public int Compare(player_item.row x, player_item.row y)
        {
            item_tame.row xTame = x.Item as item_tame.row;
            item_tame.row yTame = y.Item as item_tame.row;
            if (xTame != null && yTame != null)
            {
                // 先比較馴養機率
                int result = -xTame.tameprobability.CompareTo(yTame.tameprobability);
                if (result == 0)
                {
                    // 再比較物品ID
                    result = -xTame.id.CompareTo(yTame.id);
                }
                return result;
            }
            return -1;
        }
    }
