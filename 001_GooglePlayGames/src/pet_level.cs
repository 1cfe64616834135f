using Cyterix;
using static Cyterix.TableService;


/// <summary>
/// Monster level curve keyed by level.
/// </summary>
public class pet_level : Table
{
	/// <summary>
	/// 该table里的行类型。
	/// 行编号，第一级为-1
	/// </summary>
	public class row : TableRow
	{
		#region db field
		public int pet_level = -1;						//怪物等級
		public int need_exp = -1;						//必須邁向下個等級的EXP 
		/// <summary>
		/// Level this one evolves from, e.g. 25 for level 26.
		/// </summary>
		public int need_evo = 0;						//此數值為 邁向這等級所必須提升的等級(例如25可以進化為26，那等級26的此欄位就填25)
		#endregion db field
		
		public override object GetKey()
		{
            return pet_level;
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
