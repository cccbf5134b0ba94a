using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Infrastructure.HttpClients.DNSResolver
{
    /// <summary>
    /// 域名替换
    /// </summary>
    public class ResolverHttpMessageHandler : DelegatingHandler
    {
        private readonly IResolver resolver;

        public ResolverHttpMessageHandler(IResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// Creates a task to send an HTTP request to the inner handler to send to the server.
        /// </summary>
        /// <param name="request">The HTTP request message to send to the server.</param>
        /// <param name="cancellationToken">A cancellation token to cancel operation.</param>
        /// <returns>A task that represents the send operation.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Runs before the inner handler, so the request leaves with the address URL already in
            // place.
            HttpOverrideURL(request);

            return await base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// 把 HTTP 请求的地址域名修改为IP
        /// </summary>
        /// <param name="request"></param>
        private void HttpOverrideURL(HttpRequestMessage request)
        {
            // Any failure here, such as a native or URI error, leaves the request as it was
            // instead of failing the send.
            try
            {
                // Host must be read before RequestUri is replaced, because afterwards it would be
                // the IP.
                string originalURL = request.RequestUri.ToString();

                string dstIPUrl = resolver.DNSGetOverrideURL(originalURL);

                // An unchanged or empty result means no mapping exists, and the request goes out
                // unmodified.
                if (originalURL == dstIPUrl || string.IsNullOrWhiteSpace(dstIPUrl))
                {
                    // 未使用域名发送请求
                    return;
                }

                // 将IP转发的请求替换真实的域名
                request.Headers.Host = request.RequestUri.Authority;

                // 把域名替换为IP的请求
                request.RequestUri = new Uri(dstIPUrl);
            }
            catch
            {

            }
        }
    }
}
