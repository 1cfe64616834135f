// Stands in for the game server's extension handlers: one method per command name the client sends.
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private readonly Dictionary<string, Player> mPlayers = new Dictionary<string, Player>();
        private int mNextAccountId = 1;
        private int mNextRowId = 1;

        /// <summary>
        /// Command names as the client sends them: the MessageType or CustomMessageType member name.
        /// </summary>
        private void RegisterHandlers()
        {
            mHandlers["EVENT_CHECK_CONNECTION"] = CheckConnection;
            mHandlers["LoadPlayerData"] = LoadPlayerData;
            mHandlers["CreatePlayerData"] = CreatePlayerData;
            mHandlers["TABLE_DOWNLOAD"] = TableDownload;
            mHandlers["TABLE_ACTION"] = TableAction;
            mHandlers["EVENT_LOG_TO_SERVER"] = LogToServer;
            RegisterScreens();
            RegisterBattle();
            RegisterGoods();
            RegisterSocial();
            RegisterOutside();
            RegisterTools();
        }

        // Each job area answers its own commands in Handlers.<Area>.cs.
        partial void RegisterScreens();
        partial void RegisterBattle();
        partial void RegisterGoods();
        partial void RegisterSocial();
        partial void RegisterOutside();
        partial void RegisterTools();

        #region Players
        private Player GetOrCreatePlayer(string nick)
        {
            Player player;
            if (mPlayers.TryGetValue(nick, out player))
            {
                return player;
            }
            player = new Player();
            player.Nick = nick;
            player.AccountId = mNextAccountId++;
            foreach (var table in (JsonObject)mPlayerData["NewPlayer"])
            {
                List<JsonObject> rows = new List<JsonObject>();
                foreach (JsonNode row in (JsonArray)table.Value)
                {
                    rows.Add(NewRow(player, table.Key, (JsonObject)row));
                }
                player.Tables[table.Key] = rows;
            }
            // Its own invite code, nine digits as the client's entry boxes take them.
            player.Tables["player_data"][0]["invite_code"] = (100000000 + player.AccountId).ToString();
            mPlayers[nick] = player;
            Log("GameServer: new account " + player.AccountId + " for " + nick);
            return player;
        }

        /// <summary>
        /// A copy of the template row for this account; a table keyed by id gets a new id.
        /// </summary>
        private JsonObject NewRow(Player player, string table, JsonObject template)
        {
            JsonObject row = (JsonObject)template.DeepClone();
            row["account_id"] = player.AccountId;
            if (KeyColumn(table) == "id")
            {
                row["id"] = mNextRowId++;
            }
            return row;
        }

        private string KeyColumn(string table)
        {
            JsonNode key = mPlayerData["TableKeys"][table];
            return key == null ? "id" : (string)key;
        }

        private JsonObject FindRow(List<JsonObject> rows, string keyColumn, string key)
        {
            foreach (JsonObject row in rows)
            {
                if (MessageCodec.ToText(row[keyColumn]) == key)
                {
                    return row;
                }
            }
            return null;
        }

        private static JsonObject TableInfo(string name, IEnumerable<JsonObject> rows)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject row in rows)
            {
                list.Add(row.DeepClone());
            }
            return new JsonObject { ["table_name"] = name, ["table_row_list"] = list };
        }

        private static JsonArray PlayerTableInfos(Player player)
        {
            JsonArray infos = new JsonArray();
            foreach (var table in player.Tables)
            {
                infos.Add(TableInfo(table.Key, table.Value));
            }
            return infos;
        }

        /// <summary>
        /// The player-info form of LoadPlayerDataResponse (is_only_table false), as sent on load
        /// and inside CreatePlayerDataResponse.
        /// </summary>
        private JsonObject PlayerInfo(Player player)
        {
            JsonObject info = (JsonObject)mPlayerData["LoadPlayerData"].DeepClone();
            info["is_only_table"] = false;
            info["error"] = 0;
            info["table_info"] = PlayerTableInfos(player);
            return info;
        }

        private bool IsLoggedIn(Session s, string cmd)
        {
            if (s.Player == null)
            {
                Log("GameServer: " + cmd + " before login, no answer");
            }
            return s.Player != null;
        }
        #endregion

        #region Handlers
        /// <summary>CheckConnectionRequest: CheckConnectionResponse{is_success}.</summary>
        private void CheckConnection(Session s, JsonObject request)
        {
            Reply(s, request, new JsonObject { ["_class"] = "CheckConnectionResponse", ["is_success"] = s.Player != null });
        }

        /// <summary>
        /// LoadPlayerDataRequest: two LoadPlayerDataResponse, first the per-player tables
        /// (is_only_table true), then the player info with the tables again (is_only_table false).
        /// A player without a nickname is new: the client goes on to create it.
        /// </summary>
        private void LoadPlayerData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadPlayerData"))
            {
                return;
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "LoadPlayerDataResponse",
                ["is_only_table"] = true,
                ["error"] = 0,
                ["table_info"] = PlayerTableInfos(s.Player),
            });
            JsonObject info = PlayerInfo(s.Player);
            info["_class"] = "LoadPlayerDataResponse";
            Reply(s, request, info);
        }

        /// <summary>
        /// CreatePlayerDataRequest{nickname, gender}: CreatePlayerDataResponse{error_message,
        /// player_data}; -1 when another account has the nickname. The new player gets the
        /// starter pets, the first one as main pet and in team 1.
        /// </summary>
        private void CreatePlayerData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "CreatePlayerData"))
            {
                return;
            }
            string nickname = (string)request["nickname"] ?? "";
            foreach (Player other in mPlayers.Values)
            {
                if (other != s.Player && (string)other.Tables["player_data"][0]["nickname"] == nickname)
                {
                    Reply(s, request, new JsonObject { ["_class"] = "CreatePlayerDataResponse", ["error_message"] = -1 });
                    return;
                }
            }

            Player player = s.Player;
            JsonObject data = player.Tables["player_data"][0];
            data["nickname"] = nickname;
            player.Tables["player_misc"][0]["gender"] = MessageCodec.ToText(request["gender"]);
            int mainPetId = 0;
            foreach (JsonNode template in (JsonArray)mPlayerData["StarterPets"])
            {
                JsonObject pet = NewRow(player, "player_pet", (JsonObject)template);
                player.Tables["player_pet"].Add(pet);
                if (mainPetId == 0)
                {
                    mainPetId = (int)pet["id"];
                }
            }
            data["main_pet_id"] = mainPetId;
            JsonObject team = NewRow(player, "player_pet_team", new JsonObject());
            team["team_id"] = 1;
            team["pet1_id"] = mainPetId;
            player.Tables["player_pet_team"].Add(team);
            Log("GameServer: created player " + nickname + " (account " + player.AccountId + ")");

            Reply(s, request, new JsonObject
            {
                ["_class"] = "CreatePlayerDataResponse",
                ["error_message"] = 0,
                ["player_data"] = PlayerInfo(player),
            });
        }

        /// <summary>
        /// TableDownloadRequest{load_type, table_name, table_class, query_string}:
        /// TableDownloadResponse{table_info, load_type, package_count 1}. Rows come from the
        /// player's tables, else from tables/NAME.json ({"Column":[...],"Value":[[...]]}), else
        /// none; a query "column = value;" keeps the matching rows.
        /// </summary>
        private void TableDownload(Session s, JsonObject request)
        {
            string tableName = (string)request["table_name"];
            List<JsonObject> rows;
            if (s.Player == null || !s.Player.Tables.TryGetValue(tableName, out rows))
            {
                rows = LoadTableFile(tableName);
            }
            string query = (string)request["query_string"];
            if (!string.IsNullOrEmpty(query) && query.Contains("="))
            {
                string column = query.Substring(0, query.IndexOf('=')).Trim();
                string value = query.Substring(query.IndexOf('=') + 1).Trim().TrimEnd(';').Trim();
                rows = rows.FindAll(row => MessageCodec.ToText(row[column]) == value);
            }
            JsonObject info = TableInfo(tableName, rows);
            info["table_class"] = (string)request["table_class"] ?? "";
            Reply(s, request, new JsonObject
            {
                ["_class"] = "TableDownloadResponse",
                ["table_info"] = info,
                ["load_type"] = (string)request["load_type"],
                ["package_count"] = 1,
            });
        }

        private List<JsonObject> LoadTableFile(string tableName)
        {
            return ReadTableFile(Path.Combine(mDataDir, "tables", tableName + ".json"));
        }

        /// <summary>
        /// A table file {"Column":[...],"Value":[[...]]} as rows with plain column names; none when the file is missing.
        /// </summary>
        private static List<JsonObject> ReadTableFile(string path)
        {
            List<JsonObject> rows = new List<JsonObject>();
            if (!File.Exists(path))
            {
                return rows;
            }
            JsonObject file = (JsonObject)JsonNode.Parse(File.ReadAllText(path));
            JsonArray columns = (JsonArray)file["Column"];
            foreach (JsonNode values in (JsonArray)file["Value"])
            {
                JsonObject row = new JsonObject();
                for (int i = 0; i < columns.Count; i++)
                {
                    row[(string)columns[i]] = values[i] == null ? null : values[i].DeepClone();
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// TableActionRequest{TableName, mLogs[{type, row}]}: applies TABLE_INSERT, TABLE_UPDATE
        /// and TABLE_DELETE to the player's table and answers TableActionResponse{TableName,
        /// mLogs[{type, row}]} with the stored rows (an insert without a key gets one), each with
        /// the client's Guid.
        /// </summary>
        private void TableAction(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "TABLE_ACTION"))
            {
                return;
            }
            string tableName = (string)request["TableName"];
            List<JsonObject> rows;
            if (!s.Player.Tables.TryGetValue(tableName, out rows))
            {
                rows = new List<JsonObject>();
                s.Player.Tables[tableName] = rows;
            }
            string keyColumn = KeyColumn(tableName);
            JsonArray logs = new JsonArray();
            JsonObject requestLogs = request["mLogs"] as JsonObject ?? new JsonObject();
            for (int i = 0; i < requestLogs.Count; i++)
            {
                JsonObject log = (JsonObject)requestLogs[i.ToString()];
                string type = (string)log["type"];
                JsonObject row = (JsonObject)log["row"].DeepClone();
                JsonNode guid = row["Guid"];
                row.Remove("Guid");
                string key = MessageCodec.ToText(row[keyColumn]);
                JsonObject stored = FindRow(rows, keyColumn, key);
                switch (type)
                {
                    case "TABLE_INSERT":
                        if (stored != null || key == "" || key == "-1")
                        {
                            row[keyColumn] = keyColumn == "account_id" ? s.Player.AccountId : mNextRowId++;
                        }
                        rows.Add(row);
                        stored = row;
                        break;
                    case "TABLE_UPDATE":
                        if (stored == null)
                        {
                            stored = row;
                            rows.Add(row);
                        }
                        foreach (var field in row)
                        {
                            stored[field.Key] = field.Value == null ? null : field.Value.DeepClone();
                        }
                        break;
                    case "TABLE_DELETE":
                        if (stored != null)
                        {
                            rows.Remove(stored);
                        }
                        stored = row;
                        break;
                    default:
                        stored = row;
                        break;
                }
                JsonObject ackRow = (JsonObject)stored.DeepClone();
                ackRow["Guid"] = guid == null ? "" : guid.DeepClone();
                logs.Add(new JsonObject { ["type"] = type, ["row"] = ackRow });
            }
            Reply(s, request, new JsonObject { ["_class"] = "TableActionResponse", ["TableName"] = tableName, ["mLogs"] = logs });
        }

        /// <summary>LogObject{message} (PlayerLogService): written to the server's log, no answer.</summary>
        private void LogToServer(Session s, JsonObject request)
        {
            Log("GameServer: client log (" + s.Nick + "): " + (string)request["message"]);
        }
        #endregion
    }
}
