using UnityEngine;

using Cyterix;
using static Cyterix.TableService;


/// <summary>
/// Reward for one ranking within a group. Holds up to three rewards, each given as an item type, a
/// ref id and a value.
/// </summary>
public class rank_reward : Table
{
    public rank_reward()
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
        /// <summary>
        /// Stays -1 unless parsing fills in the id.
        /// </summary>
        public int id = -1;
        public int group_id;
        public bool is_percent;
        public int ranking;
        public ItemType type_0;
        public int ref_id_0;
        public int value_0;
        public ItemType type_1;
        public int ref_id_1;
        public int value_1;

        public ItemType type_2;
        public int ref_id_2 = 2;
        public int value_2;

        /// <summary>
        /// Not a table column. Text is set and read only through the property below.
        /// </summary>
        private string mText;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        public override object GetSubKey()
        { return group_id; }

        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
            }
        }
    }
}
