using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The stop-brand rule behind the quote cells' 停牌/临时停牌 label (FieldTextConverter).</summary>
    public class SuspensionRuleTests
    {
        [Fact]
        public void StopBrandIsReadByExchange()
        {
            DataModelConstants.MarketDictionary[Markets.ShanghaiIndex] = new MarketInfo { OldID = 0x10 };
            DataModelConstants.MarketDictionary[Markets.ShanghaiStockA] = new MarketInfo { OldID = 0x11 };
            DataModelConstants.MarketDictionary[Markets.ShenzhenIndex] = new MarketInfo { OldID = 0x20 };
            DataModelConstants.MarketDictionary[Markets.ShenzhenStockA] = new MarketInfo { OldID = 0x21 };
            var sh = new Security(Markets.ShanghaiStockA, "600000");
            var sz = new Security(Markets.ShenzhenStockA, "000001");
            Assert.True(Helpers.IsSecurityTrading(sh, "P0"));
            Assert.False(Helpers.IsSecurityTrading(sh, "T1"));
            Assert.True(Helpers.IsSecurityTrading(sz, "T1"));
            Assert.False(Helpers.IsSecurityTrading(sz, "T0"));
            Assert.True(Helpers.IsSecurityTrading(sz, "H0"));
            Assert.True(new ProductStatusHelper(sz, "H0").IsTemporayStop());
            Assert.False(new ProductStatusHelper(sz, "T1").IsTemporayStop());
            Assert.False(Helpers.IsSecurityTrading(sz, ""));
        }
    }
}
