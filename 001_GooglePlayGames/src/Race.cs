/// <summary>
/// Implicit values with none at 0, then walkingdead at 1 through demon at 6.
/// </summary>
public enum Race
{
    none,
    walkingdead,
    fairy,
    ghost,
    artifact,
    beast,
    demon
}
