// Stands in for SmartFoxClientAPI.SmartFoxClient (SmartFoxServer 1.x client): JSON lines over TCP to stubs/GameServer, events queued for ProcessEventQueue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using SmartFoxClientAPI.Data;
using SmartFoxClientAPI.Logging;

namespace SmartFoxClientAPI
{
    /// <summary>
    /// The wire, one JSON object a line each way:
    /// client to server {"c":"rndK"}, {"c":"login","zone","nick","pass"}, {"c":"logout"},
    /// {"c":"joinRoom","room","pword"}, {"c":"xt","xt","cmd","type","p":{parameters as handed over}};
    /// server to client {"e":"rndK","key"}, {"e":"login","success","name","error"}, {"e":"logout"},
    /// {"e":"rmList","rooms":[room]}, {"e":"joinOK","room":room}, {"e":"xt","o":{...}},
    /// {"e":"admin","message"}, where room is {"id","name","priv","users":[{"id","name"}]}.
    /// </summary>
    public class SmartFoxClient
    {
        public bool runInQueueMode = false;
        public int myUserId = -1;
        public string myUserName = "";

        private readonly Logger mLogger;
        private readonly Queue<SFSEvent> mEventQueue = new Queue<SFSEvent>();
        private readonly object mSendLock = new object();

        private TcpClient mTcpClient;
        private StreamWriter mWriter;
        private Thread mReadThread;
        private volatile bool mIsConnected;
        private volatile Room mActiveRoom;

        public SmartFoxClient(bool debug)
        {
            mLogger = new Logger(this, debug);
        }

        #region Connection
        /// <summary>
        /// Connects on a thread of its own; onConnection tells the outcome, and the same thread
        /// then reads the server's lines until the connection ends.
        /// </summary>
        public void Connect(string ip, int port)
        {
            mReadThread = new Thread(() => Run(ip, port));
            mReadThread.IsBackground = true;
            mReadThread.Start();
        }

        public bool IsConnected()
        {
            return mIsConnected;
        }

        /// <summary>
        /// Raises onConnectionLost for the disconnection, and the reading thread raises it once
        /// more when it sees the socket closed.
        /// </summary>
        public void Disconnect()
        {
            TcpClient tcpClient = mTcpClient;
            if (tcpClient == null)
            {
                return;
            }
            mTcpClient = null;
            mIsConnected = false;
            mActiveRoom = null;
            RaiseEvent(SFSEvent.OnConnectionLostEvent);
            tcpClient.Close();
            if (mReadThread != null && mReadThread != Thread.CurrentThread)
            {
                mReadThread.Join(2000);
            }
        }

        private void Run(string ip, int port)
        {
            TcpClient tcpClient = new TcpClient();
            StreamReader reader;
            try
            {
                tcpClient.NoDelay = true;
                tcpClient.Connect(ip, port);
                NetworkStream stream = tcpClient.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (mSendLock)
                {
                    mWriter = new StreamWriter(stream, new UTF8Encoding(false));
                    mWriter.NewLine = "\n";
                }
            }
            catch (Exception e)
            {
                tcpClient.Close();
                RaiseEvent(SFSEvent.OnConnectionEvent, "success", false, "error", e.Message);
                return;
            }
            mTcpClient = tcpClient;
            mIsConnected = true;
            RaiseEvent(SFSEvent.OnConnectionEvent, "success", true, "error", null);

            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    mLogger.Debug("[ RECEIVED ]: " + line);
                    HandleMessage(JsonMapper.ToObject(line));
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                if (mTcpClient == tcpClient)
                {
                    mTcpClient = null;
                    mIsConnected = false;
                    mActiveRoom = null;
                    tcpClient.Close();
                }
                RaiseEvent(SFSEvent.OnConnectionLostEvent);
            }
        }

