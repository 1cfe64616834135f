/*
 * Table of attitude grades keyed by id, each spanning a start and an end attitude id; every row
 * has the sub key -1.
 */
using Cyterix;

 
public class attitude_grade : Cyterix.TableService.Table
{
	public attitude_grade()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
        public int id = -1;
		public int start_attitude_id;
		public int end_attitude_id;

		public row()
		{
		}

		public override object GetKey()
		{
			return id;
		}

        public override object GetSubKey()
        {
            return -1;
        }
	}
}
