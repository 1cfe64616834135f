// Stands in for the game server's social, reward and arena extensions: friends, invite codes, letters, daily reward, ranking, contest, promotions, profile, arena and the pushed resource messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>What the social jobs keep for one player, made on first use from player.json "Social".</summary>
        private class SocialState
        {
            public List<int> Friends = new List<int>();
            public List<int> Inviters = new List<int>();
            public List<int> Invited = new List<int>();
            /// <summary>Friend account id to the day (yyyy-MM-dd, UTC) of the last gift sent.</summary>
            public Dictionary<int, string> GiftDays = new Dictionary<int, string>();
            public string DeleteDay = "";
            public int DeletesToday;
            public string DailyRewardDay = "";
            public int DailyRewardCount;
            public int InviteSuccessCount;
            public List<int> InviteRewardsTaken = new List<int>();
            public List<JsonObject> Letters = new List<JsonObject>();
            public int ArenaWin;
            public int ArenaLose;
            public int ArenaOpponent;
            public int ArenaPoints;
            /// <summary>The fights as player_battle_history rows, newest first: account_id the opponent, is_win -1 when the player won.</summary>
            public List<JsonObject> ArenaFights = new List<JsonObject>();
        }

        private readonly Dictionary<Player, SocialState> mSocial = new Dictionary<Player, SocialState>();

        partial void RegisterSocial()
        {
            mHandlers["EVENT_LOAD_PLAYER_FRIEND_DATA"] = LoadPlayerFriendData;
            mHandlers["EVENT_SEND_GIFT_TO_FRIEND"] = SendGiftToFriend;
            mHandlers["EVENT_DELETE_FRIEND"] = DeleteFriend;
            mHandlers["EVENT_LOAD_INVITER_DATA"] = LoadInviterData;
            mHandlers["EVENT_ACCEPT_INVITE"] = AcceptInvite;
            mHandlers["EVENT_REJECT_INVITE"] = RejectInvite;
            mHandlers["EVENT_INVITE_TO_BECOME_FRIEND"] = InviteToBecomeFriend;
            mHandlers["EVENT_GET_PLAYER_INFO"] = GetPlayerDetailInfo;
            mHandlers["EVENT_SEARCH_PLAYER_BY_INVITE_CODE"] = SearchPlayerByInviteCode;
            mHandlers["EVENT_SEND_INVITE_CODE"] = SendInviteCode;
            mHandlers["EVENT_GET_INVITE_REWARD"] = GetInviteReward;
            mHandlers["EVENT_LOAD_PLAYER_LETTER_FIRST_TIME"] = LoadPlayerLetter;
            mHandlers["EVENT_LOAD_PLAYER_LETTER"] = LoadPlayerLetter;
            mHandlers["EVENT_READ_PLAYER_LETTER"] = ReadPlayerLetter;
            mHandlers["EVENT_GET_PLAYER_LETTER_REWARD"] = GetPlayerLetterReward;
            mHandlers["EVENT_GET_ALL_PLAYER_LETTER_REWARD"] = GetAllPlayerLetterReward;
            mHandlers["EVENT_GET_DAILY_REWARD"] = GetDailyReward;
            mHandlers["RankingList"] = RankingList;
            mHandlers["ContestList"] = ContestList;
            mHandlers["ContestJoin"] = ContestJoin;
            mHandlers["EVENT_ACTIVE_ADS_UPDATE"] = ActiveAdsUpdate;
            mHandlers["EVENT_CHANGE_PLAYER_INFO"] = ChangePlayerInfo;
            mHandlers["EVENT_USE_RESOURCE"] = UseResource;
            mHandlers["EVENT_ARENA"] = ArenaData;
            mHandlers["EVENT_ARENA_RANK"] = ArenaRankData;
            mHandlers["EVENT_ARENA_BATTLE_MSG"] = ArenaBattleMsg;
            mHandlers["EVENT_ARENA_BATTLE"] = ArenaBattle;
            mHandlers["EVENT_ARENA_BATTLE_FINISH"] = ArenaBattleFinish;
            mHandlers["EVENT_GET_ARENA_TEAM"] = GetArenaTeam;

            // The load answer tells whether today's daily reward is still there, and today's promotions
            // update (yyyyMMdd, UTC; the client shows the promotions once for each) and the time to the next.
            Handler loadPlayerData = mHandlers["LoadPlayerData"];
            mHandlers["LoadPlayerData"] = (s, request) =>
            {
                if (s.Player != null)
                {
                    mPlayerData["LoadPlayerData"]["can_get_daily_reward"] = SocialOf(s.Player).DailyRewardDay == Today() ? 0 : 1;
                    mPlayerData["LoadPlayerData"]["today_active_ads_update_time"] = long.Parse(DateTime.UtcNow.ToString("yyyyMMdd"));
                    mPlayerData["LoadPlayerData"]["update_active_ads_countdown"] = ArenaUpdateTime() - UnixNow();
                }
                loadPlayerData(s, request);
            };
        }

        #region Data
        private JsonObject Social { get { return (JsonObject)mPlayerData["Social"]; } }

        private int Limit(string name)
        {
            return Number(Social["Limits"][name]);
        }

        /// <summary>A number as the client sends it (text) or as the data holds it.</summary>
        private static int Number(JsonNode value)
        {
            int result;
            return int.TryParse(MessageCodec.ToText(value), out result) ? result : 0;
        }

        private static bool Flag(JsonNode value)
        {
            string text = MessageCodec.ToText(value);
            return text == "True" || text == "true" || text == "1";
        }

        private static string Today()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd");
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static int UnixNow()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private SocialState SocialOf(Player player)
        {
            SocialState state;
            if (mSocial.TryGetValue(player, out state))
            {
                return state;
            }
            state = new SocialState();
            foreach (JsonObject other in Others())
            {
                if (Flag(other["invites_new_player"]))
                {
                    state.Inviters.Add(Number(other["account_id"]));
                }
            }
            state.InviteSuccessCount = Number(Social["InviteSuccessCount"]);
            foreach (JsonNode template in (JsonArray)Social["Letters"])
            {
                state.Letters.Add(NewLetter(player, (JsonObject)template));
            }
            mSocial[player] = state;
            return state;
        }

        /// <summary>A player_letter row of the player from a player.json letter template, sent now.</summary>
        private JsonObject NewLetter(Player player, JsonObject template)
        {
            JsonObject letter = NewRow(player, "player_letter", template);
            letter["send_time"] = UnixNow();
            return letter;
        }

        /// <summary>The Social "ResourceFullLetter" holding count of the resource (its resource row), the resource's name in the title's _nickname.</summary>
        private void SendResourceFullLetter(Player player, JsonObject resourceRow, int count)
        {
            JsonObject letter = NewLetter(player, (JsonObject)Social["ResourceFullLetter"]);
            letter["reward_id"] = Int(resourceRow["id"]);
            letter["reward_count"] = count;
            letter["_nickname"] = (string)StaticRow("text_en", "id", Int(resourceRow["text"]))["text"];
            SocialOf(player).Letters.Add(letter);
        }

        private IEnumerable<JsonObject> Others()
        {
            foreach (JsonNode other in (JsonArray)Social["Others"])
            {
                yield return (JsonObject)other;
            }
        }

        /// <summary>The made-up players, then the other accounts (all of them for a null self) in their form: main pet, level and friend count from their own rows.</summary>
        private IEnumerable<JsonObject> Everyone(Player self)
        {
            foreach (JsonObject other in Others())
            {
                yield return other;
            }
            foreach (Player player in mPlayers.Values)
            {
                JsonObject data = PlayerDataRow(player);
                JsonObject pet = player.Tables["player_pet"].Find(p => Number(p["id"]) == Number(data["main_pet_id"]));
                if (player != self && pet != null)
                {
                    yield return new JsonObject
                    {
                        ["account_id"] = player.AccountId, ["invite_code"] = (string)data["invite_code"], ["nickname"] = (string)data["nickname"], ["player_level"] = Number(data["player_level"]),
                        ["vip_level"] = Number(PlayerMisc(player)["vip_level"]), ["ultra_skill_level"] = Number(pet["ultra_skill_level"]), ["pet"] = pet.DeepClone(),
                        ["friend_count"] = SocialOf(player).Friends.Count,
                    };
                }
            }
        }

        /// <summary>The made-up player or other account with that id; null when none.</summary>
        private JsonObject Other(Player self, int accountId)
        {
            return Everyone(self).FirstOrDefault(other => Number(other["account_id"]) == accountId);
        }

        /// <summary>The made-up player or other account whose invite code this is; null when none.</summary>
        private JsonObject InviteCodeOwner(Player self, string code)
        {
            return Everyone(self).FirstOrDefault(other => (string)other["invite_code"] == code);
        }

        /// <summary>Changes the social state of the account with that id; nothing for a made-up player.</summary>
        private void ChangeSocialOf(int accountId, Action<SocialState> change)
        {
            foreach (Player player in mPlayers.Values)
            {
                if (player.AccountId == accountId) change(SocialOf(player));
            }
        }

        private static JsonObject PlayerDataRow(Player player)
        {
            return player.Tables["player_data"][0];
        }

        private static JsonObject PlayerMisc(Player player)
        {
            return player.Tables["player_misc"][0];
        }

        /// <summary>AddResource of the resource whose player_misc column (ResourceType name) this is.</summary>
        private int AddResource(Player player, string resource, int count)
        {
            return AddResource(player, Enumerable.Range(0, 15).FirstOrDefault(type => ResourceColumn(type) == resource), count);
        }

        private static readonly string[] ResourceNames = { "none", "gem", "coin", "action_point", "arena_coin", "trial_coin", "friend_point", "arena_ticket" };

        private static string ResourceName(JsonNode value)
        {
            string text = MessageCodec.ToText(value);
            int id;
            return int.TryParse(text, out id) && id >= 0 && id < ResourceNames.Length ? ResourceNames[id] : text;
        }

        /// <summary>RewardInfo of a resource: type, ref_id (the resource id), count.</summary>
        private static JsonObject ResourceReward(int resourceId, int count)
        {
            return new JsonObject
            {
                ["type"] = "resource",
                ["ref_id"] = resourceId,
                ["count"] = count,
                ["batch_count"] = "",
                ["is_extra_reward"] = false,
                ["table_info"] = new JsonObject { ["table_name"] = "", ["table_row_list"] = new JsonArray() },
            };
        }

        private static JsonObject PetOf(JsonObject other)
        {
            JsonObject pet = (JsonObject)other["pet"].DeepClone();
            pet["account_id"] = Number(other["account_id"]);
            return pet;
        }

        private static JsonObject TeamOf(JsonObject other, int teamId)
        {
            return new JsonObject
            {
                ["id"] = Number(other["account_id"]) * 10 + teamId,
                ["account_id"] = Number(other["account_id"]),
                ["team_id"] = teamId,
                ["pet1_id"] = Number(other["pet"]["id"]),
                ["pet2_id"] = 0, ["pet3_id"] = 0, ["pet4_id"] = 0, ["pet5_id"] = 0, ["pet6_id"] = 0,
            };
        }

        /// <summary>PlayerFriendService.playerFriendBasicInfo of a made-up player or other account, seen by player.</summary>
        private JsonObject BasicInfo(Player player, JsonObject other)
        {
            SocialState state = SocialOf(player);
            int id = Number(other["account_id"]);
            bool friend = state.Friends.Contains(id);
            string giftDay;
            return new JsonObject
            {
                ["account_id"] = id,
                ["invite_code"] = (string)other["invite_code"],
                ["nickname"] = (string)other["nickname"],
                ["player_level"] = Number(other["player_level"]),
                ["vip_level"] = Number(other["vip_level"]),
                ["ultra_skill_level"] = Number(other["ultra_skill_level"]),
                ["latest_login"] = Now(),
                ["can_send_gift"] = friend && !(state.GiftDays.TryGetValue(id, out giftDay) && giftDay == Today()),
                ["is_stranger"] = !friend && !state.Inviters.Contains(id),
                ["is_inviter"] = state.Inviters.Contains(id),
                ["is_invited_or_be_invited_or_friend"] = friend || state.Inviters.Contains(id) || state.Invited.Contains(id),
                ["invite_battle_time"] = 0,
                ["leader_pet"] = PetOf(other),
            };
        }

        private static JsonArray JsonList(IEnumerable<JsonObject> items)
        {
            JsonArray array = new JsonArray();
            foreach (JsonObject item in items)
            {
                array.Add(item);
            }
            return array;
        }
        #endregion

        #region Friends
        /// <summary>LoadPlayerFriendDataRequest{load_friend_data, load_stranger_data}: friends and/or the made-up players and other accounts who are not friends (an inviter too: the client drops it from its strangers once accepted), the helpers of the adventure preparation.</summary>
        private void LoadPlayerFriendData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadPlayerFriendData")) return;
            SocialState state = SocialOf(s.Player);
            bool loadFriends = Flag(request["load_friend_data"]);
            bool loadStrangers = Flag(request["load_stranger_data"]);
            List<JsonObject> infos = new List<JsonObject>();
            List<string> strangerIds = new List<string>();
            foreach (JsonObject other in Everyone(s.Player))
            {
                int id = Number(other["account_id"]);
                if (loadFriends && state.Friends.Contains(id))
                {
                    infos.Add(BasicInfo(s.Player, other));
                }
                else if (loadStrangers && !state.Friends.Contains(id))
                {
                    infos.Add(BasicInfo(s.Player, other));
                    strangerIds.Add(id.ToString());
                }
            }
            if (loadStrangers)
            {
                PlayerMisc(s.Player)["stranger_ids"] = string.Join(",", strangerIds);
            }
            Log("GameServer: friends of account " + s.Player.AccountId + ": " + string.Join(",", state.Friends));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "LoadPlayerFriendDataResponse",
                ["player_friend_basic_Infos"] = JsonList(infos),
                ["total_friend_count"] = state.Friends.Count,
                ["error_code"] = 0,
                ["load_friend_data"] = loadFriends,
                ["load_stranger_data"] = loadStrangers,
                ["stranger_ids"] = string.Join(",", strangerIds),
            });
        }

        /// <summary>
        /// SendGiftToFriendRequest{friend_account_id}: one gift a friend a day; "60012,id" when not a
        /// friend, "60016,id" when already sent today or the day's gifts are used up. The sender gets
        /// the gift's action points.
        /// </summary>
        private void SendGiftToFriend(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "SendGiftToFriend")) return;
            SocialState state = SocialOf(s.Player);
            int friendId = Number(request["friend_account_id"]);
            string giftDay;
            int giftsToday = 0;
            foreach (string day in state.GiftDays.Values)
            {
                if (day == Today()) giftsToday++;
            }
            string error = "0";
            if (!state.Friends.Contains(friendId))
            {
                error = "60012," + friendId;
            }
            else if ((state.GiftDays.TryGetValue(friendId, out giftDay) && giftDay == Today()) || giftsToday >= Limit("GiftsPerDay"))
            {
                error = "60016," + friendId;
            }
            else
            {
                state.GiftDays[friendId] = Today();
                AddResource(s.Player, "action_point", Limit("GiftActionPoint"));
            }
            Reply(s, request, new JsonObject { ["_class"] = "SendGiftToFriendResponse", ["error_code"] = error, ["friend_account_id"] = friendId });
        }

        /// <summary>DeleteFriendRequest{friend_account_id}: off both friend lists; "60012,id" when not a friend, "60013,id" past the day's delete limit.</summary>
        private void DeleteFriend(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "DeleteFriend")) return;
            SocialState state = SocialOf(s.Player);
            int friendId = Number(request["friend_account_id"]);
            if (state.DeleteDay != Today())
            {
                state.DeleteDay = Today();
                state.DeletesToday = 0;
            }
            string error = "0";
            if (!state.Friends.Contains(friendId))
            {
                error = "60012," + friendId;
            }
            else if (state.DeletesToday >= Limit("DeletesPerDay"))
            {
                error = "60013," + friendId;
            }
            else
            {
                state.Friends.Remove(friendId);
                state.DeletesToday++;
                ChangeSocialOf(friendId, other => other.Friends.Remove(s.Player.AccountId));
            }
            Log("GameServer: account " + s.Player.AccountId + " deletes friend account " + friendId + " (error " + error + "): friends " + string.Join(",", state.Friends));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "DeleteFriendResponse",
                ["error_code"] = error,
                ["friend_account_id"] = friendId,
                ["total_friend_count"] = state.Friends.Count,
            });
        }

        /// <summary>LoadInviterDataRequest: the players who invited this one.</summary>
        private void LoadInviterData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadInviterData")) return;
            SocialState state = SocialOf(s.Player);
            List<JsonObject> infos = new List<JsonObject>();
            foreach (int id in state.Inviters)
            {
                infos.Add(BasicInfo(s.Player, Other(s.Player, id)));
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "LoadInviterDataResponse",
                ["inviter_basic_info"] = JsonList(infos),
                ["total_inviter_count"] = state.Inviters.Count,
                ["error_code"] = 0,
                ["invite_success_count"] = state.InviteSuccessCount,
            });
        }

        /// <summary>
        /// AcceptInviteRequest{inviter_account_id}: the inviter becomes a friend, on both sides; 60040 without the
        /// invitation, 60020 when already a friend, 50404 when this player's friend list is full,
        /// 50405 when the inviter's is.
        /// </summary>
        private void AcceptInvite(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "AcceptInvite")) return;
            SocialState state = SocialOf(s.Player);
            int inviterId = Number(request["inviter_account_id"]);
            JsonObject inviter = Other(s.Player, inviterId);
            string error = "0";
            if (state.Friends.Contains(inviterId))
            {
                error = "60020";
            }
            else if (!state.Inviters.Contains(inviterId) || inviter == null)
            {
                error = "60040";
            }
            else if (state.Friends.Count >= Limit("MaxFriendCount"))
            {
                error = "50404";
            }
            else if (Number(inviter["friend_count"]) >= Limit("MaxFriendCount"))
            {
                error = "50405";
            }
            else
            {
                state.Inviters.Remove(inviterId);
                state.Friends.Add(inviterId);
                ChangeSocialOf(inviterId, other => { other.Invited.Remove(s.Player.AccountId); other.Friends.Add(s.Player.AccountId); });
            }
            Log("GameServer: account " + s.Player.AccountId + " accepts the invite of account " + inviterId + " (error " + error + "): friends " + string.Join(",", state.Friends));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "AcceptInviteResponse",
                ["inviter_account_id"] = inviterId,
                ["total_inviter_count"] = state.Inviters.Count,
                ["total_friend_count"] = state.Friends.Count,
                ["error_code"] = error,
                ["can_bring_to_battle"] = error == "0",
                ["can_send_gift"] = error == "0",
            });
        }

        /// <summary>RejectInviteRequest{inviter_account_id}: the invitation is dropped, on both sides; 60040 without one.</summary>
        private void RejectInvite(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "RejectInvite")) return;
            SocialState state = SocialOf(s.Player);
            int inviterId = Number(request["inviter_account_id"]);
            bool found = state.Inviters.Remove(inviterId);
            ChangeSocialOf(inviterId, other => other.Invited.Remove(s.Player.AccountId));
            Log("GameServer: account " + s.Player.AccountId + " rejects the invite of account " + inviterId + " (error " + (found ? 0 : 60040) + "): inviters " + string.Join(",", state.Inviters));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "RejectInviteResponse",
                ["total_inviter_count"] = state.Inviters.Count,
                ["inviter_account_id"] = inviterId,
                ["error_code"] = found ? 0 : 60040,
            });
        }

        /// <summary>
        /// InviteToBecomeFriendRequest{invite_player_id}: 60010 for no such player, 60020 when already
        /// friends, 50404 when this player's list is full, 50405 when the other's is; an account takes the invite among its inviters.
        /// </summary>
        private void InviteToBecomeFriend(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "InviteToBecomeFriend")) return;
            SocialState state = SocialOf(s.Player);
            int id = Number(request["invite_player_id"]);
            JsonObject other = Other(s.Player, id);
            int error = 0;
            if (other == null)
            {
                error = 60010;
            }
            else if (state.Friends.Contains(id))
            {
                error = 60020;
            }
            else if (state.Friends.Count >= Limit("MaxFriendCount"))
            {
                error = 50404;
            }
            else if (Number(other["friend_count"]) >= Limit("MaxFriendCount"))
            {
                error = 50405;
            }
            else if (!state.Invited.Contains(id))
            {
                state.Invited.Add(id);
                ChangeSocialOf(id, invited => invited.Inviters.Add(s.Player.AccountId));
            }
            Log("GameServer: account " + s.Player.AccountId + " invites account " + id + " (error " + error + ")");
            Reply(s, request, new JsonObject { ["_class"] = "InviteToBecomeFriendResponse", ["invite_player_id"] = id, ["error_code"] = error });
        }

        /// <summary>GetPlayerDetailInfoRequest{player_account_id, need_more}: a made-up player's or an account's (one's own too) level, code, main pet, teams and worn items; 60010 for anyone else.</summary>
        private void GetPlayerDetailInfo(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetPlayerDetailInfo")) return;
            int id = Number(request["player_account_id"]);
            JsonObject other = Other(null, id);
            if (other == null)
            {
                Reply(s, request, new JsonObject { ["_class"] = "GetPlayerDetailInfoResponse", ["player_account_id"] = id, ["error_code"] = 60010 });
                return;
            }
            JsonObject info = BasicInfo(s.Player, other);
            // An account's own teams, with their pets and its main pet; a made-up player's main pet as team 1.
            Player account = mPlayers.Values.FirstOrDefault(p => p.AccountId == id);
            List<JsonObject> teams = account == null ? new List<JsonObject> { TeamOf(other, 1) } : account.Tables["player_pet_team"];
            List<JsonObject> pets = account == null ? new List<JsonObject> { PetOf(other) } : account.Tables["player_pet"].FindAll(p => Number(p["id"]) == Number(other["pet"]["id"]) || teams.Exists(t => Enumerable.Range(1, 6).Any(i => Number(t["pet" + i + "_id"]) == Number(p["id"]))));
            Log("GameServer: detail of account " + id + " (" + (string)other["nickname"] + ", level " + Number(other["player_level"]) + ", main pet " + Number(other["pet"]["id"]) + " of kind " + Number(other["pet"]["pet_id"]) + ", friends " + Number(other["friend_count"]) + ", teams " + string.Join(",", teams.Select(t => Number(t["team_id"]))) + " of pets " + string.Join(",", pets.Select(p => Number(p["id"]))) + ") for account " + s.Player.AccountId);
            // Its arena team as its arena page has it unless it saved one (a made-up player's: his main pet), and the items its pets wear.
            int arenaTeamId = Number(Social["Arena"]["ArenaTeamId"]);
            List<JsonObject> teamRows = teams.Select(t => (JsonObject)t.DeepClone()).ToList();
            if (!teams.Exists(t => Number(t["team_id"]) == arenaTeamId)) teamRows.Add(account == null ? TeamOf(other, arenaTeamId) : ArenaTeam(account));
            List<JsonObject> items = account == null ? new List<JsonObject>() : account.Tables["player_item"].FindAll(item => pets.Exists(p => Enumerable.Range(1, 3).Any(i => Number(p["equipment" + i + "_id"]) == Number(item["id"]))));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "GetPlayerDetailInfoResponse",
                ["player_account_id"] = id,
                ["player_level"] = Number(other["player_level"]),
                ["vip_level"] = Number(other["vip_level"]),
                ["invite_code"] = (string)other["invite_code"],
                ["error_code"] = 0,
                ["ultra_skill_level"] = Number(other["ultra_skill_level"]),
                ["invite_battle_time"] = 0,
                ["playerPetRows"] = new JsonArray(pets.Select(p => p.DeepClone()).ToArray()),
                ["playerPetTeamRows"] = JsonList(teamRows),
                ["player_items"] = new JsonArray(items.Select(item => item.DeepClone()).ToArray()),
                ["latest_login"] = Now(),
                ["is_more"] = Flag(request["need_more"]),
                ["can_send_gift"] = Flag(info["can_send_gift"]),
                ["main_pet_id"] = Number(other["pet"]["id"]),
                ["is_invited_or_be_invited_or_friend"] = Flag(info["is_invited_or_be_invited_or_friend"]),
            });
        }
        #endregion

        #region Invite codes
        /// <summary>SearchPlayerByInviteCodeRequest{player_inviter_code}: the other player with that code; 60010 when none.</summary>
        private void SearchPlayerByInviteCode(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "SearchPlayerByInviteCode")) return;
            JsonObject other = InviteCodeOwner(s.Player, (string)request["player_inviter_code"] ?? "");
            if (other != null)
            {
                Reply(s, request, new JsonObject { ["_class"] = "SearchPlayerByInviteCodeResponse", ["result_player_basic_info"] = BasicInfo(s.Player, other), ["error_code"] = 0 });
                return;
            }
            Reply(s, request, new JsonObject { ["_class"] = "SearchPlayerByInviteCodeResponse", ["error_code"] = 60010 });
        }

        /// <summary>
        /// SendInviteCodeRequest{player_invite_code}: a code is entered once (60023 after that), must
        /// belong to another player (60010), and gives the InviteCodeReward resource; an account whose
        /// code it is counts one more invite.
        /// </summary>
        private void SendInviteCode(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "SendInviteCode")) return;
            string code = (string)request["player_invite_code"] ?? "";
            JsonObject misc = PlayerMisc(s.Player);
            JsonObject response = new JsonObject { ["_class"] = "SendInviteCodeResponse", ["player_invite_code"] = code, ["type"] = "none", ["count"] = 0 };
            JsonObject owner = InviteCodeOwner(s.Player, code);
            if (!string.IsNullOrEmpty((string)misc["inputted_invite_code"]))
            {
                response["error_code"] = 60023;
            }
            else if (owner == null)
            {
                response["error_code"] = 60010;
            }
            else
            {
                JsonObject reward = (JsonObject)Social["InviteCodeReward"];
                misc["inputted_invite_code"] = code;
                ChangeSocialOf(Number(owner["account_id"]), state => state.InviteSuccessCount++);
                AddResource(s.Player, (string)reward["type"], Number(reward["count"]));
                response["error_code"] = 0;
                response["type"] = (string)reward["type"];
                response["count"] = Number(reward["count"]);
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// GetInviteRewardRequest{invite_reward_id}: a reward of invite_reward (count = players who
        /// entered this player's code) is taken once: 60028 unknown row, 60039 taken,
        /// "60025,successes" not enough players yet.
        /// </summary>
        private void GetInviteReward(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetInviteReward")) return;
            SocialState state = SocialOf(s.Player);
            int rewardId = Number(request["invite_reward_id"]);
            JsonObject row = null;
            foreach (JsonNode r in (JsonArray)Social["InviteRewards"])
            {
                if (Number(r["id"]) == rewardId) row = (JsonObject)r;
            }
            JsonObject response = new JsonObject { ["_class"] = "GetInviteRewardResponse", ["invite_reward_id"] = rewardId, ["type"] = "none", ["value"] = 0, ["value_count"] = 0 };
            if (row == null)
            {
                response["error_code"] = "60028";
            }
            else if (state.InviteRewardsTaken.Contains(rewardId))
            {
                response["error_code"] = "60039";
            }
            else if (state.InviteSuccessCount < Number(row["count"]))
            {
                response["error_code"] = "60025," + state.InviteSuccessCount;
            }
            else
            {
                state.InviteRewardsTaken.Add(rewardId);
                string misc = (string)PlayerMisc(s.Player)["receive_invite_reward"];
                PlayerMisc(s.Player)["receive_invite_reward"] = misc == "" ? rewardId.ToString() : misc + "," + rewardId;
                AddResource(s.Player, ResourceName(row["value"]), Number(row["value_count"]));
                response["error_code"] = "0";
                response["type"] = (string)row["type"];
                response["value"] = Number(row["value"]);
                response["value_count"] = Number(row["value_count"]);
            }
            Reply(s, request, response);
        }
        #endregion

        #region Letters
        private List<JsonObject> OpenLetters(SocialState state)
        {
            List<JsonObject> letters = state.Letters.FindAll(l => Number(l["is_delete"]) == 0);
            letters.Sort((a, b) => (Number(b["id"])).CompareTo(Number(a["id"])));
            return letters;
        }

        /// <summary>Letters newest first, count at a time, older than load_last_letter_id when given.</summary>
        private JsonArray LetterPage(SocialState state, int lastId, int count)
        {
            List<JsonObject> page = new List<JsonObject>();
            foreach (JsonObject letter in OpenLetters(state))
            {
                if ((lastId <= 0 || Number(letter["id"]) < lastId) && page.Count < Math.Max(count, 1))
                {
                    page.Add((JsonObject)letter.DeepClone());
                }
            }
            return JsonList(page);
        }

        /// <summary>LoadPlayerLetterFirstTimeRequest{count} and LoadPlayerLetterRequest{load_first_letter_id, load_last_letter_id, count}: LoadPlayerLetterResponse.</summary>
        private void LoadPlayerLetter(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadPlayerLetter")) return;
            SocialState state = SocialOf(s.Player);
            int lastId = request["load_last_letter_id"] == null ? 0 : Number(request["load_last_letter_id"]);
            int firstId = request["load_first_letter_id"] == null ? 0 : Number(request["load_first_letter_id"]);
            Reply(s, request, new JsonObject
            {
                ["_class"] = "LoadPlayerLetterResponse",
                ["player_letter_rows"] = LetterPage(state, lastId, Number(request["count"])),
                ["total_letter_count"] = OpenLetters(state).Count,
                ["error_code"] = 0,
                ["load_first_letter_id"] = firstId,
                ["load_last_letter_id"] = lastId,
            });
        }

        /// <summary>ReadPlayerLetterRequest{letter_ids}: marks them read; no answer.</summary>
        private void ReadPlayerLetter(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ReadPlayerLetter")) return;
            List<string> ids = new List<string>(((string)request["letter_ids"] ?? "").Split(','));
            foreach (JsonObject letter in SocialOf(s.Player).Letters)
            {
                if (ids.Contains(MessageCodec.ToText(letter["id"])))
                {
                    letter["is_read"] = 1;
                }
            }
        }

        /// <summary>60042 for a letter that is not there or whose reward is taken, 60033 past its keep days; else the reward, and the letter goes.</summary>
        private int TakeLetterReward(Player player, JsonObject letter, out JsonObject reward)
        {
            reward = null;
            if (letter == null || Number(letter["is_delete"]) != 0 || Number(letter["is_get_reward"]) != 0)
            {
                return 60042;
            }
            if (Number(letter["keep_days"]) > 0 && Number(letter["send_time"]) + Number(letter["keep_days"]) * 86400 < UnixNow())
            {
                return 60033;
            }
            letter["is_get_reward"] = 1;
            letter["is_read"] = 1;
            letter["is_delete"] = 1;
            int resourceId = Number(letter["reward_id"]);
            reward = ResourceReward(resourceId, Number(letter["reward_count"]));
            AddResource(player, resourceId, Number(letter["reward_count"]));
            return 0;
        }

        /// <summary>GetPlayerLetterRewardRequest{letter_id}: GetPlayerLetterRewardResponse{letter_id, error_code, reward_info}.</summary>
        private void GetPlayerLetterReward(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetPlayerLetterReward")) return;
            int letterId = Number(request["letter_id"]);
            JsonObject letter = SocialOf(s.Player).Letters.Find(l => Number(l["id"]) == letterId);
            JsonObject reward;
            int error = TakeLetterReward(s.Player, letter, out reward);
            JsonObject response = new JsonObject { ["_class"] = "GetPlayerLetterRewardResponse", ["letter_id"] = letterId, ["error_code"] = error };
            if (reward != null)
            {
                response["reward_info"] = reward;
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// GetAllPlayerLetterRewardRequest{load_last_letter_id, count}: every letter's reward taken;
        /// the taken ids, rewards and the page of letters after load_last_letter_id; 60042 when none
        /// had a reward. A letter whose resource would pass its max_count (the client's resource table)
        /// keeps its reward, and the answer is 60103.
        /// </summary>
        private void GetAllPlayerLetterReward(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetAllPlayerLetterReward")) return;
            SocialState state = SocialOf(s.Player);
            List<string> ids = new List<string>();
            JsonArray rewards = new JsonArray();
            int kept = 0;
            foreach (JsonObject letter in OpenLetters(state))
            {
                JsonObject reward, limit = StaticRow("resource", "id", Number(letter["reward_id"]));
                if (Number(letter["reward_count"]) > 0 && limit != null && GetResource(s.Player, Number(letter["reward_id"])) + Number(letter["reward_count"]) > Int(limit["max_count"]))
                {
                    kept++;
                }
                else if (Number(letter["reward_count"]) > 0 && TakeLetterReward(s.Player, letter, out reward) == 0)
                {
                    ids.Add(MessageCodec.ToText(letter["id"]));
                    rewards.Add(reward);
                }
            }
            Log("GameServer: letter rewards taken " + ids.Count + ", kept at their limit " + kept);
            Reply(s, request, new JsonObject
            {
                ["_class"] = "GetAllPlayerLetterRewardResponse",
                ["letter_ids"] = string.Join(",", ids),
                ["error_code"] = kept > 0 ? 60103 : ids.Count > 0 ? 0 : 60042,
                ["player_letter_rows"] = LetterPage(state, Number(request["load_last_letter_id"]), Number(request["count"])),
                ["total_letter_count"] = OpenLetters(state).Count,
                ["reward_infos"] = rewards,
            });
        }
        #endregion

        #region Daily reward, ranking, contest, promotions, profile
        /// <summary>
        /// GetDailyRewardRequest: the next DailyRewards entry, once a day (UTC); a second claim the
        /// same day answers DailyRewardTakenError; past the resource's max, AddResource's 60104 (mailed)
        /// or 60103 (stopped at the max).
        /// </summary>
        private void GetDailyReward(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetDailyReward")) return;
            SocialState state = SocialOf(s.Player);
            if (state.DailyRewardDay == Today())
            {
                Reply(s, request, new JsonObject { ["_class"] = "GetDailyRewardResponse", ["error_code"] = Number(Social["DailyRewardTakenError"]), ["reward_info"] = ResourceReward(0, 0) });
                return;
            }
            JsonArray rewards = (JsonArray)Social["DailyRewards"];
            JsonObject day = (JsonObject)rewards[state.DailyRewardCount % rewards.Count];
            state.DailyRewardDay = Today();
            state.DailyRewardCount++;
            int error = AddResource(s.Player, Number(day["ref_id"]), Number(day["count"]));
            Log("GameServer: daily reward " + Number(day["count"]) + " of resource " + Number(day["ref_id"]) + " (error " + error + ")");
            Reply(s, request, new JsonObject { ["_class"] = "GetDailyRewardResponse", ["error_code"] = error, ["reward_info"] = ResourceReward(Number(day["ref_id"]), Number(day["count"])) });
        }

        /// <summary>The player and the made-up players by arena point, highest first: (account id, nickname, level, point, pet table id, wins, losses).</summary>
        private List<JsonObject> ArenaRanking(Player player)
        {
            List<JsonObject> ranking = new List<JsonObject>();
            JsonObject self = PlayerDataRow(player);
            JsonObject mainPet = player.Tables["player_pet"].Find(p => MessageCodec.ToText(p["id"]) == MessageCodec.ToText(self["main_pet_id"]));
            ranking.Add(new JsonObject
            {
                ["account_id"] = player.AccountId,
                ["nickname"] = (string)self["nickname"],
                ["level"] = Number(self["player_level"]),
                ["arena_point"] = Number(self["arena_point"]),
                ["pet_id"] = mainPet == null ? 0 : Number(mainPet["pet_id"]),
                ["win"] = SocialOf(player).ArenaWin,
                ["lose"] = SocialOf(player).ArenaLose,
            });
            foreach (JsonObject other in Others())
            {
                ranking.Add(new JsonObject
                {
                    ["account_id"] = Number(other["account_id"]),
                    ["nickname"] = (string)other["nickname"],
                    ["level"] = Number(other["player_level"]),
                    ["arena_point"] = Number(other["arena_point"]),
                    ["pet_id"] = Number(other["pet"]["pet_id"]),
                    ["win"] = Number(other["win"]),
                    ["lose"] = Number(other["lose"]),
                });
            }
            ranking.Sort((a, b) => (Number(b["arena_point"])).CompareTo(Number(a["arena_point"])));
            for (int i = 0; i < ranking.Count; i++)
            {
                ranking[i]["rank"] = i + 1;
            }
            return ranking;
        }

        private int SelfRank(Player player)
        {
            return (int)ArenaRanking(player).Find(r => Number(r["account_id"]) == player.AccountId)["rank"];
        }

        /// <summary>
        /// RankingListRequest{type, start, end, get_self_rank}: RankingListResponse with the slice of
        /// the ranking by the type's value as the row shows it: battles (ByTotal), wins, losses or
        /// win percentage (ByWPCT), highest first, ties in arena order.
        /// </summary>
        private void RankingList(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "RankingList")) return;
            int type = Number(request["type"]);
            int start = Number(request["start"]);
            int end = Number(request["end"]);
            Func<JsonObject, int> value = r =>
            {
                int win = Number(r["win"]), lose = Number(r["lose"]);
                return type == 0 ? win + lose : type == 1 ? win : type == 2 ? lose : win + lose == 0 ? 0 : 100 * win / (win + lose);
            };
            List<JsonObject> ranking = ArenaRanking(s.Player).OrderByDescending(value).ToList();
            int selfRank = ranking.FindIndex(r => Number(r["account_id"]) == s.Player.AccountId) + 1;
            Log("GameServer: ranking type " + type + ": " + string.Join(", ", ranking.Select(r => (string)r["nickname"] + " " + Number(r["win"]) + "-" + Number(r["lose"]))));
            JsonArray players = new JsonArray();
            for (int index = start; index <= end && index < ranking.Count; index++)
            {
                JsonObject r = ranking[index];
                bool self = Number(r["account_id"]) == s.Player.AccountId;
                players.Add(new JsonObject
                {
                    ["rank"] = index + 1,
                    ["account_id"] = Number(r["account_id"]),
                    ["game_id"] = (string)r["nickname"],
                    ["win"] = Number(r["win"]),
                    ["lose"] = Number(r["lose"]),
                    ["pet_count"] = self ? s.Player.Tables["player_pet"].Count : 1,
                    ["last_win"] = Now(),
                    ["pet_id"] = Number(r["pet_id"]),
                    ["level"] = Number(r["level"]),
                });
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "RankingListResponse",
                ["type"] = Number(request["type"]),
                ["start"] = start,
                ["end"] = end,
                ["self_rank"] = Flag(request["get_self_rank"]) ? selfRank : 0,
                ["players"] = players,
            });
        }

        /// <summary>ContestListRequest: the first contest of the data.</summary>
        private void ContestList(Session s, JsonObject request)
        {
            Reply(s, request, new JsonObject { ["_class"] = "ContestListResponse", ["contests"] = ((JsonArray)Social["Contests"])[0].DeepClone() });
        }

        /// <summary>
        /// ContestJoinRequest{contest_id, ignore_account}: the first made-up player not ignored is the
        /// enemy, sent as player_data/player_pet/player_pet_team table rows; the contest's action
        /// points are paid (60035 when short). error_message -1 is success.
        /// </summary>
        private void ContestJoin(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ContestJoin")) return;
            int contestId = Number(request["contest_id"]);
            JsonObject contest = null;
            foreach (JsonNode c in (JsonArray)Social["Contests"])
            {
                if (Number(c["contest_id"]) == contestId) contest = (JsonObject)c;
            }
            List<string> ignored = new List<string>();
            if (request["ignore_account"] is JsonObject ignore)
            {
                foreach (var id in ignore) ignored.Add(MessageCodec.ToText(id.Value));
            }
            JsonObject enemy = null;
            foreach (JsonObject other in Others())
            {
                if (enemy == null && !ignored.Contains(MessageCodec.ToText(other["account_id"]))) enemy = other;
            }
            JsonObject misc = PlayerMisc(s.Player);
            JsonObject response = new JsonObject { ["_class"] = "ContestJoinResponse", ["action_point"] = Number(misc["action_point"]), ["enemy_id"] = 0 };
            if (contest == null || enemy == null)
            {
                response["error_message"] = 60010;
            }
            else if (Number(misc["action_point"]) < Number(contest["action_point"]))
            {
                response["error_message"] = 60035;
            }
            else
            {
                AddResource(s.Player, "action_point", -Number(contest["action_point"]));
                JsonObject data = new JsonObject
                {
                    ["account_id"] = Number(enemy["account_id"]),
                    ["nickname"] = (string)enemy["nickname"],
                    ["player_level"] = Number(enemy["player_level"]),
                    ["main_pet_id"] = Number(enemy["pet"]["id"]),
                    ["invite_code"] = (string)enemy["invite_code"],
                };
                response["player_info"] = new JsonArray(
                    TableInfo("player_data", new[] { data }),
                    TableInfo("player_pet", new[] { PetOf(enemy) }),
                    TableInfo("player_pet_team", new[] { TeamOf(enemy, 1) }));
                response["enemy_id"] = Number(enemy["account_id"]);
                response["action_point"] = Number(misc["action_point"]);
                response["error_message"] = -1;
            }
            Reply(s, request, response);
        }

        /// <summary>ActiveAdsUpdateRequest: the promotions of the data, running from yesterday for their days.</summary>
        private void ActiveAdsUpdate(Session s, JsonObject request)
        {
            JsonArray rows = new JsonArray();
            DateTime start = DateTime.UtcNow.Date.AddDays(-1);
            foreach (JsonNode ad in (JsonArray)Social["ActiveAds"])
            {
                JsonObject row = (JsonObject)ad.DeepClone();
                int days = Number(row["days"]);
                row.Remove("days");
                row["start_date"] = start.ToString("yyyy-MM-dd HH:mm:ss");
                row["end_date"] = start.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");
                row["active_start_date"] = row["start_date"].DeepClone();
                row["active_end_date"] = row["end_date"].DeepClone();
                rows.Add(row);
            }
            Reply(s, request, new JsonObject { ["_class"] = "ActiveAdsUpdateResponse", ["error_code"] = 0, ["active_ads_rows"] = rows, ["update_countdown"] = 86400 });
        }

        /// <summary>
        /// ChangePlayerInfoRequest{change_nickname, main_pet_id}: a new nickname (refused with
        /// NicknameTakenError when another player has it) and/or main pet (must be the player's).
        /// </summary>
        private void ChangePlayerInfo(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ChangePlayerInfo")) return;
            string nickname = (string)request["change_nickname"] ?? "";
            int petId = request["main_pet_id"] == null ? 0 : Number(request["main_pet_id"]);
            JsonObject data = PlayerDataRow(s.Player);
            string error = "0";
            foreach (Player other in mPlayers.Values)
            {
                if (nickname != "" && other != s.Player && (string)PlayerDataRow(other)["nickname"] == nickname) error = Social["NicknameTakenError"].ToString();
            }
            foreach (JsonObject other in Others())
            {
                if (nickname != "" && (string)other["nickname"] == nickname) error = Social["NicknameTakenError"].ToString();
            }
            if (petId != 0 && s.Player.Tables["player_pet"].Find(p => Number(p["id"]) == petId) == null)
            {
                error = "60007," + petId;
            }
            if (error == "0")
            {
                if (nickname != "") data["nickname"] = nickname;
                if (petId != 0) data["main_pet_id"] = petId;
                Log("GameServer: player info of account " + s.Player.AccountId + " now " + (string)data["nickname"] + ", main pet " + MessageCodec.ToText(data["main_pet_id"]));
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "ChangePlayerInfoResponse",
                ["player_pet_id"] = error == "0" ? petId : 0,
                ["new_nickname"] = error == "0" ? nickname : "",
                ["error_message"] = error,
            });
        }
        #endregion

        #region Pushed resource messages
        /// <summary>UpdateResourceRequest{resource_type, count} (EVENT_USE_RESOURCE): spends count; UpdateResourceResponse (EVENT_UPDATE_RESOURCE).</summary>
        private void UseResource(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "UseResource")) return;
            string resource = ResourceName(request["resource_type"]);
            int count = Number(request["count"]);
            JsonObject misc = PlayerMisc(s.Player);
            bool ok = misc.ContainsKey(resource) && Number(misc[resource]) >= count;
            if (ok)
            {
                AddResource(s.Player, resource, -count);
            }
            Reply(s, request, new JsonObject { ["_class"] = "UpdateResourceResponse", ["is_update_ok"] = ok, ["resource_type"] = resource, ["count"] = ok ? Number(misc[resource]) : 0 });
        }

        /// <summary>Sends a server-pushed message to every logged-in client.</summary>
        private void PushToAll(Func<Session, JsonObject> message)
        {
            lock (mLock)
            {
                foreach (Session s in mSessions)
                {
                    if (s.Player != null)
                    {
                        Reply(s, null, message(s));
                    }
                }
            }
        }

        /// <summary>Pushes the named tables of each logged-in player (SyncPlayerTableRequest, EVENT_SYNC_PLAYER_RESOURCE), after change applies to them.</summary>
        public void SyncPlayerTables(Action<Dictionary<string, List<JsonObject>>> change, params string[] tables)
        {
            PushToAll(s =>
            {
                change(s.Player.Tables);
                JsonArray infos = new JsonArray();
                foreach (string table in tables)
                {
                    infos.Add(TableInfo(table, s.Player.Tables[table]));
                }
                return new JsonObject { ["_class"] = "SyncPlayerTableRequest", ["player_data_info"] = infos };
            });
        }

        /// <summary>Tells every logged-in client it is logged out (ForceLogoutResponse{type}, EVENT_SERVER_FORCE_LOGOUT).</summary>
        public void ForceLogout(string type)
        {
            PushToAll(s => new JsonObject { ["_class"] = "ForceLogoutResponse", ["type"] = type });
        }
        #endregion

        #region Arena
        private JsonObject ArenaRankPlayer(Player player, JsonObject ranked)
        {
            int id = Number(ranked["account_id"]);
            JsonObject other = Other(player, id);
            JsonArray pets = new JsonArray();
            JsonArray members = new JsonArray();
            if (other != null)
            {
                pets.Add(PetOf(other));
                members.Add(Number(other["pet"]["id"]));
            }
            else
            {
                foreach (JsonObject pet in player.Tables["player_pet"])
                {
                    if (pets.Count < 1) { pets.Add(pet.DeepClone()); members.Add(Number(pet["id"])); }
                }
            }
            while (members.Count < 6) members.Add(0);
            return new JsonObject
            {
                ["account_id"] = id,
                ["leader_id"] = Number(ranked["pet_id"]),
                ["rank"] = Number(ranked["rank"]),
                ["arena_point"] = Number(ranked["arena_point"]),
                ["level"] = Number(ranked["level"]),
                ["nickname"] = (string)ranked["nickname"],
                ["player_pet_rows"] = pets,
                ["total_force"] = 100 * Number(ranked["level"]),
                ["level_average"] = Number(ranked["level"]),
                ["player_items"] = new JsonArray(),
                ["members"] = members,
            };
        }

        private JsonArray ArenaOpponents(Player player)
        {
            JsonArray opponents = new JsonArray();
            foreach (JsonObject ranked in ArenaRanking(player))
            {
                if (Number(ranked["account_id"]) != player.AccountId)
                {
                    opponents.Add(ArenaRankPlayer(player, ranked));
                }
            }
            return opponents;
        }

        /// <summary>The arena team: team 1's members as team ArenaTeamId.</summary>
        private JsonObject ArenaTeam(Player player)
        {
            JsonObject team = player.Tables["player_pet_team"].Find(t => Number(t["team_id"]) == 1);
            JsonObject arena = team == null ? new JsonObject { ["account_id"] = player.AccountId, ["pet1_id"] = 0, ["pet2_id"] = 0, ["pet3_id"] = 0, ["pet4_id"] = 0, ["pet5_id"] = 0, ["pet6_id"] = 0 } : (JsonObject)team.DeepClone();
            int arenaTeamId = Number(Social["Arena"]["ArenaTeamId"]);
            arena["id"] = player.AccountId * 10 + arenaTeamId;
            arena["team_id"] = arenaTeamId;
            return arena;
        }

        private static int ArenaUpdateTime()
        {
            return (int)new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeSeconds();
        }

        /// <summary>
        /// A bound of the season the week now is in, as the rules page reads Arena_Start_Time and Arena_End_Time
        /// (miscellaneous 242, 243: "week,day,HH:MM", week 0 this one or 1 the next, day 1 Monday to 7 Sunday), UTC.
        /// </summary>
        private int ArenaSeasonTime(int miscId)
        {
            string[] bound = MessageCodec.ToText(MiscRow(miscId)["my_value"]).Split(',');
            DateTime monday = DateTime.UtcNow.Date.AddDays(-(((int)DateTime.UtcNow.DayOfWeek + 6) % 7));
            return (int)new DateTimeOffset(monday.AddDays(int.Parse(bound[0]) * 7 + int.Parse(bound[1]) - 1).Add(TimeSpan.Parse(bound[2]))).ToUnixTimeSeconds();
        }

        /// <summary>ArenaDataRequest{get_opponent, get_arena_team, get_battle_msg}: point, rank, season times and what was asked for.</summary>
        private void ArenaData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ArenaData")) return;
            SocialState state = SocialOf(s.Player);
            JsonObject response = new JsonObject
            {
                ["_class"] = "ArenaDataResponse",
                ["arena_point"] = Number(PlayerDataRow(s.Player)["arena_point"]),
                ["rank"] = SelfRank(s.Player),
                ["total_rank"] = ArenaRanking(s.Player).Count,
                ["arena_start_time"] = ArenaSeasonTime(242),
                ["arena_end_time"] = ArenaSeasonTime(243),
                ["update_time"] = ArenaUpdateTime(),
                ["battle_msg_win"] = state.ArenaWin,
                ["battle_msg_lose"] = state.ArenaLose,
                ["battle_msg_point"] = state.ArenaPoints,
            };
            if (Flag(request["get_battle_msg"]))
            {
                // The first Battle_Message_Download_Count (miscellaneous 246) fights; the rest by id, for ArenaBattleMsg.
                int page = Math.Min(MiscValue(246), state.ArenaFights.Count);
                BattleMsg(s.Player, state.ArenaFights.GetRange(0, page), null, response);
                response["player_battle_history_ids"] = new JsonArray(state.ArenaFights.GetRange(page, state.ArenaFights.Count - page).ConvertAll(f => f["id"].DeepClone()).ToArray());
            }
            if (Flag(request["get_opponent"]))
            {
                response["opponents"] = ArenaOpponents(s.Player);
            }
            if (Flag(request["get_arena_team"]))
            {
                response["arena_team"] = ArenaTeam(s.Player);
            }
            Reply(s, request, response);
        }

        /// <summary>ArenaRankDataRequest{count, index}: count ranked players from index.</summary>
        private void ArenaRankData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ArenaRankData")) return;
            List<JsonObject> ranking = ArenaRanking(s.Player);
            int index = Number(request["index"]);
            int count = Number(request["count"]);
            JsonArray players = new JsonArray();
            for (int i = index; i < ranking.Count && i < index + count; i++)
            {
                players.Add(ArenaRankPlayer(s.Player, ranking[i]));
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "ArenaRankDataResponse",
                ["arena_players"] = players,
                ["total_count"] = ranking.Count,
                ["update_time"] = ArenaUpdateTime(),
                ["rank"] = SelfRank(s.Player),
                ["total_rank"] = ranking.Count,
            });
        }

        /// <summary>The fights as historys and their opponents, less those in skip, as history_players (BattleMsgPlayer).</summary>
        private void BattleMsg(Player player, List<JsonObject> fights, JsonNode skip, JsonObject answer)
        {
            JsonArray historys = new JsonArray(), players = new JsonArray();
            foreach (JsonObject fight in fights)
            {
                historys.Add(fight.DeepClone());
                JsonObject ranked = ArenaRanking(player).Find(r => Number(r["account_id"]) == Number(fight["account_id"]));
                if (!Items(skip).Exists(id => Number(id) == Number(fight["account_id"])) && !Items(players).Exists(p => Number(p["account_id"]) == Number(fight["account_id"])))
                {
                    players.Add(new JsonObject { ["account_id"] = Number(fight["account_id"]), ["nickname"] = (string)ranked["nickname"], ["level"] = Number(ranked["level"]), ["leader_id"] = Number(ranked["pet_id"]) });
                }
            }
            answer["historys"] = historys;
            answer["history_players"] = players;
        }

        /// <summary>ArenaBattleMsgRequest{player_battle_history_ids, skip_ids}: those fights, with the opponents not in skip_ids.</summary>
        private void ArenaBattleMsg(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ArenaBattleMsg")) return;
            List<JsonNode> ids = Items(request["player_battle_history_ids"]);
            JsonObject response = new JsonObject { ["_class"] = "ArenaBattleMsgResponse" };
            BattleMsg(s.Player, SocialOf(s.Player).ArenaFights.FindAll(f => ids.Exists(id => Number(id) == Number(f["id"]))), request["skip_ids"], response);
            Reply(s, request, response);
        }

        /// <summary>
        /// ArenaBattleRequest{opponent_id, team_id}: a ticket is paid (50651 without one), with the seconds
        /// left to the next restored one (RestoreResource); 60010 for an unknown opponent.
        /// </summary>
        private void ArenaBattle(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ArenaBattle")) return;
            int opponentId = Number(request["opponent_id"]);
            JsonObject misc = PlayerMisc(s.Player);
            int error = 0;
            if (Other(s.Player, opponentId) == null)
            {
                error = 60010;
            }
            else if (Number(misc["arena_ticket"]) <= 0)
            {
                error = 50651;
            }
            else
            {
                AddResource(s.Player, "arena_ticket", -1);
                SocialOf(s.Player).ArenaOpponent = opponentId;
            }
            Reply(s, request, new JsonObject
            {
                ["_class"] = "ArenaBattleResponse",
                ["error_code"] = error,
                ["arena_ticket"] = Number(misc["arena_ticket"]),
                ["remain_time"] = RestoreResource(s.Player, 7),
                ["is_stranger"] = false,
            });
        }

        /// <summary>
        /// ArenaBattleFinishRequest{is_win, is_giveup}: the point and coin change of the fight
        /// (Arena WinPoint/LosePoint, WinCoin/LoseCoin) and the fought opponent again; 60010 with no
        /// fight started.
        /// </summary>
        private void ArenaBattleFinish(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ArenaBattleFinish")) return;
            SocialState state = SocialOf(s.Player);
            JsonObject opponent = Other(s.Player, state.ArenaOpponent);
            if (opponent == null)
            {
                Reply(s, request, new JsonObject { ["_class"] = "ArenaBattleFinishResponse", ["error_code"] = 60010, ["arena_point"] = 0, ["arena_coin"] = 0 });
                return;
            }
            bool win = Flag(request["is_win"]) && !(request["is_giveup"] != null && Flag(request["is_giveup"]));
            JsonObject arena = (JsonObject)Social["Arena"];
            JsonObject data = PlayerDataRow(s.Player);
            int point = win ? Number(arena["WinPoint"]) : -Math.Min(Number(arena["LosePoint"]), Number(data["arena_point"]));
            int coin = win ? Number(arena["WinCoin"]) : Number(arena["LoseCoin"]);
            data["arena_point"] = Number(data["arena_point"]) + point;
            AddResource(s.Player, "arena_coin", coin);
            if (win) state.ArenaWin++; else state.ArenaLose++;
            state.ArenaPoints += point;
            state.ArenaFights.Insert(0, new JsonObject { ["id"] = state.ArenaFights.Count + 1, ["account_id"] = Number(opponent["account_id"]), ["friend_account_id"] = 0, ["battle_time"] = UnixNow(), ["stage_id"] = 0, ["opponent_account_id"] = s.Player.AccountId, ["is_win"] = win ? -1 : 1 });
            state.ArenaOpponent = 0;
            JsonObject ranked = ArenaRanking(s.Player).Find(r => Number(r["account_id"]) == Number(opponent["account_id"]));
            Reply(s, request, new JsonObject
            {
                ["_class"] = "ArenaBattleFinishResponse",
                ["arena_point"] = point,
                ["arena_coin"] = coin,
                ["opponents"] = new JsonArray(ArenaRankPlayer(s.Player, ranked)),
                ["error_code"] = 0,
            });
        }

        /// <summary>GetArenaTeamRequest: GetArenaTeamResponse{player_pet_team_row}.</summary>
        private void GetArenaTeam(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetArenaTeam")) return;
            Reply(s, request, new JsonObject { ["_class"] = "GetArenaTeamResponse", ["player_pet_team_row"] = ArenaTeam(s.Player) });
        }
        #endregion
    }
}
