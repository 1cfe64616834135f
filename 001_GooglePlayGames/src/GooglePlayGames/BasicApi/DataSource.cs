/*
 * Two implicit values: ReadCacheOrNetwork is 0 and ReadNetworkOnly is 1, so a zero-initialized
 * field reads ReadCacheOrNetwork.
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
