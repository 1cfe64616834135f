/// <summary>
/// Implicit values 0 to 8, from Damage at 0 to ImmediatelyDamage at 8, so a default field reads
/// Damage.
/// </summary>
public enum JumperUIType
{
    Damage,
    Heal,
    Miss,
    Crit,
    Dot,
    Buff,
    SkillLevelUp,
    Immunity,
    ImmediatelyDamage
}
