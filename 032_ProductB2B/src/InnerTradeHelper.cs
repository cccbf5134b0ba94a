/*
 * Turns a failed trade-mode response into a modal notice centred on the main window. A null
 * response, or one with neither failure flag set, shows nothing. A bad-handle result asks a yes/no
 * question and calls call_xia_dan on yes, while a send failure only informs the user.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Controls;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Product.B2B
{
    internal class InnerTradeHelper
    {
        /// <summary>
        /// 处理交易失败的结果
        /// </summary>
        /// <param name="ret"></param>
        public static void HandleTradeFailed(IntradeResponse ret)
        {
            if (ret == null)
                return;

            // IsBadHwnd is checked first, so a reply with both flags set shows only this dialog.
            if (ret.IsBadHwnd)
            {
                var window = new NotifyBox()
                {
                    Mode = NotifyType.Confirm
                };
                window.MessageContent.set_ui_text("Product.VeldaFen.ConnectionFailed");
                window.LeftButton.set_ui_text("Common.Yes");
                window.RightButton.set_ui_text("Common.No");
                window.ImageLabel.Visibility = Visibility.Collapsed;
                var dr = window.MakeNotifyWindow(window, 220, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示").ShowDialog();
                // Only an explicit Yes (a true dialog result) calls call_xia_dan, with three empty
                // strings; No or closing the window does nothing.
                if (dr.HasValue && dr.Value)
                    Weldalio.Sdk.trade_commands.instance.call_xia_dan("", "", "");
            }
            else if (ret.IsSendFail)
            {
                var window = new NotifyBox()
                {
                    Mode = NotifyType.Confirm
                };
                window.MessageContent.set_ui_text("Product.VeldaFen.ResponseFailed");
                // This is a single-button notice: the left button is hidden and the dialog result
                // is ignored.
                window.LeftButton.Visibility = Visibility.Collapsed;
                window.RightButton.set_ui_text("Common.Ok");
                window.ImageLabel.Visibility = Visibility.Collapsed;
                window.MakeNotifyWindow(window, 220, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示").ShowDialog();
            }
        }
    }
}
