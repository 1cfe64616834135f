/// <summary>
/// Implicit values with none at 0, then machine at 1 through google_plus at 4.
/// </summary>
public enum LoginType
{
    none,
    machine,
    facebook,
    android,
    google_plus
}
