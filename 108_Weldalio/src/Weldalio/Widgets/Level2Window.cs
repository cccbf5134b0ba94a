using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The detail pop-up of a bid-ask price level (Level2Bidding's large-order marker): the level-2
    /// orders (委托) of one side placed at one price, newest first, in the order list's rows.
    /// One window, reused by every board.
    /// </summary>
    public static class Level2Window
    {
        private static WeldalioWindow _window;

        /// <summary>The last detail shown, which <see cref="RefreshDetailWindows"/> shows again.</summary>
        private static (FrameworkElement owner, Security security, EntrustType type, double price, string brushKey, Point point)? _lastDetail;

        /// <summary>The full-depth (全档逐笔) window the new bid/ask boards open (their "view full quote" entry).</summary>
        public static FiveHundredPriceWindow FiveHundredWindow { get; } = new FiveHundredPriceWindow();

        /// <summary>
        /// Shows the open detail pop-up again from fresh data (after a board changes how it shows volumes);
        /// nothing when no pop-up is open.
        /// </summary>
        public static void RefreshDetailWindows()
        {
            if (_window != null && _lastDetail is { } d)
            {
                GetLevel2WindowAndShowDetail(d.owner, d.security, d.type, d.price, d.brushKey, d.point);
            }
        }

        public static async void GetLevel2WindowAndShowDetail(FrameworkElement owner, Security security, EntrustType type, double price, string brushKey, Point point)
        {
            if (Security.IsNullOrBad(security)) return;
            _lastDetail = (owner, security, type, price, brushKey, point);
            var caches = new BidCaches { security = security };
            if (await caches.DoRequestMoreAsync(0, int.MaxValue, BidMode.Common) < 0) return;
            bool isBuy = type == EntrustType.Buy;
            var orders = caches.OrderData.Where(o => o.isBuy == isBuy && Math.Abs(o.Price - price) < 1e-6).ToList();

            double preClose = DataPool.GetDoubleValue(security, QuoteFields.prev_close);
            double upperLim = DataPool.GetDoubleValue(security, QuoteFields.upperlim);
            double lowerLim = DataPool.GetDoubleValue(security, QuoteFields.lowerlim);
            var rows = new StackPanel();
            foreach (BidData order in orders)
            {
                var row = new OrderPanel(12, WrapModes.WeiTuo, 8.525);
                row.SetOrderData(security, order, preClose, upperLim, lowerLim, double.NaN, double.NaN, false);
                rows.Children.Add(row);
            }
            var title = new TextBlock { Text = $"  {(isBuy ? "委买" : "委卖")} {price:F2}（{orders.Count}笔）" };
            title.SetForegroundKey(brushKey);

            if (_window == null)
            {
                _window = new WeldalioWindow(true, false)
                {
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Owner = Window.GetWindow(owner),
                    ShowInTaskbar = false,
                    Width = 420,
                    Height = 300,
                };
                _window.EnableEscapeQuit();
                _window.HideMaxAndMinBtn();
                _window.Closed += (s, e) => _window = null;
            }
            _window.Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            _window.CaptionBar.SetContent(title);
            // The point is in device pixels (PointToScreen); the window opens there.
            double scale = OS.dpi_scale;
            _window.Left = point.X / scale;
            _window.Top = point.Y / scale;
            _window.Show();
        }
    }

    /// <summary>
    /// The one full-depth window (全档逐笔盘口) of the new bid/ask boards: the full-depth price widget
    /// (<see cref="Weldalio.Sdk.ModuleModel.InternalKeys.FiveHundredPrice"/>) for the board's security, as 079's board opens it. A second
    /// call restores the open window and moves it to the new security; its size is kept for the next window.
    /// </summary>
    public class FiveHundredPriceWindow
    {
        private WeldalioWindow _window;
        private Weldalio.Sdk.ModuleModel.Widget _widget;
        private double _width = -1;
        private double _height = -1;

        public void ShowFiveHundred(Security security, FrameworkElement owner)
        {
            if (_window == null)
            {
                _window = new WeldalioWindow(true);
                _window.EnableEscapeQuit();
                _widget ??= Weldalio.Sdk.ModuleModel.ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.FiveHundredPrice).CreateWidget();
                _window.Content = _widget;
                _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _window.Owner = Window.GetWindow(owner);
                _window.ShowInTaskbar = true;
                _window.Title = "全档逐笔盘口";
                if (_width > 0 && _height > 0)
                {
                    _window.Width = _width;
                    _window.Height = _height;
                }
                _window.Loaded += (s, e) =>
                {
                    _window.CaptionBar.Visibility = Visibility.Collapsed;
                    _window.BorderThickness = new Thickness(1);
                };
                _window.Closing += (s, e) => _window.Content = null;
                _window.Closed += (s, e) => _window = null;
                _window.SizeChanged += (s, e) =>
                {
                    _height = e.NewSize.Height;
                    _width = e.NewSize.Width;
                };
                _window.Show();
            }
            else
            {
                _window.WindowState = WindowState.Normal;
            }
            if (_widget is Weldalio.Sdk.ModuleModel.ISecuritySettable settable)
            {
                settable.Security = security;
            }
        }
    }
}
