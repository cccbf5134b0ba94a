/*
 * Shows one side of a quote panel as a centred column of labels: a title, then ratio, volume and
 * average price, each a caption over a value. The constructor builds the labels and stacks them
 * top-down. The captions get their text only when IsBuy is set, which picks either the buy or the
 * sale resource keys. SetData then fills the three value labels and shows "--" where a figure is
 * missing or zero.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 盘口
    /// </summary>
    public class FivePanel : UserControl
    {
        public Label TitleLab;
        public Label RatioLab;
        public Label RatioData;
        public Label CountLab;
        public Label CountData;
        public Label PriceLab;
        public Label PriceData;
        /// <summary>
        /// Writing this field directly changes the flag without updating the captions, while the
        /// IsBuy setter does both.
        /// </summary>
        public bool _IsBuy = false;
        
        public bool IsBuy
        {
            get { return _IsBuy; }
            // Every set re-applies the keys, even when the value is unchanged; the constructor
            // gives the caption labels no content, so they stay empty until this is set at least
            // once.
            set
            {
                if (value)
                {
                    TitleLab.SetContentKey("Common.FullQuoteOfShares.ConsigmentBuy");
                    RatioLab.SetContentKey("Common.FullQuoteOfShares.ConsigmentBuyRatio");
                    CountLab.SetContentKey("Common.FullQuoteOfShares.GeneralConsigmentBuyVolume");
                    PriceLab.SetContentKey("Common.FullQuoteOfShares.AverageConsigmentBuy");
                }
                else
                {
                    TitleLab.SetContentKey("Common.FullQuoteOfShares.ConsigmentSale");
                    RatioLab.SetContentKey("Common.FullQuoteOfShares.ConsigmentSaleRatio");
                    CountLab.SetContentKey("Common.FullQuoteOfShares.GeneralConsigmentSaleVolume");
                    PriceLab.SetContentKey("Common.FullQuoteOfShares.AverageConsigmentSale");
                }
                _IsBuy = value;
            }
        }

        public FivePanel()
        {
            TitleLab = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
            RatioLab = new Label { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new Thickness(0,10,0,0)};
            RatioData = new Label { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
            CountLab = new Label { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 20, 0, 0)};
            CountData = new Label { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center };
            PriceLab = new Label { HorizontalContentAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 20, 0, 0) };
            PriceData = new Label { Content = "--", HorizontalContentAlignment = HorizontalAlignment.Center };

            // Turning off LastChildFill keeps the last label, PriceData, at its own height instead
            // of stretching it over the space left below.
            DockPanel panel = new DockPanel { LastChildFill = false};
            panel.AddChild(TitleLab, Dock.Top);
            panel.AddChild(RatioLab, Dock.Top);
            panel.AddChild(RatioData, Dock.Top);
            panel.AddChild(CountLab, Dock.Top);
            panel.AddChild(CountData, Dock.Top);
            panel.AddChild(PriceLab, Dock.Top);
            panel.AddChild(PriceData, Dock.Top);

            TitleLab.SetFontSizeKey(FontKeys.Bigger);

            TitleLab.SetForegroundKey(BrushKeys.C2);
            RatioLab.SetForegroundKey(BrushKeys.C2);
            CountLab.SetForegroundKey(BrushKeys.C2);
            PriceLab.SetForegroundKey(BrushKeys.C2);

            CountData.SetForegroundKey(BrushKeys.DataFieldValue);
            RatioData.SetForegroundKey(BrushKeys.DataFieldValue);
            Padding = new Thickness(0, 25, 0, 0);
            this.Content = panel;
        }
        /// <summary>
        /// 设置盘口数据
        /// </summary>
        /// <param name="price">价格</param>
        /// <param name="volume">总量</param>
        public void SetData(double price, double volume, double allvolume, string BrushKey,uint decimaldigits)
        {
            // Formats with the given number of decimals, so 12.3456 with 2 digits gives "12.35"; a
            // NaN or zero price then replaces this with "--".
            string temp = price.ToString("F" + decimaldigits.ToString());
            if (double.IsNaN(price)|| price == 0)
            {
                temp = "--";
            }
            PriceData.Content = temp;
            // The price colour comes from the caller on each call and is applied even when the
            // price shows "--"; volume and ratio keep the colour set in the constructor.
            PriceData.SetForegroundKey(BrushKey);
            // A NaN or zero volume or total volume blanks the volume and ratio, so the ratio never
            // divides by zero.
            if (double.IsNaN(volume) || double.IsNaN(allvolume) || volume == 0 || allvolume == 0)
            {
                CountData.Content = "--";
                RatioData.Content = "--";
            }
            else 
            {
                // Shows the volume divided by 100 and rounded to a whole number; Math.Round rounds
                // halves to even, so 12345 becomes 123 and 250 becomes 2.
                var VolumeStr = Math.Round(volume / 100, 0).ToString();
                // Shows the volume as a percentage of the total with two decimals, so 2500 of
                // 10000 gives "25.00%".
                var AmountStr = ((volume / allvolume)*100).ToString("F2") + "%";

                CountData.Content = VolumeStr;
                RatioData.Content = AmountStr;
            }
        }

    }
}
