/*
 * Builds the static header row shown above RevertPanel rows. Its captions are 时间 (time), 买单 (buy
 * order), 方向 (direction), 卖单 (sell order), 价格 (price) and 金额 (amount). It repeats the panel's
 * docking order, padding, borders, right margin and width rule so the header columns line up with
 * the data below.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;

namespace Module.TransactionDetails
{
    public class RevertTitle : UserControl
    {
        private DockPanel MainPanel = new DockPanel()
        {
            LastChildFill = true
        };

        /// <summary>
        /// The labels are local variables captured by the SizeChanged handler. No other member can
        /// reach them after construction, so the header text is fixed.
        /// </summary>
        public RevertTitle()
        {
            // As in RevertPanel, only the time label draws a left edge. The others draw top and
            // right lines, which keeps shared grid lines single.
            Label timeLab = new Label()
            {
                Content = "时间",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 10, 0),
                BorderThickness = new Thickness(1, 1, 1, 0),
            };
            Label buyLab = new Label()
            {
                Content = "买单",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            Label orientionLab = new Label()
            {
                Content = "方向",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            Label sellLab = new Label()
            {
                Content = "卖单",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            Label priceLab = new Label()
            {
                Content = "价格",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            Label moneyLab = new Label()
            {
                Content = "金额",
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 0, 10, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(buyLab, Dock.Right);
            DockPanel.SetDock(orientionLab, Dock.Right);
            DockPanel.SetDock(sellLab, Dock.Right);
            DockPanel.SetDock(priceLab, Dock.Right);
            DockPanel.SetDock(moneyLab, Dock.Right);
            // Added in the same order as RevertPanel's cells. Time fills the left side, and buy,
            // direction, sell, price and amount follow towards the right edge.
            MainPanel.Children.Add(moneyLab);
            MainPanel.Children.Add(priceLab);
            MainPanel.Children.Add(sellLab);
            MainPanel.Children.Add(orientionLab);
            MainPanel.Children.Add(buyLab);
            MainPanel.Children.Add(timeLab);
            // The 10-pixel right margin matches RevertPanel's, so both controls lose the same
            // width and their columns stay aligned.
            this.Margin = new Thickness(0, 0, 10, 0);
            timeLab.SetBorderBrushKey("Brush.GridLine");
            buyLab.SetBorderBrushKey("Brush.GridLine");
            orientionLab.SetBorderBrushKey("Brush.GridLine");
            sellLab.SetBorderBrushKey("Brush.GridLine");
            priceLab.SetBorderBrushKey("Brush.GridLine");
            moneyLab.SetBorderBrushKey("Brush.GridLine");
            // Uses the same width rule as the rows: 60 each for direction and price, and a quarter
            // of the width left after those 120 for buy, sell and amount. At 400 wide each of
            // those gets 70. Below 120 wide the share is clamped to 0.
            this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                orientionLab.Width = 60;
                priceLab.Width = 60;
                double w = System.Math.Max(0, (this.ActualWidth - 120) / 4);
                buyLab.Width = w;
                sellLab.Width = w;
                moneyLab.Width = w;
            };
            Content = MainPanel;
        }
    }
}
