// Stands in for the game server's goods extensions (PlayerGashaponService, TransactionService, PlayerItemService, PlayerPetService, MixerService, VipService): draws, shop, items, pet strengthening, teams and VIP purchases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        // ErrorType values the client's handlers read.
        private const int ResourceNotEnough = 60001;
        private const int PlayerPetDoesNotExist = 60007;
        private const int GemNotEnoughError = 60050;
        private const int CoinNotEnoughError = 60051;
        private const int ItemIsNotExist = 60063;
        private const int NotFindShopStore = 60073;
        private const int ShopItemSoldOut = 60079;
        private const int NotHaveEnoughCountToSell = 60083;
        private const int SomeOfPlayerResourceReachMaxCount = 60103;
        private const int SomeOfPlayerResourceReachMaxCountAndWillSendLetter = 60104;
        private const int ReachPetReinforceExceedMaxCount = 60105;

        private readonly Dictionary<string, List<JsonObject>> mStaticTables = new Dictionary<string, List<JsonObject>>();
        private readonly Random mDrawRandom = new Random(1);

        partial void RegisterGoods()
        {
            mHandlers["EVENT_LOAD_GASHAPON_STORE"] = LoadGashaponStore;
            mHandlers["EVENT_BUY_GASHAPON"] = BuyGashapon;
            mHandlers["EVENT_REFRESH_STORE_ITEM"] = RefreshStoreItem;
            mHandlers["EVENT_BUY_STORE_ITEM"] = BuyStoreItem;
            mHandlers["EVENT_SELL_PLAYER_ITEM"] = SellPlayerItem;
            mHandlers["EVENT_USE_ITEM"] = UseItem;
            mHandlers["EVENT_LOAD_PLAYER_ITEM"] = LoadPlayerItem;
            mHandlers["EVENT_REINFORCE_PLAYER_PET"] = ReinforcePlayerPet;
            mHandlers["EVENT_EXCEED_PLAYER_PET"] = ExceedPlayerPet;
            mHandlers["EVENT_RESET_EXCEED_PLAYER_PET"] = ResetExceedPlayerPet;
            mHandlers["EVENT_ADD_PLAYER_PET_SKILL_LEVEL"] = AddPlayerPetSkill;
            mHandlers["EVENT_LOCK_PLAYER_PET"] = LockPlayerPet;
            mHandlers["EVENT_MIXER"] = MixerMessage;
            mHandlers["EVENT_SAVE_PLAYER_PET_ITEM_DATA"] = SavePlayerPetTeamData;
            if (!mHandlers.ContainsKey("EVENT_GET_PLAYER_PET_TEAM_DATA"))
            {
                mHandlers["EVENT_GET_PLAYER_PET_TEAM_DATA"] = GetPlayerPetTeamData;
            }
            mHandlers["EVENT_PET_EXPANSION"] = BuyPetExpansion;
            mHandlers["EVENT_BUY_ACTION_POINT"] = BuyActionPoint;
            mHandlers["EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER"] = BuyEliteTrialChallengeNumber;
            mHandlers["EVENT_BUY_ARENA_TICKET"] = BuyArenaTicket;
            // The login's values carry the free draws' countdowns, as the gashapon store's answer does; the restoring resources' are in player_misc.
            Handler loadPlayerData = mHandlers["LoadPlayerData"];
            mHandlers["LoadPlayerData"] = (s, request) =>
            {
                if (s.Player != null)
                {
                    SetFreeDrawCountdowns(s.Player, (JsonObject)mPlayerData["LoadPlayerData"]);
                    Log("GameServer: " + string.Join(", ", RemainColumns.Select(r => ResourceColumn(r.Key) + " " + GetResource(s.Player, r.Key) + " (next in " + Misc(s.Player)[r.Value] + " s)")));
                }
                loadPlayerData(s, request);
            };
        }

        #region Goods data
        /// <summary>
        /// The client's static table NAME (Resources/Text/NAME.txt, copied beside the server as
        /// GameServerData/static/NAME.txt, whatever --data names): its rows with plain column names.
        /// </summary>
        private List<JsonObject> Static(string name)
        {
            List<JsonObject> rows;
            if (mStaticTables.TryGetValue(name, out rows))
            {
                return rows;
            }
            rows = ReadTableFile(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "GameServerData", "static", name + ".txt"));
            mStaticTables[name] = rows;
            return rows;
        }

        private JsonObject StaticRow(string name, string column, int value)
        {
            return FindRow(Static(name), column, value.ToString());
        }

        private static int Int(JsonNode node)
        {
            int value;
            return int.TryParse(MessageCodec.ToText(node), out value) ? value : 0;
        }

        /// <summary>The entries of a request array (an index-keyed object) in index order.</summary>
        private static List<JsonNode> Items(JsonNode node)
        {
            List<JsonNode> items = new List<JsonNode>();
            if (node is JsonArray array)
            {
                items.AddRange(array);
            }
            else if (node is JsonObject obj)
            {
                for (int i = 0; obj.ContainsKey(i.ToString()); i++)
                {
                    items.Add(obj[i.ToString()]);
                }
            }
            return items;
        }

        private static JsonArray IntArray(IEnumerable<int> values)
        {
            JsonArray array = new JsonArray();
            foreach (int value in values)
            {
                array.Add(value);
            }
            return array;
        }

        private static JsonObject Misc(Player player)
        {
            return player.Tables["player_misc"][0];
        }

        /// <summary>The player_misc column of a ResourceType value, null for none.</summary>
        private static string ResourceColumn(int resourceType)
        {
            switch (resourceType)
            {
                case 1: return "gem";
                case 2: return "coin";
                case 3: return "action_point";
                case 4: return "arena_coin";
                case 6: return "friend_point";
                case 7: return "arena_ticket";
                case 10: return "raids_ticket";
                case 11: return "gashapon_ticket";
                case 12: return "normal_free_gashapon";
                case 13: return "_advanced_free_gashapon";
                case 14: return "skill_point";
                default: return null;
            }
        }

        private static int GetResource(Player player, int resourceType)
        {
            string column = ResourceColumn(resourceType);
            return column == null ? 0 : Int(Misc(player)[column]);
        }

        /// <summary>
        /// Adds amount (negative to spend); coin and action points are kept in player_content too. A grant
        /// past the resource row's max_count follows the client's rule (PlayerDataService.AddSelfResource):
        /// gem and gashapon ticket are not added but mailed in a resource_full letter (60104), any other
        /// resource stops at its max (60103). 0 when added whole.
        /// </summary>
        private int AddResource(Player player, int resourceType, int amount)
        {
            string column = ResourceColumn(resourceType);
            if (column == null)
            {
                return 0;
            }
            JsonObject row = StaticRow("resource", "id", resourceType);
            int error = 0;
            if (amount > 0 && row != null && GetResource(player, resourceType) + amount > Int(row["max_count"]))
            {
                if (resourceType == 1 || resourceType == 11)
                {
                    SendResourceFullLetter(player, row, amount);
                    return SomeOfPlayerResourceReachMaxCountAndWillSendLetter;
                }
                amount = Int(row["max_count"]) - GetResource(player, resourceType);
                error = SomeOfPlayerResourceReachMaxCount;
            }
            Misc(player)[column] = Int(Misc(player)[column]) + amount;
            JsonObject content = player.Tables["player_content"][0];
            if (content.ContainsKey(column))
            {
                content[column] = Int(content[column]) + amount;
            }
            return error;
        }

        /// <summary>The player_misc column of each restoring resource's countdown (seconds to its next point), as the login sends it.</summary>
        private static readonly Dictionary<int, string> RemainColumns = new Dictionary<int, string> { [3] = "_ap_remain", [7] = "_at_remain", [14] = "_skill_point_remain" };

        /// <summary>Brings each restoring resource up to date and keeps its countdown in its RemainColumns column.</summary>
        private void RestoreResources(Player player)
        {
            foreach (var remain in RemainColumns)
            {
                Misc(player)[remain.Value] = RestoreResource(player, remain.Key);
            }
        }

        /// <summary>
        /// The client's PlayerResource rule for a restoring resource (3 action points, 7 arena tickets, 14 skill
        /// points): one point each restore_time minutes (its resource row) since the last restore (player_misc's
        /// COLUMN_update, unix seconds) while below its max (the level's max_ap; the row's max_count, for tickets
        /// at most Max_Arena_Ticket_Restore_Value_By_Time); at the max the countdown waits, whole, for the next
        /// spend. Returns the seconds left to the next point.
        /// </summary>
        private int RestoreResource(Player player, int resourceType)
        {
            JsonObject row = StaticRow("resource", "id", resourceType), misc = Misc(player);
            int max = resourceType == 3 ? Int(StaticRow("level", "level", Int(player.Tables["player_data"][0]["player_level"]))["max_ap"])
                : resourceType == 7 ? Math.Min(Int(row["max_count"]), MiscValue(253)) : Int(row["max_count"]);
            int period = Int(row["restore_time"]) * 60, now = UnixNow(), value = GetResource(player, resourceType);
            string column = ResourceColumn(resourceType) + "_update";
            int last = Int(misc[column]);
            int points = value >= max || last == 0 ? 0 : Math.Min((now - last) / period, max - value);
            AddResource(player, resourceType, points);
            if (points > 0)
            {
                Log("GameServer: " + ResourceColumn(resourceType) + " restored by " + points + " to " + GetResource(player, resourceType));
            }
            misc[column] = value + points >= max || last == 0 ? now : last + points * period;
            return period - (now - Int(misc[column]));
        }

        /// <summary>0 when the player can pay, else the error code for that currency.</summary>
        private static int CheckPrice(Player player, int resourceType, int value)
        {
            if (GetResource(player, resourceType) >= value)
            {
                return 0;
            }
            return resourceType == 1 ? GemNotEnoughError : resourceType == 2 ? CoinNotEnoughError : ResourceNotEnough;
        }

        private JsonObject FindPet(Player player, int playerPetId)
        {
            return FindRow(player.Tables["player_pet"], "id", playerPetId.ToString());
        }

        private JsonObject AddPet(Player player, int petId)
        {
            JsonObject template = (JsonObject)((JsonArray)mPlayerData["StarterPets"])[0].DeepClone();
            template["pet_id"] = petId;
            JsonObject pet = NewRow(player, "player_pet", template);
            player.Tables["player_pet"].Add(pet);
            return pet;
        }

        /// <summary>Adds count of an item: the player's row for (type, id) grows, or a new row is made.</summary>
        private JsonObject AddItem(Player player, string itemType, int itemId, int count)
        {
            List<JsonObject> items = player.Tables["player_item"];
            foreach (JsonObject item in items)
            {
                if ((string)item["item_type"] == itemType && Int(item["item_id"]) == itemId)
                {
                    item["count"] = Int(item["count"]) + count;
                    return item;
                }
            }
            JsonObject row = NewRow(player, "player_item", new JsonObject { ["item_id"] = itemId, ["count"] = count, ["using_count"] = 0, ["item_type"] = itemType, ["level"] = 0 });
            items.Add(row);
            return row;
        }

        private static string ItemTable(string itemType)
        {
            switch (itemType)
            {
                case "equip": return "item_equip";
                case "train": return "item_train";
                case "tame": return "item_tame";
                case "fighting": return "item_fighting";
                default: return null;
            }
        }

        private static JsonObject RewardInfo(string type, int refId, int count, string tableName, JsonObject row)
        {
            JsonArray rows = new JsonArray();
            if (row != null)
            {
                rows.Add(row.DeepClone());
            }
            return new JsonObject
            {
                ["type"] = type,
                ["ref_id"] = refId,
                ["count"] = count,
                ["batch_count"] = "",
                ["table_info"] = new JsonObject { ["table_name"] = tableName, ["table_class"] = "", ["table_row_list"] = rows },
                ["is_extra_reward"] = false,
            };
        }

        private JsonObject MiscRow(int id)
        {
            return StaticRow("miscellaneous", "id", id);
        }

        private int MiscValue(int id)
        {
            return Int(MiscRow(id) == null ? null : MiscRow(id)["my_value"]);
        }

        /// <summary>The vip row of a purchase kind for its first purchase (ref_value1 1), as VipService looks it up.</summary>
        private JsonObject VipRow(string type, int refValue1)
        {
            foreach (JsonObject row in Static("vip"))
            {
                if ((string)row["type"] == type && Int(row["ref_value1"]) == refValue1)
                {
                    return row;
                }
            }
            return null;
        }
        #endregion

        #region Gashapon
        /// <summary>
        /// LoadGashaponStoreRequest: LoadGashaponStoreResponse with the stores and capsules of
        /// player.json "Gashapon", the free draws the player has with their countdowns and a reload after an hour.
        /// </summary>
        private void LoadGashaponStore(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadGashaponStore"))
            {
                return;
            }
            JsonObject gashapon = (JsonObject)mPlayerData["Gashapon"];
            JsonObject response = new JsonObject
            {
                ["_class"] = "LoadGashaponStoreResponse",
                ["error_code"] = 0,
                ["gashapon_store_rows"] = gashapon["gashapon_store"].DeepClone(),
                ["gashapon_rows"] = gashapon["gashapon"].DeepClone(),
                ["reload_countdown"] = 3600,
            };
            SetFreeDrawCountdowns(s.Player, response);
            response["normal_free_resource_value"] = GetResource(s.Player, 12);
            response["advance_free_resource_value"] = GetResource(s.Player, 13);
            Reply(s, request, response);
        }

        /// <summary>When each free draw (resource 12 normal, 13 advanced) was last used, unix seconds (0: not since its refill), and the day of the normal one's last refill.</summary>
        private class FreeDraws
        {
            public int NormalUsed;
            public int AdvanceUsed;
            public string Day;
        }

        private readonly Dictionary<Player, FreeDraws> mFreeDraws = new Dictionary<Player, FreeDraws>();

        /// <summary>
        /// The player's free draws as of now: the normal one refilled to its resource row's max_count at
        /// the server's daily reset (midnight UTC, as the daily reward), the advanced one once its restore
        /// period has passed since it was used.
        /// </summary>
        private FreeDraws FreeDrawsOf(Player player)
        {
            FreeDraws free;
            if (!mFreeDraws.TryGetValue(player, out free))
            {
                free = mFreeDraws[player] = new FreeDraws { Day = Today() };
            }
            if (free.Day != Today())
            {
                free.Day = Today();
                free.NormalUsed = 0;
                Misc(player)["normal_free_gashapon"] = Int(StaticRow("resource", "id", 12)["max_count"]);
            }
            if (free.AdvanceUsed > 0 && FreeRestoreLeft(free.AdvanceUsed, 13) == 0)
            {
                free.AdvanceUsed = 0;
                Misc(player)["_advanced_free_gashapon"] = Int(StaticRow("resource", "id", 13)["max_count"]);
            }
            return free;
        }

        /// <summary>Seconds left of a free draw's restore period (its resource row's restore_time, in minutes as the client reads it) since its use.</summary>
        private int FreeRestoreLeft(int used, int resourceType)
        {
            return used == 0 ? 0 : Math.Max(0, used + Int(StaticRow("resource", "id", resourceType)["restore_time"]) * 60 - UnixNow());
        }

        /// <summary>The countdowns the client's PlayerGashaponService runs: to the next daily reset, and each free draw's restore.</summary>
        private void SetFreeDrawCountdowns(Player player, JsonObject answer)
        {
            FreeDraws free = FreeDrawsOf(player);
            answer["next_normal_free_reset_time"] = ArenaUpdateTime() - UnixNow();
            answer["next_normal_free_restore_time"] = FreeRestoreLeft(free.NormalUsed, 12);
            answer["next_advance_free_restore_time"] = FreeRestoreLeft(free.AdvanceUsed, 13);
            Log("GameServer: free draws: normal " + GetResource(player, 12) + " (reset in " + answer["next_normal_free_reset_time"] + " s, restore in "
                + answer["next_normal_free_restore_time"] + " s), advanced " + GetResource(player, 13) + " (restore in " + answer["next_advance_free_restore_time"] + " s)");
        }

        /// <summary>
        /// BuyGashaponRequest{gashapon_idx, gashapon_store_id, free_gashapon_type}: the price (the
        /// free draw when free_gashapon_type is set) is taken and one of the store's show_pets
        /// joins the player, sent back as a pet reward.
        /// </summary>
        private void BuyGashapon(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyGashapon"))
            {
                return;
            }
            int storeId = Int(request["gashapon_store_id"]);
            int idx = Int(request["gashapon_idx"]);
            int freeType = Int(request["free_gashapon_type"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "BuyGashaponResponse",
                ["gashapon_idx"] = idx,
                ["gashapon_store_id"] = storeId,
                ["free_gashapon_type"] = freeType,
                ["error_code"] = 0,
                ["reward_infos"] = new JsonArray(),
                ["missionsTriggered"] = new JsonArray(),
            };
            JsonObject gashapon = (JsonObject)mPlayerData["Gashapon"];
            JsonObject store = FindRow(new List<JsonObject>(ObjectRows(gashapon["gashapon_store"])), "id", storeId.ToString());
            JsonObject row = store == null ? null : FindRow(new List<JsonObject>(ObjectRows(gashapon["gashapon"])), "id", MessageCodec.ToText(store["gashapon" + idx]));
            if (row == null)
            {
                response["error_code"] = 60052;
                Reply(s, request, response);
                return;
            }
            FreeDraws free = FreeDrawsOf(s.Player);
            int resourceType = freeType > 0 ? Int(row["priority_type"]) : Int(row["currency_type"]);
            int price = freeType > 0 ? Int(row["priority_value"]) : Int(row["currency_value"]);
            int error = CheckPrice(s.Player, resourceType, price);
            if (error != 0)
            {
                response["error_code"] = error;
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, resourceType, -price);
            if (freeType == 12)
            {
                free.NormalUsed = UnixNow();
            }
            else if (freeType == 13)
            {
                free.AdvanceUsed = UnixNow();
            }
            string[] pets = ((string)store["show_pets"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            int petId = int.Parse(pets[mDrawRandom.Next(pets.Length)].Trim());
            JsonObject pet = AddPet(s.Player, petId);
            ((JsonArray)response["reward_infos"]).Add(RewardInfo("pet", petId, 1, "player_pet", pet));
            Log("GameServer: gashapon draw gives pet " + petId + " (player pet " + pet["id"] + ")");
            Reply(s, request, response);
        }

        private static IEnumerable<JsonObject> ObjectRows(JsonNode node)
        {
            foreach (JsonNode row in (JsonArray)node)
            {
                yield return (JsonObject)row;
            }
        }
        #endregion

        #region Shop
        /// <summary>
        /// RefreshStoreItemRequest{shop_store_id, is_refresh_manually}: a new stock from the
        /// store's shop_store_content groups (a manual refresh pays r_currency first), answered
        /// as RefreshStoreItemResponse with the player_shop_store row.
        /// </summary>
        private void RefreshStoreItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "RefreshStoreItem"))
            {
                return;
            }
            int storeId = Int(request["shop_store_id"]);
            bool manually = MessageCodec.ToText(request["is_refresh_manually"]) == "True";
            JsonObject response = new JsonObject
            {
                ["_class"] = "RefreshStoreItemResponse",
                ["error_code"] = 0,
                ["shop_store_id"] = storeId,
                ["is_refresh_manually"] = manually,
            };
            JsonObject store = StaticRow("shop_store", "id", storeId);
            int error = store == null ? NotFindShopStore : 0;
            if (error == 0 && manually)
            {
                error = CheckPrice(s.Player, Int(store["r_currency_type"]), Int(store["r_currency_value"]));
                if (error == 0)
                {
                    AddResource(s.Player, Int(store["r_currency_type"]), -Int(store["r_currency_value"]));
                }
            }
            if (error != 0)
            {
                response["error_code"] = error;
                Reply(s, request, response);
                return;
            }
            List<string> itemIds = new List<string>();
            foreach (JsonObject content in Static("shop_store_content"))
            {
                if (Int(content["shop_store_id"]) != storeId)
                {
                    continue;
                }
                int count = Int(content["count"]);
                foreach (JsonObject item in Static("shop_item"))
                {
                    if (count > 0 && Int(item["group_id"]) == Int(content["shop_item_group_id"]))
                    {
                        itemIds.Add(MessageCodec.ToText(item["id"]));
                        count--;
                    }
                }
            }
            List<JsonObject> stores = StoreRows(s.Player);
            JsonObject playerStore = FindRow(stores, "shop_store_id", storeId.ToString());
            if (playerStore == null)
            {
                playerStore = NewRow(s.Player, "player_shop_store", new JsonObject { ["shop_store_id"] = storeId });
                stores.Add(playerStore);
            }
            playerStore["shop_item_ids"] = string.Join(",", itemIds);
            playerStore["sale_out_items"] = "";
            playerStore["refresh_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            playerStore["active"] = 1;
            playerStore["_reload_countdown"] = 3600;
            response["player_shop_store_row"] = playerStore.DeepClone();
            Reply(s, request, response);
        }

        private static List<JsonObject> StoreRows(Player player)
        {
            List<JsonObject> rows;
            if (!player.Tables.TryGetValue("player_shop_store", out rows))
            {
                rows = new List<JsonObject>();
                player.Tables["player_shop_store"] = rows;
            }
            return rows;
        }

        /// <summary>
        /// BuyStoreItemRequest{shop_store_id, shop_item_id}: an item of the store's stock, not sold
        /// out, paid with its currency, goes to the player (items, pets, coin or resources) and is
        /// sent back as BuyStoreItemResponse.reward_info.
        /// </summary>
        private void BuyStoreItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyStoreItem"))
            {
                return;
            }
            int storeId = Int(request["shop_store_id"]);
            int shopItemId = Int(request["shop_item_id"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "BuyStoreItemResponse",
                ["error_code"] = "0",
                ["shop_store_id"] = storeId,
                ["shop_item_id"] = shopItemId,
            };
            JsonObject playerStore = FindRow(StoreRows(s.Player), "shop_store_id", storeId.ToString());
            JsonObject item = StaticRow("shop_item", "id", shopItemId);
            int error = 0;
            if (playerStore == null)
            {
                error = NotFindShopStore;
            }
            else if (item == null || Array.IndexOf(((string)playerStore["shop_item_ids"]).Split(','), shopItemId.ToString()) < 0)
            {
                error = ItemIsNotExist;
            }
            else if (Array.IndexOf(((string)playerStore["sale_out_items"]).Split(','), shopItemId.ToString()) >= 0)
            {
                error = ShopItemSoldOut;
            }
            else
            {
                error = CheckPrice(s.Player, Int(item["currency_type"]), Int(item["currency_value"]));
            }
            if (error != 0)
            {
                response["error_code"] = error.ToString();
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, Int(item["currency_type"]), -Int(item["currency_value"]));
            string saleOut = (string)playerStore["sale_out_items"];
            playerStore["sale_out_items"] = saleOut == "" ? shopItemId.ToString() : saleOut + "," + shopItemId;
            string type = (string)item["item_type"];
            int refId = Int(item["ref_id"]);
            int count = Int(item["count"]);
            switch (type)
            {
                case "pet":
                    response["reward_info"] = RewardInfo(type, refId, count, "player_pet", AddPet(s.Player, refId));
                    break;
                case "coin":
                    AddResource(s.Player, 2, count);
                    response["reward_info"] = RewardInfo(type, refId, count, "", null);
                    break;
                case "resource":
                    AddResource(s.Player, refId, count);
                    response["reward_info"] = RewardInfo(type, refId, count, "", null);
                    break;
                default:
                    response["reward_info"] = RewardInfo(type, refId, count, "player_item", AddItem(s.Player, type, refId, count));
                    break;
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// SellPlayerItemRequest{item_ref_id (the item id), item_type, sell_count}: the count leaves
        /// the player's row and the item table's sell price times the count is paid.
        /// </summary>
        private void SellPlayerItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "SellPlayerItem"))
            {
                return;
            }
            string type = MessageCodec.ToText(request["item_type"]);
            int itemId = Int(request["item_ref_id"]);
            int sellCount = Int(request["sell_count"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "SellPlayerItemResponse",
                ["error_code"] = "0",
                ["item_type"] = type,
                ["item_ref_id"] = itemId,
                ["sell_count"] = sellCount,
                ["return_currency_type"] = 0,
                ["return_currency_value"] = 0,
            };
            JsonObject owned = null;
            foreach (JsonObject row in s.Player.Tables["player_item"])
            {
                if ((string)row["item_type"] == type && Int(row["item_id"]) == itemId)
                {
                    owned = row;
                }
            }
            string table = ItemTable(type);
            JsonObject itemRow = table == null ? null : StaticRow(table, "id", itemId);
            if (owned == null || itemRow == null)
            {
                response["error_code"] = ItemIsNotExist + ",0";
            }
            else if (Int(owned["count"]) < sellCount || sellCount <= 0)
            {
                response["error_code"] = NotHaveEnoughCountToSell + "," + Int(owned["count"]);
            }
            else
            {
                owned["count"] = Int(owned["count"]) - sellCount;
                int currency = Int(itemRow["sell_currency_type"]);
                int value = Int(itemRow["sell_currency_value"]) * sellCount;
                AddResource(s.Player, currency, value);
                response["return_currency_type"] = currency;
                response["return_currency_value"] = value;
            }
            Reply(s, request, response);
        }
        #endregion

        #region Items
        /// <summary>
        /// LoadPlayerItemRequest{item_type, start_index, count (0 or less: all)}: that slice of the
        /// player's items of the type, is_allLoaded when it reaches the end.
        /// </summary>
        private void LoadPlayerItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LoadPlayerItem"))
            {
                return;
            }
            string type = MessageCodec.ToText(request["item_type"]);
            int start = Int(request["start_index"]);
            int count = Int(request["count"]);
            List<JsonObject> items = s.Player.Tables["player_item"].FindAll(row => (string)row["item_type"] == type);
            int end = count <= 0 ? items.Count : Math.Min(items.Count, start + count);
            List<JsonObject> slice = start < end ? items.GetRange(start, end - start) : new List<JsonObject>();
            JsonObject info = TableInfo("player_item", slice);
            info["table_class"] = "";
            Reply(s, request, new JsonObject
            {
                ["_class"] = "LoadPlayerItemResponse",
                ["item_type"] = type,
                ["is_allLoaded"] = end >= items.Count,
                ["player_items"] = info,
            });
        }

        /// <summary>
        /// UseItemRequest{pet_use_items[{player_pet_id, player_item_infos[{player_item_id, index,
        /// use_count}], group_count[], is_upgrade_star}]}: each group's items are spent and work on
        /// the pet (ApplyItem), player item -1 taking equip slot index off; a group with a missing
        /// item fails with ItemIsNotExist. A star upgrade raises the star and empties the food
        /// slots. Answered with the infos grouped back.
        /// </summary>
        private void UseItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "UseItem"))
            {
                return;
            }
            JsonArray results = new JsonArray();
            foreach (JsonNode useNode in Items(request["pet_use_items"]))
            {
                JsonObject use = (JsonObject)useNode;
                int petId = Int(use["player_pet_id"]);
                JsonObject pet = FindPet(s.Player, petId);
                List<JsonNode> infos = Items(use["player_item_infos"]);
                List<JsonNode> groups = Items(use["group_count"]);
                JsonArray errors = new JsonArray();
                JsonArray grouped = new JsonArray();
                int next = 0;
                foreach (JsonNode groupNode in groups)
                {
                    int size = Int(groupNode);
                    JsonArray group = new JsonArray();
                    int error = pet == null ? PlayerPetDoesNotExist : 0;
                    List<KeyValuePair<JsonObject, JsonObject>> spent = new List<KeyValuePair<JsonObject, JsonObject>>();
                    for (int i = next; i < next + size && i < infos.Count; i++)
                    {
                        JsonObject info = (JsonObject)infos[i];
                        group.Add(new JsonObject { ["player_item_id"] = Int(info["player_item_id"]), ["index"] = Int(info["index"]), ["use_count"] = Int(info["use_count"]) });
                        int itemRowId = Int(info["player_item_id"]);
                        if (itemRowId == -1)
                        {
                            spent.Add(new KeyValuePair<JsonObject, JsonObject>(null, info));
                            continue;
                        }
                        JsonObject item = FindRow(s.Player.Tables["player_item"], "id", itemRowId.ToString());
                        int useCount = Math.Max(1, Int(info["use_count"]));
                        if (item == null || ((string)item["item_type"] != "equip" && Int(item["count"]) < useCount))
                        {
                            error = ItemIsNotExist;
                        }
                        else
                        {
                            spent.Add(new KeyValuePair<JsonObject, JsonObject>(item, info));
                        }
                    }
                    next += size;
                    if (error == 0)
                    {
                        foreach (KeyValuePair<JsonObject, JsonObject> item in spent)
                        {
                            ApplyItem(s.Player, pet, item.Key, Math.Max(1, Int(item.Value["use_count"])), Int(item.Value["index"]));
                        }
                    }
                    errors.Add(error);
                    grouped.Add(group);
                }
                if (pet != null && MessageCodec.ToText(use["is_upgrade_star"]) == "True" && !errors.Any(e => Int(e) != 0))
                {
                    pet["star_level"] = Int(pet["star_level"]) + 1;
                    pet["train_item_ids"] = "";
                }
                if (pet != null)
                {
                    Log("GameServer: pet " + petId + " now level " + Int(pet["level"]) + ", star " + Int(pet["star_level"]) + ", foods " + MessageCodec.ToText(pet["train_item_ids"])
                        + ", attitude " + Int(pet["attitude_id"]) + ", personality " + Int(pet["personality_id"]));
                }
                results.Add(new JsonObject
                {
                    ["errors"] = errors,
                    ["player_pet_id"] = petId,
                    ["player_item_infos"] = grouped,
                    ["group_count"] = IntArray(groups.ConvertAll(Int)),
                    ["is_upgrade_star"] = MessageCodec.ToText(use["is_upgrade_star"]) == "True",
                    ["upgrade_star_error"] = 0,
                });
            }
            Reply(s, request, new JsonObject { ["_class"] = "UseItemResponse", ["pet_use_item_results"] = results });
        }

        // The food affects that the client adds to the pet's row (PetData.RealTrainItem).
        private static readonly Dictionary<string, string> FoodBonuses = new Dictionary<string, string>
        {
            { "max_hp", "hp_bonus" }, { "atk", "atk_bonus" }, { "def", "def_bonus" }, { "matk", "matk_bonus" }, { "speed", "spd_bonus" },
            { "anger", "anger" }, { "cure", "cure" }, { "critical_strike_chance", "critical_strike_chance" }, { "atk_hit", "atk_hit" },
        };

        /// <summary>
        /// count of an item used on a pet, as the client's item machines take it: an equip is worn
        /// in slot index (0 to 2), freeing the one there, and no item (a take-off) empties that
        /// slot; train items are spent, an exp book adds its exp, a food fills slot index and adds
        /// its bonuses, an attitude book raises the attitude below its end (IsMaxAttitude), a
        /// personality book sets personality index.
        /// </summary>
        private void ApplyItem(Player player, JsonObject pet, JsonObject item, int count, int index)
        {
            string type = item == null ? "equip" : (string)item["item_type"];
            if (type == "equip")
            {
                string slot = "equipment" + (index + 1) + "_id";
                JsonObject worn = FindRow(player.Tables["player_item"], "id", Int(pet[slot]).ToString());
                if (worn != null)
                {
                    worn["using_count"] = Int(worn["using_count"]) - 1;
                }
                pet[slot] = item == null ? 0 : item["id"].DeepClone();
                if (item != null)
                {
                    item["using_count"] = Int(item["using_count"]) + 1;
                }
                return;
            }
            item["count"] = Int(item["count"]) - count;
            JsonObject train = type == "train" ? StaticRow("item_train", "id", Int(item["item_id"])) : null;
            string trainType = train == null ? "" : (string)train["type"];
            if (trainType == "food")
            {
                List<string> slots = new List<string>(((string)pet["train_item_ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
                while (slots.Count <= index) slots.Add("0");
                slots[index] = MessageCodec.ToText(item["item_id"]);
                pet["train_item_ids"] = string.Join(",", slots);
                for (int i = 1; i <= 3; i++)
                {
                    string column;
                    if (train["affect_type" + i] != null && FoodBonuses.TryGetValue((string)train["affect_type" + i], out column))
                    {
                        pet[column] = Int(pet[column]) + Int(train["affect_value" + i]);
                    }
                }
            }
            else if (trainType == "attitude_book")
            {
                JsonObject species = StaticRow("pet", "id", Int(pet["pet_id"]));
                JsonObject grade = species == null ? null : StaticRow("attitude_grade", "id", " EDCBAS".IndexOf((string)species["_grade"]));
                int attitude = Int(pet["attitude_id"]);
                if ((grade == null || Int(grade["end_attitude_id"]) <= 0 || attitude < Int(grade["end_attitude_id"])) && StaticRow("attitude", "id", attitude + 1) != null)
                {
                    pet["attitude_id"] = attitude + 1;
                    pet["attitude_exp"] = 0;
                }
            }
            else if (trainType == "personality_book" && StaticRow("personality", "id", index) != null)
            {
                pet["personality_id"] = index;
            }
            else if (trainType == "exp_book")
            {
                int level = Int(pet["level"]);
                int exp = Int(pet["exp"]) + Int(train["affect_value1"]) * count;
                JsonObject need = StaticRow("pet_level", "pet_level", level);
                while (need != null && Int(need["need_exp"]) > 0 && exp >= Int(need["need_exp"]))
                {
                    exp -= Int(need["need_exp"]);
                    level++;
                    need = StaticRow("pet_level", "pet_level", level);
                }
                pet["level"] = level;
                pet["exp"] = need == null || Int(need["need_exp"]) <= 0 ? 0 : exp;
            }
        }
        #endregion

        #region Pet strengthening
        private static readonly string[] ReinforceStats = { "hp", "atk", "matk", "def", "spd" };

        /// <summary>The stats a ReinforceType name covers: one, or all five for "all".</summary>
        private static string[] StatsOf(string reinforceType)
        {
            return reinforceType == "all" ? ReinforceStats : new[] { reinforceType };
        }

        /// <summary>Stage limit of a stat: 1 plus the times rein_limit names it (codes 1-5).</summary>
        private static int MaxStage(JsonObject pet, string stat)
        {
            int code = Array.IndexOf(ReinforceStats, stat) + 1;
            int stage = 1;
            foreach (string part in ((string)pet["rein_limit"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (part.Trim() == code.ToString())
                {
                    stage++;
                }
            }
            return stage;
        }

        private JsonObject ReinforceLevelRow(string stat, int level)
        {
            foreach (JsonObject row in Static("reinforce_level"))
            {
                if ((string)row["type"] == stat && Int(row["level"]) == level)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Feeds' exp (reinforce_pet_race of their race and grade) goes to each stat; the level
        /// rises while the next reinforce_level row's need_exp is met, within the stat's stage.
        /// </summary>
        private void Reinforce(JsonObject pet, List<JsonObject> feeds, string[] stats, JsonArray levels, JsonArray exps)
        {
            foreach (string stat in stats)
            {
                int level = Int(pet["rein_" + stat + "_level"]);
                int exp = Int(pet["rein_" + stat + "_exp"]);
                foreach (JsonObject feed in feeds)
                {
                    JsonObject species = StaticRow("pet", "id", Int(feed["pet_id"]));
                    JsonObject race = species == null ? null : FindRow(Static("reinforce_pet_race"), "race", (string)species["race"]);
                    if (race != null)
                    {
                        exp += Int(race["grade_" + ((string)species["_grade"]).ToLowerInvariant() + "_exp"]);
                    }
                }
                int stage = MaxStage(pet, stat);
                JsonObject next = ReinforceLevelRow(stat, level + 1);
                while (next != null && Int(next["stage"]) <= stage && exp >= Int(next["need_exp"]))
                {
                    exp -= Int(next["need_exp"]);
                    level++;
                    next = ReinforceLevelRow(stat, level + 1);
                }
                pet["rein_" + stat + "_level"] = level;
                pet["rein_" + stat + "_exp"] = exp;
                levels.Add(level);
                exps.Add(exp);
            }
        }

        /// <summary>Removes the fed pets; null (and nothing removed) when one is not the player's or is the pet itself.</summary>
        private List<JsonObject> TakeFeeds(Player player, JsonObject pet, List<JsonNode> feedIds)
        {
            List<JsonObject> feeds = new List<JsonObject>();
            foreach (JsonNode id in feedIds)
            {
                JsonObject feed = FindPet(player, Int(id));
                if (feed == null || feed == pet)
                {
                    return null;
                }
                feeds.Add(feed);
            }
            foreach (JsonObject feed in feeds)
            {
                player.Tables["player_pet"].Remove(feed);
            }
            return feeds;
        }

        private int ReinforceCost(JsonObject pet, int feedCount, string[] stats)
        {
            int level = 0;
            foreach (string stat in stats)
            {
                level += Int(pet["rein_" + stat + "_level"]);
            }
            JsonObject species = StaticRow("pet", "id", Int(pet["pet_id"]));
            int multiply = 100;
            int grade = species == null ? -1 : Array.IndexOf(new[] { "S", "A", "B", "C", "D", "E" }, (string)species["_grade"]);
            if (grade >= 0 && MiscValue(222 + grade) > 0)
            {
                multiply = MiscValue(222 + grade);
            }
            return feedCount * (MiscValue(220) + MiscValue(221) * level) * multiply / 100;
        }

        /// <summary>
        /// ReinforcePlayerPetRequest{src_player_pet_id, feed_player_pet_ids, reinforce_type}: the
        /// coin cost (Pet_Reinforce_Feed_* costs) is paid, the feeds are removed and their exp
        /// raises the stat(s); the new levels and exps are sent back.
        /// </summary>
        private void ReinforcePlayerPet(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ReinforcePlayerPet"))
            {
                return;
            }
            string type = MessageCodec.ToText(request["reinforce_type"]);
            List<JsonNode> feedIds = Items(request["feed_player_pet_ids"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "ReinforcePlayerPetResponse",
                ["src_player_pet_id"] = Int(request["src_player_pet_id"]),
                ["feed_player_pet_ids"] = IntArray(feedIds.ConvertAll(Int)),
                ["reinforce_type"] = type,
                ["reinforce_levels"] = new JsonArray(),
                ["reinforce_exps"] = new JsonArray(),
                ["error_code"] = "0",
            };
            JsonObject pet = FindPet(s.Player, Int(request["src_player_pet_id"]));
            string[] stats = StatsOf(type);
            int cost = pet == null ? 0 : ReinforceCost(pet, feedIds.Count, stats);
            int error = pet == null ? PlayerPetDoesNotExist : CheckPrice(s.Player, 2, cost);
            List<JsonObject> feeds = error == 0 ? TakeFeeds(s.Player, pet, feedIds) : null;
            if (error == 0 && feeds == null)
            {
                error = PlayerPetDoesNotExist;
            }
            if (error != 0)
            {
                response["error_code"] = error.ToString();
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, 2, -cost);
            Reinforce(pet, feeds, stats, (JsonArray)response["reinforce_levels"], (JsonArray)response["reinforce_exps"]);
            Reply(s, request, response);
        }

        /// <summary>
        /// ExceedPlayerPetRequest{src_player_pet_id, feed_player_pet_ids, exceed_type}: the stat's
        /// stage limit rises by one (at most 4 times in all, stage 3 at most) for the
        /// Exceed_Reinforce_Limit_N_Cost coin and the feed; the stat's levels are sent back.
        /// </summary>
        private void ExceedPlayerPet(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ExceedPlayerPet"))
            {
                return;
            }
            string type = MessageCodec.ToText(request["exceed_type"]);
            List<JsonNode> feedIds = Items(request["feed_player_pet_ids"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "ExceedPlayerPetResponse",
                ["src_player_pet_id"] = Int(request["src_player_pet_id"]),
                ["feed_player_pet_ids"] = IntArray(feedIds.ConvertAll(Int)),
                ["exceed_type"] = type,
                ["reinforce_type"] = type,
                ["reinforce_levels"] = new JsonArray(),
                ["reinforce_exps"] = new JsonArray(),
                ["error_code"] = "0",
            };
            JsonObject pet = FindPet(s.Player, Int(request["src_player_pet_id"]));
            int error = pet == null ? PlayerPetDoesNotExist : 0;
            int total = 0;
            if (pet != null)
            {
                foreach (string stat in ReinforceStats)
                {
                    total += MaxStage(pet, stat) - 1;
                }
                if (total >= 4 || MaxStage(pet, type) >= 3)
                {
                    error = ReachPetReinforceExceedMaxCount;
                }
            }
            int cost = pet == null ? 0 : MaxStage(pet, type) == 1 ? MiscValue(234) : MaxStage(pet, type) == 2 ? MiscValue(235) : 0;
            if (error == 0)
            {
                error = CheckPrice(s.Player, 2, cost);
            }
            List<JsonObject> feeds = error == 0 ? TakeFeeds(s.Player, pet, feedIds) : null;
            if (error == 0 && feeds == null)
            {
                error = PlayerPetDoesNotExist;
            }
            if (error != 0)
            {
                response["error_code"] = error.ToString();
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, 2, -cost);
            string limit = (string)pet["rein_limit"] ?? "";
            pet["rein_limit"] = (limit == "" ? "" : limit + ",") + (Array.IndexOf(ReinforceStats, type) + 1);
            Reinforce(pet, new List<JsonObject>(), new[] { type }, (JsonArray)response["reinforce_levels"], (JsonArray)response["reinforce_exps"]);
            Reply(s, request, response);
        }

        /// <summary>
        /// ResetExceedPlayerPetRequest{src_player_pet_id}: for the Reset_Exceed_Reinforce_Limit_Cost_Gem
        /// gem the stage limits go back to 1 and each exceeded stat drops to its stage-1 cap with no exp.
        /// </summary>
        private void ResetExceedPlayerPet(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "ResetExceedPlayerPet"))
            {
                return;
            }
            JsonObject response = new JsonObject
            {
                ["_class"] = "ResetExceedPlayerPetResponse",
                ["src_player_pet_id"] = Int(request["src_player_pet_id"]),
                ["error_code"] = "0",
                ["reinforce_types"] = new JsonArray(),
                ["reinforce_levels"] = new JsonArray(),
            };
            JsonObject pet = FindPet(s.Player, Int(request["src_player_pet_id"]));
            int cost = MiscValue(236);
            int error = pet == null ? PlayerPetDoesNotExist : CheckPrice(s.Player, 1, cost);
            if (error != 0)
            {
                response["error_code"] = error.ToString();
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, 1, -cost);
            foreach (string stat in ReinforceStats)
            {
                if (MaxStage(pet, stat) <= 1)
                {
                    continue;
                }
                int cap = 0;
                foreach (JsonObject row in Static("reinforce_level"))
                {
                    if ((string)row["type"] == stat && Int(row["stage"]) == 1)
                    {
                        cap = Math.Max(cap, Int(row["level"]));
                    }
                }
                int level = Math.Min(Int(pet["rein_" + stat + "_level"]), cap);
                pet["rein_" + stat + "_level"] = level;
                pet["rein_" + stat + "_exp"] = 0;
                ((JsonArray)response["reinforce_types"]).Add(stat);
                ((JsonArray)response["reinforce_levels"]).Add(level);
            }
            pet["rein_limit"] = "";
            Reply(s, request, response);
        }

        /// <summary>
        /// AddPlayerPetSkillRequest{player_pet_id, addSkills (PetSkillType values, one per level)}:
        /// each raises that skill's level by one and spends a skill point and coin, as the client's
        /// PetData.GetAddSkillLevelRequireCost: X_Skill_Add_Basic_Cost + X_Skill_Add_Multiple_Cost
        /// (miscellaneous 2011-2014, 2007-2010) times the level it is raised from.
        /// </summary>
        private void AddPlayerPetSkill(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "AddPlayerPetSkill"))
            {
                return;
            }
            List<JsonNode> addSkills = Items(request["addSkills"]);
            JsonObject response = new JsonObject
            {
                ["_class"] = "AddPlayerPetSkillResponse",
                ["error_code"] = "0",
                ["player_pet_id"] = Int(request["player_pet_id"]),
                ["addSkills"] = IntArray(addSkills.ConvertAll(Int)),
            };
            JsonObject pet = FindPet(s.Player, Int(request["player_pet_id"]));
            string[] columns = { "atk_skill_level", "magic_skill_level", "buff_skill_level", "ultra_skill_level" };
            int points = 0;
            int cost = 0;
            int[] raised = new int[columns.Length];
            foreach (JsonNode skill in addSkills)
            {
                int index = Int(skill) - 1;
                points += Int(skill) > 0 ? 1 : 0;
                if (pet != null && index >= 0 && index < columns.Length)
                {
                    cost += MiscValue(2011 + index) + MiscValue(2007 + index) * (Int(pet[columns[index]]) + raised[index]++);
                }
            }
            if (pet == null)
            {
                response["error_code"] = PlayerPetDoesNotExist + "," + Int(request["player_pet_id"]);
            }
            else if (GetResource(s.Player, 14) < points)
            {
                response["error_code"] = "60091," + GetResource(s.Player, 14) + "," + RestoreResource(s.Player, 14);
            }
            else if (CheckPrice(s.Player, 2, cost) != 0)
            {
                response["error_code"] = CoinNotEnoughError + "," + GetResource(s.Player, 2);
            }
            else
            {
                for (int index = 0; index < columns.Length; index++)
                {
                    pet[columns[index]] = Int(pet[columns[index]]) + raised[index];
                }
                AddResource(s.Player, 14, -points);
                AddResource(s.Player, 2, -cost);
                Log("GameServer: pet " + Int(pet["id"]) + " skills now " + string.Join(",", Array.ConvertAll(columns, c => Int(pet[c]))) + " for " + cost + " coin, coin now " + GetResource(s.Player, 2));
            }
            Reply(s, request, response);
        }

        /// <summary>LockPlayerPetRequest{player_pet_ids}: each listed pet's is_lock flips.</summary>
        private void LockPlayerPet(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "LockPlayerPet"))
            {
                return;
            }
            List<JsonNode> ids = Items(request["player_pet_ids"]);
            int error = 0;
            foreach (JsonNode id in ids)
            {
                JsonObject pet = FindPet(s.Player, Int(id));
                if (pet == null)
                {
                    error = PlayerPetDoesNotExist;
                    continue;
                }
                pet["is_lock"] = Int(pet["is_lock"]) == 0 ? 1 : 0;
            }
            Reply(s, request, new JsonObject { ["_class"] = "LockPlayerPetResponse", ["player_pet_ids"] = IntArray(ids.ConvertAll(Int)), ["error_code"] = error });
        }

        /// <summary>
        /// MixerMessageRequest{baseCardId, staffID, staffType, money}: the staff pets are used up,
        /// the money is paid and the base pet's row comes back in MixerMessageResponse.row.
        /// </summary>
        private void MixerMessage(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "MixerMessage"))
            {
                return;
            }
            List<JsonNode> staffIds = Items(request["staffID"]);
            List<JsonNode> staffTypes = Items(request["staffType"]);
            for (int i = 0; i < staffIds.Count && i < staffTypes.Count; i++)
            {
                JsonObject staff = MessageCodec.ToText(staffTypes[i]) == "pet" ? FindPet(s.Player, Int(staffIds[i])) : null;
                if (staff != null)
                {
                    s.Player.Tables["player_pet"].Remove(staff);
                }
            }
            AddResource(s.Player, 2, -Int(request["money"]));
            JsonObject pet = FindPet(s.Player, Int(request["baseCardId"]));
            JsonObject response = new JsonObject { ["_class"] = "MixerMessageResponse", ["levelUp"] = false };
            if (pet != null)
            {
                response["row"] = pet.DeepClone();
            }
            Reply(s, request, response);
        }
        #endregion

        #region Teams and box
        /// <summary>
        /// SavePlayerPetTeamDataRequest{team_id, pet_id_list}: the team's slots pet1_id.. take the
        /// listed player pets (0 empty); refused when one is not the player's or appears twice.
        /// </summary>
        private void SavePlayerPetTeamData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "SavePlayerPetTeamData"))
            {
                return;
            }
            int teamId = Int(request["team_id"]);
            List<JsonNode> petIds = Items(request["pet_id_list"]);
            bool success = petIds.Count <= 6;
            HashSet<int> seen = new HashSet<int>();
            foreach (JsonNode id in petIds)
            {
                int petId = Int(id);
                if (petId != 0 && (FindPet(s.Player, petId) == null || !seen.Add(petId)))
                {
                    success = false;
                }
            }
            if (success)
            {
                List<JsonObject> teams = s.Player.Tables["player_pet_team"];
                JsonObject team = FindRow(teams, "team_id", teamId.ToString());
                if (team == null)
                {
                    team = NewRow(s.Player, "player_pet_team", new JsonObject { ["team_id"] = teamId });
                    teams.Add(team);
                }
                for (int i = 0; i < 6; i++)
                {
                    team["pet" + (i + 1) + "_id"] = i < petIds.Count ? Int(petIds[i]) : 0;
                }
            }
            Reply(s, request, new JsonObject { ["_class"] = "SavePlayerPetTeamDataResponse", ["isSuccess"] = success });
        }

        /// <summary>GetPlayerPetTeamDataRequest: GetPlayerPetTeamDataResponse{playerPetTeamRows}.</summary>
        private void GetPlayerPetTeamData(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "GetPlayerPetTeamData"))
            {
                return;
            }
            JsonArray rows = new JsonArray();
            foreach (JsonObject team in s.Player.Tables["player_pet_team"])
            {
                rows.Add(team.DeepClone());
            }
            Reply(s, request, new JsonObject { ["_class"] = "GetPlayerPetTeamDataResponse", ["playerPetTeamRows"] = rows });
        }

        /// <summary>BuyPetExpansionRequest: the PetExpansion vip row's gem_cost buys ref_value2 more pet slots.</summary>
        private void BuyPetExpansion(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyPetExpansion"))
            {
                return;
            }
            JsonObject response = new JsonObject { ["_class"] = "BuyPetExpansionResponse", ["add_pet_count"] = 0, ["cost_gem"] = 0, ["error_code"] = 0 };
            JsonObject row = VipRow("PetExpansion", 1);
            int error = row == null ? 60008 : CheckPrice(s.Player, 1, Int(row["gem_cost"]));
            if (error == 0 && Int(Misc(s.Player)["pet_max_count"]) + Int(row["ref_value2"]) > MiscValue(254))
            {
                error = 60008;
            }
            if (error != 0)
            {
                response["error_code"] = error;
                Reply(s, request, response);
                return;
            }
            AddResource(s.Player, 1, -Int(row["gem_cost"]));
            Misc(s.Player)["pet_max_count"] = Int(Misc(s.Player)["pet_max_count"]) + Int(row["ref_value2"]);
            response["add_pet_count"] = Int(row["ref_value2"]);
            response["cost_gem"] = Int(row["gem_cost"]);
            Reply(s, request, response);
        }
        #endregion

        #region VIP
        /// <summary>
        /// The vip row's purchase: gem_cost gem for ref_value2 of the resource; "error,gem" when
        /// the gem is short, "60008,-1" without a row.
        /// </summary>
        private string VipPurchase(Player player, string vipType, int resourceType, out int gemChange)
        {
            gemChange = 0;
            JsonObject row = VipRow(vipType, 1);
            if (row == null)
            {
                return "60008,-1";
            }
            int gem = Int(row["gem_cost"]);
            if (CheckPrice(player, 1, gem) != 0)
            {
                return GemNotEnoughError + "," + GetResource(player, 1);
            }
            AddResource(player, 1, -gem);
            AddResource(player, resourceType, Int(row["ref_value2"]));
            gemChange = -gem;
            return "0";
        }

        /// <summary>BuyActionPointRequest: BuyActionPointResponse{action_point (new total), gem (the change), left_time, error_message}.</summary>
        private void BuyActionPoint(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyActionPoint"))
            {
                return;
            }
            int gemChange;
            string error = VipPurchase(s.Player, "ActionPoint", 3, out gemChange);
            Reply(s, request, new JsonObject
            {
                ["_class"] = "BuyActionPointResponse",
                ["action_point"] = GetResource(s.Player, 3),
                ["gem"] = gemChange,
                ["left_time"] = RestoreResource(s.Player, 3),
                ["error_message"] = error,
            });
        }

        /// <summary>BuyArenaTicketRequest: BuyArenaTicketResponse{arena_ticket (new total), gem (the change), left_time, error_code}.</summary>
        private void BuyArenaTicket(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyArenaTicket"))
            {
                return;
            }
            int gemChange;
            string error = VipPurchase(s.Player, "ArenaTicket", 7, out gemChange);
            Reply(s, request, new JsonObject
            {
                ["_class"] = "BuyArenaTicketResponse",
                ["arena_ticket"] = GetResource(s.Player, 7),
                ["gem"] = gemChange,
                ["left_time"] = RestoreResource(s.Player, 7),
                ["error_code"] = error,
            });
        }

        /// <summary>
        /// BuyEliteTrialChallengeNumberRequest{mission_id}: the EliteTrial vip row for the mission's
        /// next purchase; answered with the gem total and the mission's purchase count.
        /// </summary>
        private void BuyEliteTrialChallengeNumber(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "BuyEliteTrialChallengeNumber"))
            {
                return;
            }
            string missionId = MessageCodec.ToText(request["mission_id"]);
            JsonObject mission = FindRow(PlayerMissions(s.Player), "mission_id", missionId);
            int bought = mission == null ? 0 : Int(mission["vip_elite_count"]);
            JsonObject row = VipRow("EliteTrial", bought + 1);
            int error = row == null ? 60008 : CheckPrice(s.Player, 1, Int(row["gem_cost"]));
            if (error == 0)
            {
                AddResource(s.Player, 1, -Int(row["gem_cost"]));
                bought++;
                if (mission != null)
                {
                    mission["vip_elite_count"] = bought;
                    mission["vip_elite_date"] = UnixNow();
                }
            }
            Log("GameServer: elite try bought on mission " + missionId + " (error " + error + "): vip_elite_count " + bought);
            Reply(s, request, new JsonObject
            {
                ["_class"] = "BuyEliteTrialChallengeNumberResponse",
                ["gem"] = GetResource(s.Player, 1),
                ["error_message"] = error,
                ["vip_elite_count"] = bought,
            });
        }
        #endregion
    }
}
