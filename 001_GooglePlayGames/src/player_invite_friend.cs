using static Cyterix.TableService;

/// <summary>
/// Invitation table keyed by id, so several invites from the same inviter stay distinct rows.
/// </summary>
public class player_invite_friend : Table
{
    public class row : TableRow
    {
        /// <summary>
        /// Account ID of inviter
        /// </summary>
        public int from_account_id = -1;

        /// <summary>
        /// Account ID of invited person
        /// </summary>
        public int to_account_id;

        public int is_delete;

        /// <summary>
        /// Stays -1 until loaded; this is the key.
        /// </summary>
        public int id = -1;

        public int invite_time;

        public override object GetKey()
        {
            return id;
        }
    }

    public player_invite_friend()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
