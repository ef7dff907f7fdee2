// Stand-in for Unity's WWW: fetches a URL over HTTP in the background (System.Net.Http); a coroutine waits on it while it runs.
// Setting WWW_HOST_OVERRIDE (environment variable, e.g. "http://127.0.0.1:8080"): when set, the scheme, host and port of every
// requested URL are replaced by it (path and query stay), which points the game's hosts at this machine.
// Only loopback hosts (localhost, 127.0.0.0/8, ::1) are ever contacted, also after the override and on redirects: a request
// for any other host fails at once with an error string and nothing is sent. No proxy is used. file:// URLs read the local file.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        const string HostOverrideVariable = "WWW_HOST_OVERRIDE";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        readonly string requested;
        volatile bool done;
        Task fetch;
        byte[] data;
        string err;

        public WWW(string url)
        {
            requested = url;
            fetch = Task.Run(() => Fetch(url));
        }

        public string url { get { return requested; } }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        // Frames run faster than real time here, so a waiting coroutine gives the download a moment each frame.
        public override bool keepWaiting { get { if (!done) fetch.Wait(50); return !done; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                byte[] b = bytes;
                if (b.Length > 0) tex.LoadImage(b);
                return tex;
            }
        }

        public void Dispose() { }

        async Task Fetch(string url)
        {
            try
            {
                Uri uri = Redirect(url);
                if (uri.IsFile) { data = File.ReadAllBytes(uri.LocalPath); return; }
                for (int hops = 0; ; hops++)
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false))
                    {
                        int code = (int)response.StatusCode;
                        if (code >= 300 && code < 400 && response.Headers.Location != null && hops < 10)
                        {
                            uri = Redirect(new Uri(uri, response.Headers.Location).ToString());
                            continue;
                        }
                        data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode) err = code + " " + response.ReasonPhrase;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                err = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        // Applies WWW_HOST_OVERRIDE and refuses every host that is not on this machine.
        static Uri Redirect(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) throw new Exception("Malformed URL: " + url);
            if (uri.IsFile) return uri;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) throw new Exception("Unsupported URL scheme: " + uri.Scheme);
            string over = Environment.GetEnvironmentVariable(HostOverrideVariable);
            if (!string.IsNullOrEmpty(over))
            {
                if (!Uri.TryCreate(over, UriKind.Absolute, out Uri host)) throw new Exception(HostOverrideVariable + " is not a URL: " + over);
                uri = new UriBuilder(uri) { Scheme = host.Scheme, Host = host.Host, Port = host.Port }.Uri;
            }
            if (!IsLoopback(uri)) throw new Exception("Cannot resolve destination host: " + uri.Host + " (the stand-in WWW reaches only this machine; set " + HostOverrideVariable + ")");
            return uri;
        }

        static bool IsLoopback(Uri uri)
        {
            string host = uri.Host.Trim('[', ']');
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(host, out IPAddress ip) && IPAddress.IsLoopback(ip);
        }
    }
}
