/// <summary>
/// Two implicit values: Fixed is 0 and Curve is 1.
/// </summary>
public enum MAGTYPE
{
    Fixed,
    Curve
}
