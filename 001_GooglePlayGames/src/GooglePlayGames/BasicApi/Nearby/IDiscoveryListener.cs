/*
 * Listener pair in which a found endpoint arrives as full EndpointDetails, while a lost one is
 * reported only by its id string.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    using GooglePlayGames.BasicApi.Nearby;

    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);
        void OnEndpointLost(string lostEndpointId);
    }
}
