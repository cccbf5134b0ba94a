/*
 * Builds the toolbar above the multi-chart grid: a return icon, a title label, a layout button
 * with a popup selector, a period combo, a check box and an indicator combo. User choices leave
 * through two events: layoutchanged carries row and column counts, and MultiStockPeriodChanged
 * carries a period, plus an indicator name when the indicator combo is the source. The host pushes
 * state back through set_period, set_name and the public row_count and col_count fields. The
 * period combo is rebuilt whenever the list from Helpers.GetAllPeiods(true) differs from the one
 * it was built from; this is checked on each show and in set_period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using WeldalioUI = Weldalio.UI;

using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Core;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Product.B2B
{
    class MultiStockScreenPageBar : UserControl
    {
        Weldalio.Sdk.Controls.ShowTipTextBlock label = new Weldalio.Sdk.Controls.ShowTipTextBlock() { Width = 140, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(6, 0, 6, 0) };
        public CheckBox m_check_box = new CheckBox() { Focusable = false, Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(12, 0, 0, 0) };
        WeldalioUI.Controls.WeldalioIcon image_btn_tip = new WeldalioUI.Controls.WeldalioIcon("DrawingGroup.MuiltiStock") { SizePattern = WeldalioUI.Controls.IconSizePattern.Medium };
        /// <summary>
        /// Mirror of the host's current grid, read only to preselect the layout popup when it
        /// opens, so the host keeps these updated.
        /// </summary>
        public int row_count = 2;
        public int col_count = 2;
        /// <summary>
        /// With StaysOpen false the popup also closes on a click outside it, not only after a
        /// choice.
        /// </summary>
        System.Windows.Controls.Primitives.Popup popup = new System.Windows.Controls.Primitives.Popup() { StaysOpen = false };

        public Button layoutChanged = new Button() { Margin = new Thickness(10, 0, 10, 1) };
        private readonly string head_name = "多股同列 | ";
        WeldalioUI.Controls.WeldalioIcon QuitImage = new WeldalioUI.Controls.WeldalioIcon("DrawingGroup.Quit");

        public Label RetrurnButton = new Label() { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center, BorderThickness = ThickNessHelper.zero, Padding = new Thickness(5, 0, 5, 0) };

        public MultiStockScreenPageBar()
        {

            this.SetFontSizeKey(FontKeys.Smaller);
            var border = new Border { BorderThickness = new Thickness(0, 1, 0, 1) };
            border.SetBorderBrushKey(BrushKeys.Splitter);
            var dock = new DockPanel { LastChildFill = false };
            border.Child = dock;
            dock.SetBackgroundKey(BrushKeys.BackgroundF2);
            RetrurnButton.Content = QuitImage;
            dock.AddChild(RetrurnButton, Dock.Left);

            label.SetForegroundKey(BrushKeys.DataPlain);
            dock.AddChild(label, Dock.Left);

            dock.AddChild(layoutChanged, Dock.Left);


            this.IsVisibleChanged += (sender, e) =>
            {
                if (((bool)e.NewValue) == true)
                {
                    check_need_reset_combox();
                }
            };
            // The layoutSelector and the popup placement are set up on the first click only; later
            // clicks preload the current grid and reopen the popup. A choice is forwarded as
            // MutiStockCountChangeArgs with the button as sender, and the popup closes.
            layoutChanged.Click += (sender, e) =>
            {
                if (layout == null)
                {
                    layout = new Weldalio.Sdk.layoutSelector(true, 4);
                    layout.layoutchanged += (o, e2) =>
                    {
                        if (layoutchanged != null)
                        {
                            layoutchanged(sender, new MutiStockCountChangeArgs { col = layout.layout.col, row = layout.layout.row });
                        }
                        popup.IsOpen = false;
                    };


                    popup.Child = layout;
                    popup.VerticalOffset += 2;
                    popup.PlacementTarget = layoutChanged;
                    popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
                layout.layout = new layoutInfo(row_count, col_count);
                popup.IsOpen = true;
            };

            // Fills candle_combo and takes the period snapshot that check_need_reset_combox
            // compares against.
            init_Combox();

            candle_combo.Margin = new Thickness(2);
            dock.Children.Add(candle_combo);

            RetrurnButton.MouseDown += HandleReturnButtonMouseDown;

            DockPanel dp2 = new DockPanel();
            image_btn_tip.Margin = new Thickness(2, 0, 5, 0);
            dp2.Children.Add(new Label() { Content = "图例", Padding = new Thickness(3, 0, 3, 0) });
            dp2.Children.Add(image_btn_tip);
            layoutChanged.Content = dp2;
            layoutChanged.BorderThickness = new Thickness(1);
            layoutChanged.Margin = new Thickness(6, 2, 6, 2);

            // make_check_box returns the public m_check_box itself, so the host's Checked and
            // Unchecked handlers are on this same instance.
            dock.AddChild(make_check_box("显示盘口"), Dock.Left);


            // The indicator combo starts collapsed; set_period shows it for any non-trend period.
            IndexSetCombox = MakeCombox();

            IndexSetCombox.Visibility = System.Windows.Visibility.Collapsed;
            dock.AddChild(IndexSetCombox, Dock.Left);
            this.Content = border;
        }
        /// <summary>
        /// The title is the fixed head_name prefix followed by the block name.
        /// </summary>
        public void set_name(string name)
        {
            label.Text = head_name + name;
        }
        /// <summary>
        /// Snapshot of the period list that candle_combo was built from; null until init_Combox
        /// runs.
        /// </summary>
        List<Period> All_perod_list;

        /// <summary>
        /// Rebuilds when the counts differ or any position holds a different period; e.g. a
        /// snapshot of day, week, month against day, month, week mismatches at index 1. A null
        /// snapshot skips the check.
        /// </summary>
        private void check_need_reset_combox()
        {
            var new_period_list = Helpers.GetAllPeiods(true);
            if (All_perod_list != null)
            {
                if (new_period_list.Count != All_perod_list.Count)
                {
                    reset_combox();
                    return;
                }
                else
                {
                    int i = 0;
                    foreach (var p in All_perod_list)
                    {
                        if (p != new_period_list[i])
                        {
                            reset_combox();
                            return;
                        }
                        i++;
                    }
                }
            }


        }

        /// <summary>
        /// Keeps the user's period across a rebuild by matching the Period stored in Tag; if
        /// nothing was selected or that period is gone, the first item chosen by init_Combox stays
        /// selected.
        /// </summary>
        private void reset_combox()
        {
            var selected = candle_combo.SelectedItem as ComboBoxItem;
            candle_combo.Items.Clear();
            init_Combox();
            if (selected == null)
                return;
            foreach (ComboBoxItem o in candle_combo.Items)
            {
                if ((Period)o.Tag == (Period)selected.Tag)
                {
                    candle_combo.SelectedItem = o;
                    return;
                }
            }
        }

        public ComboBox candle_combo = new ComboBox() { Focusable = false, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Trend is put at the front whenever Helpers.GetAllPeiods omits it. Period events hang on
        /// each item's PreviewMouseDown rather than on SelectionChanged, so selecting items in code
        /// here, in set_period or in reset_combox raises no MultiStockPeriodChanged.
        /// </summary>
        public void init_Combox()
        {
            candle_combo.SetFontSizeKey(FontKeys.Smaller);
            All_perod_list = Helpers.GetAllPeiods(true);
            var sort_period_list = Helpers.sort_list_period(All_perod_list);
            if (sort_period_list.IndexOf(Periods.trend) < 0)
                sort_period_list.Insert(0, Periods.trend);
            foreach (var a in sort_period_list)
            {
                if (a == Periods.trend)
                {
                    var comboBoxItem2 = new ComboBoxItem { Tag = a, Content = "分时", Focusable = false, IsTabStop = false };
                    comboBoxItem2.PreviewMouseDown += change_to_trend;
                    candle_combo.Items.Add(comboBoxItem2);
                }
                else
                {
                    var comboBoxItem = new ComboBoxItem { Tag = a, Content = a.ToString(), Focusable = false, IsTabStop = false };
                    comboBoxItem.PreviewMouseDown += change_period;
                    candle_combo.Items.Add(comboBoxItem);
                }
            }
            candle_combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Raises a trend period change with no indicator name, then reports the click.
        /// </summary>
        public void change_to_trend(object o, MouseButtonEventArgs e)
        {
            if (MultiStockPeriodChanged != null)
            {
                MultiStockPeriodChanged(this, new MutiStockPeriodChangeArgs { period = Periods.trend });
            }
            WeldalioBratenor.Current.SendActionInPage(25081, BratenorInputDevice.Mouse, BratenorUserInput.Data, BratenorBurying.Null, new string[] { "分时", "多股同列" });
        }
        /// <summary>
        /// Takes the period from the clicked item's Tag and raises it without an indicator name,
        /// leaving the host to fill one in.
        /// </summary>
        public void change_period(object o, MouseButtonEventArgs e)
        {
            Weldalio.Core.Period p = (Period)((o as ComboBoxItem).Tag);
            if (MultiStockPeriodChanged != null)
            {
                MultiStockPeriodChanged(this, new MutiStockPeriodChangeArgs { period = p });
            }
            WeldalioBratenor.Current.SendActionInPage(25048, BratenorInputDevice.Mouse, BratenorUserInput.Data, BratenorBurying.Null, new string[] { p.name, "多股同列" });
        }
        public event Weldalio.UI.Controls.WeldalioWindow.PageChangedEventHandler MultiStockPeriodChanged;
        /// <summary>
        /// True while set_period makes the indicator combo visible, so the combo's SelectionChanged
        /// handler raises no MultiStockPeriodChanged during that step.
        /// </summary>
        private bool m_in_set_period;
        /// <summary>
        /// Refreshes the period list first so that the target item exists, hides the indicator
        /// combo for trend and shows it otherwise, then selects the matching item; a period with no
        /// item leaves the selection unchanged.
        /// </summary>
        public void set_period(Period period)
        {
            check_need_reset_combox();
            if (period == Periods.trend)
            {
                IndexSetCombox.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                m_in_set_period = true;
                IndexSetCombox.Visibility = System.Windows.Visibility.Visible;
                m_in_set_period = false;
            }


            foreach (ComboBoxItem o in candle_combo.Items)
            {
                if ((Period)o.Tag == period)
                {
                    candle_combo.SelectedItem = o;
                    return;
                }
            }
        }
        private CheckBox make_check_box(string text)
        {
            m_check_box.Content = text;
            m_check_box.Height = 20;
            return m_check_box;
        }

        /// <summary>
        /// Raised with MutiStockCountChangeArgs when the layout popup reports a choice.
        /// </summary>
        public event EventHandler layoutchanged;

        /// <summary>
        /// Created on the first click of the layout button.
        /// </summary>
        public layoutSelector layout;

        // 下拉框刚开始的默认单选项
        private void AddComboxItemTop(ComboBox IndexSetCombox, string str)
        {

            var item = new ComboBoxItem { Content = str, FontSize = Theme.SmallestFontSize, VerticalContentAlignment = VerticalAlignment.Center };
            item.SetForegroundKey("TabItem.Static.Foreground");
            IndexSetCombox.Items.Add(item);
            if (str == "指标")
            {
                item.Visibility = System.Windows.Visibility.Collapsed;
            }


        }
        public ComboBox IndexSetCombox;
        /// <summary>
        /// The handlers read the IndexSetCombox field rather than the local combox, so they work
        /// only after the constructor assigns the returned combo to that field.
        /// </summary>
        private ComboBox MakeCombox()
        {

            var combox = new ComboBox { Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            combox.SetFontSizeKey(FontKeys.Smaller);
            combox.SetForegroundKey(BrushKeys.SecurityName);
            AddComboxItemTop(combox, "MA");
            AddComboxItemTop(combox, "BOLL");
            AddComboxItemTop(combox, "牛熊线");
            AddComboxItemTop(combox, "神奇九转");
            AddComboxItemTop(combox, "多空线");
            AddComboxItemTop(combox, "EXPMA");
            AddComboxItemTop(combox, "ENE");

            // An empty selection is replaced by the first item, which raises this handler again.
            // The period is read from candle_combo's selected item, so that combo needs a
            // selection here.
            combox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                if (IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
                Period p = (Period)((candle_combo.SelectedItem as ComboBoxItem).Tag);
                if (MultiStockPeriodChanged != null && !m_in_set_period)
                {
                    MultiStockPeriodChanged(this, new MutiStockPeriodChangeArgs { period = p, cur_show_pack_name = (IndexSetCombox.SelectedItem as ComboBoxItem).Content.ToString() });
                }
            };
            combox.IsVisibleChanged += (o, e) =>
            {
                // When the combo first becomes visible with nothing chosen, selecting the first
                // indicator raises SelectionChanged and so a period event, unless set_period
                // made it visible.
                if (IndexSetCombox.IsVisible == true && IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
            };
            combox.Focusable = false;
            return combox;
        }
        /// <summary>
        /// Looks for the nearest ProductWidget ancestor and asks it to return; the click is
        /// reported only when such an ancestor is found.
        /// </summary>
        void HandleReturnButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            var proWidget = Helpers.get_nearest_parent_with_type<ProductWidget>(this);
            if (proWidget != null)
            {
                proWidget.CallReturnBack();
                WeldalioBratenor.Current.SendActionInPage(25052, BratenorInputDevice.Mouse, BratenorUserInput.Data, BratenorBurying.Null, new string[] { "返回单列表", "多股同列" });
            }
        }
    }
}
