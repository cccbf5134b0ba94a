/*
 * Bordered panel showing a title and a three-column grid: captions in row 0 and three value labels
 * in row 1, all values starting as "--". update scans a record's item elements, picks three ids
 * and writes their numbers into the matching labels. get_number turns each raw value into a signed
 * figure divided by 100000000 with two decimals, or "--" if it does not parse.
 */
using Weldalio.Core;
using System;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Xml;

namespace Product.B2B
{
    class sub_item_info_control : UserControl
    {
        TextLabel flow_in_capital;
        TextLabel today_remain_capital;
        TextLabel total_capital;
        Label title;

        /// <summary>
        /// nameKey is handed to set_ui_text as the title's text key.
        /// </summary>
        public sub_item_info_control(string nameKey)
        {
            // Only flow_in_capital gets a left padding of 6, matching the padding of its caption
            // in column 0.
            flow_in_capital = new TextLabel() { Text = "--", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, Padding = new System.Windows.Thickness(6, 0, 0, 0) };
            today_remain_capital = new TextLabel() { Text = "--", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, Padding = new System.Windows.Thickness(0) };
            total_capital = new TextLabel() { Text = "--", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, Padding = new System.Windows.Thickness(0) };
            title = new Label() { VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Padding = new System.Windows.Thickness(6, 0, 0, 0) };

            Border border = new Border() { BorderThickness = new System.Windows.Thickness(1), Margin = new System.Windows.Thickness(24, 12, 0, 12) };
            border.SetBorderBrushKey(BrushKeys.Border);
            DockPanel panel = new DockPanel();
            border.Child = panel;
            panel.Children.Add(title);
            title.SetFontSizeKey(FontKeys.Smaller);
            title.set_ui_text(nameKey);
            // The title docks to the top and the grid docks below it.
            DockPanel.SetDock(title, System.Windows.Controls.Dock.Top);
            title.SetBackgroundKey(BrushKeys.Bar);
            Grid grid = new Grid() { Height = 52 };
            // The grid is called with (grid, 3, 2); the code then uses columns 0 to 2 and rows 0
            // and 1, so the first Width line below fixes column 0 at 80 px.
            Weldalio.Sdk.Controls.controls_helper.set_grid_column_row(grid, 3, 2);
            Label label = new Label() { Padding = new System.Windows.Thickness(6, 3, 0, 0) };
            label.set_ui_text("Product.InflowOftheDay");
            // This caption sets no row or column, so it sits at row 0, column 0 by default.
            grid.Children.Add(label);
            grid.ColumnDefinitions[0].Width = new System.Windows.GridLength(80, System.Windows.GridUnitType.Pixel);
            Label todayremain_capital_label = new Label() { Padding = new System.Windows.Thickness(0, 3, 0, 0) };
            todayremain_capital_label.set_ui_text("Product.Remain");
            grid.Children.Add(todayremain_capital_label);
            Grid.SetColumn(todayremain_capital_label, 1);
            Label total_capital_lable = new Label() { Padding = new System.Windows.Thickness(0, 3, 0, 0) };
            total_capital_lable.set_ui_text("Product.AccumulativeUse");
            Grid.SetColumn(total_capital_lable, 2);
            grid.Children.Add(total_capital_lable);
            grid.Children.Add(flow_in_capital);
            Grid.SetRow(flow_in_capital, 1);
            grid.Children.Add(today_remain_capital);
            Grid.SetRow(today_remain_capital, 1);
            Grid.SetColumn(today_remain_capital, 1);
            grid.Children.Add(total_capital);
            Grid.SetRow(total_capital, 1);
            Grid.SetColumn(total_capital, 2);
            panel.Children.Add(grid);
            DockPanel.SetDock(grid, System.Windows.Controls.Dock.Top);
            label.SetFontSizeKey(FontKeys.Smaller);
            todayremain_capital_label.SetFontSizeKey(FontKeys.Smaller);
            total_capital_lable.SetFontSizeKey(FontKeys.Smaller);
            flow_in_capital.SetFontSizeKey(FontKeys.Smaller);
            today_remain_capital.SetFontSizeKey(FontKeys.Smaller);
            total_capital.SetFontSizeKey(FontKeys.Smaller);
            flow_in_capital.SetForegroundKey(BrushKeys.DataMacro);
            today_remain_capital.SetForegroundKey(BrushKeys.DataMacro);
            total_capital.SetForegroundKey(BrushKeys.DataMacro);
            this.Content = border;
        }

        public void update(XmlNode record)
        {
            // Every child node of the record is visited, but only elements named item are read;
            // the category node is skipped unless it carries that name.
            foreach (XmlNode xfields in record)
            {
                if (xfields.Name == "item")
                {
                    string id = xfields.Attributes["id"].Value;
                    // Id 290 feeds the remaining value, 920360 the inflow and 3446 the accumulated
                    // total; other ids are ignored, and an id missing from a record leaves its
                    // label unchanged.
                    if (id.CompareTo("290") == 0)
                    {
                        today_remain_capital.Text = get_number(xfields.InnerText);
                    }
                    else if (id.CompareTo("920360") == 0)
                    {
                        flow_in_capital.Text = get_number(xfields.InnerText);
                    }
                    else if (id.CompareTo("3446") == 0)
                    {
                        total_capital.Text = get_number(xfields.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// The sign is split off, the absolute value is divided and formatted, then the sign is put
        /// back; for example "-123456789" becomes 1.23456789, prints as "1.23" and returns "-1.23".
        /// </summary>
        private string get_number(string data)
        {
            double number = 0;
            string numbber_str = "--";

            // TryParse follows the current culture, and text that fails to parse returns "--"
            // unchanged.
            if (!double.TryParse(data, out number))
            {
                return numbber_str;
            }
            bool flag = true;
            if (number < 0)
            {
                number = Math.Abs(number);
                flag = false;
            }
            // F2 rounds to two decimals, so a small negative such as -100 comes back as "-0.00".
            numbber_str = (number / 100000000).ToString("F2");
            if (!flag)
            {
                numbber_str = "-" + numbber_str;
            }
            return numbber_str;
        }
    }
}
