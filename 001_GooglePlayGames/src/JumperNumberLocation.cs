/// <summary>
/// Implicit values 0 to 9: three opponent slots at 0 to 2, three self slots at 3 to 5, then four
/// SkillLevelUp slots at 6 to 9.
/// </summary>
public enum JumperNumberLocation
{
    Opponent1,
    Opponent2,
    Opponent3,
    Self1,
    Self2,
    Self3,
    SkillLevelUp1,
    SkillLevelUp2,
    SkillLevelUp3,
    SkillLevelUp4
}
