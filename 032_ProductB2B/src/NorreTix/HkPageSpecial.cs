/*
 * Builds the Hong Kong page's Stock Connect section with the customised tab bar.
 */
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class HkPageSpecial : HkPage
{
    protected override Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
    {
        return new ChinaHkConnectSpecial();
    }
}
