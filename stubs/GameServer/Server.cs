// Stand-in for the game's own server (live.example) and asset server (asset.example): Kestrel on
// 127.0.0.1 at the port given, or a free one; the client reaches it through the HTTP proxy
// setting, so requests are routed by path alone. Every answer is status 200 with the client's
// Result envelope.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        private IHost host;

        public int Port { get; private set; }
        public State State { get; private set; }

        public static Server Start(int port = 0)
        {
            var server = new Server { State = new State() };
            server.host = new HostBuilder()
                .ConfigureServices(s => s.AddSingleton<IHostLifetime, QuietLifetime>())
                .ConfigureWebHost(web => web
                    .UseKestrel(k => k.Listen(IPAddress.Loopback, port))
                    .Configure(app => app.Run(server.Handle)))
                .Build();
            server.host.Start();
            var address = server.host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            server.Port = new Uri(address).Port;
            return server;
        }

        public void Dispose()
        {
            host.StopAsync().GetAwaiter().GetResult();
            host.Dispose();
        }

        private async Task Handle(HttpContext context)
        {
            string path = context.Request.Path.Value.Trim('/');
            string text;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
                text = await reader.ReadToEndAsync();

            byte[] raw;
            string reply;
            lock (State)
            {
                raw = State.RawFile(path);
                reply = raw == null ? Answer(path, text) : null;
            }

            context.Response.StatusCode = 200;
            if (raw != null)
            {
                context.Response.ContentType = "application/octet-stream";
                await context.Response.Body.WriteAsync(raw);
                return;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(reply, Encoding.UTF8);
        }

        // Runs one call against the state and wraps its payload or refusal in the envelope.
        private string Answer(string path, string text)
        {
            try
            {
                Route route = Routes.Find(path);
                if (route == null)
                    throw new Refusal("unknown_path", 404);
                var call = new Call(State, string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text));
                if (route.Authed)
                    call.User = State.UserForToken(call.Body.Value<string>("loginToken"));
                object payload = route.Handler(call);
                return Envelope(true, null, Json.Write(payload ?? new JObject()));
            }
            catch (Refusal refusal)
            {
                return Envelope(false, refusal, null);
            }
            catch (Exception e)
            {
                return Envelope(false, new Refusal("invalid_request: " + e.Message, 400), null);
            }
        }

        private static string Envelope(bool success, Refusal refusal, string data)
        {
            var error = refusal == null ? null : new JObject { ["ErrorCode"] = refusal.Code, ["Message"] = refusal.Message, ["StackTrace"] = "" };
            var result = new JObject { ["Success"] = success, ["ErrorInfo"] = error, ["JSONData"] = data };
            return result.ToString(Formatting.None);
        }

        // Keeps the host away from Ctrl+C and SIGTERM, which belong to the program that started it.
        private class QuietLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken token) { return Task.CompletedTask; }
            public Task StopAsync(CancellationToken token) { return Task.CompletedTask; }
        }
    }
}
