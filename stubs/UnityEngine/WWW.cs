// Part of the plain stand-in of the Unity engine: WWW does real HTTP through HttpClient (honours HttpClient.DefaultProxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static HttpClient client;
        static IWebProxy clientProxy;
        static readonly object clientLock = new object();

        public readonly string url;
        volatile bool done;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url)
        {
            this.url = url;
            Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new FormUrlEncodedContent(form.fields);
            Send(request);
        }

        // The client is made again when a caller (a test, say) sets another HttpClient.DefaultProxy.
        static HttpClient Client()
        {
            lock (clientLock)
            {
                if (client == null || clientProxy != HttpClient.DefaultProxy)
                {
                    clientProxy = HttpClient.DefaultProxy;
                    client = new HttpClient();
                }
                return client;
            }
        }

        void Send(HttpRequestMessage request)
        {
            HttpClient http = Client();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await http.SendAsync(request))
                    {
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                finally
                {
                    request.Dispose();
                    done = true;
                }
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? body : new byte[0]; }
        }

        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                    return reader.ReadToEnd();
            }
        }

        // No image is decoded: the picture is a blank placeholder.
        public Texture2D texture
        {
            get { return new Texture2D(2, 2); }
        }

        // Asset bundles are not in this repo: a download holds none.
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a download still running, while this request
        /// runs on to its end.
        /// </summary>
        public void Dispose()
        {
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The version is ignored and nothing is cached: each call starts a fresh GET, unlike
            // Unity, which keeps bundles by version.
            return new WWW(url);
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }
}
