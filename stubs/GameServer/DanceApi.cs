// Stand-in for the game server: solo dances. StartDance takes the battery and issues the token a
// result must come back with; SubmitDanceResult scores it against the dance's tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class DanceApi
    {
        private static readonly string[] Difficulties = { "Easy", "Medium", "Hard" };

        private static void Record(ref int highScore, ref int bestStars, int score, int stars, JObject result)
        {
            result["NewHighScore"] = score > highScore;
            result["NewStarScore"] = stars > bestStars;
            highScore = Math.Max(highScore, score);
            bestStars = Math.Max(bestStars, stars);
        }

        private static JObject Dance(Call c, int id, int difficulty)
        {
            JObject dance = c.State.Catalogue.Dance(id);
            if (dance == null)
                throw new Refusal("unknown_dance", 404);
            if (difficulty < 0 || difficulty > 2)
                throw new Refusal("invalid_difficulty", 400);
            return dance;
        }

        public static object StartDance(Call c)
        {
            int id = c.Int("danceId"), difficulty = c.Int("difficulty");
            JObject dance = Dance(c, id, difficulty);
            int cost = (int)dance["BatteryCost"];
            if (c.User.BatteryCharge < cost)
                return new JObject { ["canStartDance"] = false, ["danceResultToken"] = null };
            c.User.BatteryCharge -= cost;
            c.User.Dance = new PendingDance { Token = Guid.NewGuid().ToString("N"), DanceId = id, Difficulty = difficulty };
            return new JObject { ["canStartDance"] = true, ["danceResultToken"] = c.User.Dance.Token };
        }

        // Stars count the difficulty's thresholds reached. A dance with a star earns the
        // difficulty's XP and nuts and bolts; the worn parts earn XP (and evolve at the level rate's
        // top) and lose WearAndTear durability either way; a first full-star result wins one of the
        // dance's part prizes.
        public static object SubmitDanceResult(Call c)
        {
            JObject dto = c.Obj("danceResult");
            int id = (int)dto["DanceID"], difficulty = (int)dto["Difficulty"], score = (int)dto["Score"];
            UserRecord user = c.User;
            if (user.Dance == null || user.Dance.DanceId != id || user.Dance.Difficulty != difficulty)
                throw new Refusal("invalid_dance_result_token", 400);
            int robot = (int)dto["SelectedRobot"];
            if (robot < 0 || robot >= user.RobotConfigurations.Count)
                throw new Refusal("invalid_robot", 400);
            user.Dance = null;
            JObject dance = Dance(c, id, difficulty);
            State state = c.State;

            int[] thresholds = dance["StarThreshold" + Difficulties[difficulty]].Select(t => (int)t).ToArray();
            int stars = thresholds.Count(t => score >= t);
            var result = new JObject
            {
                ["Stars"] = stars,
                ["OldUserXP"] = user.XP,
                ["OldUserLevel"] = user.Level,
                ["OldNutsAndBolts"] = user.currencyNutsAndBolts,
                ["AwardRobotPartID"] = -1
            };

            DanceHighScores scores = user.DanceScoresList.Find(s => s.SongID == id);
            if (scores == null)
                user.DanceScoresList.Add(scores = new DanceHighScores { SongID = id });
            switch (difficulty)
            {
                case 0: Record(ref scores.EasyHighScore, ref scores.EasyStars, score, stars, result); break;
                case 1: Record(ref scores.NormalHighScore, ref scores.NormalStars, score, stars, result); break;
                default: Record(ref scores.HardHighScore, ref scores.HardStars, score, stars, result); break;
            }

            if (stars > 0)
            {
                user.XP += (int)dance["UserXP"][difficulty];
                user.currencyNutsAndBolts += (int)dance["SoftCurrencyGift"][difficulty];
                user.NumFinishedSongs++;
            }
            if (stars == thresholds.Length && (bool)result["NewStarScore"] && dance["PartPrizes"].Any())
            {
                var prizes = dance["PartPrizes"].Select(p => (string)p).ToList();
                result["AwardRobotPartID"] = state.AddPart(user, prizes[state.Random.Next(prizes.Count)]).RobotPartInfoID;
            }

            var partResults = new JArray();
            foreach (string guid in user.RobotConfigurations[robot].Main())
            {
                RobotPart part = user.Part(guid);
                var entry = new JObject { ["OldRobotPartID"] = part.RobotPartInfoID, ["OldLevel"] = part.Level, ["OldXP"] = part.XP, ["OldDurability"] = part.Durability };
                if (part.Durability > 0)
                {
                    part.XP += (int)dance["RobotPartXP"][difficulty];
                    part.Level = state.Catalogue.PartLevel(part.XP);
                    JObject evolved = state.Catalogue.EvolvedPart(part.RobotPartInfoID, part.XP);
                    if (evolved != null)
                        part.RobotPartInfoID = (int)evolved["ID"];
                    part.Durability = Math.Max(0, part.Durability - (int)dance["WearAndTear"]);
                    if (part.Durability == 0)
                        user.NumBustedRobotParts++;
                }
                entry["NewRobotPartID"] = part.RobotPartInfoID;
                entry["NewLevel"] = part.Level;
                entry["NewXP"] = part.XP;
                entry["NewDurability"] = part.Durability;
                partResults.Add(entry);
            }
            result["RobotParts"] = partResults;

            var unlockedBefore = user.unlockedSongs.ToList();
            state.Refresh(user);
            result["SongUnlocks"] = new JArray(user.unlockedSongs.Except(unlockedBefore));
            result["NewUserXP"] = user.XP;
            result["NewUserLevel"] = user.Level;
            result["NewNutsAndBolts"] = user.currencyNutsAndBolts;
            return result;
        }
    }
}
