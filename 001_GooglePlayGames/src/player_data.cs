/*
 * Models one player's profile row (identifiers, nickname, invite code, level and progress
 * counters) keyed by account_id, with CreateTableRow supplying empty rows.
 */
using static Cyterix.TableService;

public class player_data : Table
{
    public class row : TableRow
    {
        public int account_id = -1;

        public string game_id;

        public string nickname;

        public string invite_code;

        /// <summary>
        /// Starts at 1 rather than 0, so an unfilled row reads as level one.
        /// </summary>
        public int player_level = 1;

        public int friendship_point;

        public int tower_advanture_progress;

        public int arena_point;

        public int main_pet_id;

        public override object GetKey()
        {
            return account_id;
        }

        /// <summary>
        /// Returns invite_code after formatting it with NameConvention.GetFormatedInviteCode; the
        /// stored field is not reassigned here.
        /// </summary>
        public string GetSelfInviteCode()
        {
            return NameConvention.GetFormatedInviteCode(this.invite_code);
        }
    }

    public player_data()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
