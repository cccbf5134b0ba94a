using System.Linq;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// The keys a B2B edition hands its product at start (B2BProduct.PublicKeys, made by the
    /// edition's instance factory).
    /// </summary>
    public class B2BEditionSettingsTests
    {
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
