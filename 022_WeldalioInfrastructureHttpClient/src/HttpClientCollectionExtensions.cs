/*
 * Registers one named HttpClient per option. Each client gets its default headers, an optional
 * fixed primary handler, and ResolverHttpMessageHandler as a delegating handler in front of the
 * primary one. ResolverHttpMessageHandler itself must be registered in the container separately,
 * as HttpClientFactory.Init does.
 */
using Weldalio.Infrastructure.HttpClients.DNSResolver;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace Weldalio.Infrastructure.HttpClients
{
    /// <summary>
    /// 添加HttpClient方法
    /// </summary>
    public static class HttpClientCollectionExtensions
    {
        /// <summary>
        /// 添加HttpClient方法
        /// </summary>
        /// <param name="services"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IServiceCollection AddHttpClients(this IServiceCollection services, IList<HttpClientOptions> options = null)
        {
            // A null list registers one client with an empty Key, which is the name Create
            // resolves when no key is given. An empty list registers no clients.
            if (options == null)
            {
                options = new List<HttpClientOptions>
                {
                    new HttpClientOptions { Key = string.Empty }
                };
            }

            foreach (HttpClientOptions option in options)
            {
                IHttpClientBuilder httpClientBuilder = services.AddHttpClient(option.Key, ConfigureHttpClient(option));

                if (option.Handler != null)
                {
                    // The lambda returns the same handler instance every time, so the chain for
                    // this name is kept for the app's lifetime and never disposes that handler.
                    httpClientBuilder.ConfigurePrimaryHttpMessageHandler(() => option.Handler);
                    httpClientBuilder.SetHandlerLifetime(Timeout.InfiniteTimeSpan);
                }

                // This is attached to every client whether or not Handler is set, so each
                // request's URI can be rewritten to an IP before it reaches the primary handler.
                httpClientBuilder.AddHttpMessageHandler<ResolverHttpMessageHandler>();
            }

            return services;
        }

        private static System.Action<HttpClient> ConfigureHttpClient(HttpClientOptions option)
        {
            if (option.Headers == null || option.Headers.Count == 0)
            {
                return (c) => { };
            }

            return (c) =>
            {
                foreach (KeyValuePair<string, string> header in option.Headers)
                {
                    // This runs each time a client with this name is created. Add throws for
                    // malformed header names or for content headers such as Content-Type.
                    c.DefaultRequestHeaders.Add(header.Key, header.Value);
                }
            };
        }
    }
}
