/*
 * Builds a header row of six bordered column titles (time, buy order, direction, sell order,
 * price, amount) in a DockPanel, and resizes the columns whenever the control's size changes. The
 * time title fills the leftover space and the other five dock to the right.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class RevertTitle : UserControl

    {
        DockPanel MainPanel = new DockPanel { LastChildFill = true };
        public RevertTitle()
        {
            // Only the time label has a left border, so neighbouring labels share one vertical
            // line; none has a bottom border.
            Label timeLab = new Label() { Content = "时间", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 10, 0), BorderThickness = new Thickness(1, 1, 1, 0) };
            Label buyLab = new Label() { Content = "买单", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 5, 0), BorderThickness = new Thickness(0, 1, 1, 0) };
            Label orientionLab = new Label() { Content = "方向", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 5, 0), BorderThickness = new Thickness(0, 1, 1, 0) };
            Label sellLab = new Label() { Content = "卖单", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 5, 0), BorderThickness = new Thickness(0, 1, 1, 0) };
            Label priceLab = new Label() { Content = "价格", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 5, 0), BorderThickness = new Thickness(0, 1, 1, 0) };
            Label moneyLab = new Label() { Content = "金额", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(2, 0, 10, 0), BorderThickness = new Thickness(0, 1, 1, 0) };
            
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(buyLab, Dock.Right);
            DockPanel.SetDock(orientionLab, Dock.Right);
            DockPanel.SetDock(sellLab, Dock.Right);
            DockPanel.SetDock(priceLab, Dock.Right);
            DockPanel.SetDock(moneyLab, Dock.Right);

            // Right-docked children stack inward from the right edge in the order they are added,
            // so from left to right the row reads time, buy, direction, sell, price, amount.
            // timeLab is added last, so LastChildFill makes it take the remaining width.
            MainPanel.Children.Add(moneyLab);
            MainPanel.Children.Add(priceLab);
            MainPanel.Children.Add(sellLab);
            MainPanel.Children.Add(orientionLab);
            MainPanel.Children.Add(buyLab);
            MainPanel.Children.Add(timeLab);

            Margin = new Thickness(0, 0, 10, 0);
            timeLab.SetBorderBrushKey(BrushKeys.L1);
            buyLab.SetBorderBrushKey(BrushKeys.L1);
            orientionLab.SetBorderBrushKey(BrushKeys.L1);
            sellLab.SetBorderBrushKey(BrushKeys.L1);
            priceLab.SetBorderBrushKey(BrushKeys.L1);
            moneyLab.SetBorderBrushKey(BrushKeys.L1);


            SizeChanged += (sender, e) =>
            {
                // Direction and price are fixed at 60 each, and the rest is split into quarters
                // for buy, sell and amount, leaving about a quarter for time. For example, 520
                // wide gives (520 − 120) / 4 = 100 each. Max keeps the widths non-negative below
                // 120.
                orientionLab.Width = 60;
                priceLab.Width = 60;
                double width = System.Math.Max(0, (ActualWidth - 120) / 4);
                buyLab.Width = width;
                sellLab.Width = width;
                moneyLab.Width = width;
            };

            Content = MainPanel;
        }
    }
}
