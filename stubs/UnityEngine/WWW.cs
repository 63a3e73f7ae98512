// Stand-in for UnityEngine.WWW (Unity engine): real HTTP with HttpClient. SERVER_URL
// (default http://127.0.0.1:8080) takes the place of the scheme and host of every request URL,
// the path and query kept; file:// URLs read local files. The request is in PlayerLoop.inFlight,
// so the frame that started it does not end before it is answered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        public static string serverUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:8080";
        readonly Task task;
        byte[] bytes_ = new byte[0];
        string error_;

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(() => Send(postData, headers));
            lock (PlayerLoop.inFlight) PlayerLoop.inFlight.Add(task);
        }
        static Dictionary<string, string> ToDictionary(Hashtable h)
        {
            if (h == null) return null;
            var d = new Dictionary<string, string>();
            foreach (DictionaryEntry e in h) d[e.Key.ToString()] = e.Value.ToString();
            return d;
        }

        void Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) { bytes_ = File.ReadAllBytes(uri.LocalPath); return; }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, serverUrl.TrimEnd('/') + uri.PathAndQuery);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var response = client.Send(request))
                {
                    using (var ms = new MemoryStream()) { response.Content.ReadAsStream().CopyTo(ms); bytes_ = ms.ToArray(); }
                    foreach (var h in response.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                    responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    if (!response.IsSuccessStatusCode) error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error_ = e.InnerException?.Message ?? e.Message; }
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? error_ : null; } }
        public byte[] bytes { get { return isDone ? bytes_ : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
