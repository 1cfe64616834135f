/*
 * Extends Result, so implementers supply both getStatus and a getPlayerStats accessor that returns
 * PlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    public interface Stats_LoadPlayerStatsResult : Result
    {
        PlayerStats getPlayerStats();
    }
}
