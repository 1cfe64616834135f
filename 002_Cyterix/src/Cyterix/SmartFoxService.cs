/*
 * Maintains a single client connection to a SmartFox server and turns its callbacks into typed
 * message objects for registered handlers. Static SFSEvent callbacks, subscribed in Init and
 * queued until Process runs, update mSFSStatus and then invoke every handler registered for the
 * matching MessageType in mMessageHandlers. The Login coroutines drive the sequence of logout,
 * connect, random key, login, room join and login end by polling mSFSStatus and mError each frame.
 * OnUpdate keeps a server-synchronised clock running and, once StartCheckConnection is called,
 * sends periodic heartbeat requests that force a logout and retry when no reply comes back.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.AccessControl;

using UnityEngine;
namespace Cyterix
{
	public class SmartFoxService : InstanceService<SmartFoxService>
	{
        private string mIP = "127.0.0.1";
        private int mPort = 9339;
        private bool mUseRandomKey = true;
        
        protected SmartFoxClientAPI.SmartFoxClient mSmartFoxClient;
        private SFSStatus mSFSStatus;
        private string mError = "";

        private SmartFoxClientAPI.Data.User mUser;
        /// <summary>
        /// -1 means no account has been accepted yet; OnCustomLogin stores the first account id it
        /// sees and rejects a later, different one.
        /// </summary>
        private int mAccountId = -1;
        /// <summary>
        /// Local tick count taken just before the login request, used to estimate the round trip
        /// when syncing with server_time.
        /// </summary>
        private long mLoginTime;
        /// <summary>
        /// Server time in milliseconds; it stays 0 until the first login response, and NowTick,
        /// NowDate and OnUpdate only use it when it is positive.
        /// </summary>
        private long mNowTime;
        private DateTime mNowDate = new DateTime();
        private long mNowTick;
        /// <summary>
        /// Maximum number of automatic ReLogin attempts; 0 disables them.
        /// </summary>
        private int mRetryTimes = 2;
        /// <summary>
        /// Number of ReLogin attempts made since the last successful login or explicit Login call.
        /// </summary>
        private int mRetryTimer = 0;
        /// <summary>
        /// Seconds ReLogin waits before it starts a new login attempt.
        /// </summary>
        public static readonly int RetryWaitingTime = 15;

        public string IP{get{return mIP;} set{ mIP = value;}}
        public int Port { get { return mPort; } set { mPort = value; } }
        public bool UseRandomKey { get {return mUseRandomKey;} set {mUseRandomKey = value;} }
        public SFSStatus Status { get { return mSFSStatus; } }
        public bool IsLogin {
            get{
                // True only after OnJoinRoom has run and the client still reports a live
                // connection; being logged in without a room does not count.
                return mSFSStatus == SFSStatus.JOINNED_ROOM && mSmartFoxClient != null && mSmartFoxClient.IsConnected();
            } 
        }
        public string Error { get{return mError;} set{mError = value;} }
        public string DefaultRoom {get{return "main" ;}}
        public SmartFoxClientAPI.Data.User User{ get{ return mUser;} }
        public int AccountId{get{return mAccountId;}}

        /// <summary>
        /// Handlers keyed by message type; one type can have several handlers, and they are called
        /// in the order of registration.
        /// </summary>
        private CyterixSTL.MultiMap<MessageType, OnReceiveFunPtr> mMessageHandlers = new CyterixSTL.MultiMap<MessageType, OnReceiveFunPtr>();
        public long NowTime{get{return mNowTime;}}
        public long NowTick {
            get{
                if (mNowTime > 0){
                    // Converts milliseconds since the epoch to DateTime ticks, e.g. mNowTime 1000
                    // gives 1000 * 10000 = 10,000,000 ticks added to the ticks of
                    // CyterixUtils.Jan1st1970; before sync the last cached value is returned.
                    mNowTick = mNowTime * 10000 + CyterixUtils.Jan1st1970.Ticks;	
                }
                return mNowTick;
            }
        }

        public DateTime NowDate {
            get{
                if (mNowTime > 0){
                    mNowDate = new DateTime(NowTick);
                }
                return mNowDate;
            }
        }

        public int RetryTimes {
            get{ return mRetryTimes; } set{ mRetryTimes = value; }
        }

        public bool IsReLoginFailed {
            // With the defaults (2 attempts) this becomes true after the second ReLogin has been
            // scheduled, and it is always true when RetryTimes is set to 0.
            get{ return mRetryTimes == 0 || mRetryTimer >= mRetryTimes;}
        }

        public bool IsForcedLogout{ get; private set;}

        public enum EncryptType
        {
            AES,DES,XOR
        }
        /// <summary>
        /// These static settings are read once, when the type is first used, from SingletonService
        /// if an instance exists; otherwise the fallbacks apply.
        /// </summary>
        public static String _EncryptPassword = InstanceService<SingletonService>.IsNull() ? "" : InstanceService<SingletonService>.Instance._EncryptPassword;
        /// <summary>
        /// Whether this service uses message encryption.
        /// </summary>
        public static bool _IsMessageEncrypt = InstanceService<SingletonService>.IsNull()==false && InstanceService<SingletonService>.Instance._IsMessageEncrypt;
        public static EncryptType _MessageEncryptType = InstanceService<SingletonService>.IsNull() ? EncryptType.AES : InstanceService<SingletonService>.Instance._EncryptType;

        /// <summary>
        /// The delay second when Send to Server 
        /// </summary>
        public float _DelaySendSecond = -1;


        public enum MessageFormatType{ XML, JSON, AMF }
        public const int MINUTE_SECOND = 60;
        /// <summary>
        /// Always JSON, so SendServerMessage always passes "json" as the format.
        /// </summary>
        public static MessageFormatType MessageFormat {
            get{ return MessageFormatType.JSON;}
        }

		protected bool mIsCheckSecurity = true;

        public delegate void OnReceiveFunPtr(CyterixMessageObject mo);
        public OnReceiveFunPtr OnReceiveMo;
        public OnReceiveFunPtr OnFirstLoginSuccess;
        public delegate void OnLoginEndFunPrt();
        public OnLoginEndFunPrt OnLoginLoginServerEnd;
        public delegate void OnReceiveFailedFunPtr();
        public delegate Type GetTypeFunPtr(string type);
        /// <summary>
        /// Optional resolver used by HandleSFSObject when Type.GetType cannot find a message class
        /// name.
        /// </summary>
        public static GetTypeFunPtr GetOutsideType = null;

        /// <summary>
        /// Guards Init so that the SFSEvent callbacks are subscribed at most once.
        /// </summary>
        private bool mIsServerInit;

        protected override void OnConstructor ()
        {
            // EVENT_LOGIN receives both the LoginResponse built in OnLogin and login replies that
            // arrive from the server, and OnCustomLogin handles both.
            RegisterMessageHandler(MessageType.EVENT_LOGIN, OnCustomLogin);
            RegisterMessageHandler(MessageType.EVENT_CHECK_CONNECTION, OnCheckConnection);
            RegisterMessageHandler(MessageType.EVENT_SERVER_FORCE_LOGOUT, OnForceLogout);
        }

        protected override void OnInit ()
        {
            Init();
        }

        public void Init ()
        {
            if (mIsServerInit){
                return;
            }
            mIsServerInit = true;
            
            Debug.Log ("Init " + this);
            // Queue mode holds the client events until Process calls ProcessEventQueue, so every
            // callback below runs inside FixedUpdate.
            mSmartFoxClient = new SmartFoxClientAPI.SmartFoxClient (true);
            mSmartFoxClient.runInQueueMode = true;
            
            // The SFSEvent events are static, so each += here must have a matching -= in Destroy
            // or the callbacks outlive this instance.
            SmartFoxClientAPI.SFSEvent.onAdminMessage += OnAdminMessage;
            SmartFoxClientAPI.SFSEvent.onLogin += OnLogin;
            SmartFoxClientAPI.SFSEvent.onConnection += OnConnection;
            SmartFoxClientAPI.SFSEvent.onConnectionLost += OnConnectionLost;
            SmartFoxClientAPI.SFSEvent.onDebugMessage += OnDebugMessage;
            SmartFoxClientAPI.SFSEvent.onLogout += OnLogout;
            SmartFoxClientAPI.SFSEvent.onRandomKey += OnRandomKey;
            SmartFoxClientAPI.SFSEvent.onJoinRoom += OnJoinRoom;
            
            SmartFoxClientAPI.SFSEvent.onRoomListUpdate += OnRoomListUpdate;
            
            SmartFoxClientAPI.SFSEvent.onObjectReceived += OnObjectReceive;
            SmartFoxClientAPI.SFSEvent.onExtensionResponse += OnExtensionResponse;
            SmartFoxClientAPI.SFSEvent.onPublicMessage += OnPublicMessage;
        }
        
        protected override void OnCompDestroy ()
        {
            Destroy ();
        }
        public void Destroy ()
        {
            Debug.Log ("Destroy " + this);
            SmartFoxClientAPI.SFSEvent.onAdminMessage -= OnAdminMessage;
            SmartFoxClientAPI.SFSEvent.onLogin -= OnLogin;
            SmartFoxClientAPI.SFSEvent.onConnection -= OnConnection;
            SmartFoxClientAPI.SFSEvent.onConnectionLost -= OnConnectionLost;
            SmartFoxClientAPI.SFSEvent.onDebugMessage -= OnDebugMessage;
            SmartFoxClientAPI.SFSEvent.onLogout -= OnLogout;
            SmartFoxClientAPI.SFSEvent.onRandomKey -= OnRandomKey;
            SmartFoxClientAPI.SFSEvent.onJoinRoom -= OnJoinRoom;
            
            SmartFoxClientAPI.SFSEvent.onRoomListUpdate -= OnRoomListUpdate;
            
            SmartFoxClientAPI.SFSEvent.onObjectReceived -= OnObjectReceive;
            SmartFoxClientAPI.SFSEvent.onExtensionResponse -= OnExtensionResponse;
            SmartFoxClientAPI.SFSEvent.onPublicMessage -= OnPublicMessage;
            
            // This also removes the handlers registered in OnConstructor.
            mMessageHandlers.Clear();
            
            if (mSmartFoxClient != null && mSmartFoxClient.IsConnected())
            {
                mSmartFoxClient.Disconnect();
            }
		}
		
		protected void OnRoomListUpdate(Hashtable roomList)
		{
			List<string> roomNameList = new List<string>();
			// Room ids are cast to int; only rooms that are not private are logged.
			foreach(int key in roomList.Keys)
			{
				SmartFoxClientAPI.Data.Room r = (SmartFoxClientAPI.Data.Room)roomList[key];
				if (r.IsPrivate() == false)
				{
					CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Normal, "Room id: "+key+" name: "+r.GetName());
					
					roomNameList.Add (r.GetName());
				}
			}
			
			// Joins the default "main" room only when the client is not already in a room, so
			// repeated list updates do not trigger extra joins.
			if (mSmartFoxClient.GetActiveRoom() == null)
			{
				JoinRoom(DefaultRoom);
			}
		}
		
		protected void OnJoinRoom (SmartFoxClientAPI.Data.Room room)
		{
			// Reaching JOINNED_ROOM is what IsLogin and the login wait loop in Login(bool, bool)
			// treat as a completed login.
			mSFSStatus = SFSStatus.JOINNED_ROOM;
			CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Normal, "Room "+room.GetName()+" joined successfully");
			
			mUser = room.GetUser(mSmartFoxClient.myUserId);
		}
		
		public void RegisterMessageHandler(MessageType msgType, OnReceiveFunPtr onReceive)
		{
			mMessageHandlers.Add(msgType, onReceive);
		}
		public void UnRegisterMessageHandler(MessageType msgType, OnReceiveFunPtr onReceive)
		{
			mMessageHandlers.Remove(msgType, onReceive);
		}
		
		public void SendServerMessage(CyterixMessageObject mo)
		{           
			if (_DelaySendSecond > 0)
			{
				// Picks a delay between 0.1 second and _DelaySendSecond; WaitForSend then repeats
				// the XtName check and the send after that delay.
				float sec = CyterixUtils.Random(0.1f, _DelaySendSecond);
				StartCoroutine(WaitForSend(mo, sec));
				return;
			}
			
			// Messages without an extension name are dropped with a warning and never reach the
			// client.
			if (mo.XtName == "")
			{
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "SmartFoxService::SendServerMessage() has no XtName");
				return;
			}
			
			string messageFormat = null;
			if (MessageFormat == MessageFormatType.XML)
			{
				messageFormat = "xml";
			}
			else if (MessageFormat == MessageFormatType.JSON)
			{
				messageFormat = "json";
			}
			
			// The message type is sent as its custom enum string and the payload as the hashtable
			// built by the message object.
			mSmartFoxClient.SendXtMessage(mo.XtName, CyterixConvert.GetCustomEnumString<MessageType>(mo.MSGType), mo.ToHashTable(), messageFormat);
		}
		
		private IEnumerator WaitForSend(CyterixMessageObject mo, float sec)
		{
			yield return new WaitForSeconds(sec);
			
			if (mo.XtName == "")
			{
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "SmartFoxService::SendServerMessage() has no XtName");
				yield break;
			}
			
			string messageFormat = null;
			if (MessageFormat == MessageFormatType.XML)
			{
				messageFormat = "xml";
			}
			else if (MessageFormat == MessageFormatType.JSON)
			{
				messageFormat = "json";
			}
			mSmartFoxClient.SendXtMessage(mo.XtName, CyterixConvert.GetCustomEnumString<MessageType>(mo.MSGType), mo.ToHashTable(), messageFormat);

		}
		
		/// <summary>
		/// Sends immediately through SendServerMessage, including its optional random delay.
		/// </summary>
		public void SendServerMessageInQueue(CyterixMessageObject mo)
		{
			SendServerMessage(mo);
		}
		
		protected void OnLogin(bool success, string name, string error)
		{
			Debug.Log ("OnLogin");
			
			// The status is set before the handlers run, so on success OnCustomLogin sees LOGGEDIN
			// and returns at once.
			if(success)
			{
				mSFSStatus = SFSStatus.LOGGEDIN;
			}
			else
			{
				mSFSStatus = SFSStatus.LOGIN_FAILED;
			}
			
			LoginResponse lr = new LoginResponse();
			lr.success = success;
			lr.error = error;
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_LOGIN];
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(lr);
			}
		}
		
		protected void OnCustomLogin(CyterixMessageObject mo)
		{
			// Ignores login replies that come after a successful login, so the account checks and
			// time sync below run once per login.
			if (mSFSStatus == SFSStatus.LOGGEDIN)
			{
				return;
			}
			
			LoginResponse lr = mo as LoginResponse;
			
			if (lr.success == false)
			{
				mError = lr.error;
			}
			
			// The client's user name and id come from the nick stored by Login and the id in the
			// response.
			mSmartFoxClient.myUserName = mNick;
			mSmartFoxClient.myUserId = lr.userId;
			
			if (lr.account_id != -1)
			{
				// The first account id seen is stored; the same id is accepted again, while a
				// different id marks the login as failed with ACC_CHANGE and clears the stored id.
				if ((mAccountId == -1) || (mAccountId == lr.account_id))
				{
					mAccountId = lr.account_id;
				}
				else if (lr.account_id != mAccountId && lr.account_id != -1 && mAccountId != -1)
				{
					lr.success = false;
					lr.error = "ACC_CHANGE"; 
					mError = lr.error;
					mAccountId = -1;
				}
			}
			else if (lr.error.Equals("Sorry, this zone is full!"))
			{
				lr.success = false;
				lr.error = "ZONE_FULL"; 
				mError = lr.error;
				mAccountId = -1;
			}
			
			// Adds half the round trip to the server time, e.g. a tick difference of 4,000,000
			// becomes 400 ms, then 200 ms, added to server_time.
			mNowTime = lr.server_time + (CyterixUtils.GetNowTime() - mLoginTime)/TimeSpan.TicksPerMillisecond/2;
			CyterixUtils.ServerTime = lr.server_time + (CyterixUtils.GetNowTime() - mLoginTime)/TimeSpan.TicksPerMillisecond/2;
			CyterixUtils.LoginTime = DateTime.Now;
			CyterixUtils.ServerTimeZoneOffset = lr.time_zone;
			Debug.Log (mSmartFoxClient.myUserName+" myUserId: "+mSmartFoxClient.myUserId);
			// Only a successful LoginServerResponse moves mLoginServerState to 2 and calls
			// OnFirstLoginSuccess; every other reply sets state 1 and the login status.
			if(mo.GetType() == typeof(LoginServerResponse) && lr.success == true)
			{
				mLoginServerState = 2;
				
				LoginServerResponse lsr = lr as LoginServerResponse;
				
				if(OnFirstLoginSuccess != null)
				{
					OnFirstLoginSuccess(lsr);
				}
			}
			else
			{
				mLoginServerState = 1;
				if(lr.success == true)
				{
					mSFSStatus = SFSStatus.LOGGEDIN;
				}
				else
				{
					mSFSStatus = SFSStatus.LOGIN_FAILED;
				}
			}
			

			// -1 means the server sent no nonce, and the existing CyterixMessageObject.Nonce is
			// kept.
			if (lr.nonce != -1)
			{
				CyterixMessageObject.Nonce = lr.nonce;
				
				Debug.Log ("message nonce: "+CyterixMessageObject.Nonce);
			}
		}
		
		protected void OnRandomKey(string key)
		{
			mRandomKey = key;
		}
		
		/// <summary>
		/// Filled by OnRandomKey after connecting; Login(bool, bool) waits for it to be non-empty,
		/// and LoginToServer hashes it with the password.
		/// </summary>
		private string mRandomKey = "";
		
		protected void OnConnection(bool success, string error)
		{
			CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Normal, "OnConnection "+success);
			if(success)
			{
				mSFSStatus = SFSStatus.CONNECTED;
				
				// Requests the random key as soon as the connection is up; the reply arrives
				// through OnRandomKey.
				mSmartFoxClient.GetRandomKey();
				
				IsForcedLogout = false;
			}
			else
			{
				mSFSStatus = SFSStatus.CONNECTION_FAILED;
				// Setting mError also ends the connect wait loop in Login(bool, bool).
				mError = error;
			}
			
			Connection c = new Connection();
			c.success = success;
			c.error = error;
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_ON_CONNECTION];
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(c);
			}
		}
		
		public IEnumerator TestConncetionLost()
		{
			// Forces JOINNED_ROOM so that Logout goes through the full logout and disconnect
			// before the simulated loss and the retry.
			mSFSStatus = SFSStatus.JOINNED_ROOM;
			yield return StartCoroutine(Logout());
			ConnectionLost c = new ConnectionLost();
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_ON_CONNECTION_LOST];
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(c);
			}
			
			yield return StartCoroutine(ReLogin());
		}
		
		
		/// <summary>
		/// Counts connection-lost events received while the status is DISCONNECTION.
		/// </summary>
		protected int mDisconnectEventCount = 0;
		
		protected void OnConnectionLost ()
		{
			Debug.LogError("OnConncetionLost: "+mSFSStatus);
			
			// While a requested disconnect is in progress the first lost event is ignored and the
			// second resets the count; that second event then falls to the else branch and sets
			// NOT_CONNECT, which Logout waits for.
			if (mSFSStatus == SFSStatus.DISCONNECTION)
			{
				mDisconnectEventCount ++;
				if (mDisconnectEventCount < 2)
				{
					return;
				}
				mDisconnectEventCount = 0;
			}
			
			
			// A loss is handled only when it was not expected, that is not during a disconnect, a
			// logout, an earlier loss or a failed login.
			if(mSFSStatus != SFSStatus.DISCONNECTION && mSFSStatus != SFSStatus.ON_LOGOUT 
			   && mSFSStatus != SFSStatus.LOGGEDOUT && mSFSStatus != SFSStatus.NOT_CONNECT 
			   && mSFSStatus != SFSStatus.CONNECTION_LOST && mSFSStatus != SFSStatus.LOGIN_FAILED)
			{
				SFSStatus oldStatus = mSFSStatus;
				
				mError = "CONNECTION_LOST";
				
				// A loss that follows ON_FORCE_LOGOUT sets IsForcedLogout and notifies the
				// force-logout handlers in place of an automatic relogin.
				if (oldStatus == SFSStatus.ON_FORCE_LOGOUT)
				{
					IsForcedLogout = true;
				}
				mSFSStatus = SFSStatus.CONNECTION_LOST;
				
				ConnectionLost c = new ConnectionLost();
				CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_ON_CONNECTION_LOST];
				foreach(OnReceiveFunPtr h in handledList)
				{
					h(c);
				}
				
				if(oldStatus == SFSStatus.ON_FORCE_LOGOUT)
				{
					handledList = mMessageHandlers[MessageType.EVENT_ON_FORCE_LOGOUT];
					foreach(OnReceiveFunPtr h in handledList)
					{
						h(mForceLogoutResponse);
					}
				}
				else if (oldStatus != SFSStatus.ON_CONNECT)
				{
					StartCoroutine(ReLogin());
					
				}
			}
			else
			{
				Debug.Log ("NOT_CONNECT");
				mSFSStatus = SFSStatus.NOT_CONNECT;
			}
		}
		
		protected void OnLogout()
		{
			// Logout waits for LOGGEDOUT before it moves on to disconnect.
			mSFSStatus = SFSStatus.LOGGEDOUT;
			
			LogOut c = new LogOut();
			
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_LOGOUT];
			
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(c);
			}
		}
		
		protected void OnPublicMessage(string message, SmartFoxClientAPI.Data.User sender, int roomId)
		{
			PubMsg pm = new PubMsg();

			pm.message = message;
			pm.Sender = sender;
			pm.roomId = roomId;
			
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_PUBLIC_MESSAGE];
			
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(pm);
			}

		}
		
		protected void OnDebugMessage(string message)
		{
			// Messages containing "ERROR:" or "WARNING" are logged at those levels; other messages
			// are logged unless they mention PictureDownloadResponse.
			if (message.IndexOf("ERROR:")>=0){
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error, message);
			}
			else if (message.IndexOf("WARNING")>=0){
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, message);
			}
			else 
			if (!message.Contains("PictureDownloadResponse")){
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Normal, message);
			}
		}
		
		protected void OnObjectReceive(SmartFoxClientAPI.Data.SFSObject obj, SmartFoxClientAPI.Data.User sender)
		{
			HandleSFSObject(new NetworkObject(obj), sender);
		}
		
		protected void OnExtensionResponse(object dataObj, string type)
		{
			switch (type)
			{
			case "xml":
			case "json":
				HandleSFSObject(new NetworkObject(dataObj), null);
				break;
			case "str":
				break;
			}
		}
		

		
		private void HandleSFSObject (NetworkObject no, SmartFoxClientAPI.Data.User sender)
		{
			// The class name field in the payload decides which CyterixMessageObject subclass is
			// built; payloads without it are dropped.
			string classString = no.GetString(CyterixMessageObject.CLASS_STRING);
			if (classString == null)
			{
				return;
			}
			
			Type t = Type.GetType(classString);
			if (t == null)
			{
				if (GetOutsideType != null)
				{
					t = GetOutsideType(classString);
				}
				
				if (t == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "CyterixMessageObject "+classString+" isn't exist.");
					return;
				}
				
			}
			
			// Only concrete subclasses of CyterixMessageObject are built; Activator.CreateInstance
			// needs a public parameterless constructor.
			if (!typeof(CyterixMessageObject).IsAssignableFrom(t) || t.IsAbstract)
			{
				CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "CyterixMessageObject "+classString+" isn't exist.");
				return;
			}
			
			
			CyterixMessageObject mo = Activator.CreateInstance(t) as CyterixMessageObject;
			mo.Sender = sender;
			mo.ParseFromNetworkObject(no);
			
			
			// Any incoming message counts as proof of a live connection, so the heartbeat timer
			// and state go back to 0.
			ResetCheckConnectionTimer(false);
			
			// The catch-all OnReceiveMo callback runs before the handlers registered for this
			// message type.
			if (OnReceiveMo != null)
			{
				OnReceiveMo(mo);
			}
			
			CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[mo.MSGType];
			foreach(OnReceiveFunPtr h in handledList)
			{
				h(mo);
			}
		}
		
		protected void FixedUpdate()
		{
			// Events are not processed until mIsInited is set.
			if (!mIsInited)
			{
				return;
			}
			Process();
		}
		public void Process()
		{
			if (mSmartFoxClient != null){
				mSmartFoxClient.ProcessEventQueue();
			}
		}
		
		protected override void OnUpdate (float dt)
		{
			
			// Advances the server clock by real elapsed time in milliseconds, e.g. 0.016 second
			// adds 16; it only runs after a login response has set mNowTime.
			if (mNowTime > 0)
			{
				float realDeltaTime = InstanceService<SingletonService>.IsNull() ? dt : InstanceService<SingletonService>.Instance.RealDeltaTime;
				
				mNowTime += (long) (realDeltaTime * 1000);
			}
			
			if (IsLogin)
			{
				// Heartbeat state 0 waits mCheckConnectionTime seconds and then sends a request;
				// state 1 waits mCheckConnectionFailTime seconds for any message before treating
				// the connection as lost.
				if (mCheckConnectionTime > 0)
				{
					float realDeltaTime = InstanceService<SingletonService>.IsNull() ? dt : InstanceService<SingletonService>.Instance.RealDeltaTime;
					mCheckConnectionTimer += realDeltaTime;
					switch (mCheckConnectionState)
					{
					case 0:
						if (mCheckConnectionTimer > mCheckConnectionTime)
						{
							// Resetting first restarts the timer at 0, so the fail time in state 1
							// is measured from the moment the request is sent.
							ResetCheckConnectionTimer(false);
							CheckConnectionRequest ccr = new CheckConnectionRequest();
							
							SendServerMessage(ccr);
							mCheckConnectionState = 1;
							
						}
						break;
					case 1:
						if (mCheckConnectionTimer > mCheckConnectionFailTime)
						{
							ResetCheckConnectionTimer(true);
						}
						break;
					}
					
				}
				
				
			}
			
		}
		
		private ForceLogoutResponse mForceLogoutResponse;
		
		protected void OnAdminMessage(string message)
		{
			// Only these two admin messages are treated as a forced logout; the status set here
			// makes OnConnectionLost report it and makes the login wait loop stop.
			if (message == "force_logout" || message == "force_logout_duplicated")
			{
				mForceLogoutResponse = new ForceLogoutResponse();
				mForceLogoutResponse.type = message;
				mSFSStatus = SFSStatus.ON_FORCE_LOGOUT;
				
				Debug.LogError("OnForceLogout: " + mForceLogoutResponse.type);
			}
		}
		protected void OnForceLogout(CyterixMessageObject mo)
		{
			mForceLogoutResponse = (ForceLogoutResponse)mo;
			Debug.LogError("OnForceLogout: " + mForceLogoutResponse.type);
			
			// Disconnecting with ON_FORCE_LOGOUT makes the later connection-lost event notify the
			// force-logout handlers.
			DisconnectFromServer(SFSStatus.ON_FORCE_LOGOUT);
		}
		
		
		
		/// <summary>
		/// A value of 0 or below turns off the heartbeat in OnUpdate.
		/// </summary>
		private float mCheckConnectionTime = -1;
		private float mCheckConnectionFailTime = -1;
		private float mCheckConnectionTimer;
		private int mCheckConnectionState;
		
		/// <summary>
		/// Both values are in seconds, e.g. StartCheckConnection(30, 10) sends a request after 30
		/// idle seconds and treats 10 more seconds without a message as a lost connection.
		/// </summary>
		public void StartCheckConnection(float time, float failTime)
		{
			mCheckConnectionTime = time;
			mCheckConnectionFailTime = failTime;
			
		}
		
		public void StopCheckConnection()
		{
			mCheckConnectionTime = -1;
			mCheckConnectionFailTime = -1;
		}
		protected void OnCheckConnection(CyterixMessageObject mo)
		{
			CheckConnectionResponse r = (CheckConnectionResponse)mo;
			
			// A reply that reports failure while still logged in is treated like a lost
			// connection; any reply also resets the timer and state.
			ResetCheckConnectionTimer(r.is_success == false && IsLogin);
		}
		
		private void ResetCheckConnectionTimer(bool isLostConnection)
		{
			// A lost heartbeat logs out and schedules a ReLogin, which counts toward RetryTimes.
			if (isLostConnection)
			{
				CyterixDebug.Log (CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "check connection request lost..");
				
				LogoutFromServer();
				StartCoroutine(ReLogin());
			}
			mCheckConnectionState = 0;
			mCheckConnectionTimer = 0;
		}
		
		
		public void ConnectToServer()
		{
			if (mSmartFoxClient != null)
			{
				
				Debug.Log ("ConnectToServer: "+mIP+":"+mPort);
				
				// Clearing the key makes the login wait loop wait for the fresh key from this
				// connection.
				mRandomKey = "";
				
				mSFSStatus = SFSStatus.ON_CONNECT;
				mSmartFoxClient.Connect (mIP, mPort);
				
			}
			else
			{
				mSFSStatus = SFSStatus.CONNECTION_FAILED;
			}
		}
		
		public void LoginToServer(string zone, string name, string pass, bool useRandomKey)
		{
			// Null arguments return without changing the status, so a caller polling for
			// JOINNED_ROOM waits until its own timeout.
			if ((zone == null)||(name == null)||(pass == null))
			{
				return;
			}
			if (useRandomKey)
			{
				// The password sent is the MD5 of the random key followed by the plain password.
				pass = CyterixConvert.Md5Sum(mRandomKey+pass);
			}
			
			CyterixDebug.Log (CyterixDebug.Type.Login, CyterixDebug.Level.Normal, CyterixConvert.StringFormat ("LoginToServer({0}, {1})", zone, name));
			if (mSmartFoxClient != null)
			{
				mSFSStatus = SFSStatus.ON_LOGIN;
				
				mLoginTime = CyterixUtils.GetNowTime();
				
				mSmartFoxClient.Login(zone, name, pass);
			}
			else
			{
				mSFSStatus = SFSStatus.LOGIN_FAILED;
			}
		}
		
		public void DisconnectFromServer(SFSStatus status = SFSStatus.DISCONNECTION)
		{
			Debug.LogError(mSFSStatus);
			
			if (mSmartFoxClient != null && mSmartFoxClient.IsConnected())
			{
				// The status passed in is set before Disconnect so that OnConnectionLost can tell
				// a requested disconnect or a forced logout from an unexpected loss.
				mSFSStatus = status;
				Debug.LogError(mSFSStatus);
				mSmartFoxClient.Disconnect();
				
				Disconnect d = new Disconnect();
				CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_DISCONNECT];
				foreach(OnReceiveFunPtr h in handledList)
				{
					h(d);
				}
			}
			else
			{
				Debug.Log ("NOT_CONNECT");
				// Not being connected is reported as NOT_CONNECT at once, which ends the
				// disconnect wait in Logout.
				mSFSStatus = SFSStatus.NOT_CONNECT;
			}
		}
		
		public void LogoutFromServer()
		{
			if (mSmartFoxClient != null)
			{
				mSFSStatus = SFSStatus.ON_LOGOUT;
				mSmartFoxClient.Logout();
				
			}
		}
		
		public IEnumerator Logout()
		{
			// The logout request is only sent from LOGGEDIN or JOINNED_ROOM; in every other state
			// the coroutine goes straight to disconnecting.
			if (mSFSStatus == SFSStatus.LOGGEDIN || mSFSStatus == SFSStatus.JOINNED_ROOM)
			{
				LogoutFromServer();
				float logoutTime = 0;
				while (mSFSStatus != SFSStatus.LOGGEDOUT)
				{
					// SFSConfig.TIME_OUT is compared with accumulated Time.deltaTime, so it is in
					// seconds; a logout timeout ends the coroutine without disconnecting.
					if (logoutTime >= SFSConfig.TIME_OUT)
					{
						mError = "LOGOUT_TIME_OUT";
						yield break;
					}
					logoutTime += Time.deltaTime;
					yield return false;
				}
				
			}
			
			DisconnectFromServer();
			
			float disconnectTime = 0;
			while (mSFSStatus != SFSStatus.NOT_CONNECT)
			{
				if (disconnectTime >= SFSConfig.TIME_OUT)
				{
					mError = "DISCONNECT_TIME_OUT";
					// A disconnect timeout only records the error and ends the wait.
					break;
				}
				disconnectTime += Time.deltaTime;
				yield return false;
			}
			
		}
		
        public IEnumerator Login (string zone, string name, string pass)
		{
			// Sets new credentials, resets the retry count and runs a first-step login, which
			// cancels any login already in progress.
			mRetryTimer = 0;
			mZone = zone;
			mNick = name;
			mPass = pass;
			
			yield return StartCoroutine(Login(false, true));
		}
		
        /// <summary>
        /// Switches server with a stored password; isFirstStep false keeps the current login index,
        /// always hashes with the random key and always raises EVENT_LOGIN_END.
        /// </summary>
        public IEnumerator Login (string ip, int port, string pass)
		{
			mRetryTimer = 0;
			mIP = ip;
			mPort = port;
			mPass = pass;
			
			yield return StartCoroutine(Login(false, false));
		}
		
		public IEnumerator ChangeServer(string ip, int port)
		{
			yield return StartCoroutine(Login(ip, port, this.mPass));
		}
		
		protected virtual string BenchmarkIdx{get{return "";}}
		
		private string mZone = "";
		private string mNick = "";
		private string mPass = "";
		private int mLoginServerState;
		private int mLoginIdx;
		private IEnumerator Login(bool isReLogin, bool isFirstStep)
		{			
			// mLoginServerState goes back to 0 and OnCustomLogin sets it to 1 or 2; the final wait
			// below needs it to change or an error to appear.
			mLoginServerState = 0;
			if (isFirstStep){
				mLoginIdx ++;
			}
			// Each first-step call increments mLoginIdx, and every loop compares it with this copy
			// so that an older attempt stops when a newer one starts.
			int loginIdx = mLoginIdx;
			bool success = false;
			mError = "";

			// 1. Logout if login already
			Debug.LogWarning(BenchmarkIdx+" Login 1: Logout start");
			yield return StartCoroutine(Logout());
			if (loginIdx != mLoginIdx){ yield break;}
			Debug.LogWarning(BenchmarkIdx+" Login 2: Logout end");
			
			// 2. ConnectToServer
			Debug.LogWarning(BenchmarkIdx+" Login 3: ConnectToServer start");
			if (!mSmartFoxClient.IsConnected())
			{
				ConnectToServer();
			}
			
			// Waits until connected, with a timeout; a failed connection ends the wait because
			// OnConnection sets mError.
			float connTime = 0;
			while(!mSmartFoxClient.IsConnected())
			{
				if (loginIdx != mLoginIdx){ yield break;}
				if (connTime >= SFSConfig.TIME_OUT)
				{
					mError = "CONNECT_TIME_OUT";
				}
				else
				{
					connTime += Time.deltaTime;
				}
				
				if (mError != ""){
					break;
				}
				
				yield return false;
			}
			if (loginIdx != mLoginIdx){ yield break;}
			
			if (mError == "")
			{
				// The optional hook may rewrite nick and password, or clear isContiuneLogin to
				// abort with ACC_VALID_FAILED.
				if (OnBeforeLogin != null)
				{
					CyterixDebug.Log (CyterixDebug.Type.Login, CyterixDebug.Level.Normal, "3-0 OnBeforeLogin");

					BeforeLoginData bld = new BeforeLoginData();
					bld.nick = mNick;
					bld.pass = mPass;
					bld.isContiuneLogin = true;
					Debug.LogWarning(BenchmarkIdx+" Login 3-1: OnBeforeLogin start");
					yield return StartCoroutine(OnBeforeLogin(isReLogin, isFirstStep, mZone, bld));
					Debug.LogWarning(BenchmarkIdx+" Login 3-2: OnBeforeLogin End");
					mNick = bld.nick;
					mPass = bld.pass;
					if (bld.isContiuneLogin == false)
					{
						mError = "ACC_VALID_FAILED";
					}
				}
				Debug.LogWarning(BenchmarkIdx+" Login 4: ConnectToServer end");
				CyterixDebug.Log (CyterixDebug.Type.Login, CyterixDebug.Level.Normal, "4 ConnectToServer end");
				
				// 3. Get Random Key
				while (mRandomKey == "")
				{
					if (loginIdx != mLoginIdx){ yield break;}
					if (mError != ""){
						break;
					}
					yield return false;
				}
				if (loginIdx != mLoginIdx){ yield break;}
				
				if (mError == "")
				{
					Debug.LogWarning(BenchmarkIdx+" Login 5: GetRandomKey end");
					CyterixDebug.Log (CyterixDebug.Type.Login, CyterixDebug.Level.Normal, "5 GetRandomKey end");
					
					// 4. LoginToServer
					Debug.LogWarning(BenchmarkIdx+" Login 6: LoginToServer start");
					// Skips sending a second login request when one is already pending or has
					// succeeded.
					if (mSFSStatus != SFSStatus.ON_LOGIN && mSFSStatus != SFSStatus.LOGGEDIN)
					{
						// Only a first step can send the password without hashing, and only when
						// UseRandomKey is false.
						LoginToServer(mZone, mNick, mPass, isFirstStep ? mUseRandomKey : true);
					}
					
					float loginTime = 0;
					while (mSFSStatus != SFSStatus.JOINNED_ROOM && mSFSStatus != SFSStatus.ON_FORCE_LOGOUT)
					{
						if (loginIdx != mLoginIdx){ yield break;}
						if (loginTime >= SFSConfig.TIME_OUT)
						{
							mError = "LOGIN_TIME_OUT";
						}
						else
						{
							loginTime += Time.deltaTime;
						}
						
						if (mError != ""){
							break;
						}
						
						yield return false;
					}
					// A forced logout ends the attempt without raising EVENT_LOGIN_END or
					// OnLoginLoginServerEnd.
					if (loginIdx != mLoginIdx || mSFSStatus == SFSStatus.ON_FORCE_LOGOUT){ yield break;}
					
					if (mError == "")
					{
						Debug.LogWarning(BenchmarkIdx+" Login 7: LoginToServer end");
						CyterixDebug.Log (CyterixDebug.Type.Login, CyterixDebug.Level.Normal, "6 JOIN end");
						
						// A successful login resets the retry count and the heartbeat.
						success = true;
						mRetryTimer = 0;
						
						ResetCheckConnectionTimer(false);
					}
				}
			}
			if (!success)
			{
				if (!string.IsNullOrEmpty(mError))
				{
					CyterixDebug.Log(CyterixDebug.Type.Login, CyterixDebug.Level.Error, mError);
				}
			}

			// Waits for the login reply to set mLoginServerState, unless an error has already
			// ended the attempt.
			while (mLoginServerState == 0)
			{
				if (loginIdx != mLoginIdx){ yield break;}
				if (mError != ""){
					break;
				}
				
				yield return false;
			}
			
			// EVENT_LOGIN_END is skipped only after a first-step login that received a successful
			// LoginServerResponse, which OnFirstLoginSuccess has already reported.
			if (mLoginServerState == 1  || mLoginServerState == 0 || !isFirstStep)
			{
				// EVENT_LOGIN_END
				LoginEndResponse ler = new LoginEndResponse();
				ler.success = success;
				ler.error = mError;
				ler.isReLogin = isReLogin;
				CyterixSTL.List<OnReceiveFunPtr> handledList = mMessageHandlers[MessageType.EVENT_LOGIN_END];
				foreach(OnReceiveFunPtr h in handledList)
				{
					h(ler);
				}
				
			}
			
			if (OnLoginLoginServerEnd != null)
			{
				OnLoginLoginServerEnd();
			}
		}
		
		private IEnumerator ReLogin()
		{
			// Each call uses one retry; after RetryTimes calls it does nothing, and
			// IsReLoginFailed becomes true.
			if (mRetryTimes > 0)
			{
				if (mRetryTimer < mRetryTimes)
				{
					mRetryTimer ++;
					Debug.LogWarning("Waiting ReLogin: "+mRetryTimer);
					
					yield return new WaitForSeconds(RetryWaitingTime);
					
					// The retry is a first-step login, so it cancels any attempt still running and
					// reuses the stored zone, nick and password.
					StartCoroutine(Login(true, true));
				}
			}
		}
		
		public void OnLoadUrlConfig(SecurityElement configNode)
		{
			// Only a ServerSetup node is read; its IP and Port children replace the connection
			// target, and other children are just logged.
			if(configNode.Tag == "ServerSetup")
			{
				foreach(SecurityElement child in configNode.Children)
				{
					if(child.Tag == "IP")
					{
						IP = child.Text;
					}
					else if(child.Tag == "Port")
					{
						Port = CyterixConvert.ToInt(child.Text);
					}
					
					CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, child.Text);
				}
			}
		}
		
		public void JoinRoom(string name)
		{
			Debug.LogWarning("joinroom , name:"+name);
			mSmartFoxClient.JoinRoom(name, "", false, true);
		}

		/// <summary>
		/// Runs inside Login(bool, bool) after connecting and before waiting for the random key;
		/// Login waits for the returned coroutine to finish.
		/// </summary>
		public delegate IEnumerator OnBeforeLoginFunPtr(bool isReLogin, bool isFirstStep, string mZone, BeforeLoginData data);
		public OnBeforeLoginFunPtr OnBeforeLogin;
		/// <summary>
		/// Passed to OnBeforeLogin; its nick and pass are copied back after the hook finishes, and
		/// isContiuneLogin set to false stops the login.
		/// </summary>
		public class BeforeLoginData
		{
			public string nick;
			public string pass;
			public bool isContiuneLogin = true;
		}
	}
}
