/*
 * A US market page whose left, middle and right index securities are read from
 * B2BProduct.TabConfig on each access.
 */
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B
{
    class UsaPage : Weldalio.NanoApps.LegacyPages.UsaPage
    {
        protected override Security LeftIndex => B2BProduct.TabConfig.UsaPageLeftIndex;
        protected override Security MidIndex => B2BProduct.TabConfig.UsaPageMidIndex;
        protected override Security RightIndex => B2BProduct.TabConfig.UsaPageRightIndex;
    }
}
