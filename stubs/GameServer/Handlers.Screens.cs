// Stands in for the game server's adventure handlers: the areas, places and missions the world map opens.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>
        /// New accounts start with the tutorial mission (10111, its row in the first LoadPlayerData's
        /// player_mission table), which the menu then starts by itself. Off unless set (a test, or
        /// the settings' NewPlayerTutorial), as most runs skip the tutorial.
        /// </summary>
        public bool NewPlayerTutorial;

        partial void RegisterScreens()
        {
            NewPlayerTutorial = mSettings["NewPlayerTutorial"] != null && (bool)mSettings["NewPlayerTutorial"];
            var loadPlayer = mHandlers["LoadPlayerData"];
            mHandlers["LoadPlayerData"] = (s, request) =>
            {
                if (NewPlayerTutorial && s.Player != null && !s.Player.Tables.ContainsKey("player_mission"))
                {
                    JsonObject teach = NewRow(s.Player, "player_mission", new JsonObject
                    {
                        ["id"] = mNextRowId++, ["mission_id"] = 10111, ["star"] = 0, ["clear_count"] = 0, ["clear_date"] = 0,
                        ["vip_elite_count"] = 0, ["vip_elite_date"] = 0, ["state"] = 0, ["_start_left_time"] = 0, ["_end_left_time"] = 0,
                    });
                    s.Player.Tables["player_mission"] = new List<JsonObject> { teach };
                }
                loadPlayer(s, request);
            };
            mHandlers["EVENT_START_ADVENTURE"] = StartAdventure;
            mHandlers["EVENT_GET_PLAYER_MISSION_LIST"] = GetPlayerMissionList;
            mHandlers["EVENT_GET_PLAYER_EVENT_MISSION_LIST"] = GetPlayerEventMissionList;
        }

        #region Missions
        /// <summary>
        /// An area is locked while the player's level is below its level or its bf_mission_id (the
        /// mission to clear before it) is not cleared.
        /// </summary>
        private bool IsAreaLocked(Player player, JsonObject area)
        {
            int level = Int(player.Tables["player_data"][0]["player_level"]);
            int before = Int(area["bf_mission_id"]);
            return level < Int(area["level"]) || (before != 0 && !IsMissionCleared(player, before));
        }

        private bool IsMissionCleared(Player player, int missionId)
        {
            JsonObject row = FindRow(PlayerMissions(player), "mission_id", missionId.ToString());
            return row != null && Int(row["clear_date"]) > 0;
        }

        /// <summary>Each player's missions, kept here: the client's player_mission table is keyed by account, so LoadPlayerData only carries the tutorial mission.</summary>
        private readonly Dictionary<Player, List<JsonObject>> mMissions = new Dictionary<Player, List<JsonObject>>();

        /// <summary>
        /// The player's mission rows, starting from the ones the account was created with (the tutorial mission).
        /// An Every_Day_Limit mission's tries start again at the server's daily reset (midnight UTC): a row not
        /// cleared and with no try bought since then has its clear_count and vip_elite_count back at 0.
        /// </summary>
        private List<JsonObject> PlayerMissions(Player player)
        {
            List<JsonObject> rows;
            if (!mMissions.TryGetValue(player, out rows))
            {
                rows = new List<JsonObject>();
                List<JsonObject> created;
                if (player.Tables.TryGetValue("player_mission", out created))
                {
                    rows.AddRange(created);
                }
                mMissions[player] = rows;
            }
            int dayStart = ArenaUpdateTime() - 86400;
            foreach (JsonObject row in rows)
            {
                if ((string)MissionOf(this, row)["limit_type"] == "Every_Day_Limit" && Math.Max(Int(row["clear_date"]), Int(row["vip_elite_date"])) < dayStart)
                {
                    row["clear_count"] = 0;
                    row["vip_elite_count"] = 0;
                }
            }
            return rows;
        }

        /// <summary>
        /// The player's missions as the client keeps them: in an unlocked area (the tutorial place
        /// always), a place's first mission is open, and each next one opens once the one before it
        /// is cleared. An open mission gets its player_mission row (state 0); a cleared main or story
        /// mission is finished (state 1), others stay open to be played again.
        /// </summary>
        private List<JsonObject> OpenMissions(Player player)
        {
            List<JsonObject> open = new List<JsonObject>();
            List<JsonObject> missions = new List<JsonObject>(Static("mission"));
            missions.Sort((a, b) => Int(a["id"]).CompareTo(Int(b["id"])));
            Dictionary<int, bool> placeOpen = new Dictionary<int, bool>();
            foreach (JsonObject mission in missions)
            {
                int missionId = Int(mission["id"]);
                int placeId = Int(mission["place_id"]);
                bool opened;
                if (!placeOpen.TryGetValue(placeId, out opened))
                {
                    JsonObject place = StaticRow("place", "id", placeId);
                    JsonObject area = place == null ? null : StaticRow("area", "id", Int(place["area_id"]));
                    opened = placeId == TeachMissionPlace || (area != null && !IsAreaLocked(player, area));
                }
                if (!opened)
                {
                    placeOpen[placeId] = false;
                    continue;
                }
                JsonObject row = FindRow(PlayerMissions(player), "mission_id", missionId.ToString());
                if (row == null)
                {
                    row = NewRow(player, "player_mission", new JsonObject
                    {
                        ["mission_id"] = missionId, ["star"] = 0, ["clear_count"] = 0, ["clear_date"] = 0,
                        ["vip_elite_count"] = 0, ["vip_elite_date"] = 0, ["state"] = 0,
                        ["_start_left_time"] = 0, ["_end_left_time"] = 0,
                    });
                    row["id"] = mNextRowId++;
                    PlayerMissions(player).Add(row);
                }
                string type = (string)mission["mission_type"];
                bool cleared = Int(row["clear_date"]) > 0;
                row["state"] = cleared && (type == "MAIN" || type == "STORY") ? 1 : 0;
                open.Add(row);
                // The next mission of this place opens only after this one is cleared.
                placeOpen[placeId] = cleared;
            }
            return open;
        }

        private const int TeachMissionPlace = 100;

        private static JsonObject MissionOf(Server server, JsonObject playerMission)
        {
            return server.StaticRow("mission", "id", Int(playerMission["mission_id"]));
        }

        private static JsonArray Rows(IEnumerable<JsonObject> rows)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject row in rows)
            {
                list.Add(row.DeepClone());
            }
            return list;
        }
        #endregion

        #region Handlers
        /// <summary>
        /// StartAdventureRequest: StartAdventureResponse{error_message 0, lockAreaId, newMissionCountData
        /// (per unlocked area: its places with open missions and how many of them are uncleared main,
        /// story or elite missions), eventMissionData (places with open event missions), futureMissions
        /// (none), mainLinePlaceId (the place of the first open main mission), nextDayLeftTime (seconds
        /// to midnight UTC), next_refresh_time}.
        /// </summary>
        private void StartAdventure(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "StartAdventure"))
            {
                return;
            }
            JsonArray locked = new JsonArray();
            foreach (JsonObject area in Static("area"))
            {
                if (IsAreaLocked(s.Player, area))
                {
                    locked.Add(Int(area["id"]));
                }
            }
            SortedDictionary<int, SortedDictionary<int, int>> newCounts = new SortedDictionary<int, SortedDictionary<int, int>>();
            SortedDictionary<int, SortedSet<int>> eventPlaces = new SortedDictionary<int, SortedSet<int>>();
            int mainLinePlaceId = -1;
            foreach (JsonObject row in OpenMissions(s.Player))
            {
                if (Int(row["state"]) != 0)
                {
                    continue;
                }
                JsonObject mission = MissionOf(this, row);
                int placeId = Int(mission["place_id"]);
                int areaId = Int(StaticRow("place", "id", placeId)["area_id"]);
                string type = (string)mission["mission_type"];
                SortedDictionary<int, int> places;
                if (!newCounts.TryGetValue(areaId, out places))
                {
                    places = newCounts[areaId] = new SortedDictionary<int, int>();
                }
                int count;
                places.TryGetValue(placeId, out count);
                bool isNew = Int(row["clear_date"]) == 0 && (type == "MAIN" || type == "STORY" || type == "ELITE");
                places[placeId] = count + (isNew ? 1 : 0);
                if (type == "EVENT")
                {
                    SortedSet<int> set;
                    if (!eventPlaces.TryGetValue(areaId, out set))
                    {
                        set = eventPlaces[areaId] = new SortedSet<int>();
                    }
                    set.Add(placeId);
                }
                if (type == "MAIN" && mainLinePlaceId < 0)
                {
                    mainLinePlaceId = placeId;
                }
            }
            JsonArray counts = new JsonArray();
            foreach (var area in newCounts)
            {
                JsonArray placeIds = new JsonArray();
                JsonArray missionCounts = new JsonArray();
                foreach (var place in area.Value)
                {
                    placeIds.Add(place.Key);
                    missionCounts.Add(place.Value);
                }
                counts.Add(new JsonObject { ["area_id"] = area.Key, ["place_ids"] = placeIds, ["new_mission_count"] = missionCounts, ["new_event_mission_ids"] = new JsonArray() });
            }
            JsonArray events = new JsonArray();
            foreach (var area in eventPlaces)
            {
                JsonArray placeIds = new JsonArray();
                foreach (int placeId in area.Value)
                {
                    placeIds.Add(placeId);
                }
                events.Add(new JsonObject { ["area_id"] = area.Key, ["place_ids"] = placeIds });
            }
            DateTime now = DateTime.UtcNow;
            Reply(s, request, new JsonObject
            {
                ["_class"] = "StartAdventureResponse",
                ["error_message"] = 0,
                ["lockAreaId"] = locked,
                ["newMissionCountData"] = counts,
                ["eventMissionData"] = events,
                ["futureMissions"] = new JsonArray(),
                ["mainLinePlaceId"] = mainLinePlaceId,
                ["nextDayLeftTime"] = (int)(now.Date.AddDays(1) - now).TotalSeconds,
                ["next_refresh_time"] = 3600,
            });
        }

        /// <summary>GetPlayerMissionListRequest{place_id}: GetPlayerMissionListResponse{error_message 0, playerMissions (the place's open missions)}.</summary>
        private void GetPlayerMissionList(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetPlayerMissionList"))
            {
                return;
            }
            int placeId = Int(request["place_id"]);
            List<JsonObject> rows = OpenMissions(s.Player).FindAll(row => Int(row["state"]) == 0 && Int(MissionOf(this, row)["place_id"]) == placeId);
            foreach (JsonObject row in rows.FindAll(row => Int(row["vip_elite_count"]) > 0))
            {
                Log("GameServer: mission " + row["mission_id"] + " vip_elite_count " + row["vip_elite_count"]);
            }
            Reply(s, request, new JsonObject { ["_class"] = "GetPlayerMissionListResponse", ["error_message"] = 0, ["playerMissions"] = Rows(rows) });
        }

        /// <summary>GetPlayerEventMissionListRequest{area_id}: GetPlayerEventMissionListResponse{area_id, playerMissions (the area's open event missions)}.</summary>
        private void GetPlayerEventMissionList(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetPlayerEventMissionList"))
            {
                return;
            }
            int areaId = Int(request["area_id"]);
            List<JsonObject> rows = OpenMissions(s.Player).FindAll(row =>
            {
                JsonObject mission = MissionOf(this, row);
                JsonObject place = StaticRow("place", "id", Int(mission["place_id"]));
                return Int(row["state"]) == 0 && (string)mission["mission_type"] == "EVENT" && place != null && Int(place["area_id"]) == areaId;
            });
            Reply(s, request, new JsonObject { ["_class"] = "GetPlayerEventMissionListResponse", ["area_id"] = areaId, ["playerMissions"] = Rows(rows) });
        }
        #endregion
    }
}
