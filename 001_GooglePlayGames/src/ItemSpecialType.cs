/// <summary>
/// Implicit values: Revive_hp is 0 and Gold_N is 1, so a default field reads Revive_hp.
/// </summary>
public enum ItemSpecialType
{
    Revive_hp,
    Gold_N
}
