/*
 * Describes a letter row with sender, content, timing, reward and read, delete and reward-claimed
 * flags, keyed by id, together with its letter-type and download-position enums.
 */
using static Cyterix.TableService;

public class player_letter : Table
{
    public class row : TableRow
    {
        public int id = -1;

        public int account_id = -1;

        public int from_id;

        public string content;

        public int send_time;

        public int keep_days;

        public int delete_time;

        public LetterType letter_type;

        public int reward_type;

        public int reward_id;

        public int reward_count;

        public int is_read;

        public int is_delete;

        public int is_get_reward;

        /// <summary>
        /// Defaults to none.
        /// </summary>
        public DownloadLetterType _download_letter_type = DownloadLetterType.none;

        public string _nickname;

        public string _name;

        public string _title;

        public string _keynote;

        public string _content;

        public override object GetKey()
        {
            return this.id;
        }

        /// <summary>
        /// Members carry no explicit values, so each maps to its declaration position, friend_gift
        /// 0 through invited_battle_reward 10; inserting or reordering members changes what any
        /// stored letter_type integer means.
        /// </summary>
        public enum LetterType
        {
            friend_gift,
            arena_rank,
            login_reward,
            system,
            announce,
            resource_full,
            invite_gift,
            star_reward,
            serial_code_reward,
            static_system,
            invited_battle_reward,
        }

        /// <summary>
        /// Also positional: FirstLetter 0, LastLetter 1, none 2.
        /// </summary>
        public enum DownloadLetterType
        {
            FirstLetter,
            LastLetter,
            none,
        }
    }

    public player_letter()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
