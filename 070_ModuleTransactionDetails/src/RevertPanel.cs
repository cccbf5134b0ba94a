/*
 * Renders one row of a paired buy/sell list. Time is on the left, followed by a buy mark, a
 * direction, a sell mark, the price and the amount. SetMask writes the same count and mask value
 * into both marks and derives the direction text from that value. ClearMask and ClearAll blank the
 * row. Cell widths are recomputed on every size change. RevertTitle builds a header with the same
 * docking, padding, borders and width rule so that its columns align with these rows.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Module.BigTradeHistory;

namespace Module.TransactionDetails
{
    public class RevertPanel : UserControl
    {
        private DockPanel MainPanel = new DockPanel()
        {
            LastChildFill = true
        };
        /// <summary>
        /// Only the time cell draws a left edge (1,1,1,0). The other cells draw top and right
        /// lines, so neighbouring cells share single grid lines.
        /// </summary>
        public TextLabel timeLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 10, 0),
            BorderThickness = new Thickness(1, 1, 1, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel buyLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel orientionLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel sellLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel priceLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            BorderThickness = new Thickness(0, 1, 1, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel moneyLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            Padding = new Thickness(2, 0, 10, 0),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            BorderThickness = new Thickness(0, 1, 1, 0),
            TextPadding = new Thickness(0)
        };

        public RevertPanel()
        {
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(buyLab, Dock.Right);
            DockPanel.SetDock(orientionLab, Dock.Right);
            DockPanel.SetDock(sellLab, Dock.Right);
            DockPanel.SetDock(priceLab, Dock.Right);
            DockPanel.SetDock(moneyLab, Dock.Right);
            moneyLab.SetForegroundKey("Brush.Text");
            // Right-docked cells stack inward from the right edge in the order added, so the row
            // reads time, buy, direction, sell, price, amount from left to right. timeLab is added
            // last and therefore fills whatever width remains.
            MainPanel.Children.Add(moneyLab);
            MainPanel.Children.Add(priceLab);
            MainPanel.Children.Add(sellLab);
            MainPanel.Children.Add(orientionLab);
            MainPanel.Children.Add(buyLab);
            MainPanel.Children.Add(timeLab);

            this.timeLab.SetBorderBrushKey("Brush.GridLine");
            this.buyLab.SetBorderBrushKey("Brush.GridLine");
            this.orientionLab.SetBorderBrushKey("Brush.GridLine");
            this.sellLab.SetBorderBrushKey("Brush.GridLine");
            this.priceLab.SetBorderBrushKey("Brush.GridLine");
            this.moneyLab.SetBorderBrushKey("Brush.GridLine");
            this.Margin = new Thickness(0, 0, 10, 0);
            // Direction and price are fixed at 60 each. The remaining 120 is subtracted from the
            // width and the rest split four ways, with buy, sell and amount taking one share each.
            // At 520 wide each share is (520-120)/4 = 100, and the fourth share goes to timeLab as
            // the filling child. Below 120 wide the shares are clamped to 0.
            this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                this.orientionLab.Width = 60;
                this.priceLab.Width = 60;
                double w = Math.Max(0, (this.ActualWidth - 120) / 4);
                this.buyLab.Width = w;
                this.sellLab.Width = w;
                this.moneyLab.Width = w;
            };
            Content = MainPanel;
        }
       

        /// <summary>
        /// Only the price cell gets a colour key here. The amount cell keeps the Brush.Text
        /// foreground set in the constructor.
        /// </summary>
        public void SetData(string price, string money, string priceBrushKey)
        {
            priceLab.Text = price;
            moneyLab.Text = money;
            priceLab.SetForegroundKey(priceBrushKey);
        }
        public void SetTime(string time, string timeBrushKey)
        {
            timeLab.Text = time;
            timeLab.SetForegroundKey(timeBrushKey);
        }

        /// <summary>
        /// Both the buy and sell marks receive the same Count and Mask. Each VolumeMask is created
        /// on the first call and updated in place afterwards. Mask 1 labels the direction 卖出 (sell)
        /// with Brush.Fall; any other value labels it 买入 (buy) with Brush.Rise.
        /// </summary>
        public void SetMask(string Count, int Mask)
        {

            if (buymask == null)
            {
                buymask = new VolumeMask(Count, Mask);
                this.buyLab.Content = buymask;

            }
            else
            {
                buymask.label.Text = Count;
                buymask.ImageMask = Mask;
            }
            if (sellmask == null)
            {
                sellmask = new VolumeMask(Count, Mask);
                this.sellLab.Content = sellmask;

            }
            else
            {
                sellmask.label.Text = Count;
                sellmask.ImageMask = Mask;
            }
            if (Mask == 1)
            {

                orientionLab.Text = "卖出";
                orientionLab.SetForegroundKey("Brush.Fall");
            }
            else
            {

                orientionLab.Text = "买入";
                orientionLab.SetForegroundKey("Brush.Rise");
            }
        }

        /// <summary>
        /// Sets all six cell backgrounds to the themed transparent brush. ClearAll uses this when
        /// blanking a row.
        /// </summary>
        public void SetColorTransparent()
        {
            this.buyLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            this.sellLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            this.timeLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            this.orientionLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            this.priceLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            this.moneyLab.SetResourceReference(BackgroundProperty, "Brush.Transparent");
        }
        
        /// <summary>
        /// Redraws the top and right lines on the two mark cells only. The other cells keep the
        /// borders set in their initializers.
        /// </summary>
        public void ShowBorder()
        {
            this.sellLab.BorderThickness = new Thickness(0, 1, 1, 0);
            this.buyLab.BorderThickness = new Thickness(0, 1, 1, 0);
        }

        /// <summary>
        /// Both stay null until the first SetMask call. ClearMask skips a mark that is still null.
        /// </summary>
        private VolumeMask buymask;
        private VolumeMask sellmask;

        /// <summary>
        /// The flag must be exactly "sell" or "buy"; the comparison is case-sensitive and any other
        /// string does nothing. A null flag throws, because Equals is called on it. For an existing
        /// mark, the text is emptied and ImageMask is set to -1.
        /// </summary>
        public void ClearMask(string flag)
        {
            if (flag.Equals("sell"))
            {
                if (sellmask != null)
                {
                    sellmask.label.Text = "";
                    sellmask.ImageMask = -1;
                }                    
            }
            else if (flag.Equals("buy"))
            {
                if (buymask != null)
                {
                    buymask.label.Text = "";
                    buymask.ImageMask = -1;

                }             
            }
        }
        /// <summary>
        /// Blanks the text of every cell and both marks, then clears the backgrounds. The direction
        /// cell's foreground key stays at whatever SetMask last set.
        /// </summary>
        public void ClearAll()
        {
            this.timeLab.Text = "";
            this.orientionLab.Text = "";
            this.priceLab.Text = "";
            this.moneyLab.Text = "";
            ClearMask("sell");
            ClearMask("buy");
            SetColorTransparent();

        }
    }
}
