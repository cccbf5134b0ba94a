/*
 * Renders one trade record as a single row: a time cell, buy mask, direction text, sell mask,
 * price and money. The constructor builds the cells inside a DockPanel and attaches a SizeChanged
 * handler that splits the width among them. After that, callers fill the row through SetTime,
 * SetData and SetMask. ClearAll blanks the row and resets backgrounds to transparent so the panel
 * can be reused. The buy and sell VolumeMask objects are created lazily by the first SetMask call
 * and reused afterwards; ClearMask only empties them.
 */
using VolumeMask = Module.BigTradeHistory.VolumeMask;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows.Media.Effects;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class RevertPanel : UserControl
    {
        private DockPanel MainPanel;
        /// <summary>
        /// Null until the first SetMask call, which also installs it as buyLab's content; ClearMask
        /// relies on this null check to do nothing before then.
        /// </summary>
        private VolumeMask buymask;
        private VolumeMask sellmask;

        //委买委卖的MASK 信号量
        public void SetMask(string Count, int Mask)
        {
            // On the first call a VolumeMask is created and set as the label's content. Later
            // calls update the existing instance in place rather than replacing the content.
            if (buymask == null)
            {
                buymask = new VolumeMask(Count, Mask);
                buyLab.Content = buymask;
            }
            else
            {
                buymask.label.Text = Count;
                buymask.ImageMask = Mask;
            }
            if (sellmask == null)
            {
                sellmask = new VolumeMask(Count, Mask);
                sellLab.Content = sellmask;
            }
            else
            {
                sellmask.label.Text = Count;
                sellmask.ImageMask = Mask;
            }
            if (Mask == 1)
            {
                orientionLab.Text = Languages.GetCurrentLanguageText("卖出");
                orientionLab.SetForegroundKey(BrushKeys.DataFall);
            }
            else
            {
                orientionLab.Text = Languages.GetCurrentLanguageText("买入");
                orientionLab.SetForegroundKey(BrushKeys.DataRise);
            }
        }

        public TextLabel timeLab;
        public Label  buyLab;
        public TextLabel orientionLab;
        public Label  sellLab;
        public TextLabel priceLab;
        public TextLabel moneyLab;

        /// <summary>
        /// The constructor builds the six cells, sets their docking and theme brush keys, and hooks
        /// the width split to SizeChanged.
        /// </summary>
        public RevertPanel()
        {
            // LastChildFill makes the last child added, timeLab, take whatever width is left,
            // whatever its own Dock value.
            MainPanel = new DockPanel
            {
                LastChildFill = true
            };

            var time = new TextLabel
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextPadding = new Thickness(0, 0, 10, 0),
                BorderThickness = new Thickness(1, 1, 1, 0)
            };
            timeLab = time;
            var buy = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness( 2, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1,0)
            };
            buyLab = buy;
            var orientio = new TextLabel
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextPadding = new Thickness(0, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            orientionLab = orientio;
            var sell = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            sellLab = sell;
            var price = new TextLabel
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                TextPadding = new Thickness(0, 0, 5, 0),
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            priceLab = price;
            var money = new TextLabel
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                TextPadding = new Thickness(0, 0, 10, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                BorderThickness = new Thickness(0, 1, 1, 0)
            };
            moneyLab = money;
            // Right-docked children are stacked from the right edge in the order they are added.
            // The add order below therefore gives, from left to right: time, buy, direction, sell,
            // price, money.
            DockPanel.SetDock(timeLab,  Dock.Left);
            DockPanel.SetDock(buyLab,   Dock.Right);
            DockPanel.SetDock(orientionLab, Dock.Right);
            DockPanel.SetDock(sellLab,  Dock.Right);
            DockPanel.SetDock(priceLab, Dock.Right);
            DockPanel.SetDock(moneyLab, Dock.Right);
            // The money text gets a fixed theme foreground here. Price and time receive their
            // brush keys later through SetData and SetTime.
            moneyLab.SetForegroundKey(BrushKeys.C2);
            MainPanel.Children.Add(moneyLab);
            MainPanel.Children.Add(priceLab);
            MainPanel.Children.Add(sellLab);
            MainPanel.Children.Add(orientionLab);
            MainPanel.Children.Add(buyLab);
            MainPanel.Children.Add( timeLab);
            timeLab.SetBorderBrushKey(BrushKeys.L1);
            buyLab.SetBorderBrushKey(BrushKeys.L1);
            orientionLab.SetBorderBrushKey(BrushKeys.L1);
            sellLab.SetBorderBrushKey(BrushKeys.L1);
            priceLab.SetBorderBrushKey(BrushKeys.L1);
            moneyLab.SetBorderBrushKey(BrushKeys.L1);
            this.Margin = new Thickness(0, 0, 10, 0);
            // Direction and price are fixed at 60 each. The remaining width minus those 120 is
            // split into quarters for buy, sell and money, and time fills the rest. Example:
            // ActualWidth 520 gives (520-120)/4 = 100 for each of the three, which leaves about
            // 100 for time. Below 120 the clamp keeps the widths at 0 instead of negative.
            this.SizeChanged += (sender, e) =>
            {
                orientionLab.Width = 60;
                priceLab.Width = 60;
                var t = Math.Max(0, (this.ActualWidth - 120)/4);
                buyLab.Width = t;
                sellLab.Width = t;
                moneyLab.Width = t;
            };
            this.Content = MainPanel;
            
        }

        /// <summary>
        /// 设置纪录的数据
        /// </summary>
        public void SetData( string price, string money,string priceBrushKey)
        {
            priceLab.Text = price;
            moneyLab.Text = money;
            priceLab.SetForegroundKey(priceBrushKey);
        }
        /// <summary>
        /// 设置时间
        /// </summary>
        public void SetTime(string time, string timeBrushKey)
        {
            timeLab.Text = time;
            timeLab.SetForegroundKey(timeBrushKey);
        }

        /// <summary>
        /// SetResourceReference keeps each background tied to the Transparent theme resource, so a
        /// theme swap updates it too.
        /// </summary>
        public void SetColorTransparent()
        {
            buyLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
            sellLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
            timeLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
            orientionLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
            priceLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
            moneyLab.SetResourceReference(Control.BackgroundProperty, BrushKeys.Transparent);
        }

        /// <summary>
        /// Restores the top and right borders on the buy and sell cells, matching the thickness
        /// they were given in the constructor.
        /// </summary>
        public void ShowBorder()
        {
            sellLab.BorderThickness = new Thickness(0, 1, 1, 0);
            buyLab.BorderThickness = new Thickness(0, 1, 1, 0);
        }

        /// <summary>
        /// 清除mask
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
        /// 清除所有
        /// </summary>
        public void ClearAll()
        {
            timeLab.Text = "";
            orientionLab.Text = "";
            priceLab.Text = "";
            moneyLab.Text = "";
            ClearMask("sell");
            ClearMask("buy");
            SetColorTransparent();

        }

        /// <summary>
        /// Applies the same width split as the handler attached in the constructor: 60 each for
        /// direction and price, and a quarter of the remaining width each for buy, sell and money.
        /// </summary>
        private void revertPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            orientionLab.Width = 60;
            priceLab.Width = 60;
            var t = Math.Max(0, (this.ActualWidth - 120) / 4);
            buyLab.Width = t;
            sellLab.Width = t;
            moneyLab.Width = t;
        }

    }
}
