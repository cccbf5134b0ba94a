using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The stop-brand rule behind the quote cells' 停牌/临时停牌 label (FieldTextConverter).</summary>
    [Collection("RealMarkets")]
    public class SuspensionRuleTests
    {
        [Fact]
        public void StopBrandIsReadByExchange()
        {
            var markets = new[] { Markets.ShanghaiIndex, Markets.ShanghaiStockA, Markets.ShenzhenIndex, Markets.ShenzhenStockA };
            var saved = new System.Collections.Generic.Dictionary<Market, MarketInfo>();
            foreach (var m in markets)
            {
                if (DataModelConstants.MarketDictionary.TryGetValue(m, out var info)) saved[m] = info;
            }
            try
            {
                Check();
            }
            finally
            {
                foreach (var m in markets)
                {
                    if (saved.TryGetValue(m, out var info)) DataModelConstants.MarketDictionary[m] = info;
                    else DataModelConstants.MarketDictionary.TryRemove(m, out _);
                }
            }
        }

        private static void Check()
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
