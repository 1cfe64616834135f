// Stands in for SmartFoxClientAPI.SFSEvent: one client event with its parameters, and the static delegates it is handed to.
using System.Collections;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    public class SFSEvent
    {
        #region Event types
        internal const string OnAdminMessageEvent = "OnAdminMessage";
        internal const string OnConnectionEvent = "OnConnection";
        internal const string OnConnectionLostEvent = "OnConnectionLost";
        internal const string OnDebugMessageEvent = "OnDebugMessage";
        internal const string OnExtensionResponseEvent = "OnExtensionResponse";
        internal const string OnJoinRoomEvent = "OnJoinRoom";
        internal const string OnLoginEvent = "OnLogin";
        internal const string OnLogoutEvent = "OnLogout";
        internal const string OnRandomKeyEvent = "OnRandomKey";
        internal const string OnRoomListUpdateEvent = "OnRoomListUpdate";
        #endregion

        #region Delegates
        public delegate void OnAdminMessageDelegate(string message);
        public delegate void OnConnectionDelegate(bool success, string error);
        public delegate void OnConnectionLostDelegate();
        public delegate void OnDebugMessageDelegate(string message);
        public delegate void OnExtensionResponseDelegate(object dataObj, string type);
        public delegate void OnJoinRoomDelegate(Room room);
        public delegate void OnLoginDelegate(bool success, string name, string error);
        public delegate void OnLogoutDelegate();
        public delegate void OnObjectReceivedDelegate(SFSObject obj, User sender);
        public delegate void OnPublicMessageDelegate(string message, User sender, int roomId);
        public delegate void OnRandomKeyDelegate(string key);
        public delegate void OnRoomListUpdateDelegate(Hashtable roomList);
        public delegate void OnDispatchDelegate(SFSEvent evt, SmartFoxClient client);

        public static OnAdminMessageDelegate onAdminMessage;
        public static OnConnectionDelegate onConnection;
        public static OnConnectionLostDelegate onConnectionLost;
        public static OnDebugMessageDelegate onDebugMessage;
        public static OnExtensionResponseDelegate onExtensionResponse;
        public static OnJoinRoomDelegate onJoinRoom;
        public static OnLoginDelegate onLogin;
        public static OnLogoutDelegate onLogout;
        public static OnObjectReceivedDelegate onObjectReceived;
        public static OnPublicMessageDelegate onPublicMessage;
        public static OnRandomKeyDelegate onRandomKey;
        public static OnRoomListUpdateDelegate onRoomListUpdate;

        /// <summary>
        /// Every event of every client, after its own delegate; the client is passed so that a
        /// subscriber can keep to its own.
        /// </summary>
        public static OnDispatchDelegate onDispatch;
        #endregion

        private readonly string mType;
        private readonly Hashtable mParams;

        internal SFSEvent(string type, Hashtable parameters)
        {
            mType = type;
            mParams = parameters;
        }

        public new string GetType()
        {
            return mType;
        }

        public object GetParameter(string key)
        {
            return mParams[key];
        }

        internal void Dispatch(SmartFoxClient client)
        {
            // onObjectReceived and onPublicMessage have no case here, so this stub never invokes
            // them, unlike the real client, which raises them for received objects and public
            // messages.
            switch (mType)
            {
                case OnAdminMessageEvent:
                    if (onAdminMessage != null) onAdminMessage((string)mParams["message"]);
                    break;
                case OnConnectionEvent:
                    if (onConnection != null) onConnection((bool)mParams["success"], (string)mParams["error"]);
                    break;
                case OnConnectionLostEvent:
                    if (onConnectionLost != null) onConnectionLost();
                    break;
                case OnDebugMessageEvent:
                    if (onDebugMessage != null) onDebugMessage((string)mParams["message"]);
                    break;
                case OnExtensionResponseEvent:
                    if (onExtensionResponse != null) onExtensionResponse(mParams["dataObj"], (string)mParams["type"]);
                    break;
                case OnJoinRoomEvent:
                    if (onJoinRoom != null) onJoinRoom((Room)mParams["room"]);
                    break;
                case OnLoginEvent:
                    if (onLogin != null) onLogin((bool)mParams["success"], (string)mParams["name"], (string)mParams["error"]);
                    break;
                case OnLogoutEvent:
                    if (onLogout != null) onLogout();
                    break;
                case OnRandomKeyEvent:
                    if (onRandomKey != null) onRandomKey((string)mParams["key"]);
                    break;
                case OnRoomListUpdateEvent:
                    if (onRoomListUpdate != null) onRoomListUpdate((Hashtable)mParams["roomList"]);
                    break;
            }
            if (onDispatch != null)
            {
                onDispatch(this, client);
            }
        }
    }
}
