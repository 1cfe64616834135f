/// <summary>
/// Log severities numbered 0 to 3; Info is an alias for Normal, value 1.
/// </summary>
public enum AnalyticsToolLogLevel
{
    None,
    Normal,
    Warning,
    Error,
    Info = Normal,
}
