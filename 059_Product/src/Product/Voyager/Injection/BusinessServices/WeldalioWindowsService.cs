/*
 * Implements the notification window service with Weldalio windows and tips. MakeNotifyWindow
 * turns a NotifyWindowStyle into a NotifyBox with wrapped message text, no title, an info icon and
 * each button hidden when its text is empty. It hosts the box in a dialog window owned by and
 * centred on the main window, kept out of the taskbar, and returns it without showing it. The
 * remaining methods forward to shared helpers for web windows, layered dialogs, feedback, tips and
 * the registration window.
 */
using Weldalio.Notification;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Product.Voyager.Injection.BusinessServices
{
    class WeldalioWindowsService : Weldalio.Notification.IWindowsService
    {
        public Window MakeNotifyWindow(NotifyWindowStyle notifyParams)
        {
            NotifyBox box = new NotifyBox
            {
                Mode = Weldalio.Sdk.NotifyType.NormalChoose
            };

            box.MessageContent.Text = notifyParams.ShowText;
            box.MessageContent.TextWrapping = TextWrapping.Wrap;
            box.MessageTitle.Visibility = Visibility.Collapsed;
            // An empty or null LeftText hides the left button, so a one-button notice is made by
            // leaving that text empty.
            if (string.IsNullOrEmpty(notifyParams.LeftText))
            {
                box.LeftButton.Visibility = Visibility.Collapsed;
            }
            else if (notifyParams.IsContentKey)
            {
                box.LeftButton.SetContentKey(notifyParams.LeftText);
            }
            else
            {
                box.LeftButton.Content = notifyParams.LeftText;
            }

            if (string.IsNullOrEmpty(notifyParams.RightText))
            {
                box.RightButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The right button's text is always applied as a content key, whatever
                // IsContentKey says.
                box.RightButton.SetContentKey(notifyParams.RightText);
            }

            // In main-on-left mode LeftButton is docked Right and RightButton copies LeftButton's
            // margin, so the spacing follows the swapped button.
            if (notifyParams.IsMainOnLeft)
            {
                DockPanel.SetDock(box.LeftButton, Dock.Right);
                box.RightButton.Margin = box.LeftButton.Margin;
            }

            var about_icon = new WeldalioIcon("DrawingGroup.About")
            {
                SizePattern = IconSizePattern.Small_16
            };
            // The about icon at 16-pixel small size replaces whatever the image label held and
            // makes it visible.
            box.ImageLabel.Content = about_icon;
            box.ImageLabel.Visibility = Visibility.Visible;
            box.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            box.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // Width and Height come from the caller, the owner is the main window and the window
            // is centred on it with a fixed caption text.
            var module_window = box.MakeNotifyWindow(box,
                notifyParams.Width,
                notifyParams.Height,
                WindowStartupLocation.CenterOwner,
                Application.Current.MainWindow,
                "提示");

            // The logo is hidden in the Loaded handler, which runs each time the window raises
            // Loaded.
            module_window.Loaded += (sender3, e3) =>
            {
                module_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            module_window.ShowInTaskbar = false;

            return module_window;

        }

        /// <summary>The page in the shared web window, under the given title and size.</summary>
        public void OpenWebWindow(string url, string title, double width, double height)
        {
            // If OpenWebWindow returns null, the null-conditional call skips Show and nothing
            // appears.
            WebWindowControl.OpenWebWindow(WebKeys.Common, url, title, width, height)?.Show();
        }

        public bool? ShowDialogWithLayer(Window window)
        {
            // A window that is not a WeldalioWindow is not shown and yields false.
            if (window is WeldalioWindow certifiFaceWindow)
            {
                return certifiFaceWindow.ShowDialogWithLayer();
            }
            return false;
        }

        public void ShowFeedbackWindow()
        {
            Helpers.ShowFeedbackWindow();
        }

        public void TipBoxShow(string messageKey, string text, UIElement uie, PlacementMode mode, int timespan = 1)
        {
            // The timespan argument is not used: the tip gets one eighth of the main window's
            // height (100 for an 800-pixel window) and 0 as offsets, and the ms2000 duration.
            TippBox.Show(messageKey, text, uie, mode, Application.Current.MainWindow.ActualHeight / 8, 0, (int)TippBoxTimeSpan.ms2000);
        }

        public void ShowDefaultTipByText(FrameworkElement targetUI, string text)
        {
            // The tip is placed top-centre on the target with the info icon.
            targetUI.ShowDefaultTipByText(DirectionType.TopCenter, TipIconType.Info, text);
        }

        public void ShowWechartRegWindow()
        {
            Helpers.wechart_reg();
        }
    }
}
