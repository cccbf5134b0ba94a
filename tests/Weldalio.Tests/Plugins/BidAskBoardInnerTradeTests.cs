using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The new bid/ask board shows the in-quote trading switch only for what that trading takes: the Shanghai and
    /// Shenzhen A shares.
    /// </summary>
    // Reads securities by their markets' codes while other tests add markets: run alone.
    [Collection("MarketDictionaryReaders")]
    public class BidAskBoardInnerTradeTests
    {
        [Fact]
        public void InQuoteTradingTakesOnlyShanghaiAndShenzhenAShares()
        {
            Assert.True(VeldaFenConfig.IsSecuritySupport(Security.FromString("USHA600000")));
            Assert.True(VeldaFenConfig.IsSecuritySupport(Security.FromString("USZA000001")));
            Assert.False(VeldaFenConfig.IsSecuritySupport(Security.FromString("UHKM00700")));
            Assert.False(VeldaFenConfig.IsSecuritySupport(Security.BadSecurity));
            Assert.False(VeldaFenConfig.IsSecuritySupport(null));
        }
    }
}
