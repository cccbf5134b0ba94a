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

        public static async void GetLevel2WindowAndShowDetail(FrameworkElement owner, Security security, EntrustType type, double price, string brushKey, Point point)
        {
            if (Security.IsNullOrBad(security)) return;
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
}
