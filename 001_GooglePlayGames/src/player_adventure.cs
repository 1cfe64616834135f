/*
 * Per-player adventure progress rows keyed by id, with sub_id as the sub key. Each records
 * completion, reward state and play count for an account.
 */
using Cyterix;
using static Cyterix.TableService;


/// <summary>
/// 冒险记录
/// </summary>
public class player_adventure : Table
{
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	override public TableRow CreateTableRow()
	{
		return new row();
	}

	/// <summary>
	/// 该table里的行类型。
	/// </summary>
	public class row : TableRow
	{
		public int id = -1;
		public int account_id = -1;
		public int sub_id = -1;
		public bool is_completed;
		public bool is_rewarded;
		public int play_count;

		public override object GetKey()
		{
			return id;
		}

		public override object GetSubKey()
		{
			return sub_id;
		}
	}
}
