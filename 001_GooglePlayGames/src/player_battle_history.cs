/*
 * Battle history rows keyed by id, recording the player, friend, opponent, time, stage and an int
 * win flag.
 */
using Cyterix;
using static Cyterix.TableService;

public class player_battle_history : Table
{
	public class row : TableRow
	{
		#region db field
		public int id = -1;                   // 自动检索ID     
		public int account_id;          // 玩家
		public int friend_account_id;               //友人
		public int battle_time;                 //发生时间
		public int stage_id;                    //合战场地
		public int opponent_account_id;                 //敌方编号
		public int is_win;                      //胜负
		#endregion db field

		public override object GetKey()
		{
			return id;
		}

		/// <summary>
		/// Returns the literal column name "id", the same field that GetKey returns.
		/// </summary>
		public string getKeyName(){
			return "id";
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
