// Stands in for the game server (SmartFoxServer 1.x with the game's extensions): answers stubs/SmartFoxClientAPI's JSON lines on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// One server on 127.0.0.1. The connection-level requests (random key, zone login, logout,
    /// room join) are answered here; extension requests go to the handler registered for their
    /// command name (Handlers.cs). All state sits in memory behind one lock.
    /// </summary>
    public partial class Server
    {
        /// <summary>
        /// Every client shares this one fixed room, and it is the only room listed or joinable,
        /// whereas a SmartFoxServer zone holds the rooms set in its configuration.
        /// </summary>
        public const string RoomName = "main";
        public const int RoomId = 1;

        /// <summary>The client's message encoding setting (SingletonService._IsMessageEncrypt and its type and password).</summary>
        public MessageCodec Codec = new MessageCodec();
        /// <summary>When set, a login whose password carries another version is refused with VERSION_ERROR.</summary>
        public string RequiredVersion = "";
        /// <summary>Accounts (login nick) refused with ACC_LOCK.</summary>
        public List<string> LockedAccounts = new List<string>();
        public string Address = "127.0.0.1";
        public int Port { get; private set; }
        public Action<string> Log = Console.WriteLine;

        private readonly string mDataDir;
        private readonly JsonObject mSettings;
        private readonly JsonObject mPlayerData;
        private readonly object mLock = new object();
        private readonly List<Session> mSessions = new List<Session>();
        private TcpListener mListener;
        private Thread mAcceptThread;
        private int mNextUserId;

        private class Session
        {
            public TcpClient Client;
            public StreamWriter Writer;
            public string RandomKey = "";
            public int UserId = -1;
            public string Nick;
            public Player Player;
            public bool InRoom;
        }

        /// <summary>
        /// dataDir holds settings.json, player.json and optional tables/NAME.json; by default the
        /// GameServerData folder beside this assembly.
        /// </summary>
        public Server(string dataDir = null)
        {
            mDataDir = dataDir ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "GameServerData");
            mSettings = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(mDataDir, "settings.json")));
            mPlayerData = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(mDataDir, "player.json")));
            Codec.Encrypt = (bool)mSettings["Encrypt"];
            Codec.EncryptType = (string)mSettings["EncryptType"];
            Codec.EncryptPassword = (string)mSettings["EncryptPassword"];
            RequiredVersion = (string)mSettings["RequiredVersion"];
            foreach (JsonNode account in (JsonArray)mSettings["LockedAccounts"])
            {
                LockedAccounts.Add((string)account);
            }
            Port = (int)mSettings["Port"];
            RegisterHandlers();
        }

        #region Start and stop
        /// <summary>
        /// Listens on 127.0.0.1:port (0 takes a free port) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            mAcceptThread = new Thread(AcceptLoop);
            mAcceptThread.IsBackground = true;
            mAcceptThread.Start();
            Log("GameServer listening on " + Address + ":" + Port);
            return Port;
        }

        public int Start()
        {
            return Start(Port);
        }

        public void Stop()
        {
            if (mListener == null)
            {
                return;
            }
            mListener.Stop();
            mListener = null;
            lock (mLock)
            {
                foreach (Session s in mSessions)
                {
                    s.Client.Close();
                }
                mSessions.Clear();
            }
            mAcceptThread.Join(2000);
        }

        private void AcceptLoop()
        {
            TcpListener listener = mListener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }
        #endregion

        #region Connection
        private void Serve(TcpClient client)
        {
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            Session s = new Session();
            s.Client = client;
            s.Writer = new StreamWriter(stream, new UTF8Encoding(false));
            // Each message here is one JSON line ending in "\n", whereas SmartFoxServer 1.x ends
            // each message with a zero byte.
            s.Writer.NewLine = "\n";
            lock (mLock)
            {
                mSessions.Add(s);
            }
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The same port answers the client's downloads by URL (Files.cs).
                    if (line.StartsWith("GET "))
                    {
                        ServeFile(reader, stream, line);
                        break;
                    }
                    JsonObject request = (JsonObject)JsonNode.Parse(line);
                    lock (mLock)
                    {
                        try
                        {
                            HandleRequest(s, request);
                        }
                        catch (Exception e)
                        {
                            Log("GameServer: request failed: " + line + "\n" + e);
                        }
                    }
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
                lock (mLock)
                {
                    mSessions.Remove(s);
                }
                client.Close();
            }
        }

        private void Send(Session s, JsonObject message)
        {
            try
            {
                s.Writer.WriteLine(message.ToJsonString());
                s.Writer.Flush();
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void HandleRequest(Session s, JsonObject request)
        {
            switch ((string)request["c"])
            {
                case "rndK":
                    s.RandomKey = Guid.NewGuid().ToString("N").Substring(0, 16);
                    Send(s, new JsonObject { ["e"] = "rndK", ["key"] = s.RandomKey });
                    break;
                case "login":
                    ZoneLogin(s, (string)request["zone"], (string)request["nick"], (string)request["pass"]);
                    break;
                case "logout":
                    Log("GameServer: logout " + s.Nick);
                    s.InRoom = false;
                    s.Player = null;
                    s.Nick = null;
                    Send(s, new JsonObject { ["e"] = "logout" });
                    break;
                case "joinRoom":
                    JoinRoom(s, (string)request["room"]);
                    break;
                case "xt":
                    Extension(s, (string)request["xt"], (string)request["cmd"], (JsonObject)request["p"]);
                    break;
                default:
                    Log("GameServer: unknown request " + request.ToJsonString());
                    break;
            }
        }
        #endregion

        #region Login sequence
        /// <summary>
        /// Answered with the extension LoginResponse (never the plain login event, which would
        /// leave the client's extension login unanswered), then the room list.
        /// </summary>
        private void ZoneLogin(Session s, string zone, string nick, string pass)
        {
            Log("GameServer: login " + nick + " zone " + zone);
            string error = "";
            if (LockedAccounts.Contains(nick))
            {
                error = "ACC_LOCK";
            }
            else if (!string.IsNullOrEmpty(RequiredVersion) && !HasRequiredVersion(s, nick, pass))
            {
                error = "VERSION_ERROR";
            }

            JsonObject response = new JsonObject
            {
                ["_class"] = "LoginResponse",
                ["success"] = error == "",
                ["error"] = error,
                ["userId"] = -1,
                ["account"] = nick,
                ["account_id"] = -1,
                ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["nonce"] = 0,
                ["time_zone"] = 0,
            };
            if (error != "")
            {
                Reply(s, null, response);
                return;
            }

            Player player = GetOrCreatePlayer(nick);
            s.Nick = nick;
            s.Player = player;
            s.UserId = ++mNextUserId;
            response["userId"] = s.UserId;
            response["account_id"] = player.AccountId;
            Reply(s, null, response);

            Send(s, new JsonObject { ["e"] = "rmList", ["rooms"] = new JsonArray(RoomInfo()) });
        }

        /// <summary>
        /// The password carries the client's version (GetLoginPasswordParameters): readable, or as
        /// the client hashes it with the session's random key, the MD5 of the key and the machine
        /// login's text (no token).
        /// </summary>
        private bool HasRequiredVersion(Session s, string nick, string pass)
        {
            if (pass.Contains("&version="))
            {
                return pass.Substring(pass.IndexOf("&version=") + 9).Split('&')[0] == RequiredVersion;
            }
            string text = s.RandomKey + "password=&action=login&nick=" + nick + "&logintype=machine&quicklogintype=normal&version=" + RequiredVersion;
            return pass == Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private JsonObject RoomInfo()
        {
            JsonArray users = new JsonArray();
            foreach (Session other in mSessions)
            {
                if (other.InRoom)
                {
                    users.Add(new JsonObject { ["id"] = other.UserId, ["name"] = other.Nick });
                }
            }
            return new JsonObject { ["id"] = RoomId, ["name"] = RoomName, ["priv"] = false, ["users"] = users };
        }

        private void JoinRoom(Session s, string room)
        {
            // A refused join is only logged and the client gets no answer, whereas SmartFoxServer
            // sends back a join error that the client raises as a failed room join.
            if (s.Player == null || (room != RoomName && room != RoomId.ToString()))
            {
                Log("GameServer: join of room '" + room + "' refused");
                return;
            }
            s.InRoom = true;
            Send(s, new JsonObject { ["e"] = "joinOK", ["room"] = RoomInfo() });
        }
        #endregion

        #region Extension messages
        private delegate void Handler(Session s, JsonObject request);

        private readonly Dictionary<string, Handler> mHandlers = new Dictionary<string, Handler>();

        private void Extension(Session s, string xtName, string cmd, JsonObject parameters)
        {
            JsonObject request = Codec.Decode(parameters);
            Handler handler;
            if (!mHandlers.TryGetValue(cmd, out handler))
            {
                Log("GameServer: no answer for " + xtName + "/" + cmd + " " + request.ToJsonString());
                return;
            }
            Log("GameServer: " + xtName + "/" + cmd);
            if (s.Player != null)
            {
                // The restoring resources are brought up to date before any handler reads or changes them.
                RestoreResources(s.Player);
            }
            handler(s, request);
        }

        /// <summary>
        /// Sends one response object: fields written plain (arrays as JsonArray), with _class set;
        /// the request's _guid is echoed ("" when none, so the client always finds the key).
        /// </summary>
        private void Reply(Session s, JsonObject request, JsonObject response)
        {
            JsonNode guid = request == null ? null : request["_guid"];
            response["_guid"] = guid == null ? "" : (string)guid;
            Send(s, new JsonObject { ["e"] = "xt", ["o"] = Codec.Encode(response) });
        }
        #endregion
    }
}
