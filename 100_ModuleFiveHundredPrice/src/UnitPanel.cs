/*
 * Shows one price level row with an index, a price, a volume in hundreds and a small dot that
 * marks large orders. It uses the same docking and width split as Title, so its columns line up
 * under the header. The numeric SetValue fills a live level and colors the dot by volume and side.
 * The string SetValue writes text as given and makes the dot transparent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.FiveHundredPrice
{
    public class UnitPanel : System.Windows.Controls.UserControl
    {
        DockPanel MainPanel = new DockPanel() { LastChildFill = true };
        public Label IndexLab = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new System.Windows.Thickness(5, 2, 2, 2) };
        public Label PriceLab = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(2, 2, 5, 2) };
        public Label CountLab = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new System.Windows.Thickness(2, 2, 5, 2) };
        public Label DetailLab = new Label() { Content = "", HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Padding = new System.Windows.Thickness(2, 2, 2, 2) };
        /// <summary>
        /// The dot starts collapsed and is shown by the numeric SetValue; the string overload never
        /// collapses it again and only turns it transparent.
        /// </summary>
        public System.Windows.Shapes.Ellipse DetaiEllipse = new System.Windows.Shapes.Ellipse() { Visibility = System.Windows.Visibility.Collapsed, Width = 10, Height = 10, VerticalAlignment = System.Windows.VerticalAlignment.Center };
        private int _Index = 0;
        /// <summary>
        /// Last price passed to the numeric SetValue; the string overload leaves it unchanged.
        /// </summary>
        public double Price = 0.0;
        private bool _IsBuy;
        public UnitPanel()
        {
            DockPanel.SetDock(IndexLab, Dock.Left);
            DockPanel.SetDock(PriceLab, Dock.Right);
            DockPanel.SetDock(CountLab, Dock.Right);
            DockPanel.SetDock(DetailLab, Dock.Right);
            // Same insertion order as Title, so the row reads index, price, count and detail from
            // left to right.
            MainPanel.Children.Add(IndexLab);
            MainPanel.Children.Add(DetailLab);
            MainPanel.Children.Add(CountLab);
            MainPanel.Children.Add(PriceLab);
            IndexLab.SetBorderBrushKey("Brush.GridLine");
            CountLab.SetBorderBrushKey("Brush.GridLine");
            PriceLab.SetBorderBrushKey("Brush.GridLine");
            DetailLab.SetBorderBrushKey("Brush.GridLine");
            CountLab.SetForegroundKey("Brush.Macro");
            // Index and detail get a fixed 40 each and the rest is split in half. Example: width
            // 300 gives 110 each; below 80 wide they get 0.
            this.SizeChanged += (sender, e) =>
            {
                IndexLab.Width = 40;
                DetailLab.Width = 40;
                double temp = Math.Max(0, (this.ActualWidth - 80) / 2);
                PriceLab.Width = temp;
                CountLab.Width = temp;
            };
            DetailLab.Content = DetaiEllipse;
            Content = MainPanel;
        }

        /// <summary>
        /// The setter shows the value as given, while the getter returns it minus one: after Index
        /// = 1 the label reads 1 and Index returns 0.
        /// </summary>
        public int Index
        {
            get
            {
                return _Index - 1;
            }
            set
            {
                _Index = value;
                IndexLab.Content = value.ToString();
            }
        }

        /// <summary>
        /// Only stored here; it takes effect at the next numeric SetValue, which picks the dot
        /// brush from it.
        /// </summary>
        public bool IsBuy {
            get 
            {
                return _IsBuy;
            }
            set
            {
                _IsBuy = value;
            }
        }

        public void SetValue(double price, double volume, string BrushKey)
        {
            PriceLab.Content = price.ToString("F2");
            Price = price;
            // Volume is shown in hundreds with halves rounded away from zero: 12550 gives 126 and
            // 12650 gives 127.
            CountLab.Content = Math.Round(volume/100, MidpointRounding.AwayFromZero).ToString();
            PriceLab.SetForegroundKey(BrushKey);
            DetaiEllipse.Visibility = System.Windows.Visibility.Visible;
            // A volume above 20000 colors the dot by side, with the rise brush for buy and the
            // fall brush for sell; 20000 or less uses the bar brush. Example: 25000 on the sell
            // side is drawn with Brush.Fall.
            if (volume > 20000)
            {
                if (IsBuy)
                {
                    DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Rise");
                    DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, "Brush.Rise");
                }
                else
                {
                    DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Fall");
                    DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, "Brush.Fall");
                }
            }
            else 
            {
                DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Bar");
                DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, "Brush.Bar");
            }
        }

        /// <summary>
        /// Writes both strings unchanged and resets the price color to the text brush, so a row
        /// filled earlier by the numeric overload loses its price color.
        /// </summary>
        public void SetValue(string price, string volume)
        {
            PriceLab.Content = price;
            CountLab.Content = volume;
            PriceLab.SetForegroundKey("Brush.Text");
            DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Transparent");
            DetaiEllipse.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, "Brush.Transparent");
        }
    }
}
