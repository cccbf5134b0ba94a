/*
 * Shows a modal message box centred on the application's main window and reports how it was
 * closed. The four short helpers pass the same title and differ only in the resource keys for the
 * two buttons. ShowMsg builds a NotifyBox, wraps it in a notify window and blocks on ShowDialog
 * until the window closes.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public static class IndexCombinationNotify
    {
        public static bool? ShowOkMsg(string msg)
        {
           return ShowMsg(msg, "提示", "Common.DialogOK", "Common.DialogCancel");
        }
        public static bool? ShowDelMsg(string msg)
        {
            return ShowMsg(msg, "提示", "Common.DialogDelete", "Common.DialogCancel");
        }
        public static bool? ShowSaveMsg(string msg)
        {
            return ShowMsg(msg, "提示", "Common.DialogSave", "Common.DialogNotSave");
        }

        public static bool? ShowTipsMsg(string msg)
        {
            return ShowMsg(msg, "提示", string.Empty, "Common.Ok");
        }



        public static bool? ShowMsg(string msg, string title, string lefyBtnKey, string rightBtnKey)
        {
            var notifyBox = new NotifyBox() { Mode = NotifyType.Normal };
            // msg goes through the current-language lookup before display, and the title row
            // inside the box is hidden.
            notifyBox.MessageContent.Inlines.Add(Languages.GetCurrentLanguageText(msg, false, false));
            notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
            notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
            // An empty left key hides the left button, which is how ShowTipsMsg shows a single
            // button.
            if (!string.IsNullOrEmpty(lefyBtnKey))
            {
                notifyBox.LeftButton.SetContentKey(lefyBtnKey);
            }
            else
            {
                notifyBox.LeftButton.Visibility = Visibility.Collapsed;
            }
            notifyBox.RightButton.SetContentKey(rightBtnKey);
            var icon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Medium };
            notifyBox.ImageLabel.Content = icon;
            notifyBox.ImageLabel.Visibility = Visibility.Visible;
            notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            var window = notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner ,Application.Current.MainWindow, title);
            // The caption bar's logo is hidden once the window has loaded.
            window.Loaded += (sender, e) =>
            {
                window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            window.ShowInTaskbar = false;
            var result = window.ShowDialog();
            // ShowDialog gives true, false or null. A false while the pointer is over the close
            // button becomes null, so callers can tell closing the window apart from the other
            // false outcome.
            if (result == false && window.CloseButton.IsMouseOver)
            {
                result = null;
            }
            return result;
        }
    }
}
