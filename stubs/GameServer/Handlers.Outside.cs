// Stands in for the game server's real-money extensions (TransactionService's order ids, TransactionVerifyService) and GameLoginService's account binding.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private const int MonthlyCardFunction = 1;
        private const int MonthlyCardSeconds = 30 * 24 * 3600;

        /// <summary>Orders issued and not yet verified: order id to the iap row bought.</summary>
        private readonly Dictionary<string, int> mOrders = new Dictionary<string, int>();
        private int mNextOrderId = 1;
        /// <summary>Logins bound to accounts: "bindingType:bindingaccount" to its player.</summary>
        private readonly Dictionary<string, Player> mBoundLogins = new Dictionary<string, Player>();

        /// <summary>Every order id issued, in order (for tests).</summary>
        public readonly List<string> IssuedOrders = new List<string>();

        partial void RegisterOutside()
        {
            mHandlers["EVENT_BUY_RECEIVE"] = BuyItem;
            mHandlers["EVENT_TRANSACTION_VERIFY_RECEIVE"] = TransactionVerify;
            mHandlers["EVENT_BIND_ACCOUNT"] = BindAccount;
        }

        #region Handlers
        /// <summary>
        /// BuyItemRequest{paymentType, currency_type, iapRowId, product_id}: BuyItemResponse{error,
        /// order_id}; an unknown iap row is refused with NotFindShopStore and no order id.
        /// </summary>
        private void BuyItem(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_BUY_RECEIVE"))
            {
                return;
            }
            int iapRowId = Int(request["iapRowId"]);
            JsonObject response = new JsonObject { ["_class"] = "BuyItemResponse", ["error"] = 0, ["order_id"] = "" };
            if (StaticRow("iap", "id", iapRowId) == null)
            {
                response["error"] = NotFindShopStore;
            }
            else
            {
                string orderId = "ORDER" + s.Player.AccountId + "-" + mNextOrderId++;
                mOrders[orderId] = iapRowId;
                IssuedOrders.Add(orderId);
                response["order_id"] = orderId;
                Log("GameServer: order " + orderId + " for iap " + iapRowId + " (" + (string)request["paymentType"] + ")");
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// TransactionVerifyRequest{receipt, order_id, result_type, api}: TransactionVerifyResponse
        /// {result_type, count, custom_value, player_inventory_id, item_id, order_id}. Only an order
        /// this server issued, reported paid with a receipt, succeeds: the gems (plus the first-buy
        /// or extra gems) are added, the iap id recorded and a monthly card extended by 30 days;
        /// custom_value is the player's monthly card end time in either case.
        /// </summary>
        private void TransactionVerify(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_TRANSACTION_VERIFY_RECEIVE"))
            {
                return;
            }
            string orderId = (string)request["order_id"] ?? "";
            JsonObject misc = s.Player.Tables["player_misc"][0];
            JsonObject response = new JsonObject
            {
                ["_class"] = "TransactionVerifyResponse",
                ["result_type"] = "fail",
                ["count"] = 0,
                ["custom_value"] = Int(misc["monthly_end_time"]),
                ["player_inventory_id"] = -1,
                ["item_id"] = -1,
                ["order_id"] = orderId,
            };
            int iapRowId;
            if (mOrders.TryGetValue(orderId, out iapRowId))
            {
                mOrders.Remove(orderId);
                bool paid = (string)request["result_type"] == "success" && !string.IsNullOrEmpty((string)request["receipt"]);
                if (paid)
                {
                    JsonObject iap = StaticRow("iap", "id", iapRowId);
                    List<string> iapIds = new List<string>(MessageCodec.ToText(misc["iap_ids"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                    bool firstBuy = !iapIds.Contains(iapRowId.ToString());
                    int count = Int(iap["to_value"]) + (firstBuy ? Int(iap["first_buy_number"]) : Int(iap["extra_number"]));
                    if (Int(iap["function"]) == MonthlyCardFunction)
                    {
                        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        misc["monthly_end_time"] = (int)Math.Max(now, Int(misc["monthly_end_time"])) + MonthlyCardSeconds;
                    }
                    misc["gem"] = Int(misc["gem"]) + count;
                    if (firstBuy)
                    {
                        iapIds.Add(iapRowId.ToString());
                        misc["iap_ids"] = string.Join(",", iapIds);
                    }
                    response["result_type"] = "success";
                    response["count"] = count;
                    response["custom_value"] = Int(misc["monthly_end_time"]);
                    response["item_id"] = iapRowId;
                }
                Log("GameServer: verify " + orderId + " (" + (string)request["api"] + "): " + (string)response["result_type"]);
            }
            else
            {
                Log("GameServer: verify of unknown order '" + orderId + "' refused");
            }
            Reply(s, request, response);
        }

        /// <summary>
        /// BindAccountRequest{bindingaccount, bindingType, accessToken, isFirstStep, useNewSave}:
        /// BindAccountResponse{is_binding_ok, is_have_account}. A login already used by another
        /// account is refused with is_have_account; otherwise this account takes it.
        /// </summary>
        private void BindAccount(Session s, JsonObject request)
        {
            if (!IsLoggedIn(s, "EVENT_BIND_ACCOUNT"))
            {
                return;
            }
            string login = (string)request["bindingType"] + ":" + ((string)request["bindingaccount"] ?? "");
            Player owner;
            bool taken = mBoundLogins.TryGetValue(login, out owner) && owner != s.Player;
            if (!taken)
            {
                mBoundLogins[login] = s.Player;
            }
            Log("GameServer: bind " + s.Nick + " to " + login + (taken ? " refused" : ""));
            Reply(s, request, new JsonObject { ["_class"] = "BindAccountResponse", ["is_binding_ok"] = !taken, ["is_have_account"] = taken });
        }
        #endregion
    }
}
