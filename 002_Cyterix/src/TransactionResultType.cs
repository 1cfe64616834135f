/// <summary>
/// Transaction outcome: none is 0, success is 1 and fail is 2.
/// </summary>
public enum TransactionResultType
{
    none = 0,
    success,
    fail
}
