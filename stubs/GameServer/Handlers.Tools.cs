// Stands in for the game server's cheat extension (CheatService): the cheat console's requests change the one player's state.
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
    }
}
