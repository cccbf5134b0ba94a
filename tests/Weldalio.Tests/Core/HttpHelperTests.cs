using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Core
{
    [Collection("SignedInUser")]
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

        [Fact]
        public async Task ByteArrayIsAskedAgainWhileTriesRemain()
        {
            string url = $"http://localhost:{FreePort()}/block/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // the first two requests fail, the third answers
                Task serve = Task.Run(async () =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        HttpListenerContext context = await listener.GetContextAsync();
                        context.Response.StatusCode = i < 2 ? 500 : 200;
                        context.Response.OutputStream.Write(new byte[] { 1, 2, 3 }, 0, i < 2 ? 0 : 3);
                        context.Response.Close();
                    }
                });

                Assert.Null(await HttpHelper.HttpByteArrayAsync(url, null, "application/x-www-form-urlencoded", 4000, 1));
                Assert.Equal(new byte[] { 1, 2, 3 }, await HttpHelper.HttpByteArrayAsync(url, null, "application/x-www-form-urlencoded", 4000, 2));
                await serve;
            }
        }

        [Fact]
        public async Task TradingDaysComeFromTheServedCalendarOrFallBackToWeekdays()
        {
            string url = $"http://localhost:{FreePort()}/tradedate/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task serve = Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (System.Exception) { return; }
                    // March 2031 trades on the 3rd and 5th only; any other month answers an error
                    string json = context.Request.QueryString["month"] == "3"
                        ? "{\"errorcode\":0,\"result\":\"[\\\"3\\\",\\\"5\\\"]\"}"
                        : "{\"errorcode\":1,\"errormsg\":\"no calendar\"}";
                    byte[] body = Encoding.UTF8.GetBytes(json);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            HttpManager.HttpReplaceConfig = new System.Collections.Generic.List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.TradeDateUrl, NewUrlString = url } };
            try
            {
                Assert.False(await TradeDate.IsTradeDay(new System.DateTime(2031, 3, 4)));
                Assert.True(await TradeDate.IsTradeDay(new System.DateTime(2031, 3, 5)));
                Assert.Equal(new System.DateTime(2031, 3, 5), (await TradeDate.GetNextTradeDay(new System.DateTime(2031, 3, 3))).Data);
                Assert.Equal(new System.DateTime(2031, 3, 3), (await TradeDate.GetLastTradeDay(new System.DateTime(2031, 3, 5))).Data);
                // without a calendar, Monday to Friday trade
                Assert.True(await TradeDate.IsTradeDay(new System.DateTime(2031, 4, 4)));
                Assert.False(await TradeDate.IsTradeDay(new System.DateTime(2031, 4, 5)));
            }
            finally
            {
                HttpManager.HttpReplaceConfig = null;
                listener.Stop();
                await serve;
            }
        }

        [Fact]
        public void ACachedClientStaysUsableAfterFiveOtherAddressesAreAsked()
        {
            var core = new HttpClientCore();
            var first = core.MakeClient(new System.Uri("http://localhost/first/"));
            for (int i = 0; i < 5; i++)
                core.MakeClient(new System.Uri($"http://localhost/other{i}/"));

            Assert.Null(Record.Exception(() => first.CancelPendingRequests()));
        }
    }
}
