/*
 * Declares a stats interface whose single method takes a GoogleApiClient and a bool and returns a
 * PendingResult of Stats_LoadPlayerStatsResultObject.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}
