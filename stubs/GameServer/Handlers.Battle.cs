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
        /// <summary>Player exp and pet exp a cleared mission (or each raid) gives; the mission tables hold none.</summary>
        public int MissionExp = 10;
        public int MissionPetExp = 5;
        /// <summary>Commands of this area in the order received, for tests.</summary>
        public readonly List<string> BattleLog = new List<string>();
        /// <summary>Each player's lucky souls (id, count) reported by BattleVictoryReport, paid out by MissionEnd.</summary>
        private readonly Dictionary<Player, List<int[]>> mLuckySouls = new Dictionary<Player, List<int[]>>();
        /// <summary>Each player's mission started by StartMission, cleared by MissionEnd.</summary>
        private readonly Dictionary<Player, int> mStartedMission = new Dictionary<Player, int>();
        /// <summary>Each player's team of the started mission, whose pets get the pet exp.</summary>
        private readonly Dictionary<Player, int> mStartedTeam = new Dictionary<Player, int>();
        /// <summary>Each player's pet offered for taming (pet id, probability in %), by StartTrace or BattleVictoryReport.</summary>
        private readonly Dictionary<Player, float[]> mTameOffers = new Dictionary<Player, float[]>();
        /// <summary>Each player's pets won in the mission (tamed, or the tutorial's starter), sent with MissionEnd's rewards.</summary>
        private readonly Dictionary<Player, List<JsonObject>> mWonPets = new Dictionary<Player, List<JsonObject>>();
        /// <summary>Rolls the bonus rewards and the tames.</summary>
        private readonly Random mBattleRandom = new Random(1);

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

        private List<JsonObject> WonPets(Player player)
        {
            List<JsonObject> pets;
            if (!mWonPets.TryGetValue(player, out pets))
            {
                pets = new List<JsonObject>();
                mWonPets[player] = pets;
            }
            return pets;
        }

        /// <summary>The first pet of a battle group (the pets a Battle, Chase or PET event names), 0 for none.</summary>
        private int EventPet(JsonObject missionEvent)
        {
            JsonObject battle = missionEvent == null ? null : StaticRow("battle", "group_id", Int(missionEvent["ref_id"]));
            return battle == null ? 0 : Int(battle["npc_pet0"]);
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
            mStartedTeam[s.Player] = Int(request["team_id"]);
            WonPets(s.Player).Clear();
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
                ["ap_left_time"] = RestoreResource(s.Player, 3),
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
        /// BattleVictoryReportRequest{recive_lucky_soul_type, recive_lucky_soul_count, teach_select_index}: the
        /// souls are kept for MissionEnd, and the tutorial's chosen starter joins the player;
        /// BattleVictoryReportResponse{tame_pet_id, tame_probabilty}.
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
            int starter = request["teach_select_index"] is JsonValue ? StarterPet(s.Player, Int(request["teach_select_index"])) : 0;
            if (starter > 0)
            {
                WonPets(s.Player).Add(AddPet(s.Player, starter));
            }
            mTameOffers[s.Player] = new float[] { tamePetId, 100f };
            Reply(s, request, new JsonObject { ["_class"] = "BattleVictoryReportResponse", ["error_code"] = 0, ["tame_pet_id"] = tamePetId, ["tame_probabilty"] = 100f });
        }

        /// <summary>
        /// The tutorial's starter at the chooser's index: the started mission's Teach event leads to the
        /// chooser's teach row, whose value is the first of the starters' PET events (PetsChooseOneComp).
        /// </summary>
        private int StarterPet(Player player, int index)
        {
            int missionId;
            JsonObject mission = mStartedMission.TryGetValue(player, out missionId) ? StaticRow("mission", "id", missionId) : null;
            for (JsonObject e = mission == null ? null : StaticRow("mission_event", "id", Int(mission["start_event_id"])); e != null; e = StaticRow("mission_event", "id", Int(e["after_event_id"])))
            {
                for (JsonObject teach = (string)e["type"] == "Teach" ? StaticRow("teach", "id", Int(e["ref_id"])) : null; teach != null; teach = StaticRow("teach", "id", Int(teach["after_teach_id"])))
                {
                    JsonObject starter = StaticRow("mission_event", "id", Int(teach["value"]) + index);
                    if (starter != null && (string)starter["type"] == "PET")
                    {
                        return EventPet(starter);
                    }
                }
            }
            return 0;
        }

        /// <summary>BattleFailedRequest{friend_account_id, is_giveup}: BattleFailedResponse{error_code 0, action_point, ap_left_time}.</summary>
        private void BattleFailed(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "BattleFailed"))
            {
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "BattleFailedResponse", ["error_code"] = 0, ["action_point"] = Misc(s)["action_point"].DeepClone(), ["ap_left_time"] = RestoreResource(s.Player, 3) });
        }

        /// <summary>
        /// Pays a mission's reward rows (mission_reward, the mission's reward_id group) for each of times
        /// clears: stage rewards always, bonus rewards by their probability (the chased and tamed pets
        /// come from the trace and the tame), star rewards once when giveStarReward; the reward infos
        /// the client gives from.
        /// </summary>
        private JsonArray PayMissionRewards(Player player, JsonObject mission, int times, bool giveStarReward, ref int coin)
        {
            JsonArray rewards = new JsonArray();
            foreach (JsonObject row in Static("mission_reward"))
            {
                string type = (string)row["type"], itemType = (string)row["item_type"];
                if (Int(row["group_id"]) != Int(mission["reward_id"]) || itemType == "m_chase" || itemType == "mb_tame")
                {
                    continue;
                }
                int refId = Int(row["ref_id"]), count = Int(row["count"]);
                for (int i = 0; i < (type == "star_reward" ? (giveStarReward ? 1 : 0) : times); i++)
                {
                    if (type == "bonus_reward" && mBattleRandom.NextDouble() * 100 >= Int(row["probability"]))
                    {
                        continue;
                    }
                    if (itemType == "resource")
                    {
                        AddResource(player, refId, count);
                        coin += refId == 2 ? count : 0;
                        rewards.Add(RewardInfo(itemType, refId, count, "", null));
                    }
                    else if (itemType == "pet")
                    {
                        rewards.Add(RewardInfo(itemType, refId, 1, "player_pet", AddPet(player, refId)));
                    }
                    else
                    {
                        rewards.Add(RewardInfo(itemType, refId, count, "player_item", AddItem(player, itemType, refId, count)));
                    }
                }
            }
            return rewards;
        }

        /// <summary>Adds exp to the player: its level rises while the level row's max_exp is met, up to Max_Level (miscellaneous 111), each level giving Give_Ap_When_Level_Up (miscellaneous 123) action points.</summary>
        private void AddPlayerExp(Player player, int exp)
        {
            JsonObject data = player.Tables["player_data"][0];
            int level = Int(data["player_level"]);
            exp += Int(Misc(player)["exp"]);
            for (JsonObject row = StaticRow("level", "level", level); row != null && exp >= Int(row["max_exp"]); row = StaticRow("level", "level", level))
            {
                if (level >= MiscValue(111))
                {
                    exp = 0;
                    break;
                }
                exp -= Int(row["max_exp"]);
                level++;
                AddResource(player, 3, MiscValue(123));
            }
            data["player_level"] = level;
            Misc(player)["exp"] = exp;
        }

        /// <summary>The level table's max_pet_level of the player's level: the highest level its pets may reach (PetData.GetLevelCap), 0 for none.</summary>
        private int MaxPetLevel(Player player)
        {
            JsonObject row = StaticRow("level", "level", Int(player.Tables["player_data"][0]["player_level"]));
            return row == null ? 0 : Int(row["max_pet_level"]);
        }

        /// <summary>
        /// Adds exp to each pet of the team: its level rises while the pet_level row's need_exp is met (PetData.GetLevel),
        /// up to MaxPetLevel, where its exp stops with the level's bar full (PetData.IsCanAddExp).
        /// </summary>
        private void AddTeamExp(Player player, int teamId, int exp)
        {
            int cap = MaxPetLevel(player);
            JsonObject team = FindRow(player.Tables["player_pet_team"], "team_id", teamId.ToString());
            for (int seat = 1; team != null && seat <= 6; seat++)
            {
                JsonObject pet = FindPet(player, Int(team["pet" + seat + "_id"]));
                if (pet == null)
                {
                    continue;
                }
                int level = Int(pet["level"]), petExp = Int(pet["exp"]) + exp;
                JsonObject need = StaticRow("pet_level", "pet_level", level);
                for (; need != null && Int(need["need_exp"]) > 0 && petExp >= Int(need["need_exp"]) && (cap <= 0 || level < cap); need = StaticRow("pet_level", "pet_level", level))
                {
                    petExp -= Int(need["need_exp"]);
                    level++;
                }
                pet["level"] = level;
                pet["exp"] = need == null || Int(need["need_exp"]) <= 0 ? 0 : Math.Min(petExp, Int(need["need_exp"]));
            }
        }

        /// <summary>
        /// The MissionEndResponse of times clears of the mission: its rewards, exp and pet exp (kept), the level its pets may reach (MaxPetLevel),
        /// the lucky souls reported by BattleVictoryReport (a soul's lucky_soul value times its count,
        /// paid), the pets won in it, the action points (with a level-up's gift); raids_ticket -1 (not sent) unless a raid.
        /// </summary>
        private JsonObject MissionEndResponse(Session s, JsonObject mission, int times, bool isRaids, int evaluation, bool giveStarReward)
        {
            JsonObject misc = Misc(s);
            int coin = 0, exp = MissionExp * times, luckyExp = 0;
            JsonArray rewards = mission == null ? new JsonArray() : PayMissionRewards(s.Player, mission, times, giveStarReward, ref coin);
            foreach (JsonObject pet in WonPets(s.Player))
            {
                rewards.Add(RewardInfo("pet", Int(pet["pet_id"]), 1, "player_pet", pet));
            }
            WonPets(s.Player).Clear();
            JsonArray soulTypes = new JsonArray();
            JsonArray soulValues = new JsonArray();
            foreach (int[] soul in LuckySouls(s.Player))
            {
                JsonObject row = StaticRow("lucky_soul", "id", soul[0]);
                int value = soul[1] * Int(row["value"]);
                string attribute = (string)row["attribute"];
                AddResource(s.Player, attribute == "add_coin_value" ? 2 : attribute == "add_gem_value" ? 1 : 0, value);
                luckyExp += attribute == "increase_exp_rate" ? value : 0;
                soulTypes.Add(soul[0]);
                soulValues.Add(value);
            }
            LuckySouls(s.Player).Clear();
            int team;
            AddPlayerExp(s.Player, exp + luckyExp);
            AddTeamExp(s.Player, mStartedTeam.TryGetValue(s.Player, out team) ? team : 1, MissionPetExp * times);
            return new JsonObject
            {
                ["_class"] = "MissionEndResponse",
                ["error_code"] = 0,
                ["evaluation"] = evaluation,
                ["level"] = MaxPetLevel(s.Player),
                ["exp"] = exp,
                ["pet_exp"] = MissionPetExp * times,
                ["coin"] = coin,
                ["raids_ticket"] = isRaids ? misc["raids_ticket"].DeepClone() : -1,
                ["action_point"] = misc["action_point"].DeepClone(),
                ["ap_left_time"] = RestoreResource(s.Player, 3),
                ["rewardinfo"] = rewards,
                ["lucky_soul_type"] = soulTypes,
                ["lucky_soul_value"] = soulValues,
                ["upgrade_attitude_pets"] = "",
                ["is_show_battle_clearing_ui"] = true,
                ["is_give_star_reward"] = giveStarReward,
            };
        }

        /// <summary>
        /// MissionEndRequest{battle_friend_id, battle_self_pet_die_count}: the clear's star is the most
        /// (Max_Mission_Star, miscellaneous 214) less one for each of the player's pets that died, at least
        /// one; the started mission's player_mission row counts one more clear and keeps its best star (the
        /// first clear with the most stars also pays the star rewards); MissionEndResponse with the star as
        /// evaluation, missionCompleted (that row) and missionsTriggered (the missions the clear opens).
        /// </summary>
        private void MissionEnd(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "MissionEnd"))
            {
                return;
            }
            int missionId;
            bool started = mStartedMission.TryGetValue(s.Player, out missionId);
            JsonObject row = started ? FindRow(PlayerMissions(s.Player), "mission_id", missionId.ToString()) : null;
            int star = Math.Max(1, MiscValue(214) - Int(request["battle_self_pet_die_count"]));
            JsonObject mission = started ? StaticRow("mission", "id", missionId) : null;
            bool giveStarReward = row != null && star == MiscValue(214) && Int(row["star"]) < star
                && Static("mission_reward").Exists(r => Int(r["group_id"]) == Int(mission["reward_id"]) && (string)r["type"] == "star_reward");
            JsonObject response = MissionEndResponse(s, mission, 1, false, star, giveStarReward);
            if (row != null)
            {
                List<JsonObject> open = OpenMissions(s.Player);
                row["clear_count"] = Int(row["clear_count"]) + 1;
                row["clear_date"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                row["star"] = Math.Max(Int(row["star"]), star);
                // The client keeps each place's mission list once loaded, so the cleared mission and the ones it opens come with the answer.
                response["missionsTriggered"] = Rows(OpenMissions(s.Player).FindAll(r => !open.Contains(r)));
                response["missionCompleted"] = row.DeepClone();
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// RaidsRequest{mission_id, continuityRaidsNumber}: a mission cleared with the most stars is cleared
        /// again that many times without a battle, each for one raid ticket, the mission's action points and,
        /// for a limited mission, one of its tries; the result comes back as MissionEndResponse (with
        /// missionCompleted), or with ResourceNotEnough when the player has not what it takes.
        /// </summary>
        private void Raids(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "Raids"))
            {
                return;
            }
            int times = Math.Max(1, Int(request["continuityRaidsNumber"]));
            JsonObject mission = StaticRow("mission", "id", Int(request["mission_id"]));
            JsonObject row = mission == null ? null : FindRow(PlayerMissions(s.Player), "mission_id", MessageCodec.ToText(mission["id"]));
            int actionPoint = mission == null ? 0 : Int(mission["action_point"]) * times;
            bool limited = mission != null && (string)mission["limit_type"] != "No_Limit";
            if (row == null || Int(row["star"]) < MiscValue(214) || GetResource(s.Player, 10) < times || GetResource(s.Player, 3) < actionPoint
                || (limited && Int(mission["limit_count"]) - Int(row["clear_count"]) + Int(row["vip_elite_count"]) < times))
            {
                Reply(s, request, new JsonObject { ["_class"] = "MissionEndResponse", ["error_code"] = ResourceNotEnough });
                return;
            }
            AddResource(s.Player, 10, -times);
            AddResource(s.Player, 3, -actionPoint);
            row["clear_count"] = Int(row["clear_count"]) + times;
            row["clear_date"] = UnixNow();
            LuckySouls(s.Player).Clear();
            JsonObject response = MissionEndResponse(s, mission, times, true, Int(row["star"]), false);
            response["missionCompleted"] = row.DeepClone();
            Reply(s, request, response);
        }
        #endregion

        #region Trace and tame
        /// <summary>
        /// StartTraceRequest{event_id}: StartTraceResponse{trace_pet_id, trace_probability}: the pet the chase
        /// event names (its battle group's first pet) and the probability of the started mission's m_chase
        /// reward row for it (0 without one); the pet is offered for taming.
        /// </summary>
        private void StartTrace(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "StartTrace"))
            {
                return;
            }
            int missionId, petId = EventPet(StaticRow("mission_event", "id", Int(request["event_id"])));
            JsonObject mission = mStartedMission.TryGetValue(s.Player, out missionId) ? StaticRow("mission", "id", missionId) : null;
            JsonObject chase = mission == null ? null : Static("mission_reward").Find(r => Int(r["group_id"]) == Int(mission["reward_id"])
                && (string)r["item_type"] == "m_chase" && Int(r["ref_id"]) == petId);
            float probability = chase == null ? 0f : Int(chase["probability"]);
            mTameOffers[s.Player] = new float[] { petId, probability };
            Reply(s, request, new JsonObject { ["_class"] = "StartTraceResponse", ["error_code"] = 0, ["trace_pet_id"] = petId, ["trace_probability"] = probability });
        }

        /// <summary>
        /// TamePetRequset{pet_like_item_data, item_spend_count, current_mission_event_id, trace_score}: the
        /// offered pet is tamed with its probability, plus after a chase (an event id) the trace_pet_result
        /// percent the score reaches (TracePetManager's rule), plus each spent item's tameprobability; the
        /// items are spent, and a tamed pet joins the player and comes with MissionEnd's rewards;
        /// TamePetResponse{error_message 0, result}.
        /// </summary>
        private void TamePet(Session s, JsonObject request)
        {
            if (!BattleRequest(s, request, "TamePet"))
            {
                return;
            }
            float[] offer;
            mTameOffers.TryGetValue(s.Player, out offer);
            mTameOffers.Remove(s.Player);
            float probability = offer == null ? 0f : offer[1];
            foreach (JsonObject row in Int(request["current_mission_event_id"]) > 0 ? Static("trace_pet_result") : new List<JsonObject>())
            {
                probability += Int(request["trace_score"]) > Int(row["result_count"]) ? Int(row["tame_percent"]) : 0;
            }
            List<JsonNode> items = Items(request["pet_like_item_data"]), counts = Items(request["item_spend_count"]);
            for (int i = 0; i < items.Count; i++)
            {
                JsonObject item = FindRow(s.Player.Tables["player_item"], "id", MessageCodec.ToText(items[i]));
                JsonObject tame = item == null ? null : StaticRow("item_tame", "id", Int(item["item_id"]));
                if (tame != null)
                {
                    probability += float.Parse(MessageCodec.ToText(tame["tameprobability"]), System.Globalization.CultureInfo.InvariantCulture) * Int(counts[i]);
                    item["count"] = Int(item["count"]) - Int(counts[i]);
                }
            }
            bool result = offer != null && offer[0] > 0 && mBattleRandom.NextDouble() * 100 < probability;
            if (result)
            {
                WonPets(s.Player).Add(AddPet(s.Player, (int)offer[0]));
            }
            Log("GameServer: tame of pet " + (offer == null ? 0 : (int)offer[0]) + " at " + probability + " %: " + result);
            Reply(s, request, new JsonObject { ["_class"] = "TamePetResponse", ["error_message"] = 0, ["result"] = result });
        }
        #endregion
    }
}
