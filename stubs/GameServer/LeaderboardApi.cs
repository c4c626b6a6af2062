// Stand-in for the game server: leaderboards, ranked from the players' high scores.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class LeaderboardApi
    {
        private static int HighScore(UserRecord user, int songId, int difficulty)
        {
            DanceHighScores s = user.DanceScoresList.Find(d => d.SongID == songId);
            if (s == null)
                return 0;
            return difficulty == 0 ? s.EasyHighScore : difficulty == 1 ? s.NormalHighScore : s.HardHighScore;
        }

        private static object Page(Call c, List<KeyValuePair<UserRecord, int>> ranking)
        {
            int index = c.Int("pageIndex"), size = c.Int("pageSize");
            if (index < 0 || size < 1)
                throw new Refusal("invalid_page", 400);
            return ranking.Select((p, i) => new JObject { ["UserId"] = p.Key.ID, ["UserName"] = p.Key.Name, ["Rank"] = i + 1, ["Score"] = (double)p.Value })
                .Skip(index * size).Take(size).ToList();
        }

        // The high scores of the user's friends (every other player, as User/GetFriends has it) and
        // the user's own, which the client marks IsLocalUser.
        public static object GetFriendSongScores(Call c)
        {
            var friends = c.State.Users.Values.Select(u => new JObject
            {
                ["FriendId"] = u.ID,
                ["FacebookID"] = u.FacebookId ?? "",
                ["Name"] = u.Name,
                ["Level"] = u.Level,
                ["DanceScoresList"] = Json.Token(u.DanceScoresList)
            });
            return new JObject { ["friendScoreDTOs"] = new JArray(friends) };
        }

        public static object GetCumulativeHighscores(Call c)
        {
            return Page(c, c.State.CumulativeRanking());
        }

        public static object GetSongHighscores(Call c)
        {
            int songId = c.Int("songId"), difficulty = c.Int("difficulty");
            return Page(c, c.State.Ranking(u => HighScore(u, songId, difficulty)));
        }

        // The best player of every song and difficulty that has a score.
        public static object GetSongOverviewHighscores(Call c)
        {
            var items = new List<JObject>();
            foreach (JObject dance in c.State.Catalogue.List("Dances"))
                for (int difficulty = 0; difficulty < 3; difficulty++)
                {
                    int songId = (int)dance["ID"];
                    var best = c.State.Ranking(u => HighScore(u, songId, difficulty)).FirstOrDefault();
                    if (best.Key != null)
                        items.Add(new JObject { ["SongId"] = songId, ["Difficulty"] = difficulty, ["UserId"] = best.Key.ID, ["UserName"] = best.Key.Name, ["Score"] = best.Value });
                }
            return items;
        }
    }
}
