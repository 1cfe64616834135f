using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

public class skill_group : Table
{
    public skill_group()
    {
    }

    //===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }
    
    public class row : TableRow
    {
        public int id = -1;
        public int group_id;
        public int probability;
        public int skill_id_1;
        public int skill_id_2;
        public int skill_id_3;


        public row() : base()
        {
        }

        public override object GetKey() { return id; }
        /// <summary>
        /// The constant sub key puts every row in one group.
        /// </summary>
        public override object GetSubKey() { return -1; }


    }
}
