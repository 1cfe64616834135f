/*
 * Mission event rows keyed by id, each with a type, a reference id and an after_event_id column.
 * mission.row.HasTeachEvent walks these rows through MissionEventService to look for the Teach
 * type.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// mission_event 任务事件定义
/// </summary>
public class mission_event : Table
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
        public int id;
        public MissionEventType type;
        public int ref_id;
        public int after_event_id;

        #endregion db field
        
		public override object GetKey()
		{
            return id;
		}
    }
}
