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
                // Once five clients are cached, every one is disposed and the cache is emptied
                // before the next is added, so clients handed out earlier become unusable.
                if (client.Count >= 5)
                {
                    foreach (var item in client)
                    {
                        // A failing Dispose is swallowed so the remaining clients are still
                        // disposed and the cache still cleared.
                        try
                        {
                            item.Value.Dispose();
                        }
                        catch
                        {
                            // Ignored
                        }
                    }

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
