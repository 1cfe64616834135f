using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Links each store to its item groups and how many items it shows from each.
/// </summary>
public class shop_store_content : Table
{
    public shop_store_content()
    {
    }

    public override void Load()
    {
        // Loads content only for stores with ignore_valid=1.
        InstanceService<TableService>.Instance.StartCoroutine(WaitSelectLoad("shop_store_id IN (SELECT id FROM shop_store WHERE ignore_valid=1)"));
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
        public int shop_store_id;
        public int shop_item_group_id;
        public int count;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        public override object GetSubKey()
        { return shop_store_id; }
    }
}
