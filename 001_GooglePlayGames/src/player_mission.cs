/*
 * Represents one account's progress record on a mission, with a lazily resolved link to the
 * mission definition row; the table creates empty rows.
 */
using Cyterix;
using static Cyterix.TableService;

public class player_mission : Table
{
    public class row : TableRow
    {
        public int id;

        public int account_id;

        public int mission_id;

        public int star;

        public int clear_count;

        public int clear_date;

        public int vip_elite_count;

        public int vip_elite_date;

        public int state;

        public float _start_left_time;

        public float _end_left_time;

        public mission.row MissionRow
        {
            get
            {
                // Looked up by mission_id on first access and cached; if Find returns null the
                // field stays null and the lookup repeats on the next access.
                if (this.mMissionRow == null)
                {
                    Table table = InstanceService<TableService>.Instance.GetTable(typeof(mission));
                    this.mMissionRow = (mission.row)table.Find(this.mission_id);
                }
                return this.mMissionRow;
            }
        }

        /// <summary>
        /// Key is account_id, not id.
        /// </summary>
        public override object GetKey()
        {
            return this.account_id;
        }

        private mission.row mMissionRow;
    }

    public player_mission()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
