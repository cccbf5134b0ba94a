/*
 * Shows a stacked summary for one side of the book: a title, then caption and value pairs for a
 * percentage, a volume count and a price. IsBuy chooses between two fixed sets of caption text.
 * SetData fills the three value labels and shows "--" where an input is NaN or zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.FiveHundredPrice
{
    public class FivePanel:System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Public backing field for IsBuy; writing it directly skips the caption update done by the
        /// property setter.
        /// </summary>
        public bool _IsBuy = false;
        public Label TitleLab = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        public Label RatioLab = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 10, 0, 0) };
        /// <summary>
        /// Value labels read "--" until SetData is first called.
        /// </summary>
        public Label RatioData = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 0, 0) };
        public Label CountLab = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 20, 0, 0) };
        public Label CountData = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center };
        public Label PriceLab = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new System.Windows.Thickness(0, 20, 0, 0) };
        public Label PriceData = new Label() { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center };
        public FivePanel()
        {
            // With LastChildFill off, the last label also docks to the top instead of stretching,
            // so the whole stack stays packed against the top edge.
            DockPanel dockpanel = new DockPanel() { LastChildFill = false };
            dockpanel.AddChild(TitleLab, Dock.Top);
            dockpanel.AddChild(RatioLab, Dock.Top);
            dockpanel.AddChild(RatioData, Dock.Top);
            dockpanel.AddChild(CountLab, Dock.Top);
            dockpanel.AddChild(CountData, Dock.Top);
            dockpanel.AddChild(PriceLab, Dock.Top);
            dockpanel.AddChild(PriceData, Dock.Top);
            
            TitleLab.SetFontSizeKey("FontSize.Biggest");
            TitleLab.SetForegroundKey("Brush.Text");
            RatioLab.SetForegroundKey("Brush.Text");
            CountLab.SetForegroundKey("Brush.Text");
            PriceLab.SetForegroundKey("Brush.Text");
            CountData.SetForegroundKey("Brush.Macro");
            RatioData.SetForegroundKey("Brush.Macro");
            this.Padding = new System.Windows.Thickness(30, 25, 30, 0);
            Content = dockpanel;
        }

        /// <summary>
        /// Captions are written only by this setter, so they stay empty until IsBuy is assigned at
        /// least once, even if that assignment is false.
        /// </summary>
        public bool IsBuy
        {
            get
            {
                return _IsBuy;
            }
            set
            {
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
        /// The price is shown with two decimals and colored by BrushKey; only the price label takes
        /// that brush. The count is the volume in hundreds, and the ratio is volume as a percentage
        /// of allvolume. Example: volume 125000 with allvolume 500000 gives a count of 1250 and a
        /// ratio of 25.00%. Math.Round is used with its default half-to-even rule, so 12650 shows
        /// as 126.
        /// </summary>
        public void SetData(double price,double volume,double allvolume , string BrushKey)
        {
            string p = price.ToString("F2");
            if (double.IsNaN(price) || price == 0) 
            {
                p = "--";
            }
            PriceData.Content = p;
            PriceData.SetForegroundKey(BrushKey);
            // Either value being NaN or zero blanks both count and ratio together, which also
            // keeps a zero allvolume out of the division.
            if (double.IsNaN(volume) || double.IsNaN(allvolume) || volume == 0 || allvolume == 0)
            {
                CountData.Content = "--";
                RatioData.Content = "--";
            }
            else 
            {
                string v = Math.Round(volume / 100, 0).ToString();
                string r = ((volume / allvolume) * 100).ToString("F2") + "%";
                CountData.Content = v;
                RatioData.Content = r;
            }
        }
    }
}
