/*
 * Overrides one tab setting: the security shown as the middle index of the US page, built anew on
 * each read from the market code and symbol pair given.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;

namespace Product.B2B.GaltaLia
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
        public override Security UsaPageMidIndex => new Security(@"UNQQ", @"QQQ");
    }
}
