using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// ServerCall's central handling of the server's answers, against a proxy that answers as scripted.
public class ServerCallTests
{
    public ServerCallTests()
    {
        TestEngine.Start();
    }

    static (int, string, string) Failure(string error) =>
        (200, "OK", "{\"Success\":false,\"ErrorInfo\":{\"ErrorCode\":1,\"Message\":\"" + error + "\",\"StackTrace\":\"\"},\"JSONData\":null}");

    // A session error sends the player to the login scene, which shows why and logs in only on OK.
    [Theory]
    [InlineData("maintenance", "MAINTENANCE")]
    [InlineData("login_expired", "SESSION EXPIRED")]
    public void ASessionErrorOpensTheLoginSceneWhoseMessageLogsInAgainOnOk(string error, string title)
    {
        using var proxy = new ScriptedProxy(Failure(error));
        bool calledBack = false;

        UserDAL.GetUserData("u1", result => calledBack = true);

        MenuPlayer.WaitForAlert(title);
        Assert.Equal("LoginScene", Application.loadedLevelName);
        Assert.True(proxy.NoOtherCallFor(1));
        Assert.False(calledBack);
        Assert.True(Engine.Tap("btn_popup_ok"));
        Assert.True(Engine.RunUntil(() => proxy.Paths.Count == 2, 10));
        Assert.EndsWith("/Login/GetIxdalorTemporaryToken", proxy.Paths[1]);
    }

    [Fact]
    public void AMandatoryUpdateShowsTheUpdatePopupWhoseDownloadOpensTheStoreWithoutLoggingIn()
    {
        using var proxy = new ScriptedProxy(Failure("mandatory_update"));

        UserDAL.GetUserData("u1", result => { });

        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<UpdatePopupViewController>()?.GetComponent<UIPanel>().alpha == 1f, 10));
        Assert.True(Engine.Tap("btn_download"));
        Assert.Equal(new[] { "market://details?id=com.example.robot" }, Application.OpenedURLs);
        Assert.True(proxy.NoOtherCallFor(1));
    }

    [Fact]
    public void OkOnTheOfflineRetryPopupSendsTheSameCallAgain()
    {
        // A proxy that can't resolve the game's host answers 502 and says so.
        using var proxy = new ScriptedProxy((502, "Could not resolve host: live.example", ""),
                                            (200, "OK", "{\"Success\":true,\"ErrorInfo\":null,\"JSONData\":\"{}\"}"));
        Result answer = null;

        UserDAL.GetUserData("u1", result => answer = result);

        Assert.True(Engine.RunUntil(() => Engine.Tap("btn_popup_ok"), 10));
        Assert.True(Engine.RunUntil(() => answer != null, 10));
        Assert.True(answer.Success);
        Assert.Equal(proxy.Bodies[0], proxy.Bodies[1]);
    }

    [Fact]
    public void OkOnTheOfflineRetryPopupSendsABodilessCallAgainWithoutABody()
    {
        using var proxy = new ScriptedProxy((502, "Could not resolve host: asset.example", ""),
                                            (200, "OK", "{\"Success\":true,\"ErrorInfo\":null,\"JSONData\":\"[]\"}"));
        Result answer = null;

        GameInfoDAL.GetAssetBundleInfo(result => answer = result);

        Assert.True(Engine.RunUntil(() => Engine.Tap("btn_popup_ok"), 10));
        Assert.True(Engine.RunUntil(() => answer != null, 10));
        Assert.Equal(new[] { "GET", "GET" }, proxy.Methods);
    }

    // An HTTP proxy for the game's calls that answers each request with the next scripted reply (the
    // last one again once they run out) and keeps the paths, bodies and methods it received.
    sealed class ScriptedProxy : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Paths = new List<string>();
        public readonly List<string> Bodies = new List<string>();
        public readonly List<string> Methods = new List<string>();

        public ScriptedProxy(params (int status, string reason, string body)[] replies)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Any host: proxied requests name the game's host, not 127.0.0.1.
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
            Task.Run(() =>
            {
                for (int i = 0; ; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    var reply = replies[Math.Min(i, replies.Length - 1)];
                    lock (Bodies)
                    {
                        Paths.Add(context.Request.Url.AbsolutePath);
                        Methods.Add(context.Request.HttpMethod);
                        Bodies.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    }
                    context.Response.StatusCode = reply.status;
                    context.Response.StatusDescription = reply.reason;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply.body));
                    context.Response.Close();
                }
            });
        }

        // Frames for the given seconds of real time with no request after the first.
        public bool NoOtherCallFor(float seconds) => !Engine.RunUntil(() => Paths.Count > 1, seconds);

        public void Dispose() => listener.Close();
    }
}
