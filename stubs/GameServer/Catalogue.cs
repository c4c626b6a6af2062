// Stand-in for the game server: its configuration data (catalogue.json). "GameInfo" is served as
// the client's GameInfoDTO; the other keys are the server's own tables (starter robot, login prizes,
// splash pictures, news).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Catalogue
    {
        public readonly JObject Root;
        public JObject GameInfo { get { return (JObject)Root["GameInfo"]; } }

        public Catalogue()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GameServer.catalogue.json"))
            using (var reader = new StreamReader(stream))
                Root = JObject.Parse(reader.ReadToEnd());
        }

        public IEnumerable<JObject> List(string key) { return GameInfo[key].Cast<JObject>(); }
        public JObject Find(string key, string field, string value) { return List(key).FirstOrDefault(o => (string)o[field] == value); }

        public JObject Dance(int id) { return Find("Dances", "ID", id.ToString()); }
        public JObject PartByKey(string dataKey) { return Find("RobotParts", "DataKey", dataKey); }
        public JObject PartById(int id) { return Find("RobotParts", "ID", id.ToString()); }
        public JObject Pool(string id) { return Find("GachaPools", "PoolIdentifier", id); }
        public JObject ShopItem(string id) { return Find("ShopItems", "ID", id); }
        public JObject Prize(string id) { return Find("PrizeItems", "ID", id); }
        public JObject Board(string id) { return Find("CircuitBoards", "ID", id); }

        // The icons the game loads from "Icons/": the shop's, prizes' and login milestones' icons, and
        // each part's and circuit board's.
        public IEnumerable<string> IconNames()
        {
            return List("ShopItems").Concat(List("PrizeItems")).Concat(Root["LoginMilestones"].Cast<JObject>()).Select(o => (string)o["IconAssetIdentifier"])
                .Concat(List("RobotParts").Select(p => p["AssetIdentifier"] + "_" + p["Type"] + "_icon"))
                .Concat(List("CircuitBoards").Select(b => b["AssetIdentifier"] + "_icon")).Distinct();
        }

        // The highest rank whose RequiredXP the XP reaches (GameInfoDTO.GetRankAtExperienceLevel).
        public JObject RankForXP(int xp)
        {
            return List("UserRanks").Where(r => (int)r["RequiredXP"] <= xp).OrderBy(r => (int)r["Rank"]).Last();
        }

        // Part level from the level rate table: the highest level whose total XP is reached.
        public int PartLevel(int xp)
        {
            return LevelRate().Properties().Where(p => (int)p.Value <= xp).Max(p => int.Parse(p.Name));
        }

        // A part whose XP reaches the level rate's top level turns into its MK2 part: the part of its
        // set and slot that follows it in the catalogue. Null before that, and for an MK2 part.
        public JObject EvolvedPart(int id, int xp)
        {
            JObject part = PartById(id);
            if (xp < LevelRate().Properties().Max(p => (int)p.Value))
                return null;
            return List("RobotParts").SkipWhile(p => p != part).Skip(1)
                .FirstOrDefault(p => (string)p["SetIdentifier"] == (string)part["SetIdentifier"] && (string)p["Type"] == (string)part["Type"]);
        }

        private JObject LevelRate() { return (JObject)GameInfo["RobotPartLevelRate"][(string)Root["Starter"]["LevelRate"]]; }
    }
}
