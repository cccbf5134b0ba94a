using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The market classes the chart menus, futures lists and overlays ask of a security.</summary>
    public class SecurityClassTests
    {
        [Fact]
        public void FuturesAreToldApartByMarketAndCode()
        {
            var bond = new Security(Markets.IndexFuture, "TF2409");
            var index = new Security(Markets.IndexFuture, "IF2409");
            var copper = new Security(Markets.ShangHaiFutures, "cu2409");

            Assert.True(SecurityHelper.IsTreasuryFuture(bond));
            Assert.False(SecurityHelper.IsTreasuryFuture(index));
            Assert.False(SecurityHelper.IsTreasuryFuture(new Security(Markets.ShangHaiFutures, "TA2409")));
            Assert.True(SecurityHelper.IsHomeFuturesWithoutIndex(copper));
            Assert.False(SecurityHelper.IsHomeFuturesWithoutIndex(bond));
            Assert.False(SecurityHelper.IsHomeFuturesWithoutIndex(Security.BadSecurity));
        }

        [Fact]
        public void ExchangeClassesFollowTheMarket()
        {
            var a = new Security(Markets.ShanghaiStockA, "600000");
            var b = new Security(Markets.ShenzhenStockB, "200002");
            var fund = new Security(Markets.ShanghaiFund, "510050");
            var index = new Security(Markets.ShanghaiIndex, "1A0001");

            Assert.True(a.IsHSJStockA() && a.IsHSJStock());
            Assert.True(b.IsHSJStock() && !b.IsHSJStockA());
            Assert.True(fund.IsHSJFundBonds() && !fund.IsHSJStock());
            Assert.True(index.IsMaketIndex() && !a.IsMaketIndex());
            Assert.False(Security.BadSecurity.CanShowKLineReportExport());
        }
    }
}
