/// <summary>
/// Values rise from None at 0 and E at 1 to S at 6, so a numeric comparison ranks S above A and
/// every letter above None.
/// </summary>
public enum Rare
{
    S = 6,
    A = 5,
    B = 4,
    C = 3,
    D = 2,
    E = 1,
    None = 0
}
