/*
 * Table of battle rows keyed by id, with group_id as the sub key. Each row holds three NPC pet
 * slots, numbered 0 to 2, and each slot has a pet id, a level and a param id.
 */
using Cyterix;
 
public class battle : Cyterix.TableService.Table
{
	public battle()
	{
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public int id;
		public int group_id;
		public int npc_pet0;
		public int npc_pet0_level;
		public int npc_pet0_param_id;
		public int npc_pet1;
		public int npc_pet1_level;
		public int npc_pet1_param_id;
		public int npc_pet2;
		public int npc_pet2_level;
		public int npc_pet2_param_id;

		public row()
		{
		}

		public override object GetKey()
		{
			return id;
		}

		public override object GetSubKey()
		{
			return group_id;
		}
	}
}
