/// <summary>
/// Implicit values: normal is 0, free is 1 and trailer is 2.
/// </summary>
public enum QuickLoginType
{
    normal,
    free,
    trailer
}
