/// <summary>
/// Implicit values: race is 0, pet is 1 and p_group is 2.
/// </summary>
public enum RequireType
{
    race,
    pet,
    p_group
}
