/*
 * Holds one account's assorted state, such as social limits, arena results and tickets, reward
 * timing, currencies, gashapon allowances, purchase ids and skill and action point data, as a
 * TableRow keyed by account_id. CreateTableRow returns an empty row for the table to fill.
 */
using static Cyterix.TableService;


public class player_misc : Table
{
    public class row : TableRow
    {
        public int account_id = -1;

        public int invite_success_count;

        public int send_gift_time;

        public int send_gift_count_today;

        public int delete_friend_time;

        public int delete_friend_count_today;

        public int refresh_stranger_time;

        /// <summary>
        /// Kept as one raw string; nothing in this row splits it.
        /// </summary>
        public string stranger_ids;

        public string inputted_invite_code;

        public string receive_invite_reward;


        public int arena_win_count;

        public int arena_lose_count;

        public int arena_c_win_count;

        public int arena_ticket;

        public int arena_ticket_update;

        public int arena_battle_msg;

        /// <summary>
        /// Stored as long, as is action_point_update, while the other time-like fields are int.
        /// </summary>
        public long last_get_daily_reward_time;

        public int get_daily_reward_count;

        public int exp;

        public int pet_max_count;

        public int vip_level;

        public int gem;

        public int coin;

        public int arena_coin;

        public int action_point;

        public long action_point_update;

        public int trial_coin;

        public int friend_point;

        public int trial_key;

        public int challenging_Boss_tricket;

        public int raids_ticket;

        public int gender;

        public int gashapon_ticket;

        public int normal_free_gashapon;

        public int _advanced_free_gashapon;

        public string iap_ids;

        public int monthly_end_time;

        public int monthly_card_id;

        public int skill_point;

        public int invite_battle_update;

        public int _invite_battle_update;

        public int _skill_point_remain;

        public int _ap_remain;

        public int _at_remain;

        /// <summary>
        /// Casts the raw gender int without a range check; an int with no matching GenderType
        /// member still comes back as that numeric value.
        /// </summary>
        public GenderType genderType
        {
            get
            {
                return (GenderType)this.gender;
            }
        }

        public override object GetKey()
        {
            return account_id;
        }
    }

    public player_misc()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
