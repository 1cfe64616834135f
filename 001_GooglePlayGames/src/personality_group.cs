/*
 * Links a personality group, returned as the sub key, to personality ids with an integer
 * appearance probability. Each row pairs one group with one personality.
 */
using Cyterix;
using static Cyterix.TableService;

public class personality_group : Table
{
	public class row : TableRow
	{
		#region db field
		public int id;								// 個性組別對應ID
		public int group_id = 0;						// 個性組別表對應欄位
		public int personality_id = 0;					// 個性編號
		public int probability = 0;						// 個性出現機率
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
	
	public personality_group()
	{
	}
	
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	public override TableRow CreateTableRow() { return new row(); }
}
