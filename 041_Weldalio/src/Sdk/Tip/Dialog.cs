/*
 * Offers two ways of showing messages over the main window. One is a modal delete confirmation
 * that returns the user's choice. The other is a borderless, transparent tip placed at a given
 * point, which closes on its button or, when an interval is given, by itself after that time.
 */
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Util;
using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.Sdk.Tip
{
    public static class Dialog
    {
        public static bool DelMsgShow(string msg, string title)
        {
            var box = new NotifyBox() { Mode = NotifyType.Normal };
            box.MessageContent.Inlines.Add(msg);
            box.MessageContent.TextWrapping = TextWrapping.Wrap;
            box.MessageTitle.Visibility = Visibility.Collapsed;
            box.LeftButton.SetContentKey("Common.DialogDelete");
            box.RightButton.SetContentKey("Common.DialogCancel");
            var icon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Pt20 };
            box.ImageLabel.Content = icon;
            box.ImageLabel.Visibility = Visibility.Visible;
            box.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center; 
            box.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            // Hosts the box in a 310 by 140 window centred on the main window, with the given
            // title as its caption.
            WeldalioWindow module_window = box.MakeNotifyWindow(box, 310d, 140d, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, title);
            module_window.Loaded += (sender3, e3) =>
            {
                module_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            };
            module_window.ShowInTaskbar = false;
            // Blocks until the window closes and returns its dialog result.
            return (bool)module_window.ShowDialog();
        }
        public static void MsgShow(string msg, double left, double top, TimeSpan interval = default)
        {
            WeldalioWindow _weldalioWindow = new WeldalioWindow(false, false)
            {
                Title = "",
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,         //不显示标题栏       
                ShowInTaskbar = false,                  //不最小化到任务栏
                SizeToContent = SizeToContent.WidthAndHeight,   //宽高和内容适应
                Owner = Application.Current.MainWindow
            };
            var dpiScale = OS.dpi_scale;               //获取DPI缩放      
            _weldalioWindow.HideCaptionBar();
            _weldalioWindow.SetBackgroundKey(BrushKeys.Transparent);
            _weldalioWindow.SetBorderBrushKey(BrushKeys.Transparent);

            DialogControl dialogControl = new DialogControl();
            _weldalioWindow.Content = dialogControl;
            dialogControl.Border.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F1, 0.75);
            dialogControl.Txb.Text = msg;
            // Button wiring waits for Loaded. IsCancel also lets the Esc key close the tip.
            dialogControl.Loaded += (object s, RoutedEventArgs e) =>
            {
                dialogControl.Btn.IsCancel = true;
                dialogControl.Btn.Click += (object a, RoutedEventArgs b) =>
                {
                    _weldalioWindow.Close();
                };
            };

            // Centres the tip horizontally on the given point and divides by the DPI scale to turn
            // the given coordinates into window units. For example, left 800, width 200 and scale
            // 1.5 give (800 − 100) / 1.5 ≈ 466.7.
            _weldalioWindow.Left = (left - dialogControl.Width / 2) / dpiScale;
            _weldalioWindow.Top = top / dpiScale;

            _weldalioWindow.Show();

            // The default interval of zero means no timer, so the tip stays until its button
            // closes it. Otherwise the timer fires once and stops itself before closing the
            // window.
            if (interval != default)
            {
                DispatcherTimer m_tip_timer = new DispatcherTimer();
                m_tip_timer.Interval = interval;
                m_tip_timer.Tick += (object s, EventArgs e) =>
                {
                    m_tip_timer.Stop(); //关闭定时器 
                    _weldalioWindow.Close();
                };
                m_tip_timer.Start();
            }
        }
    }
}
