using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Result table for pet trace. Taming succeeds when the roll is at least tame_percent.
/// </summary>
public class trace_pet_result : Table
{
    public trace_pet_result()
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
        public int result_count;
        public int tame_percent; //tame_percent 이상이면 테이밍 성공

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
