using UnityEngine;

using static Cyterix.TableService;

/// <summary>
/// Maps a scene id to its trace and battle indexes.
/// </summary>
public class scene : Table
{
    public scene()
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
    	public int trace_idx;
    	public int battle_idx;
    	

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
