using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Players of the server stand-in signed in as the login scene signs in, with the game info and the
// user data loaded as the loading scenes load them; then the main menu.
public class MenuPlayer : System.IDisposable
{
    public readonly GameServer.Server Server = GameServer.Server.Start();

    public MenuPlayer()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Server.Port);
        TestEngine.Start();
    }

    public virtual void Dispose() => Server.Dispose();

    public GameServer.UserRecord NewUser(string name) => Server.State.CreateUser(name, name);

    public void SignIn(GameServer.UserRecord user)
    {
        GameParameters.Instance.loginToken = Server.State.IssueLoginToken(user);
        GameParameters.Instance.User.ID = user.ID;
        Result gameInfo = null;
        GameInfoDAL.GetGameInfo(r => gameInfo = r);
        Assert.True(Engine.RunUntil(() => gameInfo != null));
        GameParameters.Instance.GameInfo = gameInfo.GetData<GameInfoDTO>();

        bool updated = false;
        System.Action done = () => updated = true;
        User player = GameParameters.Instance.User;
        player.OnUserUpdate += done;
        player.UpdateUserData();
        Assert.True(Engine.RunUntil(() => updated));
        player.OnUserUpdate -= done;
    }

    // A friend's challenge, accepted by the player, who is then signed in.
    public string Accepted(GameServer.UserRecord friend, GameServer.UserRecord player)
    {
        SignIn(friend);
        Result challenge = null;
        BattleDAL.RequestFriendsMatch(0, player.ID, "2", 0, r => challenge = r);
        Assert.True(Engine.RunUntil(() => challenge != null) && challenge.Success);
        string battleId = challenge.GetData<BattleDTO>().Id;
        SignIn(player);
        Result accepted = null;
        BattleDAL.BattleAccepted(0, battleId, r => accepted = r);
        Assert.True(Engine.RunUntil(() => accepted != null) && accepted.Success);
        return battleId;
    }

    // The main menu scene opening the given panel, as a screen that returns to the menu opens it.
    public static MainMenuViewController OpenMainMenu(MenuPanelController.MenuPanel panel)
    {
        MenuPanelController.SetMenuPanel(panel);
        Engine.LoadFirstScene("MainMenu");
        MainMenuViewController menu = Object.FindObjectOfType<MainMenuViewController>();
        Engine.Run(0.2f);
        return menu;
    }

    public static string Label(string name) => GameObject.Find(name).GetComponent<UILabel>().text;

    public static void WaitForAlert(string title)
    {
        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_alert_popup_title")?.GetComponent<UILabel>().text == title, 10));
    }
}
