/// <summary>
/// Implicit values with none at 0, then google at 1 through test_money_api at 4.
/// </summary>
public enum PaymentType
{
    none,
    google,
    apple,
    suntech,
    test_money_api
}
