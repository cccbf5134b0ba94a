using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Xml.Serialization;
using Serilog;

namespace Weldalio.Util
{
    public class HttpClientCore : Singleton<HttpClientCore>
    {
        public HttpClient MakeClient(Uri baseUri)
        {
            lock (Obj)
            {
                // Once five clients are cached, the cache is emptied before the next is added.
                // Clients handed out earlier are not disposed, so their users can go on with them.
                if (client.Count >= 5)
                {
                    client.Clear();
                }
            }

            // Each base address reuses one cached client.
            return client.GetOrAdd(baseUri, _ => new HttpClient { BaseAddress = baseUri });
        }

        private ConcurrentDictionary<Uri, HttpClient> client = new ConcurrentDictionary<Uri, HttpClient>();
        private object Obj = new object();
    }
}
