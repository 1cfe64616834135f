/// <summary>
/// Implicit values 0 to 5, with Item first and Coin last.
/// </summary>
public enum ProductType
{
    Item,
    Pet,
    Skill_Card,
    Exp,
    Resource,
    Coin
}
