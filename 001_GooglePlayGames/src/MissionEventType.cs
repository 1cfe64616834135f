/// <summary>
/// Implicit values 0 to 6, with Battle first and PET last.
/// </summary>
public enum MissionEventType
{
    Battle,
    BossBattle,
    Dialog,
    Chase,
    Tame,
    Teach,
    PET
}
