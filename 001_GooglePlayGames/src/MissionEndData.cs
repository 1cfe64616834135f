/// <summary>
/// Value struct of figures gathered at mission end. Its arrays are reference fields, so copying the
/// struct shares them rather than duplicating them. A default instance leaves every array null,
/// every number zero and the star-reward flag false.
/// </summary>
public struct MissionEndData
{
    public int evaluation;
	public int exp;
	public int coin;
	public int level;
	public int action_point;
	public int left_time;
	public int pet_exp;
    public int[] petIDs;
    
    public int before_player_exp;
    public int before_player_level;
    public int[] before_pet_exp;
    public int[] before_pet_level;
    public RewardInfo[] rewardinfo;
    public int[] lucky_soul_type;
    public int[] lucky_soul_value;
    public RewardInfo[] pet_exp_items;
    public int lucky_soul_exp;
    public bool is_give_star_reward;
}
