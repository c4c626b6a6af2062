// Stand-in for the game server: sign-in. The Ixdalor flow hands out a temporary token, the SDK
// stand-in authorises it with a verifier, and the verifier names the device's player: the same
// verifier always logs in as the same user. Every login answers {"loginToken": .., "userId": ..}.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class LoginApi
    {
        public static object GetIxdalorTemporaryToken(Call c)
        {
            string token = System.Guid.NewGuid().ToString("N");
            c.State.TemporaryTokens.Add(token);
            return new JObject { ["token"] = token };
        }

        public static object LoginIxdalorUser(Call c)
        {
            JObject token = c.Obj("token");
            if (!c.State.TemporaryTokens.Remove((string)token["token"] ?? ""))
                throw new Refusal("invalid_token", 401);
            string verifier = (string)token["verifier"];
            if (string.IsNullOrEmpty(verifier))
                throw new Refusal("invalid_verifier", 401);
            string identity = "ixdalor:" + verifier;
            UserRecord user = c.State.Users.Values.FirstOrDefault(u => u.Identity == identity)
                ?? c.State.CreateUser(c.Opt("playerName"), identity);
            user.TimeZoneOffset = c.Body.Value<double?>("timeZoneOffset") ?? 0;
            return LoggedIn(c.State, user);
        }

        public static object LoginEditorUser(Call c)
        {
            return LoggedIn(c.State, c.State.FindUser(c.Str("userId")));
        }

        public static object CreateEditorUser(Call c)
        {
            UserRecord user = c.State.CreateUser(null, null);
            user.accountType = "editor";
            return LoggedIn(c.State, user);
        }

        // Counts the login days in the player's own time zone: a new day brings a login bonus,
        // and consecutive days raise the streak.
        private static object LoggedIn(State state, UserRecord user)
        {
            var today = state.Now().AddHours(user.TimeZoneOffset).Date;
            if (user.LastLoginDay != today)
            {
                user.ConsecutiveLogins = user.LastLoginDay == today.AddDays(-1) ? user.ConsecutiveLogins + 1 : 1;
                user.AmountMilestoneLogins++;
                user.NewLoginBonus = true;
                user.LastLoginDay = today;
            }
            return new JObject { ["loginToken"] = state.IssueLoginToken(user), ["userId"] = user.ID };
        }
    }
}
