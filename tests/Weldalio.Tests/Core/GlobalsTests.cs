using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Core
{
    [Collection("SignedInUser")]
    public class GlobalsTests
    {
        private static string FreeUrl(string path)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://localhost:{port}/{path}/";
        }

        private static async Task Serve(HttpListener listener, int status, byte[] body)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        [Fact]
        public async Task GzipFileReplyIsReadAsTextAndNullWhenNothingAnswers()
        {
            string url = FreeUrl("danmaku");
            var packed = new MemoryStream();
            using (var gzip = new GZipStream(packed, CompressionMode.Compress))
            {
                byte[] json = Encoding.UTF8.GetBytes("[{\"id\":1,\"text\":\"涨停\"}]");
                gzip.Write(json, 0, json.Length);
            }
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task serve = Serve(listener, 200, packed.ToArray());
                Assert.Equal("[{\"id\":1,\"text\":\"涨停\"}]", await Globals.HttpByteArrayAsyncByGZip(url + "1.json", true));
                await serve;
            }
            Assert.Null(await Globals.HttpByteArrayAsyncByGZip(url + "1.json", true));
        }

        [Fact]
        public async Task GetResultCarriesTheStatusNameWithTheBody()
        {
            string url = FreeUrl("selfstock");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task serve = Serve(listener, 401, Encoding.UTF8.GetBytes("{\"status_code\":401}"));
                HttpGetResult result = await Globals.HttpGetResultAsync(url, "userid=1", 8, null);
                await serve;
                Assert.Equal(HttpStatusCode.Unauthorized.ToString(), result.StatusCode);
                Assert.Equal("{\"status_code\":401}", result.Content);
            }
        }
    }
}
