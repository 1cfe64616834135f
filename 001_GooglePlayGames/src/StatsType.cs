/// <summary>
/// Implicit values 0 to 5, in the order HP, ATK, DEF, MATK, MDEF, SPD.
/// </summary>
public enum StatsType
{
    HP,
    ATK,
    DEF,
    MATK,
    MDEF,
    SPD
}
