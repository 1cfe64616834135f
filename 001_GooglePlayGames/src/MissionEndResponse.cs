using Cyterix;

/// <summary>
/// Mission rewards and progress; error_code 0 means success.
/// </summary>
public class MissionEndResponse: CyterixMessageObject
{
	public int	evaluation; //評價 0:F 1:D 2:C 3:B 4:A 5:S 6:SS
    public player_data.row player_data_row;
	
	
    public int exp;
    public int coin;
    public int level;
    public int raids_ticket;
    public int action_point;
    public int ap_left_time;
    public int pet_exp;
	/// <summary>
	/// Both rewardinfo and rewardInfos are filled from the server reply, so check which one the
	/// reader uses before removing either.
	/// </summary>
	public RewardInfo[] rewardinfo;
	public RewardInfo[] rewardInfos;
	/// <summary>
	/// lucky_soul_type and lucky_soul_value are matched by index.
	/// </summary>
	public int[] lucky_soul_type;
	public int[] lucky_soul_value;
	
	public int error_code; //0. OK
	public RewardInfo[] pet_exp_items;

    public string upgrade_attitude_pets;

    public player_mission.row missionCompleted; //if you complete a mission.
    /// <summary>
    /// A single clear can trigger several missions at once, so this is an array.
    /// </summary>
    public player_mission.row[] missionsTriggered; //not only a mission, because I can trigger other mission.
    public int[] unLockAreas;

	public Cyterix.TableService.TableInfo tableinfo;

	public bool is_show_battle_clearing_ui;
    public bool is_give_star_reward;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_MISSION_END);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
    }
}
