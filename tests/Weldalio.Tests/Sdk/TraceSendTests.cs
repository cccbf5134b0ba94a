using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Sdk.Net;
using Weldalio.Tests.Services;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The trace statistics' upload (TracePackWork's sender): the text arrives gzipped under the caller's app id at
    /// the address the workspace's replacement table gives the trace service, which has no built-in address.
    /// </summary>
    [Collection("SignedInUser")]
    public class TraceSendTests
    {
        [Fact]
        public async Task StatisticsArriveGzippedUnderTheAppIdAtTheConfiguredAddress()
        {
            using var server = new LocalHttpServer();
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.TraceStatistic, NewUrlString = server.Url + "trace" } };
            try
            {
                await new TraceSend().PostDataByGZip("{\"T71\":1200}\n", "app 1");
                var received = server.Last;
                Assert.Equal("POST", received.Method);
                Assert.Equal("/trace", received.Path);
                Assert.Equal("app 1", received.Query["appid"]);
                Assert.Equal("gzip", received.Headers["Content-Encoding"]);
                using var unzip = new StreamReader(new GZipStream(new MemoryStream(received.BodyBytes), CompressionMode.Decompress), Encoding.UTF8);
                Assert.Equal("{\"T71\":1200}\n", unzip.ReadToEnd());
            }
            finally
            {
                HttpManager.HttpReplaceConfig = null;
            }
        }
    }
}
