/*
 * Renders one row of the price list: index, price, volume and a small marker dot in the detail
 * column, using the same column layout and resize rule as Title. The numeric SetValue fills the
 * row and colours the dot by volume and side. The string overload shows the given text and paints
 * the dot transparent.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.DataStructure;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Setting;
using Weldalio.Sdk.TradeController;
using Weldalio.Sdk.Utils;
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Module.FiveHundredPrice
{
    public class UnitPanel : UserControl
    {
        DockPanel MainPanel=new DockPanel() { LastChildFill = true };

        public Label IndexLab = new Label()
        {
            Content = "--",
            HorizontalContentAlignment=System.Windows.HorizontalAlignment.Left,
            Padding = new Thickness(5, 2, 2, 2)
        };

        public Label PriceLab=new Label()
        {
            Content="--",
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
            Padding = new Thickness(2, 2, 5, 2)
        };

        public Label CountLab = new Label()
        {
            Content = "--",
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
            Padding = new Thickness(2, 2, 5, 2)
        };
        public Label DetailLab = new Label()
        {
            Content = "",
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            Padding = new Thickness(2, 2, 2, 2)
        };

        /// <summary>
        /// Starts hidden, so an unfilled row shows no dot; only the numeric SetValue makes it
        /// visible, and the string overload hides it again only by painting it transparent.
        /// </summary>
        public Ellipse DetaiEllipse = new Ellipse()
        {
            Visibility = System.Windows.Visibility.Hidden,
            Width = 10,
            Height = 10,
            VerticalAlignment=VerticalAlignment.Center
        };

        private int _Index;

        /// <summary>
        /// Holds the last price passed to the numeric SetValue; the string overload leaves it
        /// unchanged.
        /// </summary>
        public double Price;

        private bool _IsBuy ;
        public UnitPanel()
        {
            DockPanel.SetDock(IndexLab, Dock.Left);
            DockPanel.SetDock(PriceLab, Dock.Right);
            DockPanel.SetDock(CountLab, Dock.Right);
            DockPanel.SetDock(DetailLab, Dock.Right);

            // Uses the same child order as Title, so DetailLab is rightmost and PriceLab fills the
            // remaining width.
            MainPanel.Children.Add(IndexLab);
            MainPanel.Children.Add(DetailLab);
            MainPanel.Children.Add(CountLab);
            MainPanel.Children.Add(PriceLab);

            IndexLab.SetBorderBrushKey(BrushKeys.GridLine);
            CountLab.SetBorderBrushKey(BrushKeys.GridLine);
            PriceLab.SetBorderBrushKey(BrushKeys.GridLine);
            DetailLab.SetBorderBrushKey(BrushKeys.GridLine);

            CountLab.SetForegroundKey(BrushKeys.DataMacro);

            // Index and detail stay 40 wide, and price and volume each get half of what remains,
            // never below zero.
            this.SizeChanged += async (sender, e)=>
            {
                IndexLab.Width = 40;
                DetailLab.Width = 40;
                var tem1 = Math.Max(0, (this.ActualWidth - 80) / 2);
                PriceLab.Width = tem1;
                CountLab.Width = tem1;
            };
            DetailLab.Content = DetaiEllipse;
            this.Content = MainPanel;
        }


        public int Index
        {
            // Returns one less than the value last set, while the label shows the value itself:
            // setting 1 displays "1" and reads back 0.
            get
            {
                return _Index-1;
            }
            set
            {
                _Index = value;
                IndexLab.Content = value.ToString();

            }
        }

        /// <summary>
        /// Read only by the numeric SetValue, so a change takes effect on the next call, not on the
        /// dot already drawn.
        /// </summary>
        public bool IsBuy
        {
            get
            {
                return _IsBuy;
            }
            set
            {
                _IsBuy = value;
            }
        }

        /// <summary>
        /// Volume is shown divided by 100 and rounded half away from zero, so 250 displays as 3.
        /// </summary>
        public void SetValue(double price, double volume,string BrushKey)
        {            
            PriceLab.Content = price.ToString("F2");
            Price = price;
            CountLab.Content = Math.Round(volume / 100, MidpointRounding.AwayFromZero).ToString();
            PriceLab.SetForegroundKey(BrushKey);
            this.DetaiEllipse.Visibility = System.Windows.Visibility.Visible;
            // Volume strictly above 20000 colours the dot with the rise brush on the buy side and
            // the fall brush otherwise; 20000 or less uses the bar brush.
            if (volume > 20000)
            {
                if (IsBuy)
                {
                    this.DetaiEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
                    this.DetaiEllipse.SetResourceReference(Shape.StrokeProperty, BrushKeys.DataRise);
                }
                else
                {
                    this.DetaiEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
                    this.DetaiEllipse.SetResourceReference(Shape.StrokeProperty, BrushKeys.DataFall);
                }
            }
            else
            {
                this.DetaiEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.Bar);
                this.DetaiEllipse.SetResourceReference(Shape.StrokeProperty, BrushKeys.Bar);
            }
            

        }

        /// <summary>
        /// Text is shown as given, with the default text brush.
        /// </summary>
        public void SetValue(string price, string volume)
        {
            PriceLab.Content = price;
            CountLab.Content = volume;
            PriceLab.SetForegroundKey(BrushKeys.Text);
            this.DetaiEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.Transparent);
            this.DetaiEllipse.SetResourceReference(Shape.StrokeProperty, BrushKeys.Transparent);
        }

    }
}
