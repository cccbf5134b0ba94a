using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The order-trace pop-up of the order lists (Level2Bidding's OrderPanel): one window and one
    /// content, shared by every list, that OrderPanel fills once the order's detail reply arrives.
    /// </summary>
    public partial class BidData
    {
        /// <summary>The trace window's content, made on first use (BidData itself also runs without WPF).</summary>
        public static TracWindowPanel mainPanel => TrackWindowHost.Panel ?? (TrackWindowHost.Panel = new TracWindowPanel());

        /// <summary>
        /// Opens (or moves) the trace window at the screen point, titled with the order's kind and
        /// its total lots, e.g. 2500 shares at 100 a lot gives 25手.
        /// </summary>
        public static void ShowTrackWindow(IDockingWidget widget, Point point, BidData data, int shareCountPerUnit)
        {
            WeldalioWindow window = TrackWindowHost.Window;
            if (window == null)
            {
                window = new WeldalioWindow(true, false)
                {
                    ShowActivated = false,
                    Content = mainPanel,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Owner = widget is DependencyObject element ? Window.GetWindow(element) : null,
                    ShowInTaskbar = false,
                };
                window.EnableEscapeQuit();
                window.HideMaxAndMinBtn();
                window.Loaded += (s, e) =>
                {
                    window.CaptionBar.SetContent(TrackWindowHost.Title);
                    window.HideLogoImage();
                    window.BorderThickness = new Thickness(1);
                    window.ResizeMode = ResizeMode.NoResize;
                    window.SizeToContent = SizeToContent.WidthAndHeight;
                };
                // Closing frees the shared content for the next window and empties it.
                window.Closed += (s, e) =>
                {
                    window.Content = null;
                    TrackWindowHost.Window = null;
                    mainPanel.InitLayout();
                };
                TrackWindowHost.Window = window;
            }
            string orderStr = GetOrderStr(data, out string brushKey);
            TrackWindowHost.Title.Text = $"  成交跟踪（总{orderStr}：{Convert.ToInt32(data.OringinVolume * 1.0 / Math.Max(1, shareCountPerUnit))}手）";
            TrackWindowHost.Title.SetForegroundKey(brushKey);
            // The point comes in device pixels; the window opens there in device-independent units.
            double scale = OS.dpi_scale;
            window.Left = point.X / scale;
            window.Top = point.Y / scale;
            window.Show();
            window.ShowWithNoFocus();
        }

        private static class TrackWindowHost
        {
            public static TracWindowPanel Panel;
            public static WeldalioWindow Window;
            public static readonly TextBlock Title = new TextBlock();
        }
    }
}
