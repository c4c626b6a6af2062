// Stand-in for the game server: battles between two players, turn by turn, and the replays their
// robots dance. A challenge waits for the friend to accept; then each submitted turn passes the
// turn to the other player, and the submitted result decides the winner and the prizes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class BattleApi
    {
        private const int WinnerPrizes = 1;

        private static BattleRecord Battle(Call c, string id = null)
        {
            BattleRecord battle;
            if (!c.State.Battles.TryGetValue(id ?? c.Str("battleId"), out battle) || battle.Player(c.User.ID) == null)
                throw new Refusal("unknown_battle", 404);
            return battle;
        }

        // A replay with no moves yet, wearing the user's chosen robot.
        private static BattlePlayer Join(Call c, UserRecord user, int robot)
        {
            if (robot < 0 || robot >= user.RobotConfigurations.Count)
                throw new Refusal("invalid_robot", 400);
            RobotConfig config = user.RobotConfigurations[robot];
            var ids = config.Main().Select(g => user.Part(g).RobotPartInfoID).ToArray();
            var replay = new JObject
            {
                ["Id"] = c.State.NewId("R"),
                ["MovePlayList"] = new JArray(),
                ["RobotPartInfoLegsID"] = ids[0],
                ["RobotPartInfoTorsoID"] = ids[1],
                ["RobotPartInfoArmLeftID"] = ids[2],
                ["RobotPartInfoArmRightID"] = ids[3],
                ["RobotPartInfoHeadID"] = ids[4],
                ["CircuitBoardInfoID"] = config.CircuitBoardID
            };
            c.State.Replays[(string)replay["Id"]] = replay;
            return new BattlePlayer { PlayerID = user.ID, Name = user.Name, ReplayID = (string)replay["Id"], RobotConfiguration = config };
        }

        private static bool Battling(State state, UserRecord user, UserRecord other)
        {
            return state.Battles.Values.Any(b => b.Active && b.Player(user.ID) != null && b.Player(other.ID) != null);
        }

        private static BattleRecord Challenge(Call c, UserRecord opponent, string danceId, int difficulty)
        {
            if (opponent == c.User)
                throw new Refusal("invalid_opponent", 400);
            if (Battling(c.State, c.User, opponent))
                throw new Refusal("already_battling_friend", 409);
            JObject dance = c.State.Catalogue.Find("Dances", "ID", danceId);
            if (dance == null || !(bool)dance["IsAllowedInBattle"] || difficulty < 0 || difficulty > 2)
                throw new Refusal("invalid_dance", 400);
            var battle = new BattleRecord
            {
                Id = c.State.NewId("B"),
                UploadDate = c.State.Now(),
                LastMoveTime = c.State.Now(),
                DanceID = danceId,
                DanceDifficulty = difficulty,
                CurrentPlayerID = opponent.ID,
                State = "Challenged"
            };
            battle.Players.Add(Join(c, c.User, c.Int("selectedRobot")));
            battle.Players.Add(new BattlePlayer { PlayerID = opponent.ID, Name = opponent.Name });
            c.State.Battles[battle.Id] = battle;
            c.State.Refresh(c.User);
            return battle;
        }

        public static object GetBattle(Call c)
        {
            return Battle(c);
        }

        // A random other player, on a random battle dance and difficulty.
        public static object RequestRandomMatch(Call c)
        {
            var others = c.State.Users.Values.Where(u => u != c.User && !Battling(c.State, c.User, u)).ToList();
            if (others.Count == 0)
                throw new Refusal("no_opponent_found", 404);
            var dances = c.State.Catalogue.List("Dances").Where(d => (bool)d["IsAllowedInBattle"]).ToList();
            var random = c.State.Random;
            return Challenge(c, others[random.Next(others.Count)], (string)dances[random.Next(dances.Count)]["ID"], random.Next(3));
        }

        public static object RequestFriendsMatch(Call c)
        {
            return Challenge(c, c.State.FindUser(c.Str("friendsId")), c.Str("danceId"), c.Int("difficulty"));
        }

        public static object GetUserBattleList(Call c)
        {
            return c.State.Battles.Values.Where(b => b.Player(c.User.ID) != null && b.State != "Deleted").ToList();
        }

        private static BattleRecord Invitation(Call c)
        {
            BattleRecord battle = Battle(c);
            if (battle.State != "Challenged" || battle.CurrentPlayerID != c.User.ID)
                throw new Refusal("battle_not_challenged", 409);
            return battle;
        }

        // The invited player joins with a robot and dances first.
        public static object BattleAccepted(Call c)
        {
            BattleRecord battle = Invitation(c);
            int index = battle.Players.FindIndex(p => p.PlayerID == c.User.ID);
            battle.Players[index] = Join(c, c.User, c.Int("selectedRobot"));
            battle.State = "Started";
            battle.LastMoveTime = c.State.Now();
            return battle;
        }

        public static object BattleRejected(Call c)
        {
            BattleRecord battle = Invitation(c);
            battle.State = "Rejected";
            return battle;
        }

        // The other player wins a surrendered battle.
        public static object BattleSurrender(Call c)
        {
            BattleRecord battle = Battle(c);
            if (!battle.Active)
                throw new Refusal("battle_not_active", 409);
            battle.State = "Surrendered";
            battle.Other(c.User.ID).IsWinner = true;
            return battle;
        }

        public static object BattleDeleted(Call c)
        {
            BattleRecord battle = Battle(c);
            if (battle.Active)
                throw new Refusal("battle_still_active", 409);
            battle.State = "Deleted";
            return battle;
        }

        // Records the submitter's turn scores and replay.
        private static BattleRecord Turn(Call c)
        {
            JObject submit = c.Obj("battleSubmitDTO");
            BattleRecord battle = Battle(c, (string)submit["BattleId"]);
            if (battle.State != "Started" || battle.CurrentPlayerID != c.User.ID)
                throw new Refusal("not_your_turn", 409);
            BattlePlayer player = battle.Player(c.User.ID);
            var scores = submit["TurnScores"].Cast<JObject>().ToList();
            player.TurnScores.AddRange(scores);
            player.TotalScore += scores.Sum(s => (int)s["TurnScore"]);
            var replay = submit["UpdatedReplay"] as JObject;
            if (replay != null)
            {
                replay["Id"] = c.State.NewId("R");
                c.State.Replays[(string)replay["Id"]] = replay;
                player.ReplayID = (string)replay["Id"];
                battle.UpdatedReplay = replay;
            }
            battle.TurnCount++;
            battle.LastMoveTime = c.State.Now();
            return battle;
        }

        public static object SubmitTurn(Call c)
        {
            BattleRecord battle = Turn(c);
            battle.CurrentPlayerID = battle.Other(c.User.ID).PlayerID;
            return null;
        }

        // The higher total wins (a tie goes to the player who danced last). The winner draws
        // prizes from the prize list, the loser gets BattleLoseSoftCurrency; the submitter's
        // prizes are given now, the other player's when they call AwardBattlePrize.
        public static object SubmitBattleResult(Call c)
        {
            BattleRecord battle = Turn(c);
            BattlePlayer player = battle.Player(c.User.ID), opponent = battle.Other(c.User.ID);
            battle.State = "Finished";
            player.IsWinner = player.TotalScore >= opponent.TotalScore;
            opponent.IsWinner = !player.IsWinner;
            BattlePlayer winner = player.IsWinner ? player : opponent;
            var prizes = c.State.Catalogue.List("PrizeItems").Select(p => (string)p["ID"]).ToList();
            for (int i = 0; i < WinnerPrizes; i++)
                winner.BattlePrizesIds.Add(prizes[c.State.Random.Next(prizes.Count)]);
            foreach (BattlePlayer side in battle.Players)
                Score(c.State, c.State.Users[side.PlayerID], battle.Other(side.PlayerID).PlayerID, side.IsWinner);
            Award(c.State, c.User, battle);
            return new JObject { ["BattleWon"] = player.IsWinner, ["BattlePrizesIds"] = new JArray(player.BattlePrizesIds) };
        }

        private static void Score(State state, UserRecord user, string opponentId, bool won)
        {
            UserBattleScore score = user.OpponentScores.Find(s => s.OpponentUserId == opponentId);
            if (score == null)
                user.OpponentScores.Add(score = new UserBattleScore { OpponentUserId = opponentId });
            if (won)
            {
                score.Wins++;
                user.NumBattleWins++;
                user.NumConsecutiveBattleWins++;
            }
            else
            {
                score.Losses++;
                user.NumConsecutiveBattleWins = 0;
            }
            state.Refresh(user);
        }

        private static void Award(State state, UserRecord user, BattleRecord battle)
        {
            BattlePlayer player = battle.Player(user.ID);
            var parts = new List<RobotPart>();
            if (player.IsWinner)
                foreach (string prize in player.BattlePrizesIds)
                    state.GrantPrize(user, prize, parts);
            else
                state.Grant(user, "softcurrency", "", (int)state.Catalogue.GameInfo["BattleLoseSoftCurrency"], parts);
            player.PrizedAwarded = true;
        }

        public static object AwardBattlePrize(Call c)
        {
            BattleRecord battle = Battle(c);
            if (battle.State != "Finished" || battle.Player(c.User.ID).PrizedAwarded)
                throw new Refusal("no_prize_to_award", 409);
            Award(c.State, c.User, battle);
            return battle;
        }

        // Reminds the player whose turn it is.
        public static object Nudge(Call c)
        {
            BattleRecord battle = Battle(c);
            if (!battle.Active || battle.CurrentPlayerID == c.User.ID)
                throw new Refusal("not_opponents_turn", 409);
            BattlePlayer opponent = battle.Other(c.User.ID);
            opponent.NudgeState = true;
            opponent.LastNudgeTime = c.State.Now();
            return battle;
        }

        public static object SubmitReplay(Call c)
        {
            JObject replay = c.Obj("replayDTO");
            if (string.IsNullOrEmpty((string)replay["Id"]))
                replay["Id"] = c.State.NewId("R");
            c.State.Replays[(string)replay["Id"]] = replay;
            return replay;
        }

        public static object GetReplay(Call c)
        {
            JObject replay;
            if (!c.State.Replays.TryGetValue(c.Str("replayID"), out replay))
                throw new Refusal("unknown_replay", 404);
            return replay;
        }

        public static object GetReplaysList(Call c)
        {
            var found = new List<JObject>();
            foreach (string id in c.Strings("replayIDsList"))
            {
                JObject replay;
                if (id != null && c.State.Replays.TryGetValue(id, out replay))
                    found.Add(replay);
            }
            return found;
        }
    }
}
