/*
 * Star level rows keyed by id. Each gives a star limit and the highest TP awakening and TP
 * strengthening levels allowed at that star.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>  
/// 怪物星级表。  
/// </summary>  
public class pet_star_level : Table
{
	public class row : TableRow
	{
		#region db field
		public int id = TableRow.EmptyIndex;							
		public int level = 0;							//怪物星级的上限
		public int max_personality_level = 0;			//可TP觉醒的等级上限
		public int max_strengthen_level = 0;			//可TP强化的等级上限
		#endregion db field
		public override object GetKey()
		{
            return id;
		}
	}

	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	public override TableRow CreateTableRow()
	{
		return new row();
	}
}
