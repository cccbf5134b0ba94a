/*
 * Makes the Hong Kong page use ChinaHkConnectSpecial, so it shows the same eight-button connect
 * bar and Shanghai default as the Chinese market page.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using china_hk_connect = Weldalio.NanoApps.LegacyPages.china_hk_connect;

namespace Product.B2B.GaltaLia
{
    class HkPageSpecial : HkPage
    {
        protected override Weldalio.NanoApps.LegacyPages.china_hk_connect MakeChinaHKConnect()
        {
            return new ChinaHkConnectSpecial();
        }
    }
}
