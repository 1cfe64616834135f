/*
 * Table of ads keyed by id, each with display and active date ranges, a priority, a regional
 * filter and an icon URL; each date can also be read as seconds since the Unix epoch.
 */
using System;
using UnityEngine;
using Cyterix;

public class active_ads : Cyterix.TableService.Table
{
	public active_ads()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public int id;
		public string title = string.Empty;
		public string content = string.Empty;
		public DateTime start_date;
		public DateTime end_date;
		public int priority;
		public DateTime active_start_date;
		public DateTime active_end_date;
		public AdRegionalType regional_type;
		public string regional_value = string.Empty;
		public string icon_url = string.Empty;

		/// <summary>
		/// -1 means not yet computed; each getter fills its field on the first call and returns the
		/// cached value afterwards.
		/// </summary>
		private long start_time = -1;
		private long end_time = -1;
		private long active_start_time = -1;
		private long active_end_time = -1;

		public row()
		{
		}

		public long GetStartTimestamp()
		{
			// Example: a start_date one day after the epoch gives 86400. A date before the epoch
			// gives a negative value, which is recomputed on every call.
			if (start_time < 0)
			{
				TimeSpan ts = start_date - new DateTime(1970, 1, 1, 0, 0, 0, 0);
				start_time = (long)ts.TotalSeconds;
			}

			return start_time;
		}

		public long GetEndTimestamp()
		{
			if (end_time < 0)
			{
				TimeSpan ts = end_date - new DateTime(1970, 1, 1, 0, 0, 0, 0);
				end_time = (long)ts.TotalSeconds;
			}

			return end_time;
		}

		public long GetActiveStartTimestamp()
		{
			if (active_start_time < 0)
			{
				TimeSpan ts = active_start_date - new DateTime(1970, 1, 1, 0, 0, 0, 0);
				active_start_time = (long)ts.TotalSeconds;
			}

			return active_start_time;
		}

		public long GetActiveEndTimestamp()
		{
			if (active_end_time < 0)
			{
				TimeSpan ts = active_end_date - new DateTime(1970, 1, 1, 0, 0, 0, 0);
				active_end_time = (long)ts.TotalSeconds;
			}

			return active_end_time;
		}

		public override object GetKey()
		{
			return this.id;
		}
	}
}
