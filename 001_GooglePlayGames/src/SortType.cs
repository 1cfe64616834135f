/// <summary>
/// Implicit values with None at 0, then Rank at 1 through GetTime at 11.
/// </summary>
public enum SortType
{
    None,
    Rank,
    Hp,
    Star,
    Atk,
    Lv,
    Matk,
    Element,
    Def,
    Race,
    Speed,
    GetTime
}
