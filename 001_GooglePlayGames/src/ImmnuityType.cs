/// <summary>
/// Members take implicit values 0 to 4 in declaration order, with none as 0, the default of an
/// unset field.
/// </summary>
public enum ImmnuityType
{
    none,
    ultra_skill,
    debuff,
    critical_hit,
    element_magic
}
