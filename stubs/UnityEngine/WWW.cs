// Stand-in for Unity's WWW: real HTTP through one HttpClient that uses HttpClient.DefaultProxy
// (POST when there is a body, GET without); file:// URLs read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static HttpClient client;
        static IWebProxy clientProxy;

        readonly Task<(byte[] body, string error)> request;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            request = Send(url, postData, headers, cancel.Token);
        }

        static HttpClient Client()
        {
            lock (typeof(WWW))
            {
                if (client == null || clientProxy != HttpClient.DefaultProxy)
                {
                    clientProxy = HttpClient.DefaultProxy;
                    client = new HttpClient(new HttpClientHandler { Proxy = clientProxy, UseProxy = true });
                }
                return client;
            }
        }

        static async Task<(byte[], string)> Send(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                if (url.StartsWith("file://")) return (await File.ReadAllBytesAsync(url.Substring(7), token), null);
                var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    message.Content = new ByteArrayContent(postData);
                    foreach (var h in headers ?? new Dictionary<string, string>())
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await Client().SendAsync(message, token);
                var body = await response.Content.ReadAsByteArrayAsync(token);
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public string url { get; }
        // As in Unity, a request is never done in the frame that made it (AssetBundleDownloader attaches its
        // callback after starting the download).
        readonly float madeAt = Time.time;
        public bool isDone => request.IsCompleted && Time.time > madeAt;
        /// <summary>
        /// Only 0 or 1 here, unlike Unity, which reports the share downloaded so far while the
        /// request runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public byte[] bytes => isDone ? request.Result.body : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public string error => isDone ? request.Result.error : null;
        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleMade && isDone && error == null) { bundleMade = true; bundle = AssetBundle.CreateFromBytes(bytes); }
                return bundle;
            }
        }
        bool bundleMade;
        AssetBundle bundle;
        // A picture's pixels are not read: a finished download gives a blank texture.
        public Texture2D texture => isDone && error == null ? new Texture2D(1, 1) : null;

        public void Dispose() => cancel.Cancel();
    }
}
