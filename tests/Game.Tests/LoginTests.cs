using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Logging in from the login scene against the server stand-in.
public class LoginTests : System.IDisposable
{
    readonly GameServer.Server server = GameServer.Server.Start();

    public LoginTests()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
    }

    public void Dispose() => server.Dispose();

    static string LogIn(string device)
    {
        TestEngine.Start(device);
        Engine.LoadFirstScene("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "SplashScreen"));
        Assert.False(string.IsNullOrEmpty(GameParameters.Instance.loginToken));
        return GameParameters.Instance.User.ID;
    }

    [Fact]
    public void LoginCreatesTheUserAndTheNextLoginOnTheSameDeviceFindsItAgain()
    {
        string device = TestEngine.NewDataFolder();
        string userId = LogIn(device);

        Assert.Equal(userId, PlayerPrefs.GetString("userid"));
        Assert.True(server.State.Users.ContainsKey(userId));
        Assert.Equal(userId, LogIn(device));
        // Another device, with a data folder of its own, is another user of the same server.
        Assert.NotEqual(userId, LogIn(TestEngine.NewDataFolder()));
    }
}
