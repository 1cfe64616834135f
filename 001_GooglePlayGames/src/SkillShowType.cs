/// <summary>
/// Explicit consecutive values run from 34001 for power to 34011 for sacrifice_attack. A default
/// field holds 0, which names no member.
/// </summary>
public enum SkillShowType
{
    power = 34001,
    crt = 34002,
    hit = 34003,
    buff_hit = 34004,
    buff_duration = 34005,
    buff_power = 34006,
    destory_time = 34007,
    recovery_on_attack = 34008,
    explode = 34009,
    hate = 34010,
    sacrifice_attack = 34011
}
