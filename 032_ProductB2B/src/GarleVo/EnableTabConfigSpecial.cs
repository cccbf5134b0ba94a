/*
 * Subclasses the tab-enable config without overriding anything, so every member keeps its base
 * behaviour.
 */
using Weldalio.Sdk;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.GarleVo
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
