/*
 * Orders equipment rows with crystals and rare crystals first, then by higher item id. If either
 * row is not item_equip, the pair compares as 1.
 */
using System.Collections.Generic;

    public class EquipComparer : IComparer<player_item.row>
    {
        public int Compare(player_item.row x, player_item.row y)
        {
            item_equip.row xEquip = x.Item as item_equip.row;
            item_equip.row yEquip = y.Item as item_equip.row;
            if (xEquip != null && yEquip != null)
            {
                // 先比較是否為水晶，水晶排前面
                int xResult = (xEquip.type == ItemEquipType.crystal || xEquip.type == ItemEquipType.rare_crystal) ? 1 : -1;
                int yResult = (yEquip.type == ItemEquipType.crystal || yEquip.type == ItemEquipType.rare_crystal) ? 1 : -1;
                // A crystal x scores 1 and a plain y scores -1, so 1.CompareTo(-1) is 1, and
                // negating it gives -1, which puts x first.
                int result = -xResult.CompareTo(yResult);
                if (result == 0)
                {
                    // 再比較物品ID
                    result = -xEquip.id.CompareTo(yEquip.id);
                }
                    
                return result;
            }
            else
            {
                return 1;
            }
        }
    }
