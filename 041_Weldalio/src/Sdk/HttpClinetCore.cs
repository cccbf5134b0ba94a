using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;

namespace Weldalio.Sdk
{
    public class HttpClinetCore : Singleton<HttpClinetCore>
    {
        private ConcurrentDictionary<Uri, HttpClient> Clients = new ConcurrentDictionary<Uri, HttpClient>();
        /// <summary>
        /// 生成一个HttpClient
        /// </summary>
        /// <param name="baseUri">传入的基地址</param>
        /// <param name="token">对HttpClient的追加操作</param>
        /// <returns></returns>
        public HttpClient MakeClient(Uri baseUri, CancellationToken token)
        {            
            // One HttpClient per base address, shared by every caller. GetOrAdd may run the
            // factory more than once under contention, but only one client is stored.
            return Clients.GetOrAdd(baseUri, (uri) =>
            {
                var httpclient = new HttpClient() { BaseAddress = baseUri };
                // Fire-and-forget HEAD request to the base address. Its result and exceptions are
                // never observed; the token only cancels starting the task.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await httpclient.SendAsync(new HttpRequestMessage() { Method = new HttpMethod("HEAD"), RequestUri = baseUri });
                }, token);
                return httpclient;
            });
        }

        public HttpClient MakeClient(Uri baseUri)
        {
            return Clients.GetOrAdd(baseUri, (uri) => new HttpClient() { BaseAddress = baseUri });
        }
    }
}
