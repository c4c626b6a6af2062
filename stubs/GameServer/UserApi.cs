// Stand-in for the game server: the User/... calls. Calls whose answer the client does not read
// answer the updated UserDTO.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UserApi
    {
        private static readonly string[] SlotTypes = { "legs", "torso", "arm_left", "arm_right", "head" };

        private static UserRecord Me(Call c)
        {
            c.State.Refresh(c.User);
            return c.User;
        }

        public static object GetUser(Call c)
        {
            UserRecord user = c.State.FindUser(c.Str("userId"));
            c.State.Refresh(user);
            return user;
        }

        // When the last tutorial dance is done, the tutorial's free head shipment becomes available.
        public static object StoreCompletedTutorialDance(Call c)
        {
            int danceId = c.Int("danceID");
            if (c.State.Catalogue.Dance(danceId) == null)
                throw new Refusal("unknown_dance", 404);
            List<int> done = c.User.CompletedTutorialDances;
            var tutorials = TutorialDances(c.State).Select(d => (int)d["ID"]).ToList();
            bool wasComplete = tutorials.All(done.Contains);
            if (!done.Contains(danceId))
                done.Add(danceId);
            if (!wasComplete && tutorials.All(done.Contains))
                c.User.Tags.Add(State.TutorialAwardTag);
            return null;
        }

        private static IEnumerable<JObject> TutorialDances(State state)
        {
            return state.Catalogue.List("Dances").Where(d => (string)d["Genre"] == "TUTORIAL");
        }

        // One of every tutorial part the user does not have yet.
        public static object CollectTutorialRobotParts(Call c)
        {
            foreach (JObject info in c.State.Catalogue.List("RobotParts").Where(p => p["Locations"].Any(l => (string)l == "Tutorial")))
                if (!c.User.RobotParts.Any(p => p.RobotPartInfoID == (int)info["ID"]))
                    c.State.AddPart(c.User, (string)info["DataKey"]);
            return Me(c);
        }

        // The part prizes of the tutorial dances completed since the last award, by DataKey.
        public static object AwardTutorialItems(Call c)
        {
            var keys = new List<string>();
            foreach (JObject dance in TutorialDances(c.State))
            {
                int id = (int)dance["ID"];
                if (!c.User.CompletedTutorialDances.Contains(id) || !c.User.AwardedTutorialDances.Add(id))
                    continue;
                foreach (string key in dance["PartPrizes"].Select(k => (string)k))
                {
                    c.State.AddPart(c.User, key);
                    keys.Add(key);
                }
            }
            return keys;
        }

        // The robot the assembly tutorial picked: one tutorial part per slot becomes the first robot.
        public static object SetRobotStartConfiguration(Call c)
        {
            var infos = c.Strings("partsDataKeyList").Select(k => c.State.Catalogue.PartByKey(k)).ToList();
            if (infos.Any(i => i == null || !i["Locations"].Any(l => (string)l == "Tutorial")))
                throw new Refusal("invalid_parts", 400);
            var bySlot = SlotTypes.Select(t => infos.SingleOrDefault(i => (string)i["Type"] == t)).ToList();
            if (infos.Count != 5 || bySlot.Contains(null))
                throw new Refusal("invalid_parts", 400);
            string[] guids = bySlot.Select(i => c.State.AddPart(c.User, (string)i["DataKey"]).GUID).ToArray();
            if (c.User.RobotConfigurations.Count == 0)
                c.User.RobotConfigurations.Add(new RobotConfig { CircuitBoardID = (string)c.State.Catalogue.Root["Starter"]["CircuitBoard"] });
            RobotConfig config = c.User.RobotConfigurations[0];
            config.LegsGUID = guids[0];
            config.TorsoGUID = guids[1];
            config.ArmLeftGUID = guids[2];
            config.ArmRightGUID = guids[3];
            config.HeadGUID = guids[4];
            return Me(c);
        }

        public static object EditorSetUsername(Call c)
        {
            string name = c.Str("newUserName").Trim();
            if (name.Length == 0)
                throw new Refusal("invalid_username", 400);
            c.User.Name = name;
            return Me(c);
        }

        // No robot parts and no robot, with the tutorials to do again: the next login begins the first run.
        public static object ResetRobotPartsAndConfigs(Call c)
        {
            c.User.RobotParts.Clear();
            c.User.RobotConfigurations.Clear();
            c.User.CompletedTutorialDances.Clear();
            c.User.AwardedTutorialDances.Clear();
            c.User.Tags.Remove(State.TutorialAwardTag);
            return Me(c);
        }

        // A test account: the top rank, every song, a full battery and plenty of nuts and bolts.
        public static object UpgradeTestUser(Call c)
        {
            JObject top = c.State.Catalogue.List("UserRanks").OrderBy(r => (int)r["Rank"]).Last();
            c.User.XP = Math.Max(c.User.XP, (int)top["RequiredXP"]);
            c.User.currencyNutsAndBolts += 10000;
            c.User.BatteryCharge = Math.Max(c.User.BatteryCharge, (int)top["MaxBattery"]);
            return Me(c);
        }

        // A jumper cable charges the battery to the rank's maximum.
        public static object UseJumperCable(Call c)
        {
            if (c.User.JumperCableAmount <= 0)
                throw new Refusal("no_jumper_cable", 402);
            c.User.JumperCableAmount--;
            c.User.BatteryCharge = Math.Max(c.User.BatteryCharge, (int)c.State.Catalogue.RankForXP(c.User.XP)["MaxBattery"]);
            return Me(c);
        }

        // Replaces the robots (no more than the slots the user has): every main slot must hold an
        // owned part of that slot's type, and the board must be owned.
        public static object UpdateRobotConfigurations(Call c)
        {
            var configs = Json.Read<List<RobotConfig>>(c.Need("userRobotConfiguration"));
            if (configs.Count == 0 || configs.Count > c.User.RobotConfigurations.Count)
                throw new Refusal("invalid_configuration", 400);
            foreach (RobotConfig config in configs)
            {
                string[] main = config.Main();
                for (int slot = 0; slot < 5; slot++)
                {
                    RobotPart part = c.User.Part(main[slot]);
                    if (part == null || (string)c.State.Catalogue.PartById(part.RobotPartInfoID)["Type"] != SlotTypes[slot])
                        throw new Refusal("invalid_configuration", 400);
                }
                if (!string.IsNullOrEmpty(config.AccessoryGUID) && c.User.Part(config.AccessoryGUID) == null)
                    throw new Refusal("invalid_configuration", 400);
                if (!c.User.CircuitBoardIDList.Contains(config.CircuitBoardID))
                    throw new Refusal("invalid_configuration", 400);
            }
            c.User.RobotConfigurations.Clear();
            c.User.RobotConfigurations.AddRange(configs);
            return Me(c);
        }

        private static RobotPart Damaged(Call c, string guid)
        {
            RobotPart part = c.User.Part(guid);
            if (part == null)
                throw new Refusal("unknown_part", 404);
            if (part.Durability >= State.MaxDurability)
                throw new Refusal("part_not_damaged", 400);
            return part;
        }

        private static bool Equipped(UserRecord user, string guid)
        {
            return user.RobotConfigurations.Any(r => r.Main().Contains(guid) || r.AccessoryGUID == guid);
        }

        // Parts that are given away must be the user's and not worn by a robot.
        private static List<RobotPart> Spare(Call c, IEnumerable<string> guids, RobotPart keep)
        {
            var parts = guids.Distinct().Select(g => c.User.Part(g)).ToList();
            if (parts.Count == 0 || parts.Any(p => p == null || p == keep || Equipped(c.User, p.GUID)))
                throw new Refusal("invalid_parts", 400);
            return parts;
        }

        // Gears go through the bank: the repair waits as a transaction of the part's rarity x 5 gears.
        public static object RepairWithGears(Call c)
        {
            RobotPart part = Damaged(c, c.Str("robotPartId"));
            int gears = 5 * (int)c.State.Catalogue.PartById(part.RobotPartInfoID)["Rarity"];
            return c.State.NewTransaction(c.User, "repair " + part.GUID, gears, user =>
            {
                part.Durability = State.MaxDurability;
                return new List<RobotPart>();
            });
        }

        public static object RepairWithDuplicate(Call c)
        {
            RobotPart part = Damaged(c, c.Str("robotPartGUID"));
            RobotPart duplicate = Spare(c, new[] { c.Str("duplicatePartGUID") }, part)[0];
            if (duplicate.RobotPartInfoID != part.RobotPartInfoID)
                throw new Refusal("invalid_parts", 400);
            c.State.Pay(c.User, c.Int("amountNutsAndBolts"));
            c.User.RobotParts.Remove(duplicate);
            part.Durability = State.MaxDurability;
            return Me(c);
        }

        public static object RepairWithScrap(Call c)
        {
            RobotPart part = Damaged(c, c.Str("robotPartGUID"));
            List<RobotPart> scrap = Spare(c, c.Strings("scrapGUID"), part);
            c.State.Pay(c.User, c.Int("amountNutsAndBolts"));
            c.User.RobotParts.RemoveAll(scrap.Contains);
            part.Durability = State.MaxDurability;
            return Me(c);
        }

        // Each part sold pays its ResellValue times its Level.
        public static object SellRobotParts(Call c)
        {
            List<RobotPart> parts = Spare(c, c.Strings("guidIDs"), null);
            foreach (RobotPart part in parts)
            {
                c.User.currencyNutsAndBolts += (int)c.State.Catalogue.PartById(part.RobotPartInfoID)["ResellValue"] * part.Level;
                c.User.RobotParts.Remove(part);
                c.User.newParts.Remove(part.GUID);
            }
            return Me(c);
        }

        // Every other player of this server counts as a friend who has the app. Friends come from
        // Facebook, each with an id of its own: a player with no Facebook link has their user id there.
        public static object GetFriends(Call c)
        {
            var friends = c.State.Users.Values.Where(u => u != c.User).Select(u => new JObject
            {
                ["rdpId"] = u.ID,
                ["facebookId"] = u.FacebookId ?? u.ID,
                ["name"] = u.Name,
                ["iconURL"] = u.FacebookId == null ? "" : "https://graph.facebook.com/" + u.FacebookId + "/picture?width=200&height=200",
                ["hasApp"] = true,
                ["userLevel"] = u.Level
            });
            return new JObject { ["friends"] = new JArray(friends) };
        }

        public static object UpgradeWithFacebook(Call c)
        {
            string facebookId = c.Str("facebookId");
            if (facebookId.Length == 0)
                throw new Refusal("invalid_facebook_id", 400);
            if (c.State.Users.Values.Any(u => u != c.User && u.FacebookId == facebookId))
                throw new Refusal("facebook_account_in_use", 409);
            c.User.FacebookId = facebookId;
            c.User.accountType = "facebook";
            return Me(c);
        }

        // Once a day: the streak's day reward (nuts and bolts, or from day 7 a random prize) and
        // the milestone reached by the total number of login days.
        public static object GetLoginPrizes(Call c)
        {
            UserRecord user = c.User;
            if (!user.NewLoginBonus)
                throw new Refusal("login_prizes_already_claimed", 409);
            user.NewLoginBonus = false;
            State state = c.State;
            JObject root = state.Catalogue.Root;
            var consecutiveParts = new List<RobotPart>();
            var milestoneParts = new List<RobotPart>();
            var awards = new JObject
            {
                ["MilestoneNumberOfLogins"] = user.AmountMilestoneLogins,
                ["ConsecutiveNumberOfLogins"] = user.ConsecutiveLogins,
                ["ConsecutivePrize"] = null,
                ["LoginMilestoneInfoList"] = root["LoginMilestones"],
                ["LoginConsecutiveInfoList"] = root["LoginConsecutive"],
                ["ConsecutiveIcons"] = new JArray(root["ConsecutivePrizes"].Select(id => state.Catalogue.Prize((string)id)["IconAssetIdentifier"])),
                ["MilestonePartsPoolDateKeys"] = new JArray(),
                ["MilestoneCircuitBoardsDateKeys"] = new JArray(),
                ["ConsecutiveCircuitBoardsDateKeys"] = new JArray(),
                ["LoginGachaPool"] = new JArray(root["LoginMilestones"].Where(m => (string)m["ItemType"] == "pool").Select(m => state.Catalogue.Pool((string)m["ItemID"])))
            };

            JObject day = root["LoginConsecutive"].Cast<JObject>().Last(d => (int)d["NumberOfLogins"] <= user.ConsecutiveLogins);
            if ((int)day["NutsBoltsAmounts"] > 0)
                state.Grant(user, "softcurrency", "", (int)day["NutsBoltsAmounts"], consecutiveParts);
            else
            {
                var ids = root["ConsecutivePrizes"].Select(id => (string)id).ToList();
                JObject prize = state.Catalogue.Prize(ids[state.Random.Next(ids.Count)]);
                state.GrantPrize(user, (string)prize["ID"], consecutiveParts);
                awards["ConsecutivePrize"] = prize;
                if ((string)prize["ItemType"] == "circuitboard")
                    ((JArray)awards["ConsecutiveCircuitBoardsDateKeys"]).Add(state.Catalogue.Board((string)prize["ItemID"])["DataKey"]);
            }

            foreach (JObject milestone in root["LoginMilestones"].Where(m => (int)m["NumberOfLogins"] == user.AmountMilestoneLogins))
            {
                string type = (string)milestone["ItemType"];
                var parts = new List<RobotPart>();
                state.Grant(user, type, (string)milestone["ItemID"], (int)milestone["Amount"], parts);
                milestoneParts.AddRange(parts);
                if (type == "pool")
                    foreach (RobotPart part in parts)
                        ((JArray)awards["MilestonePartsPoolDateKeys"]).Add(state.Catalogue.PartById(part.RobotPartInfoID)["DataKey"]);
                if (type == "circuitboard")
                    ((JArray)awards["MilestoneCircuitBoardsDateKeys"]).Add(state.Catalogue.Board((string)milestone["ItemID"])["DataKey"]);
            }
            awards["ConsecutiveParts"] = Json.Token(consecutiveParts);
            awards["MilestoneParts"] = Json.Token(milestoneParts);
            return awards;
        }

        public static object ClearNewPartsList(Call c)
        {
            c.User.newParts.Clear();
            return null;
        }

        public static object ClearNewSongsList(Call c)
        {
            c.User.newSongs.Clear();
            return null;
        }
    }
}
