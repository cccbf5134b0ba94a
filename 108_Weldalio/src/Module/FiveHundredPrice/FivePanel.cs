/*
 * Shows one side's order summary as a vertical stack of caption and value labels: title, ratio,
 * total volume and average price. IsBuy writes the buy or sell captions, and SetData fills the
 * three values, showing "--" when data is missing or zero.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Module.FiveHundredPrice
{
    public class FivePanel: UserControl
    {
        public Label TitleLab = new Label()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        public Label RatioLab = new Label()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Margin=new Thickness(0,10,0,0)
        };

        public Label RatioData = new Label()
        {
            Content = "--",
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Margin=new Thickness(0)
        };

        public Label CountLab = new Label()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0,20,0,0)
        };

        public Label CountData = new Label()
        {
            Content="--",
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };

        public Label PriceLab = new Label()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0,20,0,0)
        };

        public Label PriceData = new Label()
        {
            Content="--",
            HorizontalContentAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Writing this field directly skips the caption update done by the IsBuy setter, and the
        /// captions stay empty until the setter runs.
        /// </summary>
        public bool _IsBuy = false;

        public FivePanel()
        {
            // LastChildFill is off so the final label keeps its natural height instead of
            // stretching to fill the panel; every label docks to the top in the order it is added.
            DockPanel dock = new DockPanel() { LastChildFill = false };

            dock.AddChild(TitleLab, Dock.Top);
            dock.AddChild(RatioLab, Dock.Top);
            dock.AddChild(RatioData, Dock.Top);
            dock.AddChild(CountLab, Dock.Top);
            dock.AddChild(CountData, Dock.Top);
            dock.AddChild(PriceLab, Dock.Top);
            dock.AddChild(PriceData, Dock.Top);

            TitleLab.SetFontSizeKey(FontKeys.Biggest);
            TitleLab.SetForegroundKey(BrushKeys.Text);
            RatioLab.SetForegroundKey(BrushKeys.Text);
            CountLab.SetForegroundKey(BrushKeys.Text);
            PriceLab.SetForegroundKey(BrushKeys.Text);

            CountData.SetForegroundKey(BrushKeys.DataMacro);
            RatioData.SetForegroundKey(BrushKeys.DataMacro);

            this.Padding = new Thickness(30, 25, 30, 0);
            this.Content = dock;
        }
        public bool IsBuy
        {
            get
            {
                return _IsBuy;
            }
            set
            {
                // True writes the buy-order captions and false the sell-order captions; only the
                // four caption labels change, not the values.
                if (value)
                {
                    TitleLab.Content = "委买";
                    RatioLab.Content = "委买比";
                    CountLab.Content = "总委买量";
                    PriceLab.Content = "委买均价";
                }
                else
                {
                    TitleLab.Content = "委卖";
                    RatioLab.Content = "委卖比";
                    CountLab.Content = "总委卖量";
                    PriceLab.Content = "委卖均价";
                }
                _IsBuy = value;

            }
        }

        /// <summary>
        /// Price is shown with two decimals and always takes the given brush key, even when it is
        /// shown as "--" for NaN or zero.
        /// </summary>
        public void SetData(double price,double volume,double allvolume,string BrushKey)
        {
            var tem1 = price.ToString("F2");
            if (double.IsNaN(price)||price==0)
            {
                tem1 = "--";
            }
            PriceData.Content = tem1;
            PriceData.SetForegroundKey(BrushKey);
            // Count and ratio both need the two volumes; if either volume is NaN or zero, both
            // labels show "--", which also keeps the ratio from dividing by zero.
            if (double.IsNaN(volume) || double.IsNaN(allvolume) || volume==0 || allvolume == 0)
            {
                CountData.Content = "--";
                RatioData.Content = "--";
                return;
            }
            // Count is volume divided by 100 and rounded to a whole number with Math.Round's
            // default to-even midpoint rule. Ratio is this side's share of allvolume as a
            // percentage. For example, volume 150000 and allvolume 200000 give 1500 and 75.00%.
            var tem = Math.Round(volume / 100, 0).ToString();
            var tem2 = ((volume / allvolume) * 100).ToString("F2")+"%";
            CountData.Content = tem;
            RatioData.Content = tem2;
        }
    }
}
