using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Evaluation text chosen by hit count.
/// </summary>
public class trace_pet_evaluation : Table
{
    public trace_pet_evaluation()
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
        public int id = TableRow.EmptyIndex;
        public int hit_count;
        public int text;

        public row()
            : base()
        {
        }

        public override object GetKey()
        {
            return id;
        }
    }
}
