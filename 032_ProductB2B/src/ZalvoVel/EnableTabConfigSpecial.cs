using Weldalio.NanoApps.B2BBase;
using Weldalio.NanoApps.Core;
using Weldalio.NanoApps.LegacyPages.Interfaces;
using Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.Sdk;

namespace Product.B2B.ZalvoVel;

/// <summary>
/// Keeps the base tab configuration unchanged for this broker.
/// </summary>
internal class EnableTabConfigSpecial : EnableTabConfig
{
}
