/*
 * Table of areas keyed by id, each with a level, a bf_mission_id and a text id.
 */
using Cyterix;
 
public class area : Cyterix.TableService.Table
{
	public area()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public int id;
		public int level;
		public int bf_mission_id;
		public int text_id;

		public row()
		{
		}

		public override object GetKey()
		{
			return this.id;
		}

	}
}
