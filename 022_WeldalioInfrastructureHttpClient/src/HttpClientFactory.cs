/*
 * Exposes a process-wide singleton that sets up the shared ServiceFactory container and hands out
 * HttpClient instances and the resolver. Init must run first: it registers the clients, the scoped
 * ResolverHttpMessageHandler and a singleton Resolver, builds the provider, then starts resolver
 * initialisation in the background without waiting for it. Create and GetDNSResolver throw
 * InvalidOperationException while no provider exists.
 */
using Weldalio.Infrastructure.HttpClients.DNSResolver;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Infrastructure.HttpClients
{
    /// <summary>
    /// 请求工厂
    /// </summary>
    public class HttpClientFactory
    {
        /// <summary>
        /// Lazy with its default constructor creates the instance once, thread-safely, on first
        /// access to Instance.
        /// </summary>
        private static readonly Lazy<HttpClientFactory> _Instance = new Lazy<HttpClientFactory>();

        /// <summary>
        /// 单例
        /// </summary>
        public static HttpClientFactory Instance
        {
            get => _Instance.Value;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="options"></param>
        public void Init(HttpClientFactoryOptions options = null)
        {
            ServiceFactory.SetServiceProvider(
                ServiceFactory.Services
                    .AddHttpClients(options?.Clients)
                    .AddScoped<ResolverHttpMessageHandler>()
                    .AddSingleton<IResolver, Resolver>()
            );

            IResolver resolver = ServiceFactory.Provider.GetService<IResolver>();

            // This is fire-and-forget. Init returns before the configuration fetch completes, so
            // early requests may pass through the resolver first, and exceptions thrown here are
            // not observed.
            _ = Task.Run(() =>
            {
                resolver.Init(options.AppId, options.AppVersion, options.UserId);
            });
        }

        /// <summary>
        /// 获取域名解析器
        /// </summary>
        /// <returns></returns>
        public IResolver GetDNSResolver()
        {
            IResolver resolver = ServiceFactory.Provider?.GetService<IResolver>();

            if (resolver == null)
            {
                throw new InvalidOperationException("请求工厂尚未初始化");
            }

            return resolver;
        }

        /// <summary>
        /// 创建HttpClient
        /// </summary>
        public HttpClient Create(string key = null)
        {
            IHttpClientFactory factory = ServiceFactory.Provider?.GetService<IHttpClientFactory>();

            if (factory == null)
            {
                throw new InvalidOperationException("请求工厂尚未初始化");
            }

            return string.IsNullOrWhiteSpace(key) ? factory.CreateClient() : factory.CreateClient(key);
        }
    }
}
