/*
 * Table of feature unlock rows keyed by the function type, with player_level as the sub key.
 */
using Cyterix;

public class active_function : Cyterix.TableService.Table
{
	public active_function()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public ActiveFuctionType active_function_name;
		public int text;
		public int player_level;
		public string mission_id;

		private int[] mMissionIds;

		public row()
		{
		}

		/// <summary>
		/// Parses the comma-separated mission_id text once through CyterixConvert.ToIntArray and
		/// returns the cached array on later calls.
		/// </summary>
		public int[] getMissionIds()
		{
			if (mMissionIds == null)
			{
				mMissionIds = CyterixConvert.ToIntArray(this.mission_id, ',');
			}
			return this.mMissionIds;
		}

		public override object GetKey()
		{
			return (int)active_function_name;
		}

		public override object GetSubKey()
		{
			return player_level;
		}
	}
}
