/*
 * An id-keyed table in which each row holds one string value, my_value, with the id as its lookup
 * key.
 */
using Cyterix;
using static Cyterix.TableService;


public class miscellaneous : Table
{
	public class row : TableRow
	{
		#region db field
		public int id;
		public string my_value;

		#endregion db field

		
		public override object GetKey()
		{
            return id;
		}
	}
	
	public miscellaneous()
	{
	}
	
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	override public TableRow CreateTableRow()
	{
		return new row();
	}
}
