using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The boards the chart components test a security against: ChiNext or STAR (whose after-hours
    /// trade the K-line and trend panes ask for), the convertible bonds and the depositary receipts (CDR,
    /// whose order and right-menu entries the chart group hides).
    /// </summary>
    public class ChartBoardRuleTests
    {
        [Fact]
        public void ChiNextOrStarConvertibleBondsAndCdrFollowTheirBoards()
        {
            var chiNext = new Security(Markets.ShenzhenStockA, "300001");
            var star = new Security(Markets.ShanghaiStockA, "688001");
            var main = new Security(Markets.ShanghaiStockA, "600000");
            var bond = new Security(Markets.ShanghaiStockA, "113001");
            var cdr = new Security(Markets.ShanghaiCDR, "689009");
            var blocks = SecurityToBlock.instance;
            blocks.SetBlockSecurities(Blocks.cyb, new[] { chiNext });
            blocks.SetBlockSecurities(Blocks.KCB, new[] { star });
            blocks.SetBlockSecurities(Blocks.kezhuan_bonds, new[] { bond });
            blocks.SetBlockSecurities(Blocks.cdr_all, new[] { cdr });

            Assert.True(blocks.IsCYB_KCB(chiNext));
            Assert.True(blocks.IsCYB_KCB(star));
            Assert.False(blocks.IsCYB_KCB(main));
            Assert.True(blocks.IsKZZSecurity(bond));
            Assert.False(blocks.IsKZZSecurity(main));
            Assert.False(blocks.IsKZZSecurity(null));
            Assert.True(blocks.IsCdrSecurity(cdr));
            Assert.False(blocks.IsCdrSecurity(main));
        }

        [Fact]
        public void NewShareIsAnAShareNamedWithNOnItsListingDay()
        {
            var sh = new Security(Markets.ShanghaiStockA, "603000");
            var hk = new Security(Markets.HongkongStock, "00700");
            Assert.True(Weldalio.Widgets.Misc.IsNewStock("N新股", sh));
            Assert.False(Weldalio.Widgets.Misc.IsNewStock("新股", sh));
            Assert.False(Weldalio.Widgets.Misc.IsNewStock("", sh));
            Assert.False(Weldalio.Widgets.Misc.IsNewStock("N新股", hk));
            Assert.False(Weldalio.Widgets.Misc.IsNewStock("N新股", null));
        }
    }
}
