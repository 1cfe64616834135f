/// <summary>
/// Implicit values: ByLevel is 0, the default, and ByLocation is 1.
/// </summary>
public enum MatchType
{
    ByLevel,
    ByLocation
}
