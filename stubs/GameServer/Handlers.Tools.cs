// Stands in for the game server's cheat and benchmark extensions (CheatService, GameBenchmarkService) and its log upload page: the cheat console's requests change the one player's state; the benchmark clients' requests are answered on theirs.
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The resources that EVENT_CHEAT_ADDRESOURCE's four amounts add to, in the resource table's order.</summary>
        private static readonly string[] CheatResources = { "gem", "coin", "action_point", "friend_point" };

        partial void RegisterTools()
        {
            mHandlers["EVENT_CHEAT_ADDRESOURCE"] = CheatAddResource;
            mHandlers["EVENT_CHEAT_ADDPET"] = CheatAddPet;
            mHandlers["EVENT_BENCHMARK"] = Benchmark;
            mHandlers["EVENT_DELETE_PLAYER_DATA"] = DeletePlayerData;
        }

        #region Cheats
        /// <summary>CheatRequest{stringParam[4]}: the amounts of gem, coin, action_point and friend_point added to player_misc.</summary>
        private void CheatAddResource(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_CHEAT_ADDRESOURCE"))
            {
                return;
            }
            string[] param = CheatParams(request);
            JsonObject misc = s.Player.Tables["player_misc"][0];
            for (int i = 0; i < CheatResources.Length && i < param.Length; i++)
            {
                misc[CheatResources[i]] = int.Parse(MessageCodec.ToText(misc[CheatResources[i]])) + int.Parse(param[i]);
            }
            Log("GameServer: cheat add resource " + string.Join(",", param));
            Reply(s, request, new JsonObject { ["_class"] = "CheatResponse", ["mCustomMessageType"] = "EVENT_CHEAT_ADDRESOURCE", ["result"] = 0 });
        }

        /// <summary>CheatRequest{stringParam[1]}: a new player_pet of that pet id.</summary>
        private void CheatAddPet(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_CHEAT_ADDPET"))
            {
                return;
            }
            string[] param = CheatParams(request);
            JsonObject pet = NewRow(s.Player, "player_pet", (JsonObject)mPlayerData["StarterPets"][0]);
            pet["pet_id"] = int.Parse(param[0]);
            s.Player.Tables["player_pet"].Add(pet);
            Log("GameServer: cheat add pet " + param[0]);
            Reply(s, request, new JsonObject { ["_class"] = "CheatResponse", ["mCustomMessageType"] = "EVENT_CHEAT_ADDPET", ["result"] = 0 });
        }

        /// <summary>stringParam as the client sends an array: an object keyed "0", "1", ...</summary>
        private static string[] CheatParams(JsonObject request)
        {
            JsonObject list = request["stringParam"] as JsonObject ?? new JsonObject();
            string[] param = new string[list.Count];
            for (int i = 0; i < param.Length; i++)
            {
                param[i] = MessageCodec.ToText(list[i.ToString()]);
            }
            return param;
        }
        #endregion

        #region Benchmark
        /// <summary>BenchmarkRequest{benchmark_type}: the same class back with the type and error 0, after the step's preparation (BuyItem stocks store 1); the step then runs as the game's own request.</summary>
        private void Benchmark(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_BENCHMARK"))
            {
                return;
            }
            string type = MessageCodec.ToText(request["benchmark_type"]);
            Log("GameServer: benchmark " + type + " for " + s.Player.Nick);
            if (type == "BuyItem")
            {
                // The store the buy step buys from (BuyItemBenchmark's store 1) gets its stock.
                RefreshStoreItem(s, new JsonObject { ["shop_store_id"] = 1 });
            }
            Reply(s, request, new JsonObject { ["_class"] = "BenchmarkRequest", ["benchmark_type"] = request["benchmark_type"]?.DeepClone(), ["error"] = 0 });
        }

        /// <summary>DeletePlayerDataRequest: the account's character and belongings go, the next login finds a new player; DeletePlayerDataResponse{error_message 0}.</summary>
        private void DeletePlayerData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_DELETE_PLAYER_DATA"))
            {
                return;
            }
            mPlayers.Remove(s.Player.Nick);
            s.Player = GetOrCreatePlayer(s.Player.Nick);
            Reply(s, request, new JsonObject { ["_class"] = "DeletePlayerDataResponse", ["error_message"] = 0 });
        }
        #endregion

        #region Log upload
        /// <summary>DebugService.SaveToServer's GET LogServerUrl?account_id=..&amp;unity_console=...: the log entries ("$"-joined) are printed; answers "OK".</summary>
        private string LogUpload(string url)
        {
            string account = "", console = "";
            foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
            {
                string[] field = pair.Split('=', 2);
                if (field[0] == "account_id")
                {
                    account = System.Uri.UnescapeDataString(field[1]);
                }
                if (field[0] == "unity_console")
                {
                    console = System.Uri.UnescapeDataString(field[1]);
                }
            }
            Log("GameServer: log upload from account " + account + ": " + console.Split('$').Length + " entries");
            return "OK";
        }
        #endregion
    }
}
