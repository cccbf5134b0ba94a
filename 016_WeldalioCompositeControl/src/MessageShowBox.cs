/*
 * Opens modal dialogs around message content and returns their results. ShowTip builds a
 * MessageBoxControl in its image layout, restyles its buttons and reduces the outcome to a bool.
 * ShowPrompt hosts a caller-supplied control and returns ShowDialog's nullable result unchanged.
 * Both attach the same one-shot Loaded handler that fills the caption bar title and hides the
 * minimize and maximize buttons, and both swallow double clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    public static class MessageShowBox
    {
        public static bool ShowTip(string message, string title = "提示", int width = 280,int height = 180)
        {
            MessageBoxControl mbc = new MessageBoxControl(message, message_box_button_type.TipWidthImage);
            mbc.SetBackgroundKey(BrushKeys.F5);
            WeldalioWindow window = new WeldalioWindow(true, false)
            {
                Width = width,
                Height = height,
                Content = mbc,
                Title = title,
                ResizeMode = ResizeMode.NoResize,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,

            };
            mbc.accept_button.Content = "确定";
            mbc.accept_button.Margin = new Thickness(6, 0, 20, 0);
            mbc.accept_button.HorizontalAlignment = HorizontalAlignment.Right;
            mbc.accept_button.Width = 100;
            // Hidden rather than Collapsed, so the refuse button keeps its docked slot on the
            // right and the accept button stays to its left.
            mbc.refuse_button.Visibility = Visibility.Hidden;
            window.Loaded += new RoutedEventHandler(WindowTipLoaded);
            // Marking the tunneling double-click as handled stops it from reaching any element
            // inside the dialog.
            window.PreviewMouseDoubleClick += (sender, arg) =>
            {
                arg.Handled = true;
            };
            // A null result becomes false, so true means the accept button's on_click_ok ran.
            return window.ShowDialog() ?? false;
        }
        public static bool? ShowPrompt(MessagePromptControl control, string title = "", Window ownerWindow = null)
        {
            TradeWindow window = new TradeWindow(true)
            {
                Width = 300,
                SizeToContent = SizeToContent.Height,
                Content = control,
                Title = string.IsNullOrEmpty(title)? "提示" : title,
            };
            window.SetBackgroundKey(BrushKeys.F1);
            window.SetForegroundKey(BrushKeys.C2);
            // Falls back to the main window as owner, but startup stays CenterScreen rather than
            // centering on that owner.
            window.Owner = ownerWindow == null ? Application.Current.MainWindow : ownerWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Loaded += new RoutedEventHandler(WindowTipLoaded);
            window.PreviewMouseDoubleClick += (sender, arg) =>
            {
                arg.Handled = true;
            };
            return window.ShowDialog();
        }

        /// <summary>
        /// Shared Loaded handler for both dialog kinds; it casts to WeldalioWindow, so it relies on
        /// the window being one, and the caption bar only exists once loaded.
        /// </summary>
        private static void WindowTipLoaded(object obj, EventArgs e)
        {
            WeldalioWindow window = obj as WeldalioWindow;
            if(window.CaptionBar != null)
            {
                // An empty title is replaced by the default literal on both the caption bar and
                // Title, so later reads of Title match what is shown.
                if (string.IsNullOrEmpty(window.Title))
                {
                    window.SetTitleContent("提示");
                    window.Title = "提示";
                }
                else
                    window.SetTitleContent(window.Title);
                window.MaximizeButton.Visibility = Visibility.Hidden;
                window.MinimizeButton.Visibility = Visibility.Hidden;
                window.CaptionBar.PreviewMouseDoubleClick += (sender1, e1) =>
                {
                    e1.Handled = true;
                };
            }
            // Unsubscribed even when CaptionBar is null, so the title setup runs at most once per
            // window.
            window.Loaded -= WindowTipLoaded;
        }
    }
}
