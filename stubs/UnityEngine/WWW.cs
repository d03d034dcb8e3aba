// Stand-in for the Unity engine: WWW, real HTTP through HttpClient (no automatic decompression), done in the background.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None, UseCookies = false });

        readonly ManualResetEventSlim done = new ManualResetEventSlim();
        byte[] body = new byte[0];

        public WWW(string url) : this(url, null, null) { }

        /// <summary>GET without postData, else POST; the headers are sent as given.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await client.SendAsync(request))
                {
                    var bytesRead = await response.Content.ReadAsByteArrayAsync();
                    var headersRead = new Dictionary<string, string>();
                    headersRead["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headersRead[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headersRead[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    body = bytesRead;
                    responseHeaders = headersRead;
                    if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            done.Set();
        }

        /// <summary>The player loop gives the network a moment of real time before it polls again.</summary>
        internal bool WaitDone(int milliseconds) { return done.Wait(milliseconds); }

        public bool isDone { get { return done.IsSet; } }
        /// <summary>
        /// Only 0 or 1 here; Unity's WWW also reports the fraction downloaded in between.
        /// </summary>
        public float progress { get { return done.IsSet ? 1f : 0f; } }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public byte[] bytes { get { return body; } }
        public string text { get { return Encoding.UTF8.GetString(body); } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        /// <summary>
        /// Does nothing, so a running request carries on; Unity's WWW aborts an unfinished download
        /// on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
