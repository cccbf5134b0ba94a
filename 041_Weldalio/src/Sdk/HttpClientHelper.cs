using System;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public class HttpClientHelper
    {
        private static readonly HttpClient _httpclient;

        /// <summary>
        /// The static constructor blocks on a HEAD request. A request that fails or is refused is
        /// passed over, so the client stays usable for Get, Post and Patch.
        /// </summary>
        static HttpClientHelper()
        {
            _httpclient = Singleton<System.Net.Http.HttpClient>.getInstance();
            try
            {
                _httpclient
                    .SendAsync(new HttpRequestMessage
                    {
                        Method = new HttpMethod("HEAD"),
                        RequestUri = new Uri("about:blank")
                    })
                    .Result.EnsureSuccessStatusCode();
            }
            catch (Exception)
            {
            }
        }

        public static async Task<HttpResponseMessage> Get(string url)
        {
            return await _httpclient.GetAsync(url);
        }

        public static async Task<HttpResponseMessage> Post(string url, HttpContent content)
        {
            return await _httpclient.PostAsync(url, content);
        }

        public static async Task<HttpResponseMessage> Patch(string url)
        {
            return await _httpclient.SendAsync(new HttpRequestMessage
            {
                Method = new HttpMethod("PATCH"),
                RequestUri = new Uri(url)
            });
        }
    }
}
