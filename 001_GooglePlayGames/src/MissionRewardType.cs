/// <summary>
/// Implicit values: stage_reward is 0, bonus_reward is 1 and star_reward is 2.
/// </summary>
public enum MissionRewardType
{
    stage_reward,
    bonus_reward,
    star_reward
}
