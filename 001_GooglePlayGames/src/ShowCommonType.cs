/// <summary>
/// Implicit values 0 to 3, with None first and OnlyValue last.
/// </summary>
public enum ShowCommonType
{
    None,
    CompleteIntro,
    OnlyIntro,
    OnlyValue
}
