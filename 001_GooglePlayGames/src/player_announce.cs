/*
 * Announcement rows keyed by id, with title, summary and content strings, an integer send time, a
 * keep period in days and a delete time.
 */
using Cyterix;
using static Cyterix.TableService;

public class player_announce : Table
{
	public class row : TableRow
	{
		public int id = -1;							// id
		public string title;							// 标题
		public string keynote;							// 摘要
		public string content;							// 邮件内容
		public int send_time;							// 信件日期
		public int keep_days;							// 期限
		public int delete_time;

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
