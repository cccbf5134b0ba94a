using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Infrastructure.HttpClients;
using Weldalio.Infrastructure.HttpClients.DNSResolver;
using Xunit;

namespace Weldalio.Tests.Services
{
    public class HttpClientFactoryTests
    {
        [Fact]
        public async Task NamedClientsCarryTheirHeadersThroughTheResolver()
        {
            Assert.Throws<InvalidOperationException>(() => HttpClientFactory.Instance.Create("quotes"));

            using var server = new LocalHttpServer();
            HttpClientFactory.Instance.Init(new HttpClientFactoryOptions
            {
                AppId = "weldalio",
                Clients = new List<HttpClientOptions>
                {
                    new HttpClientOptions { Key = "quotes", Headers = new Dictionary<string, string> { { "X-App", "weldalio" } } },
                },
            });

            // The native resolver is absent here, so the handler leaves the address as it is.
            Assert.Equal("{}", await HttpClientFactory.Instance.Create("quotes").GetStringAsync(server.Url + "q?a=1"));
            Assert.Equal(("/q", "1", "weldalio"), (server.Last.Path, server.Last.Query["a"], server.Last.Headers["X-App"]));
            Assert.NotNull(HttpClientFactory.Instance.GetDNSResolver());

            await HttpClientFactory.Instance.Create(" ").GetStringAsync(server.Url + "plain");
            Assert.Null(server.Last.Headers["X-App"]);
        }

        [Fact]
        public async Task TheSdkHelperSendsTheFirstRequestItIsGiven()
        {
            using var server = new LocalHttpServer();

            var reply = await Weldalio.Sdk.HttpClientHelper.Get(server.Url + "first");

            Assert.Equal(System.Net.HttpStatusCode.OK, reply.StatusCode);
            Assert.Equal("/first", server.Last.Path);
        }

        [Fact]
        public async Task ResolverSwapsTheHostForItsAddressAndKeepsTheHostHeader()
        {
            async Task<HttpRequestMessage> Send(Func<string, string> resolve)
            {
                var inner = new Capture();
                using var invoker = new HttpMessageInvoker(new ResolverHttpMessageHandler(new MapResolver(resolve)) { InnerHandler = inner });
                await invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://quotes.example:8080/api/k?c=600000"), CancellationToken.None);
                return inner.Sent;
            }

            var rewritten = await Send(url => url.Replace("quotes.example", "127.0.0.1"));
            Assert.Equal("http://127.0.0.1:8080/api/k?c=600000", rewritten.RequestUri.ToString());
            Assert.Equal("quotes.example:8080", rewritten.Headers.Host);

            // an unchanged, empty or failing lookup sends the request as it was
            foreach (Func<string, string> resolve in new Func<string, string>[] { url => url, url => " ", url => throw new DllNotFoundException() })
            {
                var kept = await Send(resolve);
                Assert.Equal("quotes.example", kept.RequestUri.Host);
                Assert.Null(kept.Headers.Host);
            }
        }

        private sealed class MapResolver : IResolver
        {
            private readonly Func<string, string> _resolve;
            public MapResolver(Func<string, string> resolve) => _resolve = resolve;
            public void Init(string appId, string appVersion, string userId) { }
            public string DNSGetOverrideURL(string url) => _resolve(url);
            public void DNSAcquireHostConfiguration(string appId, string appVersion, string userId) { }
        }

        private sealed class Capture : HttpMessageHandler
        {
            public HttpRequestMessage Sent { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Sent = request;
                return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK));
            }
        }
    }
}
