/// <summary>
/// Implicit values 0 to 3, with AdvArea first and AbyssBoss last.
/// </summary>
public enum RegionalLevel
{
    AdvArea,
    Arena,
    TrialTower,
    AbyssBoss
}
