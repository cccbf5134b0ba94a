/*
 * Shows the selected strings as a bordered, scrolling stack of checked checkboxes. A tip is shown
 * while nothing is selected, and a reset button invokes remove_all. add_indicator and
 * del_indicator keep the indicators list and the checkboxes in step. Each call that actually
 * changes the list then calls changed with the comma-joined string from get_indicator_params.
 * Unchecking a box only passes its text to remove, and the list changes only through
 * del_indicator. The three public delegates are invoked directly, so each must be set before its
 * event can occur.
 */
using Weldalio.Sdk.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using close_check_box = System.Windows.Controls.CheckBox;

namespace Module.TorteLio
{
    class exis_indictor_module : UserControl
    {
        /// <summary>
        /// Selected strings in insertion order with no duplicates, which add_indicator enforces;
        /// get_indicator_params joins them in this order.
        /// </summary>
        private List<string> indicators = new List<string>();
        public remove_indicator_handler remove;
        public remove_all_indicator_handler remove_all;
        public indicator_changed changed;

        /// <summary>
        /// Holds the tip and one checkbox per added string. Each child is docked Top and
        /// LastChildFill is off, so they stack downward and the last one is not stretched.
        /// </summary>
        private DockPanel indictor_panel = new DockPanel()
        {
            LastChildFill = false
        };
        /// <summary>
        /// Placeholder in indictor_panel while nothing is selected; add_indicator collapses it and
        /// del_indicator restores it when the list empties.
        /// </summary>
        private TextBlock guid_tip = new TextBlock()
        {
            Text = "请在下方选择指标↓",
            Padding = new Thickness(3, 0, 3, 0)
        };

        public exis_indictor_module()
        {
            guid_tip.SetForegroundKey("Brush.Text");
            var panel = new DockPanel()
            {
                LastChildFill = false
            };

            var exis_str_label = new Label()
            {
                Padding = new Thickness(6),
                Content = "已选指标",
                VerticalContentAlignment = VerticalAlignment.Center
            };
            exis_str_label.SetFontSizeKey("FontSize.Smaller");
            // Every child of panel is docked Top, so the label, the bordered list and the button
            // stack in the order they are added below.
            DockPanel.SetDock(exis_str_label, Dock.Top);
            // The fixed height with an automatic scroll bar makes a long list scroll inside the
            // box instead of growing the control.
            var scrollviewer = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Height = 84
            };
            scrollviewer.Content = indictor_panel;
            var border = new Border()
            {
                Height = 84,
                Margin = new Thickness(6, 0, 6, 0),
                BorderThickness = new Thickness(2)
            };
            border.SetBorderBrushKey("Brush.Bar");
            border.Child = scrollviewer;
            DockPanel.SetDock(border, Dock.Top);

            var reset_panel = new Label
            {
                Padding = new Thickness(6),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            var do_reset = new DockPanel();
            var refresh_icon = new WeldalioIcon("image.refresh")
            {
                Width = 12
            };
            var btn = new IconButton(refresh_icon, "", "重置")
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 3, 5, 3)
            };
            // The button only invokes remove_all and changes no state in this control itself.
            btn.Click += (sender, e) =>
            {
                remove_all();
            };
            DockPanel.SetDock(btn, Dock.Top);

            panel.Children.Add(exis_str_label);
            panel.Children.Add(border);
            panel.Children.Add(btn);
            this.indictor_panel.Children.Add(guid_tip);

            this.Content = panel;
        }

        public void add_indicator(string indicator)
        {
            // A duplicate string is ignored: it adds no checkbox and makes no changed call.
            if (indicators.Contains(indicator))
                return;

            indicators.Add(indicator);

            var checkbox = make_check_box(indicator);
            indictor_panel.Children.Add(checkbox);
            DockPanel.SetDock(checkbox, Dock.Top);
            guid_tip.Visibility = Visibility.Collapsed;
            notify_indicator_changed();
        }

        public void del_indicator(string indicator)
        {
            // A string that is not in the list skips both the removal and the changed call.
            if (indicators.Contains(indicator))
            {
                indicators.Remove(indicator);
                // Matching boxes are collapsed, not removed, so they stay in Children until the
                // list empties. Every box whose text equals the string is collapsed, including any
                // left from earlier removals.
                foreach (var child in indictor_panel.Children)
                {
                    if (child is close_check_box)
                    {
                        var cb = child as close_check_box;
                        if (cb.Content.ToString() == indicator)
                        {
                            cb.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                notify_indicator_changed();
            }
            // Once the list is empty, clearing Children discards all collapsed boxes, and the tip
            // is put back and shown. This also runs when the list was already empty before the
            // call.
            if (indicators.Count <= 0)
            {
                this.indictor_panel.Children.Clear();
                this.indictor_panel.Children.Add(this.guid_tip);
                guid_tip.Visibility = Visibility.Visible;
            }
        }

        private void notify_indicator_changed()
        {
            var param = get_indicator_params();
            changed(param);
        }

        /// <summary>
        /// Joins with commas in insertion order: MA then RSI gives "MA,RSI", and an empty list
        /// gives an empty string. The comma is added only after non-empty text, so "" then "A"
        /// gives "A".
        /// </summary>
        public string get_indicator_params()
        {
            string param = string.Empty;
            foreach (var s in indicators)
            {
                if (!string.IsNullOrEmpty(param))
                    param += ",";
                param += s;
            }

            return param;
        }

        private close_check_box make_check_box(string text)
        {
            // Boxes start checked because they stand for current selections; with Focusable off,
            // clicking does not move keyboard focus.
            var check_box = new close_check_box()
            {
                Focusable = false,
                IsChecked = true,
                Padding = new Thickness(3, 0, 3, 0)
            };
            check_box.Content = text;
            check_box.Height = 20;
            // Unchecking reports the box's text through remove and leaves both indicators and the
            // box in place.
            check_box.Unchecked += (o, e) =>
            {
                remove((o as close_check_box).Content.ToString());
            };

            return check_box;
        }
    }
}
