// Stand-in for the game server: gacha, store and transactions. Nuts and bolts (and trophies) are
// taken at once; gears belong to the Ixdalor bank, so a gears price becomes a transaction that is
// settled only once the bank has authorised it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class StoreApi
    {
        private static bool Running(State state, JObject dated, string start, string end)
        {
            DateTime now = state.Now();
            return dated[start] != null && (DateTime)dated[start] <= now && now <= (DateTime)dated[end];
        }

        // The tutorial pool is listed only to the player the tutorial gave it to.
        private static JArray ActivePools(State state, UserRecord user)
        {
            return new JArray(state.Catalogue.List("GachaPools").Where(p => Running(state, p, "StartDate", "EndDate")
                && ((string)p["PoolIdentifier"] != "1-TUTORIAL" || user.Tags.Contains(State.TutorialAwardTag))));
        }

        public static object GetGacha(Call c)
        {
            return new JObject { ["gachaPools"] = ActivePools(c.State, c.User), ["receivedParts"] = null };
        }

        // Each ticket after the first costs StepPrice more and raises the chance of a new part.
        // The tutorial pool is free, once, for the player the tutorial gave it to.
        public static object BuyTicket(Call c)
        {
            string poolId = c.Str("pool_identifier");
            int tickets = c.Int("number_of_tickets");
            JObject pool = c.State.Catalogue.Pool(poolId);
            if (pool == null || !Running(c.State, pool, "StartDate", "EndDate"))
                throw new Refusal("pool_not_available", 404);
            if (tickets < 1 || tickets > pool["probabilities"].Count())
                throw new Refusal("invalid_ticket_count", 400);
            int price = (int)pool["Price"] + (int)pool["StepPrice"] * (tickets - 1);
            if (poolId == "1-TUTORIAL")
            {
                if (!c.User.Tags.Remove(State.TutorialAwardTag))
                    throw new Refusal("pool_not_available", 404);
                price = 0;
            }
            if ((string)pool["Currency"] == "premium" && price > 0)
                return c.State.NewTransaction(c.User, "gacha " + poolId + " x" + tickets, price, user => c.State.Draw(user, pool, tickets));
            c.State.Pay(c.User, price);
            return new JObject { ["gachaPools"] = ActivePools(c.State, c.User), ["receivedParts"] = Json.Token(c.State.Draw(c.User, pool, tickets)) };
        }

        private static int Cost(State state, JObject item, string currency)
        {
            bool sale = Running(state, item, "SalesStartDate", "SalesEndDate");
            return (int?)item[(sale ? "SalesCost" : "Cost") + currency] ?? 0;
        }

        // A reward is "kind:amount" (a prize kind), or for circuit boards the board's DataKey.
        private static List<RobotPart> GrantRewards(State state, UserRecord user, JObject item)
        {
            var parts = new List<RobotPart>();
            foreach (string reward in item["Rewards"].Select(r => (string)r))
            {
                string[] kind = reward.Split(':');
                if (kind.Length == 2)
                    state.Grant(user, kind[0], "", int.Parse(kind[1]), parts);
                else
                    state.Grant(user, "circuitboard", (string)state.Catalogue.Find("CircuitBoards", "DataKey", reward)["ID"], 1, parts);
            }
            return parts;
        }

        public static object Buy(Call c)
        {
            JObject item = c.State.Catalogue.ShopItem(c.Str("shopItemId"));
            if (item == null)
                throw new Refusal("unknown_item", 404);
            string method = c.Str("purchaseMethod");
            if ((string)item["Category"] == "CIRCUITBOARDS" && item["Rewards"].All(r =>
                    c.User.CircuitBoardIDList.Contains((string)c.State.Catalogue.Find("CircuitBoards", "DataKey", (string)r)["ID"])))
                throw new Refusal("already_owned", 409);

            int cost;
            if (method.StartsWith("gears_") && (cost = Cost(c.State, item, "Gears")) > 0)
                return c.State.NewTransaction(c.User, "store " + item["ID"], cost, user => GrantRewards(c.State, user, item));
            if (method == "nutsandbolts" && (cost = Cost(c.State, item, "NutsAndBolts")) > 0)
                c.State.Pay(c.User, cost);
            else if (method == "trophies" && (cost = Cost(c.State, item, "Trophies")) > 0)
            {
                if (c.User.currencyTrophies < cost)
                    throw new Refusal("insufficient_currency", 402);
                c.User.currencyTrophies -= cost;
            }
            else
                throw new Refusal("invalid_purchase_method", 400);
            GrantRewards(c.State, c.User, item);
            return null;
        }

        // A second and third robot, each a copy of the first, for the game's slot prices in gears.
        public static object BuyConfigurationSlot(Call c)
        {
            int owned = c.User.RobotConfigurations.Count;
            if (owned >= 3)
                throw new Refusal("no_more_slots", 409);
            int cost = (int)c.State.Catalogue.GameInfo[owned == 1 ? "RobotConfigurationSlot2Cost" : "RobotConfigurationSlot3Cost"];
            return c.State.NewTransaction(c.User, "robot slot " + (owned + 1), cost, user =>
            {
                RobotConfig first = user.RobotConfigurations[0];
                user.RobotConfigurations.Add(Json.Read<RobotConfig>(Json.Token(first)));
                return new List<RobotPart>();
            });
        }

        public static object HandleTransaction(Call c)
        {
            string id = (string)c.Obj("transaction")["transactionID"];
            TransactionRecord transaction;
            if (id == null || !c.State.Transactions.TryGetValue(id, out transaction) || transaction.UserId != c.User.ID)
                throw new Refusal("unknown_transaction", 404);
            if (transaction.Settled)
                throw new Refusal("transaction_already_handled", 409);
            if (!transaction.Authorized)
                throw new Refusal("transaction_not_authorized", 402);
            transaction.Settled = true;
            List<RobotPart> parts = transaction.Grant(c.User);
            c.State.Refresh(c.User);
            return new JObject { ["success"] = true, ["receivedParts"] = Json.Token(parts) };
        }
    }
}
