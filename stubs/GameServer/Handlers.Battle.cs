// Stands in for the game server's battle handlers: mission start and end, battle start, failure, lucky souls, raids, trace and tame.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Pet offered for taming after a won battle (BattleVictoryReportResponse.tame_pet_id); 0 offers none.</summary>
        public int BattleTamePetId;
        /// <summary>Pet a mission's won battle offers for taming, by mission id, when BattleTamePetId offers none.</summary>
        public readonly Dictionary<int, int> MissionTamePets = new Dictionary<int, int> { [10402] = 2002 };
        /// <summary>Lucky soul id placed on each wave by AskLuckySoul.</summary>
        public int LuckySoulId = 1;
        /// <summary>Coins, player exp and pet exp a cleared mission (or each raid) gives.</summary>
        public int MissionCoin = 100;
        public int MissionExp = 10;
        public int MissionPetExp = 5;
        /// <summary>Commands of this area in the order received, for tests.</summary>
        public readonly List<string> BattleLog = new List<string>();
        /// <summary>Each player's lucky souls (id, count) reported by BattleVictoryReport, paid out by MissionEnd.</summary>
        private readonly Dictionary<Player, List<int[]>> mLuckySouls = new Dictionary<Player, List<int[]>>();
        /// <summary>Each player's mission started by StartMission, cleared by MissionEnd.</summary>
        private readonly Dictionary<Player, int> mStartedMission = new Dictionary<Player, int>();

        partial void RegisterBattle()
        {
            mHandlers["EVENT_START_MISSION"] = StartMission;
            mHandlers["EVENT_BATTLE_START"] = BattleStart;
            mHandlers["EVENT_BATTLE_ASK_LUCKY_SOUL"] = AskLuckySoul;
            mHandlers["EVENT_BATTLE_VICTORY_REPORT"] = BattleVictoryReport;
            mHandlers["EVENT_BATTLE_FAILED"] = BattleFailed;
            mHandlers["EVENT_MISSION_END"] = MissionEnd;
            mHandlers["EVENT_RAIDS"] = Raids;
            mHandlers["EVENT_START_TRACE"] = StartTrace;
            mHandlers["EVENT_TAME_PET"] = TamePet;
        }

        #region Battle
        private JsonObject Misc(Session s)
        {
            return s.Player.Tables["player_misc"][0];
        }

        private List<int[]> LuckySouls(Player player)
        {
            List<int[]> souls;
            if (!mLuckySouls.TryGetValue(player, out souls))
            {
                souls = new List<int[]>();
                mLuckySouls[player] = souls;
            }
            return souls;
        }

        private bool BattleRequest(Session s, JsonObject request, string cmd)
        {
            if (!IsLoggedIn(s, cmd))
            {
                return false;
            }
            lock (BattleLog)
            {
                BattleLog.Add(cmd);
            }
            return true;
        }

        /// <summary>StartMissionRequest{team_id, mission_id, friend_id, is_friend}: the mission's action points are spent; StartMissionResponse{error_message 0, action_point, ap_left_time}.</summary>
        private void StartMission(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "StartMission"))
            {
                return;
            }
            int missionId = Int(request["mission_id"]);
            mStartedMission[s.Player] = missionId;
            JsonObject mission = StaticRow("mission", "id", missionId);
            if (mission != null)
            {
                AddResource(s.Player, 3, -Int(mission["action_point"]));
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "StartMissionResponse",
                ["error_message"] = 0,
                ["action_point"] = Misc(s)["action_point"].DeepClone(),
                ["ap_left_time"] = 0,
            });
        }

        /// <summary>BattleStartRequest{battle_friend_id, is_friend}: BattleStartResponse{error_code 0, battle_friend_id}.</summary>
        private void BattleStart(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "BattleStart"))
            {
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "BattleStartResponse", ["error_code"] = 0, ["battle_friend_id"] = request["battle_friend_id"]?.DeepClone() });
        }

        /// <summary>AskLuckySoulRequest{section_id}: AskLuckySoulResponse{section_id, lucky_souls (one list of soul ids per wave, one id for each soul the battle may spawn)}.</summary>
        private void AskLuckySoul(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "AskLuckySoul"))
            {
                return;
            }
            // Each wave gets as many souls as a battle may spawn (miscellaneous 903, LuckySoulMaxNumInOneBattle).
            JsonObject max = StaticRow("miscellaneous", "id", 903);
            int count = max == null ? 1 : Int(max["my_value"]);
            JsonArray waves = new JsonArray();
            for (int i = 0; i < 10; i++)
            {
                JsonArray souls = new JsonArray();
                for (int j = 0; j < count; j++)
                {
                    souls.Add(LuckySoulId);
                }
                waves.Add(souls);
            }
            Reply(s, request, new JsonObject { ["_class"] = "AskLuckySoulResponse", ["error_code"] = 0, ["section_id"] = request["section_id"]?.DeepClone(), ["lucky_souls"] = waves });
        }

        /// <summary>
        /// BattleVictoryReportRequest{recive_lucky_soul_type, recive_lucky_soul_count}: the souls are kept
        /// for MissionEnd; BattleVictoryReportResponse{tame_pet_id, tame_probabilty}.
        /// </summary>
        private void BattleVictoryReport(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "BattleVictoryReport"))
            {
                return;
            }
            LuckySouls(s.Player).Clear();
            JsonObject types = request["recive_lucky_soul_type"] as JsonObject;
            JsonObject counts = request["recive_lucky_soul_count"] as JsonObject;
            for (int i = 0; types != null && i < types.Count; i++)
            {
                int count = counts == null ? 1 : int.Parse(MessageCodec.ToText(counts[i.ToString()]));
                LuckySouls(s.Player).Add(new[] { int.Parse(MessageCodec.ToText(types[i.ToString()])), count });
            }
            int missionId, tamePetId = BattleTamePetId;
            if (tamePetId == 0 && mStartedMission.TryGetValue(s.Player, out missionId))
            {
                MissionTamePets.TryGetValue(missionId, out tamePetId);
            }
            Reply(s, request, new JsonObject { ["_class"] = "BattleVictoryReportResponse", ["error_code"] = 0, ["tame_pet_id"] = tamePetId, ["tame_probabilty"] = 100f });
        }

        /// <summary>BattleFailedRequest{friend_account_id, is_giveup}: BattleFailedResponse{error_code 0, action_point, ap_left_time}.</summary>
        private void BattleFailed(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "BattleFailed"))
            {
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "BattleFailedResponse", ["error_code"] = 0, ["action_point"] = Misc(s)["action_point"].DeepClone(), ["ap_left_time"] = 0 });
        }

        /// <summary>
        /// The MissionEndResponse of one clear: coins as reward, exp, pet exp, the lucky souls reported
        /// by BattleVictoryReport (a soul's lucky_soul value times its count); raids_ticket -1 and action_point -1 (not sent) unless a raid.
        /// </summary>
        private JsonObject MissionEndResponse(Session s, int times, bool isRaids)
        {
            JsonObject misc = Misc(s);
            JsonArray rewards = new JsonArray();
            for (int i = 0; i < times; i++)
            {
                rewards.Add(new JsonObject { ["type"] = "resource", ["ref_id"] = 2, ["count"] = MissionCoin, ["batch_count"] = "", ["is_extra_reward"] = false });
            }
            JsonArray soulTypes = new JsonArray();
            JsonArray soulValues = new JsonArray();
            foreach (int[] soul in LuckySouls(s.Player))
            {
                soulTypes.Add(soul[0]);
                soulValues.Add(soul[1] * Int(StaticRow("lucky_soul", "id", soul[0])["value"]));
            }
            LuckySouls(s.Player).Clear();
            misc["coin"] = int.Parse(MessageCodec.ToText(misc["coin"])) + MissionCoin * times;
            return new JsonObject
            {
                ["_class"] = "MissionEndResponse",
                ["error_code"] = 0,
                ["evaluation"] = 5,
                ["level"] = 1,
                ["exp"] = MissionExp * times,
                ["pet_exp"] = MissionPetExp * times,
                ["coin"] = MissionCoin * times,
                ["raids_ticket"] = isRaids ? misc["raids_ticket"].DeepClone() : -1,
                ["action_point"] = isRaids ? misc["action_point"].DeepClone() : -1,
                ["ap_left_time"] = 0,
                ["rewardinfo"] = rewards,
                ["lucky_soul_type"] = soulTypes,
                ["lucky_soul_value"] = soulValues,
                ["upgrade_attitude_pets"] = "",
                ["is_show_battle_clearing_ui"] = true,
                ["is_give_star_reward"] = false,
            };
        }

        /// <summary>MissionEndRequest{battle_friend_id, battle_self_pet_die_count}: the started mission's player_mission row counts one more clear; MissionEndResponse with missionCompleted (that row) and missionsTriggered (the missions the clear opens).</summary>
        private void MissionEnd(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "MissionEnd"))
            {
                return;
            }
            int missionId;
            JsonObject row = mStartedMission.TryGetValue(s.Player, out missionId) ? FindRow(PlayerMissions(s.Player), "mission_id", missionId.ToString()) : null;
            JsonObject response = MissionEndResponse(s, 1, false);
            if (row != null)
            {
                List<JsonObject> open = OpenMissions(s.Player);
                row["clear_count"] = Int(row["clear_count"]) + 1;
                row["clear_date"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The client keeps each place's mission list once loaded, so the cleared mission and the ones it opens come with the answer.
                response["missionsTriggered"] = Rows(OpenMissions(s.Player).FindAll(r => !open.Contains(r)));
                response["missionCompleted"] = row.DeepClone();
            }
            Reply(s, request, response);
        }

        /// <summary>RaidsRequest{mission_id, continuityRaidsNumber}: the result comes back as MissionEndResponse.</summary>
        private void Raids(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "Raids"))
            {
                return;
            }
            JsonNode number = request["continuityRaidsNumber"];
            int times = number == null ? 1 : System.Math.Max(1, int.Parse(MessageCodec.ToText(number)));
            Reply(s, request, MissionEndResponse(s, times, true));
        }
        #endregion

        #region Trace and tame
        /// <summary>StartTraceRequest{event_id}: StartTraceResponse{trace_pet_id, trace_probability}; the pet is the tame pet setting, else 2001.</summary>
        private void StartTrace(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "StartTrace"))
            {
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "StartTraceResponse", ["error_code"] = 0, ["trace_pet_id"] = BattleTamePetId > 0 ? BattleTamePetId : 2001, ["trace_probability"] = 100f });
        }

        /// <summary>TamePetRequset{pet_like_item_data, item_spend_count, current_mission_event_id, trace_score}: TamePetResponse{error_message 0, result true}.</summary>
        private void TamePet(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "TamePet"))
            {
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "TamePetResponse", ["error_message"] = 0, ["result"] = true });
        }
        #endregion
    }
}
