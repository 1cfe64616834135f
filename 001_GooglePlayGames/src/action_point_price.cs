/*
 * Table of action point purchases keyed by id, each giving a gem cost, the action points gained
 * and the VIP level required.
 */
using UnityEngine;
using Cyterix;

public class action_point_price : Cyterix.TableService.Table
{
	public action_point_price()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public int id;
		public int gem_cost;
		public int action_point_obtain;
		public int vip_level_require;

		public row()
		{
		}

		public override object GetKey()
		{
			return this.id;
		}
	}
} 
