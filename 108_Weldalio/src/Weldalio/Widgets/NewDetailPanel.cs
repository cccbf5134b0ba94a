/*
 * Shows one row of trade-detail data (time, price, volume and a derived amount) through a single
 * NewDetailTradeSeries child, which draws the Items list into the panel's full bounds. SetData and
 * SetTime fill the price and time cells. SetMask stores the raw count, derives the amount from it
 * using the price last given to SetData, and picks the colour and arrow for the volume cell. A
 * "Money" setting decides which of the two strings goes in the third cell and which in the fourth,
 * and a refresh event re-swaps them while the panel is visible.
 */
using RefreshByMoney = Weldalio.Common.RefreshByMoney;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class NewDetailPanel : Panel
    {
        /// <summary>
        /// Raw count text from SetMask; Count2 holds the derived amount text or the "&lt;1万"
        /// fallback.
        /// </summary>
        private string Count1;
        private string Count2;
        /// <summary>
        /// Price from the last SetData; it stays zero until then, so every amount falls to the
        /// fallback.
        /// </summary>
        private double pricevalue;
        /// <summary>
        /// The panel always reports one visual child, MainSeries, whatever index is asked for.
        /// </summary>
        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index)
        {
            return MainSeries;
        }

        NewDetailTradeSeries MainSeries { get; }

        List<NewDetailItem> Items { get; set; }

        public void Plot()
        {
            MainSeries.Plot(Items, new Rect(0, 0, ActualWidth, ActualHeight), IsShowBorder);
        }

        /// <summary>
        /// These fixed positions need Items to hold at least four entries in the order time, price,
        /// volume, second volume, or the accessors throw.
        /// </summary>
        NewDetailItem TimeItem => Items[0];
        NewDetailItem PriceItem => Items[1];
        NewDetailItem VolumeItem => Items[2];
        NewDetailItem VolumeItem2 => Items[3];
        public Label maskLab2 { get; set; }

        private void NewDetailPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Subscribing only while visible keeps hidden panels from redrawing on the shared
            // refresh event, and unsubscribing on hide drops the static event's hold on this
            // panel.
            if ((bool)e.NewValue)
            {
                RefreshByMoney.OnRefresh += RefreshByMoney_OnRefresh;
            }
            else
            {
                RefreshByMoney.OnRefresh -= RefreshByMoney_OnRefresh;
            }
        }

        private void RefreshByMoney_OnRefresh()
        {
            // Re-reads the setting and swaps the two cells, then redraws at once.
            VolumeItem.Value = show_money ? Count2 : Count1;
            VolumeItem2.Value = show_money ? Count1 : Count2;
            Plot();
        }

        private void NewDetailPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Wide layout splits 42 units as 10+10+11+11, e.g. 420 wide gives 100, 100, 110, 110;
            // narrow splits 31 units as 10+10+11 and hides the fourth cell, e.g. 310 gives 100,
            // 100, 110, 0.
            if (ActualWidth > 350)
            {
                TimeItem.Width = ActualWidth * 10 / 42;
                PriceItem.Width = ActualWidth * 10 / 42;
                VolumeItem.Width = ActualWidth * 11 / 42;
                VolumeItem2.Width = ActualWidth * 11 / 42;
            }
            else
            {
                TimeItem.Width = ActualWidth * 10 / 31;
                PriceItem.Width = ActualWidth * 10 / 31;
                VolumeItem.Width = ActualWidth * 11 / 31;
                VolumeItem2.Width = 0;
            }

            // TimeItem's width just changed, so its padding must be recomputed.
            UpdateTextPadding();
        }

        private string GetForegroundKey(int bids)
        {
            // Codes 1 and 17 get the fall brush, 5, 16 and 21 the rise brush, and any other code
            // the unchanged brush.
            if (bids == 1 || bids == 17)
            {
                return Weldalio.UI.BrushKeys.DataFall;
            }
            else if (bids == 5 || bids == 16 || bids == 21)
            {
                return Weldalio.UI.BrushKeys.DataRise;
            }
            return Weldalio.UI.BrushKeys.DataUnchanged;
        }

        private string GetMark(int bids)
        {
            if (bids == 1 || bids == 17)
            {
                return "DrawingGroup.TradeDownArrowGreen";
            }
            else if (bids == 5 || bids == 16 || bids == 21)
            {
                return "DrawingGroup.TradeUpArrowRise";
            }
            else if (bids == 0)
            {
                return "DrawingGroup.TradeUpArrowWhite";
            }
            return "";
        }

        public void UpdateTextPadding()
        {
            // Padding is the column width minus the measured width of a sample time minus 4, e.g.
            // 100 − 50 − 4 = 46.
            var width2 = Theme.Fonts.MakeFormattedText("15:22:30", Brushes.White, Theme.Fonts[Weldalio.UI.FontKeys.Normal]).Width;
            TimeItem.TextPadding = TimeItem.Width - width2 - 4;
        }

        public void SetMask(string Count, int bids, uint MarketShreCountPerUnit)
        {
            Count1 = Count;
            // Amount is count × price × units, e.g. 300 × 12.5 × 100 = 375000, which is formatted;
            // 50 × 1 × 100 = 5000, and exactly 10000, both use the localized fallback.
            double mo = Count.ValueAsDouble() * pricevalue * MarketShreCountPerUnit;
            if (mo > 10000)
            {
                Count2 = FieldTextConverter.Convert(FieldDataType.Double, mo, null);
            }
            else
            {
                Count2 = Theme.Languages.GetCurrentLanguageText("<1万");
            }
            VolumeItem.ForegroundKey = GetForegroundKey(bids);
            VolumeItem.MaskKey = GetMark(bids);
            VolumeItem.Value = show_money? Count2 : Count1;
            VolumeItem2.Value = show_money ? Count1 : Count2;
        }

        bool show_money
        {
            // Read on every access with no caching, so a changed setting shows at the next SetMask
            // or refresh.
            get => personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true";
        }

        public void SetData(string price, string priceBrushKey)
        {
            // None of the setters call Plot; the caller must redraw.
            pricevalue = price.ValueAsDouble();
            PriceItem.Value = price;
            PriceItem.ForegroundKey = priceBrushKey;

        }
        public void SetTime(string time, string timeBrushKey)
        {
            TimeItem.Value = time;
            TimeItem.ForegroundKey = timeBrushKey;
        }

        /// <summary>
        /// Read only by Plot, so HideBorder and ShowBorder take effect at the next redraw.
        /// </summary>
        bool IsShowBorder { get; set; }
        public void HideBorder()
        {
            IsShowBorder = false;
        }

        public void ShowBorder()
        {
            IsShowBorder = true;
        }
    }
}
