/*
 * Draws the column header row of the price list with the same column layout as UnitPanel, so the
 * headers line up with its rows: index at the left, then price, total volume and detail.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.DataStructure;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Setting;
using Weldalio.Sdk.TradeController;
using Weldalio.Sdk.Utils;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Module.FiveHundredPrice
{
    public class Title : UserControl
    {

        DockPanel MainPanel = new DockPanel() { LastChildFill = true };


        public Title()
        {
            Label IndexLab = new Label()
            {
                Content = "档位",
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                Padding = new Thickness(5, 2, 2, 2)
            };

            Label PriceLab = new Label()
            {
                Content = "委托价",
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2)
            };

            Label CountLab = new Label()
            {
                Content = "总委托量",
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2)
            };
            Label DetailLab = new Label()
            {
                Content = "明细",
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2)
            };

            DockPanel.SetDock(IndexLab, Dock.Left);
            DockPanel.SetDock(PriceLab, Dock.Right);
            DockPanel.SetDock(CountLab, Dock.Right);
            DockPanel.SetDock(DetailLab, Dock.Right);
            // DockPanel places children in the order added. DetailLab takes the far right and
            // CountLab sits to its left. PriceLab, as the last child with LastChildFill on, takes
            // the remaining space, so the columns read index, price, volume, detail.
            MainPanel.Children.Add(IndexLab);
            MainPanel.Children.Add(DetailLab);
            MainPanel.Children.Add(CountLab);
            MainPanel.Children.Add(PriceLab);

            IndexLab.SetBorderBrushKey(BrushKeys.GridLine);
            CountLab.SetBorderBrushKey(BrushKeys.GridLine);
            PriceLab.SetBorderBrushKey(BrushKeys.GridLine);
            DetailLab.SetBorderBrushKey(BrushKeys.GridLine);

            // Widths are recomputed on every resize. Index and detail keep 40 each, and price and
            // volume split the rest evenly, floored at zero. A 300-wide header gives 110 to each;
            // below 80 wide they get 0.
            this.SizeChanged += async (sender, e) =>
            {
                IndexLab.Width = 40;
                DetailLab.Width = 40;
                var tem1 = System.Math.Max(0, (this.ActualWidth - 80) / 2);
                PriceLab.Width = tem1;
                CountLab.Width = tem1;
            };

            this.Content = MainPanel;
        }
    }
}
