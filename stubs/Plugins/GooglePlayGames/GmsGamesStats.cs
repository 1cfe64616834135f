// Stands in for the Play Games plug-in's Java proxies in Com.Google.Android.Gms.Games.Stats (PlayerStats, Stats_LoadPlayerStatsResultObject), named by the in-tree Stats interfaces; there is no Java side here.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
