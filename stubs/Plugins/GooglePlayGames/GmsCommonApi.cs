// Stands in for the Play Games plug-in's Java proxies in Com.Google.Android.Gms.Common.Api (GoogleApiClient, PendingResult, Status), named by the in-tree Result and Stats interfaces; there is no Java side here.
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient
	{
	}

	public class PendingResult<R>
	{
	}

	public class Status
	{
	}
}
