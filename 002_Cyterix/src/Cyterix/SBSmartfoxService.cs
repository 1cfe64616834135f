/*
 * Specializes the SmartFox service so that several instances, each numbered by Index, can keep
 * their own client connection. Awake runs the base setup, then calls CleanInstance and turns the
 * security check off. IsWebPlayer and IsDebug must be set before OnInit, which builds the client
 * in queue mode, hooks the library's static dispatch event and registers login, connection-check
 * and forced-logout handlers. Because that event is shared, onDispatch drops events from other
 * clients and routes the rest by event name to base handlers, logging an error for each event
 * without one. OnCompDestroy removes the subscription.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Secure Box 专用的 smartfox service
    /// 
    /// Get Instance 之前必须手动设置 IsWebPlayer
    /// </summary>
    public class SBSmartfoxService : SmartFoxService
    {
        protected void Awake()
        {
            // CleanInstance and the false security flag come after the base Awake, so they
            // override whatever it set.
            base.Awake();

            CleanInstance();

            mIsCheckSecurity = false;
        }

        /// <summary>
        /// Get Instance 之前必须手动设置 IsWebPlayer
        /// </summary>
        public bool IsWebPlayer { set { mIsCheckSecurity = value; } }

        public bool IsDebug { get; set; }

        protected override void OnInit()
        {
            // IsDebug is read only here, so changing it after initialization does not affect the
            // client.
            mSmartFoxClient = new SmartFoxClientAPI.SmartFoxClient(IsDebug);
            mSmartFoxClient.runInQueueMode = true;

            // The event is static on SFSEvent, so every instance receives every client's events,
            // which is why onDispatch filters them.
            SmartFoxClientAPI.SFSEvent.onDispatch += this.onDispatch;

            RegisterMessageHandler(MessageType.EVENT_LOGIN, OnCustomLogin);
            RegisterMessageHandler(MessageType.EVENT_CHECK_CONNECTION, OnCheckConnection);
            RegisterMessageHandler(MessageType.EVENT_SERVER_FORCE_LOGOUT, OnForceLogout);
        }

        /// <summary>
        /// 编号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Benchmark output is tagged with Index so the instances can be told apart.
        /// </summary>
        protected override string BenchmarkIdx { get { return Index.ToString(); } }

        protected override void OnCompDestroy()
        {
            // Removing the handler from the static event stops it calling into this component
            // after destruction.
            SmartFoxClientAPI.SFSEvent.onDispatch -= this.onDispatch;

            base.OnCompDestroy();
        }

        /// <summary>
        /// This method handles out all the events that are being sent from the server.  The object SFSEvent keeps in account
        /// which event this is and what data the event holds internally.
        /// </summary>
        /// <param name="evt">SFSEvent object that holds the current event (with its type) and the event data.</param>
        private void onDispatch(SmartFoxClientAPI.SFSEvent evt, SmartFoxClientAPI.SmartFoxClient sfsClient)
        {
            // Comparing against this instance's client reference discards events raised by other
            // SmartFox clients.
            if (this.mSmartFoxClient != sfsClient) return;
            // SFSEvent.GetType returns the event name as a string here, not the runtime type,
            // which is what the string cases match.
            switch (evt.GetType())
            {
                case "OnAdminMessage":
                    OnAdminMessage((string)evt.GetParameter("message"));
                    break;
                case "OnBuddyList":
                    UnityEngine.Debug.LogError("Trying to call onBuddyList, but no callback is registered");
                    break;
                case "OnBuddyListError":
                    UnityEngine.Debug.LogError("Trying to call onBuddyListError, but no callback is registered");
                    break;
                case "OnBuddyListUpdate":
                    UnityEngine.Debug.LogError("Trying to call onBuddyListUpdate, but no callback is registered");
                    break;
                case "OnBuddyPermissionRequest":
                    UnityEngine.Debug.LogError("Trying to call onBuddyPermissionRequest, but no callback is registered");
                    break;
                case "OnBuddyRoom":
                    UnityEngine.Debug.LogError("Trying to call onBuddyRoom, but no callback is registered");
                    break;
                case "OnConfigLoadFailure":
                    UnityEngine.Debug.LogError("Trying to call onConfigLoadFailure, but no callback is registered");
                    break;
                case "OnConfigLoadSuccess":
                    UnityEngine.Debug.LogError("Trying to call onConfigLoadSuccess, but no callback is registered");
                    break;
                case "OnConnection":
                    // Parameters are fetched by name as object and cast, so each cast must match
                    // what the client stores for that event.
                    OnConnection((bool)evt.GetParameter("success"), (string)evt.GetParameter("error"));
                    break;
                case "OnConnectionLost":
                    OnConnectionLost();
                    break;
                case "OnCreateRoomError":
                    UnityEngine.Debug.LogError("Trying to call onCreateRoomError, but no callback is registered");
                    break;
                case "OnDebugMessage":
                    // The client's user id is prefixed so debug output from different connections
                    // can be told apart.
                    string debugMsg = "UserId: " + mSmartFoxClient.myUserId + " : " + (string)evt.GetParameter("message");
                    OnDebugMessage(debugMsg);
                    break;
                case "OnExtensionResponse":
                    // dataObj is passed on as object, leaving its interpretation to
                    // OnExtensionResponse.
                    OnExtensionResponse(evt.GetParameter("dataObj"), (string)evt.GetParameter("type"));
                    break;
                case "OnJoinRoom":
                    OnJoinRoom((SmartFoxClientAPI.Data.Room)evt.GetParameter("room"));
                    break;
                case "OnJoinRoomError":
                    UnityEngine.Debug.LogError("Trying to call onJoinRoomError, but no callback is registered");
                    break;
                case "OnLogin":
                    OnLogin((bool)evt.GetParameter("success"), (string)evt.GetParameter("name"), (string)evt.GetParameter("error"));
                    break;
                case "OnLogout":
                    OnLogout();
                    break;
                case "OnModMessage":
                    UnityEngine.Debug.LogError("Trying to call onModeratorMessage, but no callback is registered");
                    break;
                case "OnObjectReceived":
                    UnityEngine.Debug.LogError("Trying to call onObjectReceived, but no callback is registered");
                    break;
                case "OnPrivateMessage":
                    UnityEngine.Debug.LogError("Trying to call onPrivateMessage, but no callback is registered");
                    break;
                case "OnPublicMessage":
                    OnPublicMessage((string)evt.GetParameter("message"), (SmartFoxClientAPI.Data.User)evt.GetParameter("sender"), (int)evt.GetParameter("roomId"));
                    break;
                case "OnRandomKey":
                    OnRandomKey((string)evt.GetParameter("key"));
                    break;
                case "OnRoomAdded":
                    UnityEngine.Debug.LogError("Trying to call onRoomAdded, but no callback is registered");
                    break;
                case "OnRoomDeleted":
                    UnityEngine.Debug.LogError("Trying to call onRoomDeleted, but no callback is registered");
                    break;
                case "OnRoomLeft":
                    UnityEngine.Debug.LogError("Trying to call onRoomLeft, but no callback is registered");
                    break;
                case "OnRoomListUpdate":
                    OnRoomListUpdate((System.Collections.Hashtable)evt.GetParameter("roomList"));
                    break;
                case "OnRoomVariablesUpdate":
                    UnityEngine.Debug.LogError("Trying to call onRoomVariablesUpdate, but no callback is registered");
                    break;
                case "OnRoundTripResponse":
                    UnityEngine.Debug.LogError("Trying to call onRoundTripResponse, but no callback is registered");
                    break;
                case "OnPlayerSwitched":
                    UnityEngine.Debug.LogError("Trying to call onPlayerSwitched, but no callback is registered");
                    break;
                case "OnSpectatorSwitched":
                    UnityEngine.Debug.LogError("Trying to call onSpectatorSwitched, but no callback is registered");
                    break;
                case "OnUserCountChange":
                    UnityEngine.Debug.LogError("Trying to call onUserCountChange, but no callback is registered");
                    break;
                case "OnUserEnterRoom":
                    UnityEngine.Debug.LogError("Trying to call onUserEnterRoom, but no callback is registered");
                    break;
                case "OnUserLeaveRoom":
                    UnityEngine.Debug.LogError("Trying to call onUserLeaveRoom, but no callback is registered");
                    break;

                case "OnUserVariablesUpdate":
                    UnityEngine.Debug.LogError("Trying to call onUserVariablesUpdate, but no callback is registered");
                    break;

                // Any event name outside this list is reported along with the name itself.
                default:
                    UnityEngine.Debug.LogError("Unknown event dispatched " + evt.GetType());
                    break;
            }
        }
    }
}
