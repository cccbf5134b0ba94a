/*
 * Shows one row of three cells: a time cell on the left, a mask cell in the middle and a price
 * cell on the right with a fixed width of 40. Each resize gives the time and mask cells equal
 * halves of the width the price cell leaves. SetTime, SetMask and SetData fill the cells
 * independently. SetMask builds its PriceMask on the first call and updates it on later calls.
 * HideBorder and ShowBorder switch the cells between no top line and a 1px top line, and keep a
 * right line on the price cell in big-trade mode.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class DetailPanel : UserControl
    {
        public TextLabel timeLab;

        public TextLabel priceLab;

        public Label maskLab;

        DockPanel MainPanel;

        private PriceMask mask;

        public DetailPanel()
        {
            timeLab = new TextLabel
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextPadding = new Thickness(0, 0, 5, 0)
            };
            priceLab = new TextLabel
            {
                Width = 40,
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextPadding = new Thickness(0, 0, 5, 0)
            };
            maskLab = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 10, 0)
            };
            // Children dock in the order they are added, so timeLab and then maskLab stack from
            // the left. priceLab is added last, so LastChildFill hands it whatever width is left.
            MainPanel = new DockPanel() { LastChildFill = true };
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(maskLab, Dock.Left);
            DockPanel.SetDock(priceLab, Dock.Right);
            priceLab.SetForegroundKey(BrushKeys.C2);
            MainPanel.Children.Add(timeLab);
            MainPanel.Children.Add(maskLab);
            MainPanel.Children.Add(priceLab);
            timeLab.SetBorderBrushKey(BrushKeys.L1);
            maskLab.SetBorderBrushKey(BrushKeys.L1);
            priceLab.SetBorderBrushKey(BrushKeys.L1);

            this.SizeChanged += DetailPanel_SizeChanged;

            this.Content = MainPanel;
        }
        /// <summary>
        /// Example: an ActualWidth of 240 gives (240 - 40) / 2 = 100 for both timeLab and maskLab.
        /// A panel narrower than 40 would give a negative width, so Math.Max keeps it at 1.
        /// </summary>
        private void DetailPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //计算面板调整后控件大小
            maskLab.Width = timeLab.Width = Math.Max(1, (this.ActualWidth - priceLab.Width) / 2);
        }
        /// <summary>
        /// 设置主label的值，及颜色。
        /// </summary>
        public void SetMask(string price, string imagKey, string filleKey, string brushKey)
        {
            // The PriceMask is created once and reused, so repeated calls only change its icon and
            // text and never replace the label content.
            if (mask == null)
            {
                mask = new PriceMask();
                maskLab.Content = mask;
            }
            mask.SetIcon(imagKey, filleKey);
            mask.SetText(price, brushKey);
        }
        public void SetData(string price, int bids)
        {
            priceLab.Text = price;
            // The price foreground brush key comes from the bids value through the trade-detail
            // helper, so the colour follows the bid direction and not the price text.
            this.priceLab.SetForegroundKey(TradeDetails.TradeDetailHelpers.GetBidsColor(bids));
        }
        public void SetTime(string time, string timeBrushKey, TextAlignment ment = TextAlignment.Left)
        {
            timeLab.Text = time;
            timeLab.SetForegroundKey(timeBrushKey);
        }
        public void HideBorder(bool IsBigTradeMode)
        {
            timeLab.BorderThickness = new Thickness(0, 0, 0, 0);
            maskLab.BorderThickness = ThickNessHelper.zero;
            // In big-trade mode the price cell keeps a 1px right edge even with borders hidden.
            priceLab.BorderThickness = IsBigTradeMode ?
                new Thickness(0, 0, 1, 0) :
                new Thickness(0);
        }
        public void ShowBorder(bool IsBigTradeMode)
        {
            timeLab.BorderThickness = new Thickness(0, 1, 0, 0);
            maskLab.BorderThickness = new Thickness(0, 1, 0, 0);
            // The top line is 1px on every cell, and the price cell also gets its right edge in
            // big-trade mode, matching HideBorder.
            priceLab.BorderThickness = IsBigTradeMode ?
                new Thickness(0, 1, 1, 0) :
                new Thickness(0, 1, 0, 0);
        }
    }
}
