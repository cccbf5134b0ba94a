using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Tests.Services;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The operation server's switch store: fetched once from its configured address, a failed
    /// fetch asked again, an unknown switch answered with the caller's default.
    /// </summary>
    [Collection("SignedInUser")]
    public class OperationSwitchesTests
    {
        [Fact]
        public async Task SwitchesAreFetchedOnceAndUnknownOnesAnswerTheDefault()
        {
            using var server = new LocalHttpServer();
            int asked = 0;
            server.Reply = r => ++asked == 1
                ? (500, "")
                : (200, "{\"data\":[{\"id\":1758,\"name\":\"UsaPage\",\"isOpen\":false,\"version\":3},"
                      + "{\"id\":1627,\"name\":\"" + OperationSwitches.USAOperationString + "\",\"isOpen\":true,\"url\":\"http://127.0.0.1/usa\"}]}");
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.OperationUrl, NewUrlString = server.Url + "switches" } };
            try
            {
                var switches = new OperationSwitches();
                Assert.False(await switches.InitialOperationSwich());
                Assert.True(switches.IsOpen(1758, true));

                // the failed fetch is asked again; the held value wins over the default
                Assert.True(await switches.InitialOperationSwich());
                Assert.False(switches.IsOpen(1758, true));
                Assert.Equal(3, switches.GetVersion(1758));
                Assert.Equal(-1, switches.GetVersion(1785));
                Assert.True(switches.IsOpen(9999, true));
                Assert.False(switches.IsOpen(9999));
                Assert.True(await switches.IsOpen("any", 1627, false));
                Assert.True(await switches.IsOpen(OperationSwitches.USAOperationString, 1, false));
                Assert.True(await switches.IsOpen("unknown", 1, true));
                Assert.Equal(0, switches.GetOperationConfig("UsaPage").IsAvailable);
                Assert.Null(switches.GetOperationConfig("unknown"));
                Assert.Equal(2, asked);
            }
            finally
            {
                HttpManager.HttpReplaceConfig = null;
            }
        }
    }
}
