/*
 * Builds a bordered trade-detail tip for one TradePoint: a blurred translucent background, a
 * header with the point's title and date, a row of column headings, two grid rows per order
 * detail, and a closing row of volume-weighted average fill prices per side. Everything is
 * assembled once in the constructor into a four-column Grid whose row count, details.Count * 2 +
 * 3, must match the rows the detail loop and the averages row fill. The GetTextBlock helpers
 * create most cells with a shared small font and a brush key, and most cells are measured first so
 * their bottom margin can round the cell height to whole pixels.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Weldalio.Sdk.Trade
{
    public class BTSTrendTip : UserControl
    {
        /// <summary>
        /// Shown on the second row of the first column of every detail, after passing through the
        /// language lookup.
        /// </summary>
        string SecurityName;

        private TradePoint today_point { get; set; }
        /// <summary>
        /// point.details and each detail's buy_direction are dereferenced without null checks, so
        /// both must be set; an empty details list still yields a header, the headings row and an
        /// averages row with no prices.
        /// </summary>
        public BTSTrendTip(TradePoint point, string s_name)
        {
            // 价格小数位数
            uint decimal_num = Helpers._Security.Market.Info.DecimalDigits;
            this.SecurityName = s_name;

            today_point = point;
            Border border = new Border();
            Grid container = new Grid();
            // Rows are 0 for the header, 1 for the column headings, two per detail starting at 2,
            // and one last row for the averages; 3 details give 9 rows, the last at index 8.
            container.AddColumnsRows(4, (point.details.Count) * 2 + 3);

            Resources = Application.Current.Resources;
            // The blur control renders the container behind itself as a softened backdrop, tinted
            // by the translucent F3 brush set next.
            var blur_user_control_container = new BlurryUserControl()
            {
                BlurContainer = container,
                Magnification = 0.25,
                BlurRadius = 5
            };
            blur_user_control_container.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            // Added before any other child and spanning every row and column, so later children
            // draw on top of it.
            container.Children.Add(blur_user_control_container);
            Grid.SetColumnSpan(blur_user_control_container, 4);
            Grid.SetRowSpan(blur_user_control_container, (point.details.Count) * 2 + 3);
            string account = trader_instance.get_instance().account_trade_code;
            int account_length = account.Length;
            var firstChar = account.Length > 0 ? account.Substring(0, 1) : string.Empty;
            var lastChar = account_length <= 1 ? firstChar : account.Substring(account.Length - 1, 1);
            string hide_account = string.Format("{0}******{1}", firstChar, lastChar);

            TextBlock title_textblock = new TextBlock()
            {
                Text = Languages.GetCurrentLanguageText(point.Title, false) ?? "",
                Margin = new Thickness(8, 4, 0, 2),
            };

            title_textblock.SetFontSizeKey(FontKeys.Smaller);
            title_textblock.SetForegroundKey(BrushKeys.C1);
            title_textblock.HorizontalAlignment = HorizontalAlignment.Left;
            title_textblock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            // Measure has to run before the margin is set, because DesiredSize is only filled in
            // by a measure pass.
            title_textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The bottom margin is the base plus 1 minus the fractional part of the height, so
            // height plus margin is a whole number: a height of 15.96 gives 2 + 15 - 15.96 = 1.04
            // and a total of 17. Every measured cell below repeats this pattern with its own base.
            title_textblock.Margin = new Thickness(8, 8, 0, 1 + 1 + (int)title_textblock.DesiredSize.Height - title_textblock.DesiredSize.Height);
            DockPanel header = new DockPanel()
            {
                LastChildFill = false
            };
            header.Children.Add(title_textblock);
            TextBlock date_textblock = new TextBlock()
            {
                Text = point.time.ToString("yyyyMMdd"),
            };
            DockPanel.SetDock(date_textblock, Dock.Right);
            header.Children.Add(date_textblock);
            date_textblock.SetForegroundKey(BrushKeys.C2);
            date_textblock.SetFontSizeKey(FontKeys.Smaller);
            date_textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            date_textblock.Margin = new Thickness(8, 8, 8, 1 + 1 + (int)date_textblock.DesiredSize.Height - date_textblock.DesiredSize.Height);

            container.AddChild(header, 0, 0);
            Grid.SetColumnSpan(header, 4);
            date_textblock.HorizontalAlignment = HorizontalAlignment.Right;
            date_textblock.VerticalAlignment = VerticalAlignment.Bottom;

            // Star widths share the row proportionally: at 244 pixels wide the columns get 60, 60,
            // 60 and 64.
            container.ColumnDefinitions[0].Width = new GridLength(60, GridUnitType.Star);
            container.ColumnDefinitions[1].Width = new GridLength(60, GridUnitType.Star);
            container.ColumnDefinitions[2].Width = new GridLength(60, GridUnitType.Star);
            container.ColumnDefinitions[3].Width = new GridLength(64, GridUnitType.Star);

            // 委托时间
            var textblock = GetTextBlock(Languages.GetCurrentLanguageText("委托时间", false));
            textblock.HorizontalAlignment = HorizontalAlignment.Left;
            textblock.VerticalAlignment = VerticalAlignment.Top;
            textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            textblock.Margin = new Thickness(8, 3, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
            container.AddChild(textblock, 0, 1);

            textblock = GetTextBlock(Languages.GetCurrentLanguageText("委托/均价", false));
            textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            textblock.Margin = new Thickness(15, 3, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
            textblock.HorizontalAlignment = HorizontalAlignment.Right;
            textblock.VerticalAlignment = VerticalAlignment.Top;
            container.AddChild(textblock, 1, 1);

            textblock = GetTextBlock(Languages.GetCurrentLanguageText("委托/成交", false));
            textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            textblock.Margin = new Thickness(15, 3, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
            textblock.HorizontalAlignment = HorizontalAlignment.Right;
            textblock.VerticalAlignment = VerticalAlignment.Top;
            container.AddChild(textblock, 2, 1);


            textblock = GetTextBlock(Languages.GetCurrentLanguageText("状态", false));
            textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            textblock.Margin = new Thickness(15, 3, 8, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
            textblock.VerticalAlignment = VerticalAlignment.Top;
            textblock.HorizontalAlignment = HorizontalAlignment.Right;
            container.AddChild(textblock, 3, 1);

            // Starts at 2 and advances by two per detail, so each detail owns rows index and index
            // + 1; after the loop index equals 2 + 2n, the last row.
            int index = 2;
            foreach (var s in point.details)
            {
                var separator = new Separator();
                // Top-aligned in the first row of the pair, the separator draws a line above each
                // detail.
                container.AddChild(separator, 0, index);
                separator.Height = 1;
                separator.Margin = new Thickness(4, 0, 4, 0);
                separator.VerticalAlignment = VerticalAlignment.Top;
                separator.SetBackgroundKey(BrushKeys.L3);
                Grid.SetColumnSpan(separator, 4);

                // A direction containing "买" counts as a buy and uses the rise brush; anything
                // else is a sell with the fall brush.
                string color = s.buy_direction.Contains("买") ? BrushKeys.DataRise : BrushKeys.DataFall;
                string ss_time = s.Time ?? "";
                // Removes the header's yyyyMMdd text from the detail time, so a time that repeats
                // the point's day shows only the rest.
                textblock = GetTextBlock(ss_time.Replace(date_textblock.Text, ""), color);
                textblock.HorizontalAlignment = HorizontalAlignment.Left;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(8, 5, 0, 0 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 0, index);

                textblock = GetTextBlock(Languages.GetCurrentLanguageText(SecurityName, false), color);
                textblock.HorizontalAlignment = HorizontalAlignment.Left;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(8, 0, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 0, index + 1);

                // Column 1 shows the order price on top and the fill price below; column 2 below
                // shows order volume over filled volume.
                textblock = GetTextBlock(s.price.ToString("F" + decimal_num), color);
                textblock.HorizontalAlignment = HorizontalAlignment.Right;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 5, 0, 0 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 1, index);

                textblock = GetTextBlock(s.deal_price.ToString("F" + decimal_num) ?? "", color);
                textblock.HorizontalAlignment = HorizontalAlignment.Right;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 0, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 1, index + 1);

                textblock = GetTextBlock($"{s.volume}", color);
                textblock.HorizontalAlignment = HorizontalAlignment.Right;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 5, 0, 0 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 2, index);

                textblock = GetTextBlock($"{s.deal_volume}", color);
                textblock.HorizontalAlignment = HorizontalAlignment.Right;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 0, 0, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 2, index + 1);

                // The top of column 3 repeats the direction as a localized buy or sell label,
                // while the status below keeps the default C2 brush.
                textblock = GetTextBlock(s.buy_direction.Contains("买") ? Languages.GetCurrentLanguageText("买入", false) : Languages.GetCurrentLanguageText("卖出", false), color);
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 5, 8, 0 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 3, index);
                textblock.HorizontalAlignment = HorizontalAlignment.Right;

                textblock = GetTextBlock(Languages.GetCurrentLanguageText(s.Status, false) ?? "");
                textblock.HorizontalAlignment = HorizontalAlignment.Right;
                textblock.VerticalAlignment = VerticalAlignment.Top;
                textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textblock.Margin = new Thickness(15, 0, 8, 4 + 1 + (int)textblock.DesiredSize.Height - textblock.DesiredSize.Height);
                container.AddChild(textblock, 3, index + 1);

                index++;
                index++;
            }

            #region 均价
            // Fill prices are weighted by filled volume per side, so unfilled orders add nothing
            // to either sum.
            double sell_price_sum = 0;
            double sell_volume_sum = 0;
            double buy_price_sum = 0;
            double buy_volume_sum = 0;
            foreach (var s in point.details)
            {

                if (s.buy_direction.Contains("买"))
                {
                    buy_price_sum += s.deal_price * s.deal_volume;
                    buy_volume_sum += s.deal_volume;
                }
                else
                {
                    sell_price_sum += s.deal_price * s.deal_volume;
                    sell_volume_sum += s.deal_volume;
                }
            }

            DockPanel dockPanel = new DockPanel();

            // Each side is shown only when its weighted sum is positive, which skips a side with
            // no fills and the division by zero it would cause.
            if (sell_price_sum > 0)
            {
                dockPanel.Children.Add(GetTextBlock(Languages.GetCurrentLanguageText("卖出均价", false)));
                // Buys of 10 at 5.00 and 30 at 6.00 would give (50 + 180) / 40 = 5.75; sells work
                // the same way.
                var price = sell_price_sum / sell_volume_sum;
                var value_label = GetTextBlock(price.ToString("F" + decimal_num), BrushKeys.DataFall);
                value_label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                value_label.Margin = new Thickness(6, 0, 6, 0 + 1 + (int)value_label.DesiredSize.Height - value_label.DesiredSize.Height);
                dockPanel.Children.Add(value_label);

            }

            // Added after the sell pair, so the buy average always appears to the right when both
            // sides have fills.
            if (buy_price_sum > 0)
            {
                var price = buy_price_sum / buy_volume_sum;
                dockPanel.Children.Add(GetTextBlock(Languages.GetCurrentLanguageText("买入均价", false)));
                var value_label = GetTextBlock(price.ToString("F" + decimal_num), BrushKeys.DataRise);
                value_label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                value_label.Margin = new Thickness(6, 0, 6, 0 + 1 + (int)value_label.DesiredSize.Height - value_label.DesiredSize.Height);
                dockPanel.Children.Add(value_label);
            }

            dockPanel.Margin = new Thickness(8, 5, 0, 8);
            dockPanel.HorizontalAlignment = HorizontalAlignment.Left;
            // index now points at the final row reserved by the row count above.
            container.AddChild(dockPanel, 0, index);
            Grid.SetColumnSpan(dockPanel, 4);

            var end_separator = new Separator();
            // Shares the averages row and is top-aligned, so it draws the line between the last
            // detail and the averages.
            container.AddChild(end_separator, 0, index);
            end_separator.Margin = new Thickness(4, 0, 4, 1);
            end_separator.VerticalAlignment = VerticalAlignment.Top;
            end_separator.SetBackgroundKey(BrushKeys.L3);
            Grid.SetColumnSpan(end_separator, 4);



            // The border wraps the whole grid, blur layer included, and becomes the control's only
            // content.
            border.BorderThickness = new Thickness(1);
            border.SetBorderBrushKey(BrushKeys.L3);
            border.Child = container;
            this.Content = border;
            #endregion

        }

        /// <summary>
        /// Default cell: the C2 brush used for headings and status text.
        /// </summary>
        TextBlock GetTextBlock(string text)
        {
            return GetTextBlock(text, BrushKeys.C2);
        }

        /// <summary>
        /// Every cell gets the smaller font and bottom alignment; callers set horizontal alignment
        /// and margins afterwards.
        /// </summary>
        TextBlock GetTextBlock(string text, string brush_keys)
        {
            var textblock = new TextBlock()
            {
                Text = text,
            };
            textblock.SetForegroundKey(brush_keys);
            textblock.SetFontSizeKey(FontKeys.Smaller);
            textblock.VerticalAlignment = VerticalAlignment.Bottom;
            return textblock;
        }
    }

}
