using System.Linq;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// The settings a B2B edition hands its product at start (B2BProduct.TabConfig and
    /// B2BProduct.PublicKeys, made by the edition's instance factory).
    /// </summary>
    public class B2BEditionSettingsTests
    {
        [Fact]
        public void EditionTabConfigChangesOnlyWhatItOverrides()
        {
            var base_config = new EnableTabConfig();
            var ralvo = new Product.B2B.RalvoVio.EnableTabConfigSpecial();

            Assert.Equal("Product.SsHk", ralvo.HkPageMainTabTargetTab);
            Assert.Equal(new[] { "沪指", "深指", "创指", "科创50", "沪深300" }, ralvo.BottomNormalSecurityIndex.Values.ToArray());
            Assert.Equal(new Security("USHI1A0001"), ralvo.BottomNormalSecurityIndex.Keys.First());
            Assert.Equal(base_config.UsaPageLeftIndex, ralvo.UsaPageLeftIndex);
            Assert.True(ralvo.EnableIntradeProfitAndLoss);
            Assert.Empty(ralvo.FuturesPageDisabledPages);

            Assert.Equal(new[] { "Product.Foreign" }, new Product.B2B.RalriVik.EnableTabConfigSpecial().FuturesPageDisabledPages);
            Assert.Equal(new Security("UNQQ", "QQQ"), new Product.B2B.NorreTix.EnableTabConfigSpecial().UsaPageMidIndex);
            Assert.Equal(base_config.HkPageMainTabTargetTab, new Product.B2B.ZalvoVel.EnableTabConfigSpecial().HkPageMainTabTargetTab);
        }

        [Fact]
        public void EditionKeysFollowTheEditionFlags()
        {
            var keys = new Product.B2B.ZalvoVel.PublicKeyConfigSpecial();

            // Production and test keys differ; a build that is no test edition takes the production one.
            Assert.Contains("BEGIN PUBLIC KEY", keys.WatchList);
            Assert.Equal(ProductEditionConfig.IsTestEnvironment, keys.WatchList.Contains("MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCd02Q5"));

            // The base's test Level-2 key serves test editions and debug builds only.
            Assert.Equal(ProductEditionConfig.IsTestEditionOrDebug, keys.Level2RightsKey.Contains("BEGIN PUBLIC KEY"));
        }
    }
}
