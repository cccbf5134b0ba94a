/*
 * Builds the column header row for the price level rows. It uses the same docking and width split
 * as UnitPanel, so each caption sits above its column. Read left to right, the captions are index,
 * price, count and detail.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Module.FiveHundredPrice
{
    public class Title : System.Windows.Controls.UserControl
    {
        DockPanel MainPanel = new DockPanel() { LastChildFill = true };
        public Title()
        {
            Label IndexLab = new Label() { Content = "档位", HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new System.Windows.Thickness(5, 2, 2, 2) };
            Label PriceLab = new Label() { Content = "委托价", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(2, 2, 5, 2) };
            Label CountLab = new Label() { Content = "总委托量", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(2, 2, 5, 2) };
            Label DetailLab = new Label() { Content = "明细", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(2, 2, 5, 2) };
            DockPanel.SetDock(IndexLab, Dock.Left);
            DockPanel.SetDock(PriceLab, Dock.Right);
            DockPanel.SetDock(CountLab, Dock.Right);
            DockPanel.SetDock(DetailLab, Dock.Right);
            // Insertion order sets the layout. Right-docked children stack inward from the right
            // edge, so DetailLab is rightmost and CountLab is next to it. PriceLab is the last
            // child, so it fills the space that remains.
            MainPanel.Children.Add(IndexLab);
            MainPanel.Children.Add(DetailLab);
            MainPanel.Children.Add(CountLab);
            MainPanel.Children.Add(PriceLab);
            IndexLab.SetBorderBrushKey("Brush.GridLine");
            CountLab.SetBorderBrushKey("Brush.GridLine");
            PriceLab.SetBorderBrushKey("Brush.GridLine");
            DetailLab.SetBorderBrushKey("Brush.GridLine");
            
            // Widths are recomputed on every resize with the same arithmetic as UnitPanel, which
            // keeps header and rows aligned: width 300 gives 40, 110, 110 and 40.
            this.SizeChanged += (sender, e) =>
            {
                IndexLab.Width = 40;
                DetailLab.Width = 40;
                double temp = System.Math.Max(0, (this.ActualWidth - 80) / 2);
                PriceLab.Width = temp;
                CountLab.Width = temp;
            };
            Content = MainPanel;
        }
     }
 }
