// Stands in for the client's SmartFoxClientAPI.Logging namespace: the debug log of one client, raised as onDebugMessage.
namespace SmartFoxClientAPI.Logging
{
    public class Logger
    {
        private readonly SmartFoxClient mClient;
        private readonly bool mEnabled;

        internal Logger(SmartFoxClient client, bool enabled)
        {
            mClient = client;
            mEnabled = enabled;
        }

        internal void Debug(string message)
        {
            if (mEnabled)
            {
                mClient.RaiseEvent(SFSEvent.OnDebugMessageEvent, "message", message);
            }
        }
    }
}
