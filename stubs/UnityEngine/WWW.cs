// Stand-in for UnityEngine.WWW and WWWForm: real HTTP with HttpClient (shared cookies) or a local file read, on a background task.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly CookieContainer cookies = new CookieContainer();
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, UseCookies = true });

        readonly string m_url;
        volatile bool done;
        byte[] m_bytes;
        string m_error;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            m_url = url;
            Task.Run(() => Fetch(postData, headers));
        }

        public string url => m_url;
        public bool isDone => done;
        public byte[] bytes => done ? m_bytes ?? new byte[0] : new byte[0];
        public string text => done && m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : "";
        public string error => done ? m_error : null;

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a fetch already started runs on to its end, unlike
        /// Unity, where disposing a WWW stops a download still under way.
        /// </summary>
        public void Dispose() { }

        async Task Fetch(byte[] postData, Hashtable headers)
        {
            try
            {
                if (!m_url.StartsWith("http://") && !m_url.StartsWith("https://"))
                {
                    string path = m_url.StartsWith("file://") ? m_url.Substring(7) : m_url;
                    if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                using HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
                        if (req.Content != null && k.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) req.Content.Headers.TryAddWithoutValidation(k, v);
                        else req.Headers.TryAddWithoutValidation(k, v);
                    }
                using HttpResponseMessage res = await client.SendAsync(req);
                m_bytes = await res.Content.ReadAsByteArrayAsync();
                if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception e)
            {
                m_error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                done = true;
            }
        }
    }

    public sealed class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());

        public Hashtable headers => new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