        private void Send(Hashtable message)
        {
            string line = JsonMapper.ToJson(message);
            lock (mSendLock)
            {
                if (!mIsConnected || mWriter == null)
                {
                    mLogger.Debug("[ WARNING ] not connected, not sent: " + line);
                    return;
                }
                mLogger.Debug("[ Sending ]: " + line);
                try
                {
                    mWriter.WriteLine(line);
                    mWriter.Flush();
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
        #endregion

        #region Requests
        public void GetRandomKey()
        {
            Send(new Hashtable { { "c", "rndK" } });
        }

        public void Login(string zone, string name, string pass)
        {
            Send(new Hashtable { { "c", "login" }, { "zone", zone }, { "nick", name }, { "pass", pass } });
        }

        public void Logout()
        {
            Send(new Hashtable { { "c", "logout" } });
        }

        /// <summary>
        /// room is the room's name or id.
        /// </summary>
        public void JoinRoom(object room, string pword, bool isSpectator, bool dontLeave)
        {
            // isSpectator and dontLeave are ignored, so this stub never joins as a spectator and
            // never keeps the previous room, which the real client does when asked.
            Send(new Hashtable { { "c", "joinRoom" }, { "room", room.ToString() }, { "pword", pword } });
        }

        public Room GetActiveRoom()
        {
            return mActiveRoom;
        }

        /// <summary>
        /// The parameters travel as they are handed over (nested dictionaries become objects).
        /// </summary>
        public void SendXtMessage(string xtName, string cmd, ICollection paramObj, string type)
        {
            // Here type is only passed along and the parameters always travel as JSON, whereas the
            // real client encodes them as XML, JSON or a string according to type.
            Send(new Hashtable { { "c", "xt" }, { "xt", xtName }, { "cmd", cmd }, { "type", type }, { "p", paramObj } });
        }
        #endregion

        #region Events
        private void HandleMessage(JsonData message)
        {
            switch ((string)message["e"])
            {
                case "rndK":
                    RaiseEvent(SFSEvent.OnRandomKeyEvent, "key", (string)message["key"]);
                    break;
                case "login":
                    RaiseEvent(SFSEvent.OnLoginEvent, "success", (bool)message["success"], "name", (string)message["name"], "error", (string)message["error"]);
                    break;
                case "logout":
                    mActiveRoom = null;
                    RaiseEvent(SFSEvent.OnLogoutEvent);
                    break;
                case "rmList":
                    Hashtable roomList = new Hashtable();
                    foreach (JsonData roomData in message["rooms"])
                    {
                        Room room = ToRoom(roomData);
                        roomList[room.mId] = room;
                    }
                    RaiseEvent(SFSEvent.OnRoomListUpdateEvent, "roomList", roomList);
                    break;
                case "joinOK":
                    Room joined = ToRoom(message["room"]);
                    mActiveRoom = joined;
                    RaiseEvent(SFSEvent.OnJoinRoomEvent, "room", joined);
                    break;
                case "xt":
                    // The type handed out is always "json" in this stub, whatever the server's
                    // reply held.
                    RaiseEvent(SFSEvent.OnExtensionResponseEvent, "dataObj", message["o"], "type", "json");
                    break;
                case "admin":
                    RaiseEvent(SFSEvent.OnAdminMessageEvent, "message", (string)message["message"]);
                    break;
            }
        }

        private static Room ToRoom(JsonData roomData)
        {
            Room room = new Room((int)roomData["id"], (string)roomData["name"], (bool)roomData["priv"]);
            foreach (JsonData userData in roomData["users"])
            {
                room.AddUser(new User((int)userData["id"], (string)userData["name"]));
            }
            return room;
        }

        /// <summary>
        /// In queue mode the event waits for ProcessEventQueue; otherwise it is handed out at once,
        /// on the calling thread.
        /// </summary>
        internal void RaiseEvent(string type, params object[] keyValues)
        {
            Hashtable parameters = new Hashtable();
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                parameters[keyValues[i]] = keyValues[i + 1];
            }
            SFSEvent evt = new SFSEvent(type, parameters);
            if (runInQueueMode)
            {
                lock (mEventQueue)
                {
                    mEventQueue.Enqueue(evt);
                }
            }
            else
            {
                evt.Dispatch(this);
            }
        }

        /// <summary>
        /// Hands out the queued events in arrival order, on the caller's thread.
        /// </summary>
        public void ProcessEventQueue()
        {
            while (true)
            {
                SFSEvent evt;
                lock (mEventQueue)
                {
                    if (mEventQueue.Count == 0)
                    {
                        return;
                    }
                    evt = mEventQueue.Dequeue();
                }
                evt.Dispatch(this);
            }
        }
        #endregion
    }
}
