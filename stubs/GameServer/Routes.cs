// Stand-in for the game server: the routing table, path -> handler. "A" marks the calls the client
// makes with ExecuteAuthedCall (a loginToken in the body), "U" the others.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static class Routes
    {
        private static readonly Dictionary<string, Route> Table = new Dictionary<string, Route>();

        private static void A(string path, Func<Call, object> handler) { Table[path] = new Route { Authed = true, Handler = handler }; }
        private static void U(string path, Func<Call, object> handler) { Table[path] = new Route { Authed = false, Handler = handler }; }

        static Routes()
        {
            U("Login/LoginEditorUser", LoginApi.LoginEditorUser);
            U("Login/CreateEditorUser", LoginApi.CreateEditorUser);
            U("Login/GetIxdalorTemporaryToken", LoginApi.GetIxdalorTemporaryToken);
            U("Login/LoginIxdalorUser", LoginApi.LoginIxdalorUser);

            U("GameInfo/GetGameInfo", GameInfoApi.GetGameInfo);
            U("AssetBundles", GameInfoApi.GetAssetBundles);
            U("SplashScreenPicture/GetCurrentSplashPictureURIList", GameInfoApi.GetSplashPictures);
            U("News/GetNewsInfo", GameInfoApi.GetNewsInfo);

            U("User", UserApi.GetUser);
            A("User/StoreCompletedTutorialDance", UserApi.StoreCompletedTutorialDance);
            A("User/CollectTutorialRobotParts", UserApi.CollectTutorialRobotParts);
            A("User/AwardTutorialItems", UserApi.AwardTutorialItems);
            A("User/SetRobotStartConfiguration", UserApi.SetRobotStartConfiguration);
            A("User/EditorSetUsername", UserApi.EditorSetUsername);
            A("User/ResetRobotPartsAndConfigs", UserApi.ResetRobotPartsAndConfigs);
            A("User/UpgradeTestUser", UserApi.UpgradeTestUser);
            A("User/UseJumperCable", UserApi.UseJumperCable);
            A("User/UpdateRobotConfigurations", UserApi.UpdateRobotConfigurations);
            A("User/RepairRobotPartWithGears", UserApi.RepairWithGears);
            A("User/RepairRobotPartWithDuplicateAndNutsAndBolts", UserApi.RepairWithDuplicate);
            A("User/RepairRobotPartWithScrapAndNutsAndBolts", UserApi.RepairWithScrap);
            A("User/SellRobotPartsForNutsAndBolts", UserApi.SellRobotParts);
            A("User/GetFriends", UserApi.GetFriends);
            A("User/UpgradeUserAccountWithFacebook", UserApi.UpgradeWithFacebook);
            A("User/GetLoginPrizes", UserApi.GetLoginPrizes);
            A("User/ClearNewPartsList", UserApi.ClearNewPartsList);
            A("User/ClearNewSongsList", UserApi.ClearNewSongsList);

            A("DanceV2/StartDance", DanceApi.StartDance);
            A("DanceV2/SubmitDanceResult", DanceApi.SubmitDanceResult);

            A("Battle/GetBattle", BattleApi.GetBattle);
            A("Battle/RequestRandomMatch", BattleApi.RequestRandomMatch);
            A("Battle/RequestFriendsMatch", BattleApi.RequestFriendsMatch);
            A("Battle/GetUserBattleList", BattleApi.GetUserBattleList);
            A("Battle/BattleAccepted", BattleApi.BattleAccepted);
            A("Battle/BattleRejected", BattleApi.BattleRejected);
            A("Battle/BattleSurrender", BattleApi.BattleSurrender);
            A("Battle/BattleDeleted", BattleApi.BattleDeleted);
            A("Battle/SubmitTurn", BattleApi.SubmitTurn);
            A("Battle/SubmitBattleResult", BattleApi.SubmitBattleResult);
            A("Battle/AwardBattlePrize", BattleApi.AwardBattlePrize);
            A("Battle/Nudge", BattleApi.Nudge);
            U("Replay/SubmitReplay", BattleApi.SubmitReplay);
            U("Replay/GetReplay", BattleApi.GetReplay);
            U("Replay/GetReplaysList", BattleApi.GetReplaysList);

            A("Gacha", StoreApi.GetGacha);
            A("Gacha/BuyTicket", StoreApi.BuyTicket);
            A("Store/Buy", StoreApi.Buy);
            A("Store/BuyConfigurationSlot", StoreApi.BuyConfigurationSlot);
            A("Transaction/HandleTransaction", StoreApi.HandleTransaction);

            A("Leaderboard/GetFriendSongScores", LeaderboardApi.GetFriendSongScores);
            A("Leaderboard/GetUserWorldwideCumulativeHighscores", LeaderboardApi.GetCumulativeHighscores);
            A("Leaderboard/GetUserWorldwideSongHighscores", LeaderboardApi.GetSongHighscores);
            A("Leaderboard/GetWorldwideSongOverviewHighscores", LeaderboardApi.GetSongOverviewHighscores);
        }

        // The asset server's list lives at AssetBundles/<platform>/1.0.7/, whatever the platform.
        public static Route Find(string path)
        {
            if (path.StartsWith("AssetBundles/"))
                path = "AssetBundles";
            Route route;
            return Table.TryGetValue(path, out route) ? route : null;
        }
    }
}
