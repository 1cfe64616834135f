using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Player level table keyed by level.
/// </summary>
public class level : Table
{
	/// <summary>
	/// 该table里的行类型。
	/// 行编号，第一级为-1
	/// </summary>
	public class row : TableRow
	{
		#region db field
		public int level = -1;							//等级
		public int max_exp = -1;						//最大前进EXP
		public int max_ap = 0;							//總Ap
		public int max_pet = 0;							//最大怪物持有數
		public int max_bag = 0;							//最大道具這樣子數
		public int max_friend = 0;						//最大友人同伴數
		public int max_pet_level = 0;					//最大怪物等級
		#endregion db field
		public override object GetKey()
		{
            return level;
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
