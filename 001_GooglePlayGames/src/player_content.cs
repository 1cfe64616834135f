/*
 * Defines a per-account record of integer counters and an action_point_update timestamp as a
 * TableRow keyed by account_id, with CreateTableRow supplying a fresh empty row.
 */
using System;
using static Cyterix.TableService;

public class player_content : Table
{
    public class row : TableRow
    {
        /// <summary>
        /// Starts at -1 until a value is assigned.
        /// </summary>
        public int account_id = -1;

        public int exp;

        public int add_ap;

        public int add_pet;

        public int add_bag;

        public int add_friend;

        public int cyterix;

        public int cyterix_bonus;

        public int coin;

        public int summon_point;

        public int action_point;

        public DateTime action_point_update;

        public override object GetKey()
        {
            return this.account_id;
        }
    }

    public player_content()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
