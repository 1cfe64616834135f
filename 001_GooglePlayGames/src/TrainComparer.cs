/*
 * Orders train rows by type, higher type value first. Within the same type, exp_book rows go by
 * ascending id and every other type by descending id. If either row is not item_train, the pair
 * compares as -1.
 */
using System.Collections.Generic;

public class TrainComparer : IComparer<player_item.row>
{
    public int Compare(player_item.row x, player_item.row y)
    {
        item_train.row xTrain = x.Item as item_train.row;
        item_train.row yTrain = y.Item as item_train.row;
        if (xTrain != null && yTrain != null)
        {
            // 依類型排序
            int result = -xTrain.type.CompareTo(yTrain.type);
            if (result == 0)
            {
                // Here both rows share the type, so checking y alone decides the id direction for
                // the pair.
                if (yTrain.type == ItemTrainType.exp_book)
                {
                    // 再比較物品ID
                    result = xTrain.id.CompareTo(yTrain.id);
                }
                else
                {
                    // 再比較物品ID
                    result = -xTrain.id.CompareTo(yTrain.id);
                }

            }
            return result;
        }
        return -1;
    }
}
