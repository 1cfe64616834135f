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

        // Bundles the game names directly; appended, so the values above keep their numbers.
        none,
        Common,
        Game,
        Resource,
        PET,
        AssetBundle,
        base_asset_bundle,
        Temp,
        DefaultAssetBundle,
    }
}
