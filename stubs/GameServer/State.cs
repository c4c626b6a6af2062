// Stand-in for the game server: everything it keeps, in memory. Public so tests can inspect and seed
// it; the request handler holds its lock for every call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class State
    {
        public const int MaxDurability = 100;
        public const string TutorialAwardTag = "tutorial_award_part_available";

        public readonly Catalogue Catalogue = new Catalogue();
        public readonly Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
        public readonly Dictionary<string, string> LoginTokens = new Dictionary<string, string>();
        public readonly HashSet<string> TemporaryTokens = new HashSet<string>();
        public readonly Dictionary<string, BattleRecord> Battles = new Dictionary<string, BattleRecord>();
        public readonly Dictionary<string, JObject> Replays = new Dictionary<string, JObject>();
        public readonly Dictionary<string, TransactionRecord> Transactions = new Dictionary<string, TransactionRecord>();
        public readonly Dictionary<string, byte[]> Bundles = new Dictionary<string, byte[]>();

        // Test hooks: the clock and the dice.
        public Func<DateTime> Now = () => DateTime.UtcNow;
        public Random Random = new Random();

        private int nextId = 1000;

        public string NewId(string prefix) { return prefix + (nextId++); }

        // Test hooks: the bank stand-in never authorises, so only a test can let a transaction
        // through, one by one or every transaction made from now on.
        public bool AuthorizeNewTransactions;

        public void AuthorizeTransaction(string transactionId)
        {
            Transactions[transactionId].Authorized = true;
        }

        // The asset server's placeholders, made from the catalogue: the first download's blank icons
        // (GameInfo's AssetBundles marks it) and each dance's bundle, with no dance in it.
        public State()
        {
            AddBundle("Icons", Bundle("Icons", Catalogue.IconNames().Select(icon => icon + ".png")));
            foreach (JObject dance in Catalogue.List("Dances"))
                AddBundle("Dance_" + dance["AssetIdentifier"], Bundle("Dance_" + dance["AssetIdentifier"]));
        }

        // Test hook: the asset server lists the bundle and serves its bytes.
        public void AddBundle(string name, byte[] bytes)
        {
            Bundles[name] = bytes;
        }

        // A bundle in the engine stand-in's format: a zip whose first entry is the AssetBundleMetaData
        // JSON, then a blank picture (.png) or an empty text under each asset's name. The entries' fixed
        // time keeps its MD5 from one start to the next.
        public static byte[] Bundle(string name, IEnumerable<string> assets = null)
        {
            assets = assets ?? new string[0];
            var meta = new JObject { ["Name"] = name, ["ObjectsList"] = new JArray(assets.Select(Path.GetFileNameWithoutExtension)) };
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                foreach (var (entry, bytes) in new[] { (name + "_meta.txt", System.Text.Encoding.UTF8.GetBytes(meta.ToString())) }
                    .Concat(assets.Select(a => (a, a.EndsWith(".png") ? BlankPng : new byte[0]))))
                {
                    ZipArchiveEntry file = zip.CreateEntry(entry);
                    file.LastWriteTime = new DateTimeOffset(2014, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (var writer = file.Open())
                        writer.Write(bytes);
                }
            return stream.ToArray();
        }

        // A gears price waits for the bank as a transaction; grant runs when it is handled.
        public JObject NewTransaction(UserRecord user, string data, int gears, Func<UserRecord, List<RobotPart>> grant)
        {
            var transaction = new TransactionRecord { ID = NewId("T"), UserId = user.ID, Data = data, Gears = gears, Grant = grant, Authorized = AuthorizeNewTransactions };
            Transactions[transaction.ID] = transaction;
            return new JObject { ["transactionID"] = transaction.ID, ["transactionData"] = data + " for " + gears + " gears" };
        }

        public JArray BundleList()
        {
            var list = new JArray();
            foreach (var bundle in Bundles)
                list.Add(new JObject
                {
                    ["BundleName"] = bundle.Key + ".unity3d",
                    ["MinimumVersion"] = "1.0.7",
                    ["URL"] = "http://asset.example/bundles/" + bundle.Key + ".unity3d",
                    ["Filesize"] = bundle.Value.Length,
                    ["MD5Hash"] = Convert.ToHexString(MD5.HashData(bundle.Value)).ToLowerInvariant()
                });
            return list;
        }

        // Raw downloads: a bundle's bytes, or a blank picture for any image URL the catalogue names.
        public byte[] RawFile(string path)
        {
            byte[] bytes;
            if (path.StartsWith("bundles/") && path.EndsWith(".unity3d") && Bundles.TryGetValue(path.Substring(8, path.Length - 16), out bytes))
                return bytes;
            return path.StartsWith("images/") ? BlankPng : null;
        }

        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public UserRecord UserForToken(string loginToken)
        {
            string userId;
            if (loginToken == null || !LoginTokens.TryGetValue(loginToken, out userId))
                throw new Refusal("invalid_login_token", 401);
            return Users[userId];
        }

        public UserRecord FindUser(string userId)
        {
            UserRecord user;
            if (userId == null || !Users.TryGetValue(userId, out user))
                throw new Refusal("unknown_user", 404);
            return user;
        }

        // A new player with the starter robot, board, currency and the songs of level 1.
        public UserRecord CreateUser(string name, string identity)
        {
            JObject starter = (JObject)Catalogue.Root["Starter"];
            var user = new UserRecord { ID = NewId("U"), Identity = identity };
            user.Name = string.IsNullOrEmpty(name) ? "Player " + user.ID : name;
            user.currencyNutsAndBolts = (int)starter["NutsAndBolts"];
            user.BoxSpaceSize = (int)starter["BoxSpace"];
            user.BatteryCharge = (int)Catalogue.RankForXP(0)["MaxBattery"];
            StartRobot(user);
            Refresh(user);
            user.newSongs.Clear();
            Users[user.ID] = user;
            return user;
        }

        // Gives a new user the starter robot: its parts, its board and the robot made of them.
        private void StartRobot(UserRecord user)
        {
            JObject starter = (JObject)Catalogue.Root["Starter"];
            user.CircuitBoardIDList.Add((string)starter["CircuitBoard"]);
            string[] guids = starter["Parts"].Select(key => AddPart(user, (string)key).GUID).ToArray();
            user.RobotConfigurations.Add(new RobotConfig
            {
                LegsGUID = guids[0], TorsoGUID = guids[1], ArmLeftGUID = guids[2], ArmRightGUID = guids[3], HeadGUID = guids[4],
                CircuitBoardID = (string)starter["CircuitBoard"]
            });
            user.newParts.Clear();
        }

        public string IssueLoginToken(UserRecord user)
        {
            string token = Guid.NewGuid().ToString("N");
            LoginTokens[token] = user.ID;
            return token;
        }

        public RobotPart AddPart(UserRecord user, string dataKey)
        {
            JObject info = Catalogue.PartByKey(dataKey);
            if (info == null)
                throw new Refusal("unknown_part: " + dataKey, 404);
            var part = new RobotPart { GUID = Guid.NewGuid().ToString(), RobotPartInfoID = (int)info["ID"], EarnedDate = Now() };
            user.RobotParts.Add(part);
            user.newParts.Add(part.GUID);
            return part;
        }

        public void Pay(UserRecord user, int nutsAndBolts)
        {
            if (nutsAndBolts < 0 || user.currencyNutsAndBolts < nutsAndBolts)
                throw new Refusal("insufficient_currency", 402);
            user.currencyNutsAndBolts -= nutsAndBolts;
        }

        // Gives one prize of the kinds PrizeItemInfoDTO, LoginMilestoneInfoDTO and the shop rewards name.
        public void Grant(UserRecord user, string itemType, string itemId, int amount, List<RobotPart> parts)
        {
            switch (itemType)
            {
                case "part": parts.Add(AddPart(user, itemId)); break;
                case "pool": parts.AddRange(Draw(user, Catalogue.Pool(itemId), 1)); break;
                case "circuitboard":
                    if (!user.CircuitBoardIDList.Contains(itemId))
                        user.CircuitBoardIDList.Add(itemId);
                    break;
                case "softcurrency": user.currencyNutsAndBolts += amount; break;
                case "trophies": user.currencyTrophies += amount; break;
                case "xp": user.XP += amount; break;
                case "jumpercable": user.JumperCableAmount += amount; break;
                case "batteries": user.BatteryCharge += amount; break;
                case "boxspace": user.BoxSpaceSize += amount; break;
                default: throw new Refusal("unknown_item_type: " + itemType, 400);
            }
            Refresh(user);
        }

        public void GrantPrize(UserRecord user, string prizeId, List<RobotPart> parts)
        {
            JObject prize = Catalogue.Prize(prizeId);
            Grant(user, (string)prize["ItemType"], (string)prize["ItemID"], (int)prize["Amount"], parts);
        }

        // Draws a pool's ItemCount items by their Probability weights. The ticket count picks the
        // pool's chance that a draw is limited to parts the user does not own yet.
        public List<RobotPart> Draw(UserRecord user, JObject pool, int tickets)
        {
            var items = pool["Items"].Cast<JObject>().ToList();
            float newChance = (float)pool["probabilities"][tickets - 1];
            var received = new List<RobotPart>();
            for (int i = 0; i < Math.Max(1, (int)pool["ItemCount"]); i++)
            {
                var candidates = items;
                if (Random.NextDouble() < newChance)
                {
                    var unowned = items.Where(item => KeysOf(item).Any(key => !Owns(user, key))).ToList();
                    if (unowned.Count > 0)
                        candidates = unowned;
                }
                JObject drawn = Weighted(candidates);
                foreach (string key in KeysOf(drawn))
                    received.Add(AddPart(user, key));
            }
            return received;
        }

        private static IEnumerable<string> KeysOf(JObject item)
        {
            return ((string)item["ItemID"]).Split(',').Select(k => k.Trim());
        }

        private bool Owns(UserRecord user, string dataKey)
        {
            int id = (int)Catalogue.PartByKey(dataKey)["ID"];
            return user.RobotParts.Any(p => p.RobotPartInfoID == id);
        }

        private JObject Weighted(List<JObject> items)
        {
            int total = items.Sum(i => (int)i["Probability"]);
            if (total <= 0)
                return items[Random.Next(items.Count)];
            int roll = Random.Next(total);
            foreach (JObject item in items)
            {
                roll -= (int)item["Probability"];
                if (roll < 0)
                    return item;
            }
            return items.Last();
        }

        // Everyone with a score, best total of high scores (every song and difficulty) first.
        public List<KeyValuePair<UserRecord, int>> CumulativeRanking()
        {
            return Ranking(u => u.DanceScoresList.Sum(s => s.EasyHighScore + s.NormalHighScore + s.HardHighScore));
        }

        public List<KeyValuePair<UserRecord, int>> Ranking(Func<UserRecord, int> score)
        {
            return Users.Values.Select(u => new KeyValuePair<UserRecord, int>(u, score(u)))
                .Where(p => p.Value > 0).OrderByDescending(p => p.Value).ThenBy(p => p.Key.ID).ToList();
        }

        // Recomputes what follows from the rest: level from XP, songs unlocked by level, battle
        // counts, and the worldwide rank.
        public void Refresh(UserRecord user)
        {
            user.Level = (int)Catalogue.RankForXP(user.XP)["Rank"];
            foreach (JObject dance in Catalogue.List("Dances"))
            {
                int id = (int)dance["ID"];
                if ((bool)dance["IsVisibleInMenu"] && (int)dance["ExperienceRequirement"] <= user.Level && !user.unlockedSongs.Contains(id))
                {
                    user.unlockedSongs.Add(id);
                    user.newSongs.Add(id);
                }
            }
            var battles = Battles.Values.Where(b => b.Player(user.ID) != null && b.State != "Deleted").ToList();
            user.BattleIDList = battles.Select(b => b.Id).ToList();
            user.activeBattleCount = battles.Count(b => b.Active);
            var ranking = CumulativeRanking();
            int index = ranking.FindIndex(r => r.Key == user);
            user.Rank = index < 0 ? -1 : index + 1;
        }
    }
}
