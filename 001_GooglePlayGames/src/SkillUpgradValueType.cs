/// <summary>
/// Implicit values 0 to 7, with power first and destory_time last.
/// </summary>
public enum SkillUpgradValueType
{
    power,
    crt,
    hit,
    buff_hit,
    trigger_time,
    duration_time,
    duration_count,
    destory_time
}
