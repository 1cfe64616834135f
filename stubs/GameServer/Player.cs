// Stands in for the game server's player database: one account's per-player tables, kept in memory.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Player
    {
        public int AccountId;
        public string Nick;
        /// <summary>Table name to rows, each row its plain column values.</summary>
        public Dictionary<string, List<JsonObject>> Tables = new Dictionary<string, List<JsonObject>>();
    }
}
