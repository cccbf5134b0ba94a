using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The market index a security's chart overlays (releted_security_manager, which the misc
    /// helper and the overlap manager hand on): the index and its name come from the same branch.
    /// </summary>
    public class RelatedSecurityTests
    {
        [Theory]
        [InlineData("USZA", "300750", "USZI", "399006", "创业板指")]
        [InlineData("USZA", "000001", "USZI", "399001", "深证成指")]
        [InlineData("UHKM", "00700", "UHKI", "HSI", "恒生指数")]
        [InlineData("UEUA", "VOD", "UFII", "FTSE", "伦敦金融时报100指数")]
        [InlineData("USHA", "600000", "USHI", "1A0001", "上证指数")]
        public void MarketIndexAndNameFollowTheSecuritysMarket(string market, string code, string indexMarket, string indexCode, string name)
        {
            var security = new Security(Market.Parse(market), new Code(code));

            Assert.Equal(new Security(Market.Parse(indexMarket), new Code(indexCode)), releted_security_manager.get_releated_security(security));
            Assert.Equal(name, releted_security_manager.get_releated_security_name(security));
        }
    }
}
