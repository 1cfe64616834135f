/*
 * Reward rows keyed by id and grouped by group_id, which is the sub key. Each row gives a reward
 * type, an item type and ref id, a count, an int show flag, and a float probability with lowest
 * and highest bounds. No logic here uses these values.
 */
using UnityEngine;
using Cyterix;
using static Cyterix.TableService;


/// <summary>
/// TABLE NAME: mission_reward
/// </summary>
public class mission_reward : Table
{
    /// <summary>
    /// TableRow是该表格中行的基类型。<p>
    /// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
    /// </summary>
    override public TableRow CreateTableRow() { return new row(); }

    /// <summary>
    /// 该table里的行类型。
    /// </summary>
    public class row : TableRow
    {
        #region db field
        public int id = 0;
        public int group_id = 0;
        public MissionRewardType type;
        public ItemType item_type;
        public int ref_id = 0;
        public int count = 0;
        public int is_show = 0;
        public float probability = 0.0f;
        public float lowest_probability = 0.0f;
        public float highest_probability = 0.0f;
        #endregion db field

		public override object GetKey()
		{
            return id;
		}
		
		public override object GetSubKey()
		{
			return group_id;
		}
    }
}
