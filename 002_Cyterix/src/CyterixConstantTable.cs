
/// <summary>
/// Result codes shared with the server.
/// </summary>
public static class CyterixConstantTable
{
    public const int NoError = 0;
    public const int ZERO = 0;
}
