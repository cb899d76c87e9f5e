// Part of the engine stand-in: UnityWebRequest, DownloadHandler(s) and WWW over real HTTP (System.Net.Http).
// The request runs on a background task; its results are handed over on the main thread at the start of a frame.
// An asset bundle download's body is a text list of asset names (format at the top of Core.cs).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpFetch
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        Task<(long code, byte[] body, string error)> task;
        public bool done;
        public long code;
        public byte[] body = new byte[0];
        public string error;

        /// <summary>Starts the GET; onDone runs on the main thread (at a frame start) when it has finished.</summary>
        public HttpFetch(string url, Action<HttpFetch> onDone)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    using (var resp = await client.GetAsync(url))
                    {
                        var b = await resp.Content.ReadAsByteArrayAsync();
                        int c = (int)resp.StatusCode;
                        return ((long)c, b, c >= 400 ? "HTTP/1.1 " + c + " " + resp.ReasonPhrase : null);
                    }
                }
                catch (Exception e) { return (0L, new byte[0], e.InnerException?.Message ?? e.Message); }
            });
            Action poll = null;
            poll = () =>
            {
                if (!task.IsCompleted) return;
                Rt.pollers.Remove(poll);
                (code, body, error) = task.Result;
                done = true;
                onDone?.Invoke(this);
            };
            Rt.pollers.Add(poll);
        }
    }

    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class UnityWebRequest
    {
        readonly AsyncOperation op = new AsyncOperation();
        bool sent;

        public UnityWebRequest(string url, string method) { this.url = url; }
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        /// <summary>Set for network failures and HTTP status >= 400.</summary>
        public string error { get; private set; }
        /// <summary>True on a network failure only (HTTP error statuses show in responseCode), as in the engine era the code targets.</summary>
        public bool isError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }

        /// <summary>Releases the handler and what it holds; the request is not to be read after this.</summary>
        public void Dispose() { downloadHandler = null; }

        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send() { return SendWebRequest(); }
        public AsyncOperation SendWebRequest()
        {
            if (sent) return op;
            sent = true;
            new HttpFetch(url, f =>
            {
                responseCode = f.code;
                error = f.error;
                isError = f.code == 0;
                var h = downloadHandler;
                if (h != null)
                {
                    h.bytes = f.body;
                    if (h is DownloadHandlerAssetBundle ab && f.error == null)
                    {
                        var leaf = url.TrimEnd('/');
                        ab.assetBundle = AssetBundle.FromList(h.text, leaf.Substring(leaf.LastIndexOf('/') + 1));
                    }
                }
                op.done = true;
            });
            return op;
        }
    }
}

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest.")]
    public sealed class WWW : CustomYieldInstruction
    {
        readonly Networking.HttpFetch fetch;
        public WWW(string url) { fetch = new Networking.HttpFetch(url, null); }
        public override bool keepWaiting { get { return !fetch.done; } }
        public string text { get { return fetch.done ? System.Text.Encoding.UTF8.GetString(fetch.body) : ""; } }
        /// <summary>Null unless the fetch failed (network failure or HTTP status >= 400).</summary>
        public string error { get { return fetch.done ? fetch.error : null; } }
    }
}
