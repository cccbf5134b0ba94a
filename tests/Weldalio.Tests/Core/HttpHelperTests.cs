using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Core
{
    public class HttpHelperTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task GetReturnsTheBodyAndNullWhenNothingAnswers()
        {
            string url = $"http://localhost:{FreePort()}/quote/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task serve = Task.Run(async () =>
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes("{\"code\":0,\"name\":\"浦发银行\"}");
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                Assert.Equal("{\"code\":0,\"name\":\"浦发银行\"}", await HttpHelper.HttpGetStringAsync(url + "?code=600000"));
                await serve;
            }

            Assert.Null(await HttpHelper.HttpGetStringAsync(url, timeout: 2000));
        }
    }
}
