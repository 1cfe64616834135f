using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// VIP perks by type and level, with a gem cost and two reference values.
/// </summary>
public class vip : Table
{
    public vip()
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
        public VipType type;
        public int vip_level;
        public int gem_cost;
        public int ref_value1;
        public int ref_value2;
        

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        /// <summary>
        /// The type sub key lets perks be grouped by VipType.
        /// </summary>
        public override object GetSubKey()
        { return type; }
    }
}
