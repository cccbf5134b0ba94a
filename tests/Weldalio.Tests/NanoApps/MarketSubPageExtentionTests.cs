using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.NanoApps.LegacyPages;
using Xunit;

namespace Weldalio.Tests.NanoApps
{
    /// <summary>
    /// The A-share sub-pages show their research-report, industry, related-quote and AI-similarity tabs for
    /// Shanghai and Shenzhen A shares only.
    /// </summary>
    public class MarketSubPageExtentionTests
    {
        [Fact]
        public void OnlyShanghaiAndShenzhenASharesKeepTheirBottomTabs()
        {
            Assert.False(new Security(Markets.ShanghaiStockA, "600000").Market.IsHideBottomPartialTag());
            Assert.False(new Security(Markets.ShenzhenStockA, "000001").Market.IsHideBottomPartialTag());
            Assert.True(new Security(Markets.ShanghaiStockB, "900901").Market.IsHideBottomPartialTag());
            Assert.True(((Market)null).IsHideBottomPartialTag());
        }
    }
}
