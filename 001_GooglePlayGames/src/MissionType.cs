/// <summary>
/// Implicit values 0 to 4, with MAIN first and ELITE last.
/// </summary>
public enum MissionType
{
    MAIN,
    EVENT,
    STORY,
    FREE,
    ELITE
}
