/// <summary>
/// ordinary is fixed at 0 and the rest follow implicitly, so specific is 1 and activities is 4.
/// </summary>
public enum ItemEquipType
{
    ordinary = 0,
    specific,
    crystal,
    rare_crystal,
    activities
}
