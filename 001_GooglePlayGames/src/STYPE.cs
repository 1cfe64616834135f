/// <summary>
/// Implicit values: BILLBOARD is 0, BILLBOARD_SELF is 1 and XZ is 2.
/// </summary>
public enum STYPE
{
    BILLBOARD,
    BILLBOARD_SELF,
    XZ
}
