/*
 * Overrides only NewsAccessKey with a fixed value; every other key comes from PublicKeysConfig.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.SydeNo
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
    }
}
