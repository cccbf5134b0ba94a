/*
 * Builds a link-styled text block. Clicking it opens the cloud-service risk disclosure in an
 * embedded browser window and reports the click through BratenorCenter.
 */
using Flight.Sdk;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Weldalio.CompositeControl.Contorls
{
    public class TradeRiskTipControls
    {
        /// <summary>
        /// 用款揭示书TextBlccked
        /// </summary>
        /// <returns></returns>
        public static TextBlock MakeTbkRiskBook()
        {
            // The text block is static and shared by one click handler. The caller must set Tag
            // before a click, because the handler calls Tag.ToString().
            TextBlock tbk = new TextBlock()
            {
                Text = "《云服务风险揭示书》",
            };
            tbk.SetForegroundKey(BrushKeys.Blue6);
            tbk.Style = Application.Current.Resources["LinkTextBlock"] as Style;
            tbk.MouseLeftButtonDown += TbkRiskBook_MouseLeftButtonDown;
            return tbk;
        }

        /// <summary>
        /// 用款揭示书点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TbkRiskBook_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Skips opening when a window for this page is already open, but the click is still
            // reported below.
            if (!CefBrowserWindow.IsRepeatOpenUrlWindow("https://docs.example/risk-disclosure.html"))
            {
                CefBrowserWindow win = new CefBrowserWindow("https://docs.example/risk-disclosure.html", "云服务风险揭示书")
                {
                    Width = 720,
                    Height = 798
                };
                // The fixed 720 by 798 window has no maximise or minimise buttons, and Escape
                // closes it.
                win.HideMaxAndMinBtn();
                win.EnableEscapeQuit();
                win.SetTitleContent("云服务风险揭示书");
                win.Show();
            }
            // Marks the event handled so the press does not bubble to parent elements.
            e.Handled = true;
            BratenorCenter.SendBratenor(4096, FKeyInput.ENTER, FMouseInput.None, new string[] { (sender as TextBlock).Tag.ToString(), "风险揭示书" });
        }
    }
}
