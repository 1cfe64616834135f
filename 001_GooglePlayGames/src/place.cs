/*
 * Place rows keyed by id, with an area id and a name text id. mission.row.PlaceImage builds its
 * texture name from area_id and the place id.
 */
using Cyterix;
using static Cyterix.TableService;


public class place : Table
{
    /// <summary>
    /// 该table里的行类型。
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
        public int area_id;
        public int text_id;

        #endregion db field
        
		public override object GetKey()
		{
            return id;
		}
    }
}
