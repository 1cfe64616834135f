// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.Nearby.EndpointDetails (named by the in-tree IDiscoveryListener; nothing is ever discovered here).
namespace GooglePlayGames.BasicApi.Nearby
{
	public struct EndpointDetails
	{
	}
}
