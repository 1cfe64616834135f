/// <summary>
/// Analytics backend choices, with None as the zero default.
/// </summary>
public enum AnalyticsToolName
{
    None,
    Unity,
    Flurry,
}
