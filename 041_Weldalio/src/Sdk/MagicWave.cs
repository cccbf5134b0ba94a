/*
 * Opens one of two web windows depending on whether the current auth passport grants the feature:
 * a purchase page without it, a function page with it. Both windows open through
 * AdRequester.show_operation_window under the same "MagicWave.Purchase" key.
 */
using Weldalio.UI.Controls;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Controls;
using Weldalio.Core.Auth.V1;
using System.Windows;
using Weldalio.Common;

namespace Weldalio.Sdk
{
    public static class MagicWave
    {
        static public void ShowPurchaseWindow(bool isClickMask = false)
        {
            string sub_url = "https://activity.portal.example/acmake/cache/2017.html";
            // The default false and true each append a different enter_sign query value to the
            // page address.
            if (!isClickMask)
                sub_url += "?enter_sign=pc_weldalio_sqdb_kx";
            else
                sub_url += "?enter_sign=pc_weldalio_sqdb_grzx";
            AdRequester.show_operation_window("MagicWave.Purchase", sub_url);
        }

        static public void ShowFunctionWindow()
        {
            WeldalioWindow tradeAssisstWindow = AdRequester.show_operation_window("MagicWave.Purchase", "https://charge.portal.example/charge/magicwavefront/html/index.html", true);
            // isSetWebSize is set only when the window hosts a CefWinformBrowser; other content is
            // left unchanged.
            if (tradeAssisstWindow.Content is CefWinformBrowser browser)
            {
                browser.isSetWebSize = true;
            }

            tradeAssisstWindow.SetTitleContentByKey("Product.MagicWave");
        }

        static public void OpenMagicWaveDetailDialog()
        {
            // The passport is read from the current token on every call.
            var has_magic_wave = AuthTokenExtension.IsMagicWave(NewProtocol.CurrentToken.AuthPassport);
            if (has_magic_wave)
                ShowFunctionWindow();
            else
                ShowPurchaseWindow();
        }
    }
}
