/*
 * Hosts a multi-chart grid widget under a MultiStockScreenPageBar toolbar and keeps the two in
 * step. Period, layout and security changes arrive from several places: the parent window, the
 * bar's own events, a shared keyboard-result command and hotkeys. Each handler first updates the
 * bar's display state (period, row and column counts, indicator combo) and then forwards the same
 * change to the widget through IQuotationChartSet. Window and bar events are bound only in
 * preview_loaded, because the parent window has to be found first. The bar's check box switches
 * the widget's right-hand module on and off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Interactivity;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    public class MultiStockScreenPage : UserControl, IPreviewloaded
    {
        /// <summary>
        /// True until the page first turns visible; HandleIsVisibleChanged then copies the widget's
        /// configured main index name into the bar's indicator combo once and clears this flag.
        /// </summary>
        private bool IsFirstVisible { get; set; } = true;

        /// <summary>
        /// Created from WidgetKeys.ChartGrid; every handler casts it to IQuotationChartSet, so the
        /// created widget has to implement that interface.
        /// </summary>
        Widget control;
        MultiStockScreenPageBar bar = new MultiStockScreenPageBar();
        public MultiStockScreenPage()
        {

            DockPanel dp = new DockPanel();
            this.Content = dp;
            control = ModuleHost.CreateWidget(WidgetKeys.ChartGrid);
            dp.Children.Add(bar);
            DockPanel.SetDock(bar, Dock.Top);

            dp.Children.Add(control);
            DockPanel.SetDock(control, Dock.Top);


            // This command binding is shared, so the handler fires for results meant for any page;
            // change_selected_code returns early while this page is hidden.
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += change_selected_code;
            this.PreviewKeyDown += HandlePreviewKeyDown;
            this.KeyDown += handleKeyDown;
            this.IsVisibleChanged += HandleIsVisibleChanged;
            // Focus is given only when the page is both loaded and visible, so key presses pass
            // through this page's key handlers.
            Loaded += (sender, e) =>
            {
                if (IsVisible && IsLoaded)
                {
                    control.Focusable = true;
                    control.Focus();
                }
            };

            bar.m_check_box.Checked += (sender, e) =>
            {
                (control as IQuotationChartSet).ShowRightModule = true;
                // The check is reported through WeldalioBratenor.Current.SendActionInPage;
                // unchecking makes no such call.
                WeldalioBratenor.Current.SendActionInPage(25065, default(BratenorInputDevice), BratenorUserInput.Click, BratenorBurying.Null, new string[] { "显示盘口", "多股同列" });

            };
            bar.m_check_box.Unchecked += (sender, e) =>
            {
                (control as IQuotationChartSet).ShowRightModule = false;
            };
        }
        /// <summary>
        /// Needs the hosting WeldalioWindow; if none is found, no window or bar events are bound.
        /// Period changes from the bar and from the window both go to change_period, so either
        /// source ends in the same update.
        /// </summary>
        private void BindEventHandler()
        {
            var window = WeldalioWindow.GetParentWindow(this);
            if (window != null)
            {
                bar.layoutchanged += HandleLayoutChanged;

                window.LastSecuritiesChanged += HandleLastSecuritiesChanged;
                window.MultiStockPeriodChanged += change_period;
                bar.MultiStockPeriodChanged += change_period;
                window.MultiStockCountChanged += HandleMultiStockCountChanged;
            }
        }
        void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && IsLoaded)
            {
                control.Focusable = true;
                control.Focus();


            }
            // On every show, the widget's right module is set to match the bar's check box.
            if ((bool)e.NewValue)
            {
                (control as IQuotationChartSet).ShowRightModule = bar.m_check_box.IsChecked == true ? true : false;
            }
            // Runs on the first show only: if the widget's configurable chart group has a
            // non-empty main index name, the indicator combo item with the same text is selected;
            // no match leaves the combo as it was.
            if (IsFirstVisible)
            {
                var set = (control as IQuotationChartSet).chart_group_configurable;
                if (set != null)
                {
                    var cm_setting_main_ma = set.main_index_name;
                    if (!string.IsNullOrEmpty(cm_setting_main_ma))
                    {
                        foreach (var item in bar.IndexSetCombox.Items)
                        {
                            if ((item as ComboBoxItem).Content.ToString() == cm_setting_main_ma)
                            {
                                bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                            }
                        }
                    }
                }
                IsFirstVisible = false;
            }
        }



        /// <summary>
        /// F8 is caught in the tunnelling preview phase, before child controls can handle it, and
        /// steps to the next period.
        /// </summary>
        void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                change_to_next_period();
            }
        }
        void handleKeyDown(object sender, KeyEventArgs e)
        {
            // F5 toggles: with candle_combo's first item selected it sets the bar to day,
            // otherwise to trend.
            if (e.Key == Key.F5)
            {
                if (bar.candle_combo.SelectedIndex == 0)
                {

                    bar.set_period(Periods.day);
                }
                else
                {
                    bar.set_period(Periods.trend);
                }
            }
            // Ctrl plus 4, 9 or 6 (main row or keypad) sets a square grid: 4 gives 2x2, 9 gives
            // 3x3, 6 gives 4x4. The bar's counts are updated so that its layout popup opens on the
            // same grid, then the widget is resized and refilled.
            if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control) ||
            e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control) ||
            e.IsKeyPack(Key.NumPad6, ModifierKeys.Control) || e.IsKeyPack(Key.D6, ModifierKeys.Control)
            )
            {
                int count = 2;
                if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control))
                {
                    count = 3;
                }
                else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control))
                {
                    count = 4;
                }
                bar.row_count = count;
                bar.col_count = count;
                (control as IQuotationChartSet).set_column_row(count, count, false);


                (control as IQuotationChartSet).UpdateSecurities();


            }
        }

        /// <summary>
        /// Walks the sorted shown periods to the entry after the current module_period; e.g. with
        /// day, week, month and day current, week is chosen. If the current period is last or
        /// absent, or the next one is candle_financial, the result stays day. Does nothing while
        /// candles are hidden or no period setter exists.
        /// </summary>
        public void change_to_next_period()
        {
            var chart_set_control = (control as IQuotationChartSet);
            if (!chart_set_control.CandleVisibility)
                return;
            var ps = (chart_set_control as IQuotationChartSet).period_settable;
            if (ps == null)
                return;
            bool b_find = false;
            Period new_period = Periods.day;
            foreach (var p in Helpers.sort_list_period(Helpers.GetShowPeriods(true)))
            {
                if (b_find == true)
                {
                    if (p != Periods.candle_financial)
                        new_period = p;
                    break;
                }
                if (ps.module_period == p)
                {
                    b_find = true;
                }
            }
            bar.set_period(new_period);
            (control as IQuotationChartSet).change_period_and_button(new_period, "");
        }
        /// <summary>
        /// Ignored while hidden; e.Parameter is expected to be KeyboardElfResultCastArgs.
        /// </summary>
        public void change_selected_code(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            var new_args = e.Parameter as KeyboardElfResultCastArgs;
            (control as IQuotationChartSet).change_selected_code(new_args.new_security);
        }



        /// <summary>
        /// Only MutiStockPeriodChangeArgs is acted on; other args just refocus the widget. The
        /// period is applied once without an indicator name. For a non-trend period with no name,
        /// the widget's current main index name is written back into args; the period is then
        /// applied again with that name and the combo is synced. A changed combo selection can make
        /// the bar raise MultiStockPeriodChanged again and re-enter here.
        /// </summary>
        public void change_period(object o, EventArgs e)
        {
            if (e is MutiStockPeriodChangeArgs)
            {
                var args = e as MutiStockPeriodChangeArgs;
                bar.set_period(args.period);
                (control as IQuotationChartSet).change_period_and_button(args.period, "");

                if (args.period != Periods.trend &&  string.IsNullOrEmpty(args.cur_show_pack_name))
                {
                    args.cur_show_pack_name = (control as IQuotationChartSet).get_main_index_name;
                }
                if (!string.IsNullOrEmpty(args.cur_show_pack_name))
                {
                    (control as IQuotationChartSet).change_period_and_button(args.period, args.cur_show_pack_name);
                    foreach (var item in bar.IndexSetCombox.Items)
                    {
                        if ((item as ComboBoxItem).Content.ToString() == args.cur_show_pack_name)
                        {
                            bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                        }
                    }
                }
            }
            control.Focus();
        }


        /// <summary>
        /// Called through IPreviewloaded; IsLoadedHandled limits binding to one attempt, so
        /// repeated calls add no duplicate handlers, and a first call made with no parent window
        /// leaves the page unbound.
        /// </summary>
        public void preview_loaded()
        {
            if (IsLoadedHandled)
                return;
            IsLoadedHandled = true;
            BindEventHandler();
        }

        public void handle_esc()
        {
            (control as IQuotationChartSet).handle_esc();
        }

        bool IsLoadedHandled;

        /// <summary>
        /// Raised from the bar's layout popup: sets rows and columns, refills securities and
        /// reports the chart count, e.g. a 3x3 choice sends 9 with the suffix text.
        /// </summary>
        void HandleLayoutChanged(object sender2, EventArgs e2)
        {
            if (e2 is MutiStockCountChangeArgs)
            {
                var args = e2 as MutiStockCountChangeArgs;
                bar.row_count = args.row;
                bar.col_count = args.col;
                (control as IQuotationChartSet).set_column_row(args.row, args.col, false);
                (control as IQuotationChartSet).UpdateSecurities();
                WeldalioBratenor.Current.SendActionInPage(25074, default(BratenorInputDevice), BratenorUserInput.Click, BratenorBurying.Null, new string[] { (args.row * args.col) + "图", "多股同列" });
            }
        }

        /// <summary>
        /// Shows the block name in the bar's title and passes the security list and current
        /// security to the widget.
        /// </summary>
        private void HandleLastSecuritiesChanged(object sender2, EventArgs e2)
        {
            if (e2 is LastSecuritiesArgs)
            {
                var last = e2 as LastSecuritiesArgs;
                bar.set_name(last.block_id.name);
                (control as IQuotationChartSet).set_lastSecurities(last.lastSecurities, last.CurrentSecurity);
            }
        }

        /// <summary>
        /// Grid size change from the window; unlike HandleLayoutChanged it neither refills
        /// securities nor reports an action, and it refocuses the widget for any args.
        /// </summary>
        void HandleMultiStockCountChanged(object sender2, EventArgs e2)
        {
            if (e2 is MutiStockCountChangeArgs)
            {
                var args = e2 as MutiStockCountChangeArgs;
                bar.row_count = args.row;
                bar.col_count = args.col;
                (control as IQuotationChartSet).set_column_row(args.row, args.col, false);
            }
            control.Focus();
        }


    }
}
