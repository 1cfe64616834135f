/*
 * Table of story dialog rows keyed by id, with group_id as the sub key; MissionResourceService
 * selects one group at a time through that field.
 */
using Cyterix;

 
public class adv_story_map : Cyterix.TableService.Table
{
	public adv_story_map()
	{
		// The source name carries the current FontService.Language, so each language reads its own
		// table.
		this.TableSource = "adv_story_map_" + FontService.Language;
	}

	public override Cyterix.TableService.TableRow CreateTableRow()
	{
		return new row();
	}

	public class row : Cyterix.TableService.TableRow
	{
		public int id = -1;

		public int group_id = -1;

		public string background = string.Empty;

		public string character_l = string.Empty;

		public string character_c = string.Empty;

		public string character_r = string.Empty;

		public string phiz_l = string.Empty;

		public string phiz_c = string.Empty;

		public string phiz_r = string.Empty;

		public int focus_site = -1;

		public string focus_action = "-1";

		public string se = string.Empty;

		public string se_delay = string.Empty;

		public string speaker = string.Empty;

		public string dialog_main = string.Empty;

		public string dialog_sub = string.Empty;

		public int camera_shock;

		public string extra_action_type = string.Empty;

		public string extra_action_value = string.Empty;

		public string option = string.Empty;

		public string transitions = string.Empty;

		public string music = string.Empty;

		public row()
		{
		}

		public override object GetKey()
		{
			return this.id;
		}

		public override object GetSubKey()
		{
			return this.group_id;
		}

		/// <summary>
		/// Any positive camera_shock counts as a shake; 0 or less does not.
		/// </summary>
		public bool IsCameraShock
		{
			get { return this.camera_shock > 0; }
		}

		/// <summary>
		/// A row offers an option whenever option is neither null nor empty.
		/// </summary>
		public bool IsOption
		{
			get { return !string.IsNullOrEmpty(this.option); }
		}
	}
}
