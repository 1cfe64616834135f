/*
 * Defines a row linking an owner account to a friend account, with timestamps and a deletion flag,
 * and a table that creates empty rows of it.
 */
using System;
using static Cyterix.TableService;

public class player_friend : Table
{
    public class row : TableRow
    {
        /// <summary>
        /// Account ID of self.
        /// </summary>
        public int account_id = -1;

        /// <summary>
        /// Account ID of friend.
        /// </summary>
        public int friend_account_id;

        public DateTime used_time;

        public int is_delete;

        public int id = -1;

        public int send_gift_time;

        public int invite_battle_time;

        /// <summary>
        /// Keys by the owner's account_id rather than id, so every friend row of one account yields
        /// the same key.
        /// </summary>
        public override object GetKey()
        {
            return this.account_id;
        }
    }

    public player_friend()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
