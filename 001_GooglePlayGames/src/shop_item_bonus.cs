using UnityEngine;

using static Cyterix.TableService;

/// <summary>
/// Weighted bonus values per group. probability gives each row's weight.
/// </summary>
public class shop_item_bonus : Table
{
    public shop_item_bonus()
    {
    }

    //===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    //===============================
    // Other
    //===============================
    public class row : TableRow
    {
        public int id;
        public int group_id;
        public int probability;
        public int value;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }
    }
}
