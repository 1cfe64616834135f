/// <summary>
/// Implicit values 0 to 3, with Buff first and Special last.
/// </summary>
public enum MiracleType
{
    Buff,
    Skill,
    Equipment,
    Special
}
