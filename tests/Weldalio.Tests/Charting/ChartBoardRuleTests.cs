using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The boards the chart components test a security against: ChiNext or STAR (whose after-hours
    /// trade the K-line and trend panes ask for) and the convertible bonds.
    /// </summary>
    public class ChartBoardRuleTests
    {
        [Fact]
        public void ChiNextOrStarAndConvertibleBondsFollowTheirBoards()
        {
            var chiNext = new Security(Markets.ShenzhenStockA, "300001");
            var star = new Security(Markets.ShanghaiStockA, "688001");
            var main = new Security(Markets.ShanghaiStockA, "600000");
            var bond = new Security(Markets.ShanghaiStockA, "113001");
            var blocks = SecurityToBlock.instance;
            blocks.SetBlockSecurities(Blocks.cyb, new[] { chiNext });
            blocks.SetBlockSecurities(Blocks.KCB, new[] { star });
            blocks.SetBlockSecurities(Blocks.kezhuan_bonds, new[] { bond });

            Assert.True(blocks.IsCYB_KCB(chiNext));
            Assert.True(blocks.IsCYB_KCB(star));
            Assert.False(blocks.IsCYB_KCB(main));
            Assert.True(blocks.IsKZZSecurity(bond));
            Assert.False(blocks.IsKZZSecurity(main));
            Assert.False(blocks.IsKZZSecurity(null));
        }
    }
}
