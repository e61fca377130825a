// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient, started at once and run in
// the background (GET, or POST of a form or bytes with headers); file paths and file:// URLs are
// read from disk. A coroutine that yields the WWW waits until isDone. There are no asset
// bundles: assetBundle is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        string err;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Run(url, postData, headers));
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Jumps from 0 to 1 when the request finishes and reports no partial progress, unlike
        /// Unity, whose progress rises as the download proceeds.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public float uploadProgress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
        public AssetBundle assetBundle { get { return null; } }

        async Task Run(string url, byte[] postData, Dictionary<string, string> sendHeaders)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else err = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                string contentType = "application/x-www-form-urlencoded";
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (sendHeaders != null)
                    foreach (KeyValuePair<string, string> h in sendHeaders)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                using (HttpResponseMessage res = await client.SendAsync(req, cancel.Token))
                {
                    data = await res.Content.ReadAsByteArrayAsync();
                    Dictionary<string, string> got = new Dictionary<string, string>();
                    got["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headers = got;
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            finally { done = true; }
        }

        public void Dispose() { if (!done) cancel.Cancel(); }
    }

    public sealed class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // Stand-in for Unity's AssetBundle: WWW never gives one here.
    public sealed class AssetBundle : Object
    {
        /// <summary>
        /// This stub always gives null and Unload does nothing, whereas Unity's AssetBundle loads
        /// the named asset from the bundle and frees the bundle's memory.
        /// </summary>
        public Object Load(string name) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
