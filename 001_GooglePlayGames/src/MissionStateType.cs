/// <summary>
/// Implicit values put InProgress at 0, so a default field reads InProgress rather than
/// NotYetStart.
/// </summary>
public enum MissionStateType
{
    InProgress,
    Finish,
    NotYetStart
}
