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

    [Fact]
    public void MaintenanceOpensTheLoginSceneWithoutCallingBack()
    {
        using var proxy = new ScriptedProxy((200, "OK", "{\"Success\":false,\"ErrorInfo\":{\"ErrorCode\":1,\"Message\":\"maintenance\",\"StackTrace\":\"\"},\"JSONData\":null}"));
        bool calledBack = false;

        UserDAL.GetUserData("u1", result => calledBack = true);

        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LoginScene", 10));
        Engine.Run(0.5f);
        Assert.False(calledBack);
        // The login scene shows the message instead of logging in.
        Assert.Single(proxy.Bodies);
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

    // An HTTP proxy for the game's calls that answers each request with the next scripted reply
    // and keeps the bodies it received.
    sealed class ScriptedProxy : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Bodies = new List<string>();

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
                foreach (var reply in replies)
                {
                    HttpListenerContext context = listener.GetContext();
                    lock (Bodies)
                        Bodies.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.StatusCode = reply.status;
                    context.Response.StatusDescription = reply.reason;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply.body));
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
