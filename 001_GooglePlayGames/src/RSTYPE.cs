/// <summary>
/// Implicit values: NONE is 0, SIMPLE is 1 and CURVE is 2.
/// </summary>
public enum RSTYPE
{
    NONE,
    SIMPLE,
    CURVE
}
