/*
 * Subclasses EnableTabConfig for SydeNo with an empty constructor and no overrides.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.SydeNo
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
        public EnableTabConfigSpecial()
        {

        }
    }
}
