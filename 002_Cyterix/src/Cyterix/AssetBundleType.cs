namespace Cyterix
{
    /// <summary>
    /// Values are implicit from InitGame = 0 through Dynamic = 2.
    /// </summary>
    public enum AssetBundleType
    {
        InitGame,
        Login,
        Dynamic,
    }
}
