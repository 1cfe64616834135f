/// <summary>
/// Build variants free, paid and pc, valued 0, 1 and 2.
/// </summary>
public enum AppVersion
{
    free,
    paid,
    pc,
}
