using UnityEngine;

using static Cyterix.TableService;

/// <summary>
/// Skill cards a player owns, with their star level and attack and defence equip values.
/// </summary>
public class player_skill_card : Table
{
    public player_skill_card()
    {
    }

    //===============================================================
    // CreateTableRow
    //===============================================================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    public class row : TableRow
    {
        public int id;
        public int account_id;
        public int skill_card_id;
        public int star_level;
        public int atk_equip;
        public int def_equip;


        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        /// <summary>
        /// The account_id sub key lets rows be grouped by owner.
        /// </summary>
        public override object GetSubKey()
        { return account_id; }
    }
}
