/*
 * Maps an intelligent-trade skin name to a theme id: "blue" gives ThemeLight, while "black" and
 * any other value, null included, give ThemeDark.
 */
using System.Windows;
using System.Windows.Forms;
using Weldalio.UI;

namespace Weldalio.Sdk.IntelligenceTrade
{
    public static class IntelliTradeHelper
    {
        public static string GetThemeId(string intelliTradeSkin)
        {
            string themeId;
            switch (intelliTradeSkin)
            {
                case "black":
                    themeId = "ThemeDark";
                    break;

                case "blue":
                    themeId = "ThemeLight";
                    break;

                default:
                    themeId = "ThemeDark";
                    break;
            }
            return themeId;
        }
    }
}
