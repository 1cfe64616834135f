/*
 * Listener for incoming data, which gets the sender's endpoint id, the raw bytes and a reliability
 * flag, plus a disconnect notice that carries only the endpoint id.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface IMessageListener
    {
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
